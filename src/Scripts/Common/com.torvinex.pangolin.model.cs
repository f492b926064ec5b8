using com.torvinex.pangolin.config;

namespace com.torvinex.pangolin.model
{
    public enum EventStateType
    {
        /// <summary>
        /// Implicit values 0 to 3; Inactive is the default, and inserting a member renumbers the
        /// ones after it.
        /// </summary>
        Inactive,
        Starting,
        Active,
        Finished
    }

    public interface IRewardCounter
    {
        /// <summary>
        /// How many of the stated reward do we provide?
        /// </summary>
        /// <param name="reward"></param>
        /// <returns>The number of rewards</returns>
        int         GetNumRewards               (Reward reward);
    }

    /// <summary>
    /// Different kind of leaderboard types
    /// </summary>
    public enum LeaderboardType
    {
        Global,
    }

    public enum Platform
    {
        NA = 0,
        IOS = 1,
        ANDROID = 2,
        WEB = 3,
        WINDOWS_PHONE = 4,
        /// <summary>
        /// UNUSED5 and UNUSED6 hold 5 and 6, so a new platform takes 7 or above.
        /// </summary>
        UNUSED5 = 5,
        UNUSED6 = 6
    }

    public enum StoreType
    {
        Unknown = 0,
        GooglePlay = 1,
        AppStore = 2
    }
}
