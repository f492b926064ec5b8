/*
 * Result codes and RPC type numbers for pangolin commands, covering reward consumption, purchase
 * start and consumption, and event start outcomes.
 */
namespace com.torvinex.pangolin.commands
{
    /// <summary>
    /// Unknown is 0, so a field of this type that is never set reads as Unknown.
    /// </summary>
    public enum ConsumeRewardResultStatus
    {
        Unknown = 0,
        Success = 1,
        AlreadyApplied = 2,
        Failed = 3
    }

    public enum PurchaseResult
    {
        Rejected = 0,       // do not consume
        Accepted = 1,       // do consume
        /// <summary>
        /// AlreadyConsumed is 3, so only 0, 1 and 3 have names here, and casting 2 gives an unnamed
        /// value.
        /// </summary>
        AlreadyConsumed = 3
    }

    /// <summary>
    /// Each member has an explicit number, so reordering the members leaves their values unchanged;
    /// 21 has no name.
    /// </summary>
    public enum RpcType
    {
        NA = 0,
        Ping = 1,
        Sync = 2,
        UpdateProfileAudit = 3,
        UpdateLeagueRoom = 4,
        GetLeaguePlayerInfo = 5,
        ConsumeRewards = 6,
        GetLeaderboard = 7,
        StartPurchase = 8,
        ConsumePurchase = 9,
        CompleteRestoreAudit = 10,
        StartEventMission = 11,
        CompleteEventMission = 12,
        StartEvent = 13,
        CreateAlliance = 14,
        SearchAlliances = 15,
        GetAlliance = 16,
        GetAllianceMembers = 17,
        JoinAllianceRequest = 18,
        LeaveAlliance = 19,
        GetAllianceMembership = 20,
        AcceptJoinAllianceRequest = 22,
        RejectJoinAllianceRequest = 23,
        CancelJoinAllianceRequest = 24,
        GetAllianceMembershipRequests = 25,
    }

    /// <summary>
    /// As with ConsumeRewardResultStatus, a default of 0 reads as Unknown.
    /// </summary>
    public enum StartEventResult
    {
        Unknown = 0,
        Ok = 1,
        EventNotStarted = 2,
        NonExistentEvent = 3
    }

    public enum StartPurchaseResult
    {
        Unknown = 0,
        Ok = 1,
        ChestNotAvailable = 2
    }
}
