/*
 * Structs that carry alliance results as event payloads, plus a delegate that reports a failed
 * alliance command by error code and message.
 */
using com.torvinex.alliances;

namespace com.torvinex.pangolin.alliances.events
{
    public struct AllianceCreated   { public IAlliance alliance; public IAllianceMember allianceMember; }
    public struct AllianceJoined    { public IAlliance alliance; }
    /// <summary>
    /// Like AllianceCreated, AllianceLeft carries the member as well as the alliance, while
    /// AllianceJoined carries only the alliance.
    /// </summary>
    public struct AllianceLeft      { public IAlliance alliance; public IAllianceMember allianceMember; }

    public struct GotMyAlliance     { public IAlliance alliance; }

    public struct GetAllianceResult           { public IAlliance alliance; }
    public struct GetAllianceMembershipResult { public IAllianceMember allianceMember; }

    public delegate void AllianceCommandError(int errorCode, string errorMessage);
}
