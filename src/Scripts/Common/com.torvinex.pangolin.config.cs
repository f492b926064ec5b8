/*
 * Enumerations used by game configuration, covering spawning, buffs, chests, difficulty, drones,
 * pickups, launching and targeting, liveries, notifications, missions, resources, stats, UI
 * states, upgrades, video events, weapons and word sanitization. Several enums give one value two
 * or more names. Such aliases compare equal, Enum.Parse accepts either name, and only one of them
 * can be a case label in a switch. A member with no explicit value is the previous member plus
 * one, so an alias restarts the count from its value. An enum with no member at 0 still defaults
 * to 0 when a field is left unset.
 */
namespace com.torvinex.pangolin.config
{
    /// <summary>
    /// OutsideLanes is another name for StandardLanes (0), and counting goes on from it, so
    /// RightSideLanes is 1, BottomLanes 2 and LeftSideLanes 3.
    /// </summary>
    public enum AISpawnMode
    {
        StandardLanes,
        OutsideLanes = StandardLanes,
        RightSideLanes,
        BottomLanes,
        LeftSideLanes
    }

    /// <summary>
    /// TimeBased is an alias for Timed (0), so a switch may list only one of them.
    /// </summary>
    public enum BuffLifetimeType
    {
        Timed = 0,
        TimeBased = Timed,
        Permanent = 1,
        SingleUse = 2
    }

    /// <summary>
    /// All is 0, so an unset ChestType field reads as All and not as a gacha type.
    /// </summary>
    public enum ChestType
    {
        All = 0,
        Gacha_Any = 1,
        Gacha_Box = 2
    }

    /// <summary>
    /// TimeScaling and Scaling are both 0, so a test for Scaling also matches a value set as
    /// TimeScaling.
    /// </summary>
    public enum DifficultyType
    {
        Scaling = 0,
        TimeScaling = Scaling,
        Fixed = 1
    }

    public enum DronePlacementType
    {
        Linear = 0,
        Orbit = 1
    }

    /// <summary>
    /// EqualTo is 0, so an unset field of this type selects the equality test.
    /// </summary>
    public enum EqualityType
    {
        EqualTo = 0,
        LessThan = 1,
        GreaterThan = 2,
        LessThanOrEqual = 3,
        GreaterThanOrEqual = 4,
        NotEqual = 5
    }

    /// <summary>
    /// The only member, Sequence, is 1, so an unset field holds 0, which has no name.
    /// </summary>
    public enum EventMissionType
    {
        Sequence = 1
    }

	/// <summary>
	/// None is 2, not 0, so an unset field reads as NormalVehicle.
	/// </summary>
	public enum EventPrefabOverrideType
	{
		NormalVehicle		        = 0,
		BigVehicle		            = 1,
		None						= 2
	}

    public enum ForeshadowType
    {
        Screen = 0,
        World = 1
    }

    /// <summary>
    /// Lateral is declared after Vertical, but it equals Horizontal (0), not 2.
    /// </summary>
    public enum HandlingDirection
    {
        Horizontal = 0,
        Vertical = 1,
        Lateral = Horizontal
    }

    public enum HandlingType
    {
        Fixed = 0,
        Input = 1
    }

    public enum HealthType
    {
        Scaling = 0,
        DPSMultiplier = 1,
        Fixed = 2
    }

    public enum HorizontalPickupMotionType
    {
        Physics = 0,
        Fixed = 1,
        Curve = 2
    }

    public enum LaunchType
    {
        Fixed = 0,
        Enemy = 1,
        Random = 2,
        Input = 3,
        Wave =4
    }

    /// <summary>
    /// Default and None are both 0. TwoTone1 to 5 are 2 to 6 and ThreeTone1 to 5 are 7 to 11, so
    /// TwoToneN is N + 1 and ThreeToneN is N + 6, e.g. ThreeTone4 is 10.
    /// </summary>
    public enum LiverySlot
    {
        None = 0,
        Default = None,
        Plain = 1,

