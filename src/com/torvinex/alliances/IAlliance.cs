using System.Collections.Generic;
using com.torvinex.alliances.model;

namespace com.torvinex.alliances
{
    /// <summary>
    /// An alliance (a crew) as the alliance commands fill it from the server's answers.
    /// </summary>
    public interface IAlliance
    {
        string Id { get; }
        AllianceType Type { get; }
        AllianceInfoTO Info { get; }

        void Load(AllianceTO alliance);
        void LoadMembers(AllianceMembershipTO[] members);

        IEnumerable<IAllianceMember> GetMembers();
        void AddMember(IAllianceMember member);
        void RemoveMember(string clide);
    }
}
