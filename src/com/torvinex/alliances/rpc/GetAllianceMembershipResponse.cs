/*
 * Carries one AllianceMembershipTO under key 1; member stays null when the key is absent, and
 * Write leaves it out when null.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.alliances.rpc
{
    public class GetAllianceMembershipResponse : ProtoItem
    {

        [DefaultValue(null)]
        public com.torvinex.alliances.model.AllianceMembershipTO member;
        public GetAllianceMembershipResponse()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // The membership's role and player come with it, read as one nested object.
                    member = (com.torvinex.alliances.model.AllianceMembershipTO)_input.ReadObject(typeof(com.torvinex.alliances.model.AllianceMembershipTO));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // A null member thus round-trips as an empty message.
            if (member != null)
            {
                _output.Write(1, member, true);
            }

        }
    }


}
