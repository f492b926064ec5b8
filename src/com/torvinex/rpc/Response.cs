/*
 * Wire form of the reply to one request: the id of the request it answers, a serialized header and
 * body, and an optional RpcError. AbstractRpcService treats a non-null error as failure and
 * ignores the body in that case. Unknown keys are skipped when reading.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.rpc
{
    public class Response : ProtoItem
    {

        [DefaultValue(0)]
        public Int32 id;
        public byte[] header = new byte[] {};
        public byte[] body = new byte[] {};
        [DefaultValue(null)]
        public RpcError error;
        public Response()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    id = _input.ReadIntZ();
                    break;
                case 2:
                    header = _input.ReadBytes();
                    break;
                case 3:
                    body = _input.ReadBytes();
                    break;
                case 4:
                    // Key 4 holds a nested RpcError message.
                    error = (RpcError)_input.ReadObject(typeof(RpcError));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (id != 0)
            {
                _output.WriteZ(1, id);
            }

            if (header != null && header.Length > 0)
            {
                _output.Write(2, header);
            }

            if (body != null && body.Length > 0)
            {
                _output.Write(3, body);
            }

            if (error != null)
            {
                // The error is written only when it is present, under key 4.
                _output.Write(4, error, true);
            }

        }
    }


}
