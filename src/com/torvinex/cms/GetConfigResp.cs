/*
 * Carries the server's ConfigInfo and the config's bytes. data starts as an empty array, so
 * GetConfigCommand can test data.Length without a null check when key 2 is missing; it builds a
 * loader only for non-empty data with a differing version.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.cms
{
    public class GetConfigResp : ProtoItem
    {

        [DefaultValue(null)]
        public ConfigInfo server;
        public byte[] data = new byte[] {};
        public GetConfigResp()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    server = (ConfigInfo)_input.ReadObject(typeof(ConfigInfo));
                    break;
                case 2:
                    data = _input.ReadBytes();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (server != null)
            {
                _output.Write(1, server, true);
            }

            // An empty array is not written, matching the empty default a reader starts from.
            if (data != null && data.Length > 0)
            {
                _output.Write(2, data);
            }

        }
    }


}
