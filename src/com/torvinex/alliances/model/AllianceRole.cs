/*
 * Role numbers as sent on the wire; MEMBER, 0, is the default.
 */
namespace com.torvinex.alliances.model
{
    public enum AllianceRole
    {
        MEMBER = 0,
        LEADER = 1
    }
}
