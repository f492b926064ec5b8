/*
 * Alliance type numbers on the wire; UNKNOWN, 0, is omitted when written.
 */
namespace com.torvinex.alliances.model
{
    public enum AllianceType
    {
        UNKNOWN = 0,
        OPEN = 1
    }
}
