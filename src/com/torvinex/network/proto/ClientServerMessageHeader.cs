/*
 * Gateway header the game puts on each outgoing frame, naming the service the payload is for.
 * ReadKey fills service from key 1 and skips any other key.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.network.proto
{
    public class ClientServerMessageHeader : ProtoItem
    {

        [DefaultValue("")]
        public string service = "";
        public ClientServerMessageHeader()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    service = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // An empty service is left out, so it reads back as the empty initial value.
            if (!string.IsNullOrEmpty(service))
            {
                _output.Write(1, service);
            }

        }
    }


}
