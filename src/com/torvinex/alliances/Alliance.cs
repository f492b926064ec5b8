/*
 * Holds an alliance's id, type, info and members, which are loaded from and saved to transfer
 * objects. Load keeps the current Info when the incoming info is null. Save hands out the same
 * Info object. AddMember keeps at most one member per Clide, while LoadMembers replaces the whole
 * list as given.
 */
using System.Collections.Generic;
using com.torvinex.alliances.model;

namespace com.torvinex.alliances
{
    public class Alliance : IAlliance
    {
        public readonly List<IAllianceMember> Members = new List<IAllianceMember>();

        public Alliance()
        {
            // Info starts as an empty object, so it is never null even after a Load without info.
            Info = new AllianceInfoTO();
        }

        public string Id { get; private set; }
        public AllianceType Type { get; set; }
        public AllianceInfoTO Info { get; set; }

        public void Load(AllianceTO alliance)
        {
            Id = alliance.id;
            Type = alliance.type;
            if (alliance.info != null)
            {
                Info = alliance.info;
            }
        }

        public AllianceTO Save()
        {
            return new AllianceTO
            {
                id = Id,
                type = Type,
                info = Info
            };
        }

        public void LoadMembers(AllianceMembershipTO[] members)
        {
            Members.Clear();
            foreach (var membership in members)
            {
                var member = new AllianceMember();
                member.PopulateFromTO(membership);
                Members.Add(member);
            }
        }

        public IEnumerable<IAllianceMember> GetMembers()
        {
            // The live list is returned, so later adds and removes show through it.
            return Members;
        }

        public void AddMember(IAllianceMember member)
        {
            // Removing by Clide first means adding a member again replaces the old entry.
            RemoveMember(member.Clide);
            Members.Add(member);
        }

        public void RemoveMember(string clide)
        {
            Members.RemoveAll(m => m.Clide == clide);
        }
    }
}
