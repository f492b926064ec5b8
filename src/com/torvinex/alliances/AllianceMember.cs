/*
 * Holds one player's alliance membership, copied from a server AllianceMembershipTO by
 * PopulateFromTO, the only place the role can be set.
 */
using com.torvinex.alliances.model;

namespace com.torvinex.alliances
{
    public class AllianceMember : IAllianceMember
    {
        public string AllianceId { get; set; }
        public string Clide { get; set; }
        public string Name { get; set; }
        public AllianceRole Role { get; private set; }

        public void PopulateFromTO(AllianceMembershipTO membership)
        {
            AllianceId = membership.allianceId;
            Role = membership.role;
            // With no player in the TO, Clide and Name keep their earlier values.
            if (membership.player != null)
            {
                Clide = membership.player.clide;
                Name = membership.player.name;
            }
        }
    }
}
