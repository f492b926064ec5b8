/*
 * Carries the client version string under key 1; an empty version is not written and a missing key
 * reads back as empty.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.cms
{
    public class RequestHeader : ProtoItem
    {

        [DefaultValue("")]
        public string clientVersion = "";
        public RequestHeader()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // Any other key falls to the default branch and is skipped, so unknown keys
                    // are ignored.
                    clientVersion = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(clientVersion))
            {
                _output.Write(1, clientVersion);
            }

        }
    }


}