        TwoTone1 = 2,
        TwoTone2 = 3,
        TwoTone3 = 4,
        TwoTone4 = 5,
        TwoTone5 = 6,

        ThreeTone1 = 7,
        ThreeTone2 = 8,
        ThreeTone3 = 9,
        ThreeTone4 = 10,
        ThreeTone5 = 11
    }

    public enum LocalNotificationType
    {
        Unknown = 0,
        Constant = 1,
        KeyRecharge = 2,
        JobRecharge = 3,
        ShopItemExpiry = 4
    }

    /// <summary>
    /// Legacy takes 0, so a category that is never set reads as Legacy.
    /// </summary>
    public enum MissionCategoryType
    {
        Legacy = 0,

		Tutorial = 1,
		Daily = 2,
		Event = 3
    }

    /// <summary>
    /// NA, Empty and None are all 0. Tags sit in numbered bands: health 1-2, active pickups 20-22,
    /// drone count 23-25 (23 plus the number of drones), transformations 50-60, zones 100-102 and
    /// lanes 150-154.
    /// </summary>
    public enum MissionTagType
    {
        NA = 0,
        Empty = NA,
        None = NA,

        LowHealth = 1,
        HighHealth = 2,

        UsingBoost = 20,
        UsingMagnet = 21,
        UsingDoubleFire = 22,

        NoDroneActive = 23,
        OneDroneActive = 24,
        TwoDroneActive = 25,

        /// <summary>
        /// The bare InTransformation is 50, and the numbered tags follow as 50 + NN, e.g.
        /// InTransformation07 is 57.
        /// </summary>
        InTransformation = 50,
        InTransformation01 = 51,
        InTransformation02 = 52,
        InTransformation03 = 53,
        InTransformation04 = 54,
        InTransformation05 = 55,
        InTransformation06 = 56,
        InTransformation07 = 57,
        InTransformation08 = 58,
        InTransformation09 = 59,
        InTransformation10 = 60,

        InDesertZone = 100,
        InSuburbsZone = 101,
        InHighwayZone = 102,

        /// <summary>
        /// InLaneNN is 149 + NN, e.g. InLane03 is 152.
        /// </summary>
        InLane01 = 150,
        InLane02 = 151,
        InLane03 = 152,
        InLane04 = 153,
        InLane05 = 154
    }

    public enum ObstacleSpawnType
    {
        FixedPosition = 0,
        PlayerPosition = 1,
        RandomPosition = 2
    }

    /// <summary>
    /// NA and None are both 0. Currencies, level, xp and mission stars use 1 to 7, pickup currency
    /// is 20 and event currency is 30.
    /// </summary>
    public enum ResourceType
    {
        NA = 0,
        None = NA,
        PremiumCurrency = 1,
        SoftCurrency1 = 2,
        Level = 3,
        Xp = 4,
        SoftCurrency2 = 5,
        MissionStars = 6,
        MaxSoftCurrency2 = 7,
        PickupCurrency1 = 20,
        EventCurrency1 = 30
    }

    public enum StatAwardType
    {
        Set = 0,
        Add = 1,
    }

    public enum StatScopeType
    {
        Global = 0,
        Race = 1,
        Transformation = 2,
        Session = 3,
        Day = 4,
        Event= 5
    }

    /// <summary>
    /// Values are explicit and don't follow declaration order: VehiclesDodged is 38 but sits among
    /// the 20s, and 13 and 21 have no name.
    /// </summary>
    public enum StatType
    {
        TotalScore = 0,
        HighScore = 1,
        DistanceTravelled = 2,
        VehiclesDestroyed = 3,
        ObstaclesDestroyed = 4,
        PickupsCollected = 5,
        DistanceToBoss = 6,
        ShotsFired = 7,
        ShotsHit = 8,
        DistanceToTransformation = 9,
        GamesPlayed = 10,
        RivalsKilled = 11,
        Transformations = 12,
        BossesKilled = 14,
        TimesDied = 15,
        TimeRacing = 16,
        Continues = 17,
        Sessions = 18,
        Level = 19,
        VehiclesCollided = 20,
        DroneUses = 22,
        RocketsDodged = 23,
        RoadBlocksDodged = 24,
        VehiclesDodged = 38,
        LeaguePromotions = 25,
        PickupTransformation = 26,
        PickupSpeedBoost = 27,
        PickupScoreMultiplier = 28,
        HighScoresBeaten = 29,
        VideoPromptsSeen = 30,
        VideoAdsWatched = 31,
        LeagueBossesKilled = 32,
        InterstitialsWatched = 33,
        MissionsCompleted = 34,
        MissionsRewarded = 35,
        NameChanges = 36,
        MissionsPendingResolution = 37,
        EventsActive = 39,
        EventsStarting	= 40,
        EventsEnding = 41,

