/*
 * Carries one membership over the wire: alliance id, role and player. Write leaves out fields at
 * their defaults (empty id, MEMBER, no player), and ReadKey leaves absent fields at those same
 * initial values, so defaults survive a round trip.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.alliances.model
{
    public class AllianceMembershipTO : ProtoItem
    {

        [DefaultValue("")]
        public string allianceId = "";
        [DefaultValue(AllianceRole.MEMBER)]
        public AllianceRole role = AllianceRole.MEMBER;
        [DefaultValue(null)]
        public AlliancePlayerTO player;
        public AllianceMembershipTO()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    allianceId = _input.ReadString();
                    break;
                case 2:
                    // Any number read becomes an AllianceRole by cast; only 0 and 1 have names.
                    role = (AllianceRole)_input.ReadUint();
                    break;
                case 3:
                    // player stays null when key 3 is absent, a case AllianceMember.PopulateFromTO
                    // allows for.
                    player = (AlliancePlayerTO)_input.ReadObject(typeof(AlliancePlayerTO));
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

            if (role != AllianceRole.MEMBER)
            {
                _output.Write(2, (UInt32)role);
            }

            if (player != null)
            {
                _output.Write(3, player, true);
            }

        }
    }


}
