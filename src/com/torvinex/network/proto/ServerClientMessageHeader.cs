/*
 * Gateway header on each incoming frame, parsed by NetworkConnection into every NetworkResponse:
 * the gateway's status, a timestamp, a token id and, when sent, newer version details. Fields keep
 * their initial values unless their key arrives, and Write leaves out any field still at that
 * value.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.network.proto
{
    public class ServerClientMessageHeader : ProtoItem
    {

        [DefaultValue(GatewayStatus.UNKNOWN)]
        public GatewayStatus status = GatewayStatus.UNKNOWN;
        [DefaultValue(0L)]
        public Int64 timestamp;
        [DefaultValue("")]
        public string tokenid = "";
        [DefaultValue(null)]
        public VersionInfoTO newversion;
        public ServerClientMessageHeader()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // Read as an unsigned number and cast, so a number with no name stays as an
                    // unnamed GatewayStatus value.
                    status = (GatewayStatus)_input.ReadUint();
                    break;
                case 2:
                    // Read with ReadLongZ to match WriteZ below.
                    timestamp = _input.ReadLongZ();
                    break;
                case 3:
                    tokenid = _input.ReadString();
                    break;
                case 4:
                    // Stays null when key 4 is absent.
                    newversion = (VersionInfoTO)_input.ReadObject(typeof(VersionInfoTO));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (status != GatewayStatus.UNKNOWN)
            {
                _output.Write(1, (UInt32)status);
            }

            if (timestamp != 0)
            {
                _output.WriteZ(2, timestamp);
            }

            if (!string.IsNullOrEmpty(tokenid))
            {
                _output.Write(3, tokenid);
            }

            if (newversion != null)
            {
                _output.Write(4, newversion, true);
            }

        }
    }


}