        // collected
        SoftCurrency1Earned = 100,
        SoftCurrency2Earned = 101,
        PremiumCurrencyEarned = 102,
        XPEarned = 103,

        // current level
        SoftCurrency1Amount = 110,
        SoftCurrency2Amount = 111,
        SoftCurrency2MaxAmount = 112,
        PremiumCurrencyAmount = 113,
        EventCurrency1Amount = 114,
        PickupCurrency1Amount = 115,

        // amount spent
        SoftCurrency1Spent = 120,
        SoftCurrency2Spent = 121,
        PremiumCurrencySpent = 122,

        SoftCurrency2Generated = 130,

        DronesUnlocked = 150,
        TransformationsUnlocked = 151,
        VehiclesUnlocked = 152,

        IAPSpend = 153,
        IAPCount = 154,
        MeanIAPSpend = 155,
        IAPBestSpend = 156,
        MaxDistanceTravelled_donotuse = 157,
        MaxVehiclesDestroyed_dontuse = 158,
        DronesStars = 159,

        /// <summary>
        /// IapBundle1 to 5 are 160 to 164, 6 to 15 are 173 to 182 and 16 to 20 are 190 to 194, so
        /// no single offset turns a bundle number into its value.
        /// </summary>
        IapBundle1 = 160,
        IapBundle2 = 161,
        IapBundle3 = 162,
        IapBundle4 = 163,
        IapBundle5 = 164,
        /// <summary>
        /// These aliases share values with IapBundle1 (160) and IapBundle5 (164), so a stat read
        /// under either name is the same stat.
        /// </summary>
        IapBundle1Count = IapBundle1,
        IapBundle5Count = IapBundle5,

        /// <summary>
        /// The four client version parts take the consecutive values 165 to 168.
        /// </summary>
        ClientVersionMajor = 165,
        ClientVersionMinor = 166,
        ClientVersionBugfix = 167,
        ClientVersionBuild = 168,

        SoftCurrency1Bought = 169,
        SoftCurrency2Bought = 170,
        PremiumCurrencyBought = 171,
        EventCurrency1Bought = 172,

        IapBundle6 = 173,
        IapBundle7 = 174,
        IapBundle8 = 175,
        IapBundle9 = 176,
        IapBundle10 = 177,

        IapBundle11 = 178,
        IapBundle12 = 179,
        IapBundle13 = 180,
        IapBundle14 = 181,
        IapBundle15 = 182,
        /// <summary>
        /// IapBundle1StackSize equals IapBundle6 (173) and IapBundle10StackSize equals IapBundle15
        /// (182), so these names read the same stats as those bundles.
        /// </summary>
        IapBundle1StackSize = IapBundle6,
        IapBundle10StackSize = IapBundle15,

        MaxDistanceTravelled_alsodontuse = 183,
        MaxVehiclesDestroyed_alsodontuse = 184,

        AppleMusicSub = 185,
        AppleMusicGiftClaimed = 186,

        IsIosPlatform = 187,

        MaxDistanceTravelled = 188,
        MaxVehiclesDestroyed = 189,

        IapBundle16 = 190,
        IapBundle17 = 191,
        IapBundle18 = 192,
        IapBundle19 = 193,
        IapBundle20 = 194,

