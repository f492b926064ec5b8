/*
 * Carries an alliance's members as an array under key 1; it starts empty, so a missing key gives
 * an empty array, and its AllianceMembershipTO array matches what IAlliance.LoadMembers takes.
 */
using raksha;




namespace com.torvinex.alliances.rpc
{
    public class GetAllianceMembersResponse : ProtoItem
    {

        public com.torvinex.alliances.model.AllianceMembershipTO[] members = new com.torvinex.alliances.model.AllianceMembershipTO[] {};
        public GetAllianceMembersResponse()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    {
                        members = (com.torvinex.alliances.model.AllianceMembershipTO[])_input.ReadObjects(typeof(com.torvinex.alliances.model.AllianceMembershipTO));
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (members != null)
            {
                // Only a null array is skipped here; an empty one is still passed to Write.
                _output.Write(1, members);
            }

        }
    }


}
