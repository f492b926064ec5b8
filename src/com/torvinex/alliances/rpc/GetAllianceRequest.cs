/*
 * Asks for one alliance by id under key 1; an empty id is not written and a missing key reads back
 * as an empty string, so the two look the same on the wire.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.alliances.rpc
{
    public class GetAllianceRequest : ProtoItem
    {

        [DefaultValue("")]
        public string allianceId = "";
        public GetAllianceRequest()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    allianceId = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(allianceId))
            {
                _output.Write(1, allianceId);
            }

        }
    }


}