        /// <summary>
        /// Each spend window takes three consecutive values in the order count, mean, total: 1 day
        /// 195-197, 3 days 198-200, 7 days 201-203 and 14 days 204-206.
        /// </summary>
        IapSpend1DayCount = 195,
        IapSpend1DayMean = 196,
        IapSpend1DayTotal = 197,

        IapSpend3DayCount = 198,
        IapSpend3DayMean = 199,
        IapSpend3DayTotal = 200,

        IapSpend7DayCount = 201,
        IapSpend7DayMean = 202,
        IapSpend7DayTotal = 203,

        IapSpend14DayCount = 204,
        IapSpend14DayMean = 205,
        IapSpend14DayTotal = 206,

		/// <summary>
		/// None is 1000, far above the highest other stat value, 206.
		/// </summary>
		None = 1000
    }

    public enum TargetType
    {
        Fixed = 0,
        Input = 1,
        HomingNearest = 2,
        HomingFurthest = 3,
        HomingRandom = 4,
        Random = 5
    }

    /// <summary>
    /// Undefined and None are both 0, and MainMenu through BasicDialog run from 1 to 12 in order.
    /// </summary>
    public enum UIStates
    {
		None        =  0,
		Undefined = None,
        MainMenu    =  1,
        Garage      =  2,
        Drones      =  3,
        Pickups     =  4,
        Shop        =  5,
        Missions    =  6,
        Leagues     =  7,
        Options     =  8,
        NameChange  =  9,
        Tutorial    = 10,
        LevelUp     = 11,
        BasicDialog = 12
    }

    public enum UpgradeCategoryType
    {
        NA = 0,
        Vehicles = 1,
        Drones = 2,
        Pickups = 3
    }

    /// <summary>
    /// Slots fall into bands: main weapons 0-1, Buff 2, Armor 3, side weapons 4-6, pickups 7-21,
    /// transformations 30-38 and None at 1000. SideWeaponN is N + 3, PickupN is N + 6 (Pickup15 is
    /// 21) and TransformationN is N + 29 (Transformation9 is 38).
    /// </summary>
    public enum UpgradeType
    {
        MainWeapon1 = 0,

        MainWeapon2 = 1,

        Buff = 2,

        Armor = 3,

        SideWeapon1 = 4,

        SideWeapon2 = 5,

        SideWeapon3 = 6,

        Pickup1 = 7,

        Pickup2 = 8,

        Pickup3 = 9,

        Pickup4 = 10,

        Pickup5 = 11,

        Pickup6 = 12,

        Pickup7 = 13,

        Pickup8 = 14,

        Pickup9 = 15,

        Pickup10 = 16,

        Pickup11 = 17,

        Pickup12 = 18,

        Pickup13 = 19,

        Pickup14 = 20,

        Pickup15 = 21,

        Transformation1 = 30,

        Transformation2 = 31,

        Transformation3 = 32,

        Transformation4 = 33,

        Transformation5 = 34,

        Transformation6 = 35,

        Transformation7 = 36,

        Transformation8 = 37,

        Transformation9 = 38,

        /// <summary>
        /// Same number as StatType.None, but the two are separate enum types, so comparing them
        /// needs a cast.
        /// </summary>
        None = 1000
    }

    public enum VerticalPickupMotionType
    {
        Physics = 0,
        Relative = 1,
        Fixed = 2
    }

    /// <summary>
    /// Special is another name for AfterFirstRace (0).
    /// </summary>
    public enum VideoEventType
    {
        AfterFirstRace = 0,
        Special = AfterFirstRace,
        OnMainMenu = 1,
        OnRaceResults = 2,
        Interstitial = 3
    }

    /// <summary>
    /// The values start at 1, so an unset WeaponType field is 0 and matches neither member.
    /// </summary>
    public enum WeaponType
    {
        Projectile = 1,
        Laser = 2
    }

    /// <summary>
    /// Picks where in a word a match counts: anywhere, at its start, at its end, or only as the
    /// whole word.
    /// </summary>
    public enum WordSanitizationMode
    {
        Anywhere = 0,
        StartOfWordOnly = 1,
        EndOfWordOnly = 2,
        WholeWordOnly = 3
    }
}
