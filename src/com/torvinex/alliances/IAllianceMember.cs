using com.torvinex.alliances.model;

namespace com.torvinex.alliances
{
    /// <summary>
    /// A player's membership of an alliance.
    /// </summary>
    public interface IAllianceMember
    {
        string AllianceId { get; set; }
        string Clide { get; set; }
        string Name { get; set; }
        AllianceRole Role { get; }

        void PopulateFromTO(AllianceMembershipTO membership);
    }
}
