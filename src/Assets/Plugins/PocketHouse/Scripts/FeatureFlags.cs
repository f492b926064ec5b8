/// <summary>
/// Static class for checking feature flags for disabling a
/// feature on production but having it visible on our different environments
/// </summary>
public static class FeatureFlags
{
    /// <summary>
    /// Ids looked up in the game config's feature flag database; AnimatedLeaderboard passes its id
    /// as an inline literal instead.
    /// </summary>
    private const string TransformationsFlag = "feature-transformations";
    private const string BossesFlag = "feature-bosses";
    private const string RivalsFlag = "feature-rivals";
    private const string VideoAdsFlag = "feature-videoads";
    private const string RandomLoadingScreensFlag = "feature-randomloadingscreens";
    private const string RecoveryCodeFlag = "feature-recoverycodes";
    private const string LiveEventsFlag = "feature-live-events";
    private const string FuelSoftCapFlag = "feature-fuelsoftcap";
    private const string TopLeaderboardFlag = "feature-topleaderboard";
    private const string MonotonicClockFlag = "feature-monotonic-clock";

    /// <summary>
    /// Each property calls CheckFlag on every read with no caching, so a newly loaded config is
    /// seen on the next read.
    /// </summary>
    public static bool Transformations
    {
        get
        {
            return CheckFlag(TransformationsFlag);
        }
    }

    public static bool Bosses
    {
        get
        {
            return CheckFlag(BossesFlag);
        }
    }
    public static bool Rivals
    {
        get
        {
            return CheckFlag(RivalsFlag);
        }
    }

    public static bool VideoAds
    {
        get
        {
            return CheckFlag(VideoAdsFlag);
        }
    }
    public static bool RandomLoadingScreens
    {
        get
        {
            return CheckFlag(RandomLoadingScreensFlag);
        }
    }
    public static bool AnimatedLeaderboard
    {
        get
        {
            return CheckFlag("feature-animated-leaderboard");
        }
    }
    public static bool RecoveryCodes
    {
        get
        {
            return CheckFlag(RecoveryCodeFlag);
        }
    }
    public static bool LiveEvents
    {
        get
        {
            return CheckFlag(LiveEventsFlag);
        }
    }
    public static bool FuelSoftCap
    {
        get
        {
            return CheckFlag(FuelSoftCapFlag);
        }
    }
    public static bool TopLeaderboard
    {
        get
        {
            return CheckFlag(TopLeaderboardFlag);
        }
    }
    public static bool MonotonicClock
    {
        get
        {
            return CheckFlag(MonotonicClockFlag);
        }
    }

    /**
	 * Check the feature flag in the game config, false when it is not found
	 */
    public static bool CheckFlag(string flagId)
    {
        // With no config handler the flag reads as disabled rather than throwing.
        if (GameConfigHandler.Instance == null)
        {
            return false;
        }

        com.torvinex.pangolin.config.FeatureFlag config = GameConfigHandler.Instance.Data.GetFeatureFlagDatabaseById(flagId);

        // An id missing from the config, including a mistyped one, reads as disabled, so a flag
        // stays off until the config lists it as enabled.
        if (config == null)
        {
            return false;
        }
        return config.enabled;
    }
}
