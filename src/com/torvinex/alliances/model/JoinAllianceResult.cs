/*
 * Join outcome numbers; Unknown, 0, is left out by JoinAllianceResponse.Write.
 */
namespace com.torvinex.alliances.model
{
    public enum JoinAllianceResult
    {
        Unknown = 0,
        JoinAllianceSuccessful = 1
    }
}
