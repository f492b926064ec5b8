/*
 * Carries a join's outcome under key 1 and the resulting membership under key 2. Unknown, 0, is
 * not written, so a missing key 1 reads back as Unknown; membership stays null when key 2 is
 * absent.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.alliances.rpc
{
    public class JoinAllianceResponse : ProtoItem
    {

        [DefaultValue(com.torvinex.alliances.model.JoinAllianceResult.Unknown)]
        public com.torvinex.alliances.model.JoinAllianceResult result = com.torvinex.alliances.model.JoinAllianceResult.Unknown;
        [DefaultValue(null)]
        public com.torvinex.alliances.model.AllianceMembershipTO membership;
        public JoinAllianceResponse()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // Any number becomes a JoinAllianceResult by cast; only 0 and 1 are named, so
                    // 1 gives JoinAllianceSuccessful.
                    result = (com.torvinex.alliances.model.JoinAllianceResult)_input.ReadUint();
                    break;
                case 2:
                    // This TO can be copied into an AllianceMember through PopulateFromTO.
                    membership = (com.torvinex.alliances.model.AllianceMembershipTO)_input.ReadObject(typeof(com.torvinex.alliances.model.AllianceMembershipTO));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (result != com.torvinex.alliances.model.JoinAllianceResult.Unknown)
            {
                _output.Write(1, (UInt32)result);
            }

            if (membership != null)
            {
                _output.Write(2, membership, true);
            }

        }
    }


}
