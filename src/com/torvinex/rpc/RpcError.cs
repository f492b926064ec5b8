/*
 * Error reported for a request: a numeric code and a message. AbstractRpcService also builds one
 * with the NETWORK_ERROR code when a batch or a request gets no usable response. A zero code and
 * an empty message are not written.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.rpc
{
    public class RpcError : ProtoItem
    {

        [DefaultValue(0)]
        public Int32 code;
        [DefaultValue("")]
        public string message = "";
        public RpcError()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    code = _input.ReadIntZ();
                    break;
                case 2:
                    message = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (code != 0)
            {
                _output.WriteZ(1, code);
            }

            if (!string.IsNullOrEmpty(message))
            {
                _output.Write(2, message);
            }

        }
    }


}
