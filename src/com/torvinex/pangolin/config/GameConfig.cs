/*
 * Holds the whole loaded configuration: three version strings, eight nested single-object sections
 * and many template arrays, each bound to a fixed numeric key from 1 to 47. ReadKey assigns
 * whichever field matches an incoming key and skips unknown ones, while Write emits the same keys
 * in ascending order, leaving out empty strings and null references. The Get...ById methods each
 * search one array with System.Array.Find and return the first element whose id equals the
 * argument, or null. GlobalConfig resolves its stored ids through these lookups, so those
 * references stay null until the arrays hold data.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    /// <summary>
    /// Also declares VersionedRakshaItem; GetVersion below returns the key-1 version string.
    /// </summary>
    public class GameConfig : RakshaItem, VersionedRakshaItem
    {


        /// <summary>
        /// Empty until key 1 is read; Write leaves it out when empty, so an empty version and a
        /// missing one are indistinguishable after a round trip.
        /// </summary>
        [DefaultValue("")]
        public string version = "";
        /// <summary>
        /// Both client version bounds stay raw strings from keys 2 and 3; this class neither parses
        /// nor compares them, so any ordering between them is left to code that reads them.
        /// </summary>
        [DefaultValue("")]
        public string minimumClientVersion = "";
        [DefaultValue("")]
        public string maximumClientVersion = "";
        /// <summary>
        /// Each nested section starts null and stays null when its key is missing from the input,
        /// so every caller needs a null check; Write also omits a null section, which keeps it null
        /// on the next read.
        /// </summary>
        [DefaultValue(null)]
        public GlobalConfig GlobalConfig;
        [DefaultValue(null)]
        public SystemConfig SystemConfig;
        [DefaultValue(null)]
        public NetworkConfig NetworkConfig;
        [DefaultValue(null)]
        public NameConfig NameConfig;
        [DefaultValue(null)]
        public MusicConfig MusicConfig;
        [DefaultValue(null)]
        public AllianceConfig AllianceConfig;
        [DefaultValue(null)]
        public ShopConfig ShopConfig;
        /// <summary>
        /// The arrays start empty instead of null, so every lookup below can run before any data is
        /// read and simply returns null.
        /// </summary>
        public VehicleTemplate[] PlayerVehicleDatabase = new VehicleTemplate[] {};
        /// <summary>
        /// Keys 11 to 16 all carry VehicleTemplate elements, and only the key decides the pool; for
        /// example a template read under key 13 lands in RivalVehicleDatabase and is found only by
        /// GetRivalVehicleDatabaseById.
        /// </summary>
        public VehicleTemplate[] NpcVehicleDatabase = new VehicleTemplate[] {};
        public VehicleTemplate[] RivalVehicleDatabase = new VehicleTemplate[] {};
        public VehicleTemplate[] BossVehicleDatabase = new VehicleTemplate[] {};
        public VehicleTemplate[] LeagueBossVehicleDatabase = new VehicleTemplate[] {};
        public VehicleTemplate[] TransformationVehicleDatabase = new VehicleTemplate[] {};
        public SkinConfig[] SkinConfigs = new SkinConfig[] {};
        public DroneTemplate[] DroneDatabase = new DroneTemplate[] {};
        public WeaponTemplate[] WeaponDatabase = new WeaponTemplate[] {};
        public ProjectileTemplate[] ProjectileDatabase = new ProjectileTemplate[] {};
        public BuffTemplate[] BuffDatabase = new BuffTemplate[] {};
        /// <summary>
        /// Its elements are matched on an Id member with a capital I, as are ShopItems; the other
        /// arrays are matched on id.
        /// </summary>
        public PlayerBuffTemplate[] PlayerBuffDatabase = new PlayerBuffTemplate[] {};
        public Tag[] TagDatabase = new Tag[] {};
        public ZoneTemplate[] ZoneDatabase = new ZoneTemplate[] {};
        public ObstacleTemplate[] ObstacleDatabase = new ObstacleTemplate[] {};
        public PickupTemplate[] PickupDatabase = new PickupTemplate[] {};
        public LootTableTemplate[] LootTableDatabase = new LootTableTemplate[] {};
        public ChestTemplate[] ChestDatabase = new ChestTemplate[] {};
        /// <summary>
        /// These elements are read through Reward.ReadAndCreate rather than by type alone, and this
        /// class has no ById lookup for them.
        /// </summary>
        public Reward[] ChestTemplateItems = new Reward[] {};
        public ShopItemTemplate[] ShopItems = new ShopItemTemplate[] {};
        public InAppPurchaseSkuTemplate[] InAppPurchaseSkuDatabase = new InAppPurchaseSkuTemplate[] {};
        public InAppPurchaseChestTemplate[] InAppPurchaseChestDatabase = new InAppPurchaseChestTemplate[] {};
        public SubscriptionConfig[] SubscriptionConfigs = new SubscriptionConfig[] {};
        public MissionTemplate[] MissionDatabase = new MissionTemplate[] {};
        public MissionRankTemplate[] MissionRankDatabase = new MissionRankTemplate[] {};
        public EventTemplate[] EventDatabase = new EventTemplate[] {};
        public VideoEventTemplate[] VideoEventDatabase = new VideoEventTemplate[] {};
        public LeagueRoomTemplate[] LeagueRoomDatabase = new LeagueRoomTemplate[] {};
        /// <summary>
        /// This array, TutorialDatabase, LocalNotifications and DeeplinkRewards have no ById lookup
        /// here, so callers work with the arrays themselves.
        /// </summary>
        public PlayerLevelTemplate[] PlayerLevelDatabase = new PlayerLevelTemplate[] {};
        public TutorialTemplate[] TutorialDatabase = new TutorialTemplate[] {};
        public TutorialPhaseTemplate[] TutorialPhaseDatabase = new TutorialPhaseTemplate[] {};
        public OnboardingFlowTemplate[] OnboardingFlowDatabase = new OnboardingFlowTemplate[] {};
        /// <summary>
        /// The only section declared among the arrays; it keeps key 43 between the onboarding flow
        /// array (42) and crew logos (44), and Write emits it in that position.
        /// </summary>
        [DefaultValue(null)]
        public NewsConfig NewsConfig;
        public CrewLogoConfig[] CrewLogos = new CrewLogoConfig[] {};
        public LocalNotificationConfig[] LocalNotifications = new LocalNotificationConfig[] {};
        /// <summary>
        /// A flag id missing from this array makes GetFeatureFlagDatabaseById return null rather
        /// than a disabled flag, so callers must handle null before reading enabled.
        /// </summary>
        public FeatureFlag[] FeatureFlagDatabase = new FeatureFlag[] {};
        public DeeplinkReward[] DeeplinkRewards = new DeeplinkReward[] {};
        /// <summary>
        /// Each lookup scans its one array from index 0 with exact, case-sensitive string equality
        /// and returns the first match, or null when none matches. With ids a, b, a at indexes 0 to
        /// 2, asking for a returns index 0 and the duplicate at index 2 is never reached.
        /// </summary>
        public VehicleTemplate GetPlayerVehicleDatabaseById(string id)
        {
            return System.Array.Find(PlayerVehicleDatabase, t => t.id == id);
        }
        /// <summary>
        /// Searches only NpcVehicleDatabase; an id that exists only among player vehicles gives
        /// null here.
        /// </summary>
        public VehicleTemplate GetNpcVehicleDatabaseById(string id)
        {
            return System.Array.Find(NpcVehicleDatabase, t => t.id == id);
        }
        public VehicleTemplate GetRivalVehicleDatabaseById(string id)
        {
            return System.Array.Find(RivalVehicleDatabase, t => t.id == id);
        }
        public VehicleTemplate GetBossVehicleDatabaseById(string id)
        {
            return System.Array.Find(BossVehicleDatabase, t => t.id == id);
        }
        public VehicleTemplate GetLeagueBossVehicleDatabaseById(string id)
        {
            return System.Array.Find(LeagueBossVehicleDatabase, t => t.id == id);
        }
        public VehicleTemplate GetTransformationVehicleDatabaseById(string id)
        {
            return System.Array.Find(TransformationVehicleDatabase, t => t.id == id);
        }
        /// <summary>
        /// System.Array.Find throws ArgumentNullException when handed a null array, so the non-null
        /// initializers above are what keep lookups from throwing before any data is read;
        /// assigning null to one of these public fields removes that guarantee.
        /// </summary>
        public SkinConfig GetSkinConfigById(string id)
        {
            return System.Array.Find(SkinConfigs, t => t.id == id);
        }
        public DroneTemplate GetDroneDatabaseById(string id)
        {
            return System.Array.Find(DroneDatabase, t => t.id == id);
        }
        /// <summary>
        /// Like every lookup here this is linear in the array length; nothing is indexed, so each
        /// call rescans from the start.
        /// </summary>
        public WeaponTemplate GetWeaponDatabaseById(string id)
        {
            return System.Array.Find(WeaponDatabase, t => t.id == id);
        }
        public ProjectileTemplate GetProjectileDatabaseById(string id)
        {
            return System.Array.Find(ProjectileDatabase, t => t.id == id);
        }
        public BuffTemplate GetBuffDatabaseById(string id)
        {
            return System.Array.Find(BuffDatabase, t => t.id == id);
        }
        /// <summary>
        /// Named after PlayerBuffTemplate rather than the field and compares t.Id; a null argument
        /// matches only an entry whose Id is also null, since string equality treats two nulls as
        /// equal.
        /// </summary>
        public PlayerBuffTemplate GetPlayerBuffTemplateById(string id)
        {
            return System.Array.Find(PlayerBuffDatabase, t => t.Id == id);
        }
        /// <summary>
        /// TagDatabase is also what GlobalConfig's two buff-tag properties search.
        /// </summary>
        public Tag GetTagDatabaseById(string id)
        {
            return System.Array.Find(TagDatabase, t => t.id == id);
        }
        public ZoneTemplate GetZoneDatabaseById(string id)
        {
            return System.Array.Find(ZoneDatabase, t => t.id == id);
        }
        public ObstacleTemplate GetObstacleDatabaseById(string id)
        {
            return System.Array.Find(ObstacleDatabase, t => t.id == id);
        }
        public PickupTemplate GetPickupDatabaseById(string id)
        {
            return System.Array.Find(PickupDatabase, t => t.id == id);
        }
        public LootTableTemplate GetLootTableDatabaseById(string id)
        {
            return System.Array.Find(LootTableDatabase, t => t.id == id);
        }
        /// <summary>
        /// GlobalConfig.ServerAwardedChestConfig resolves its id through this lookup on every read.
        /// </summary>
        public ChestTemplate GetChestDatabaseById(string id)
        {
            return System.Array.Find(ChestDatabase, t => t.id == id);
        }
        /// <summary>
        /// Matches on Id like the player buff lookup and searches ShopItems, whose name lacks the
        /// Database suffix.
        /// </summary>
        public ShopItemTemplate GetShopItemById(string id)
        {
            return System.Array.Find(ShopItems, t => t.Id == id);
        }
        public InAppPurchaseSkuTemplate GetInAppPurchaseSkuDatabaseById(string id)
        {
            return System.Array.Find(InAppPurchaseSkuDatabase, t => t.id == id);
        }
        public InAppPurchaseChestTemplate GetInAppPurchaseChestDatabaseById(string id)
        {
            return System.Array.Find(InAppPurchaseChestDatabase, t => t.id == id);
        }
        public SubscriptionConfig GetSubscriptionConfigById(string id)
        {
            return System.Array.Find(SubscriptionConfigs, t => t.id == id);
        }
        public MissionTemplate GetMissionDatabaseById(string id)
        {
            return System.Array.Find(MissionDatabase, t => t.id == id);
        }
        public MissionRankTemplate GetMissionRankDatabaseById(string id)
        {
            return System.Array.Find(MissionRankDatabase, t => t.id == id);
        }
        public EventTemplate GetEventDatabaseById(string id)
        {
            return System.Array.Find(EventDatabase, t => t.id == id);
        }
        public VideoEventTemplate GetVideoEventDatabaseById(string id)
        {
            return System.Array.Find(VideoEventDatabase, t => t.id == id);
        }
        public LeagueRoomTemplate GetLeagueRoomDatabaseById(string id)
        {
            return System.Array.Find(LeagueRoomDatabase, t => t.id == id);
        }
        public TutorialPhaseTemplate GetTutorialPhaseDatabaseById(string id)
        {
            return System.Array.Find(TutorialPhaseDatabase, t => t.id == id);
        }
        /// <summary>
        /// GlobalConfig.onboardingFlows passes this method as the converter to
        /// System.Array.ConvertAll, so it runs once per stored onboarding id.
        /// </summary>
        public OnboardingFlowTemplate GetOnboardingFlowDatabaseById(string id)
        {
            return System.Array.Find(OnboardingFlowDatabase, t => t.id == id);
        }
        public CrewLogoConfig GetCrewLogoById(string id)
        {
            return System.Array.Find(CrewLogos, t => t.id == id);
        }
        /// <summary>
        /// Returns the stored FeatureFlag object itself, so a caller that changes its enabled field
        /// changes the shared entry in this array.
        /// </summary>
        public FeatureFlag GetFeatureFlagDatabaseById(string id)
        {
            return System.Array.Find(FeatureFlagDatabase, t => t.id == id);
        }
        /// <summary>
        /// Returns the stored version without parsing; before key 1 is read, or when it was never
        /// written, this is the empty string.
        /// </summary>
        public string GetVersion()
        {
            return version;
        }
        /// <summary>
        /// Leaves every field at its declared initializer; ReadKey then overwrites only the keys
        /// that are present.
        /// </summary>
        public GameConfig()
        {
        }

        /// <summary>
        /// Handles one key per call: each case assigns its whole field, so a key seen twice keeps
        /// only its last value, and any key outside 1 to 47 goes to Skip instead of failing the
        /// read.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    version = _input.ReadString();
                    break;
                case 2:
                    minimumClientVersion = _input.ReadString();
                    break;
                case 3:
                    maximumClientVersion = _input.ReadString();
                    break;
                case 4:
                    // ReadObject is given the target type and its result is cast to that same
                    // type; if the two ever disagree, the cast throws InvalidCastException.
                    GlobalConfig = (GlobalConfig)_input.ReadObject(typeof(GlobalConfig));
                    break;
                case 5:
                    SystemConfig = (SystemConfig)_input.ReadObject(typeof(SystemConfig));
                    break;
                case 6:
                    NetworkConfig = (NetworkConfig)_input.ReadObject(typeof(NetworkConfig));
                    break;
                case 7:
                    NameConfig = (NameConfig)_input.ReadObject(typeof(NameConfig));
                    break;
                case 8:
                    MusicConfig = (MusicConfig)_input.ReadObject(typeof(MusicConfig));
                    break;
                case 9:
                    AllianceConfig = (AllianceConfig)_input.ReadObject(typeof(AllianceConfig));
                    break;
                case 10:
                    ShopConfig = (ShopConfig)_input.ReadObject(typeof(ShopConfig));
                    break;
                case 11:
                    {
                        // ReadObjects yields a whole array that replaces the field rather than
                        // adding to it; the cast must match the element type passed to typeof.
                        PlayerVehicleDatabase = (VehicleTemplate[])_input.ReadObjects(typeof(VehicleTemplate));
                        break;
                    }
                case 12:
                    {
                        NpcVehicleDatabase = (VehicleTemplate[])_input.ReadObjects(typeof(VehicleTemplate));
                        break;
                    }
                case 13:
                    {
                        RivalVehicleDatabase = (VehicleTemplate[])_input.ReadObjects(typeof(VehicleTemplate));
                        break;
                    }
                case 14:
                    {
                        BossVehicleDatabase = (VehicleTemplate[])_input.ReadObjects(typeof(VehicleTemplate));
                        break;
                    }
                case 15:
                    {
                        LeagueBossVehicleDatabase = (VehicleTemplate[])_input.ReadObjects(typeof(VehicleTemplate));
                        break;
                    }
                case 16:
                    {
                        // Transformation vehicles use the same VehicleTemplate reader;
                        // GlobalConfig.StartingVehicle searches only the player pool filled by
                        // case 11.
                        TransformationVehicleDatabase = (VehicleTemplate[])_input.ReadObjects(typeof(VehicleTemplate));
                        break;
                    }
                case 17:
                    {
                        SkinConfigs = (SkinConfig[])_input.ReadObjects(typeof(SkinConfig));
                        break;
                    }
                case 18:
                    {
                        DroneDatabase = (DroneTemplate[])_input.ReadObjects(typeof(DroneTemplate));
                        break;
                    }
                case 19:
                    {
                        WeaponDatabase = (WeaponTemplate[])_input.ReadObjects(typeof(WeaponTemplate));
                        break;
                    }
                case 20:
                    {
                        ProjectileDatabase = (ProjectileTemplate[])_input.ReadObjects(typeof(ProjectileTemplate));
                        break;
                    }
                case 21:
                    {
                        BuffDatabase = (BuffTemplate[])_input.ReadObjects(typeof(BuffTemplate));
                        break;
                    }
                case 22:
                    {
                        PlayerBuffDatabase = (PlayerBuffTemplate[])_input.ReadObjects(typeof(PlayerBuffTemplate));
                        break;
                    }
                case 23:
                    {
                        TagDatabase = (Tag[])_input.ReadObjects(typeof(Tag));
                        break;
                    }
                case 24:
                    {
                        ZoneDatabase = (ZoneTemplate[])_input.ReadObjects(typeof(ZoneTemplate));
                        break;
                    }
                case 25:
                    {
                        ObstacleDatabase = (ObstacleTemplate[])_input.ReadObjects(typeof(ObstacleTemplate));
                        break;
                    }
                case 26:
                    {
                        PickupDatabase = (PickupTemplate[])_input.ReadObjects(typeof(PickupTemplate));
                        break;
                    }
                case 27:
                    {
                        LootTableDatabase = (LootTableTemplate[])_input.ReadObjects(typeof(LootTableTemplate));
                        break;
                    }
                case 28:
                    {
                        ChestDatabase = (ChestTemplate[])_input.ReadObjects(typeof(ChestTemplate));
                        break;
                    }
                case 29:
                    {
                        // The second argument hands element creation to Reward.ReadAndCreate; this
                        // is the only key here that does so.
                        ChestTemplateItems = (Reward[])_input.ReadObjects(typeof(Reward), Reward.ReadAndCreate);
                        break;
                    }
                case 30:
                    {
                        ShopItems = (ShopItemTemplate[])_input.ReadObjects(typeof(ShopItemTemplate));
                        break;
                    }
                case 31:
                    {
                        InAppPurchaseSkuDatabase = (InAppPurchaseSkuTemplate[])_input.ReadObjects(typeof(InAppPurchaseSkuTemplate));
                        break;
                    }
                case 32:
                    {
                        InAppPurchaseChestDatabase = (InAppPurchaseChestTemplate[])_input.ReadObjects(typeof(InAppPurchaseChestTemplate));
                        break;
                    }
                case 33:
                    {
                        SubscriptionConfigs = (SubscriptionConfig[])_input.ReadObjects(typeof(SubscriptionConfig));
                        break;
                    }
                case 34:
                    {
                        MissionDatabase = (MissionTemplate[])_input.ReadObjects(typeof(MissionTemplate));
                        break;
                    }
                case 35:
                    {
                        MissionRankDatabase = (MissionRankTemplate[])_input.ReadObjects(typeof(MissionRankTemplate));
                        break;
                    }
                case 36:
                    {
                        EventDatabase = (EventTemplate[])_input.ReadObjects(typeof(EventTemplate));
                        break;
                    }
                case 37:
                    {
                        VideoEventDatabase = (VideoEventTemplate[])_input.ReadObjects(typeof(VideoEventTemplate));
                        break;
                    }
                case 38:
                    {
                        LeagueRoomDatabase = (LeagueRoomTemplate[])_input.ReadObjects(typeof(LeagueRoomTemplate));
                        break;
                    }
                case 39:
                    {
                        // Player levels keep whatever order ReadObjects returns; nothing in this
                        // class reorders or indexes them.
                        PlayerLevelDatabase = (PlayerLevelTemplate[])_input.ReadObjects(typeof(PlayerLevelTemplate));
                        break;
                    }
                case 40:
                    {
                        TutorialDatabase = (TutorialTemplate[])_input.ReadObjects(typeof(TutorialTemplate));
                        break;
                    }
                case 41:
                    {
                        TutorialPhaseDatabase = (TutorialPhaseTemplate[])_input.ReadObjects(typeof(TutorialPhaseTemplate));
                        break;
                    }
                case 42:
                    {
                        OnboardingFlowDatabase = (OnboardingFlowTemplate[])_input.ReadObjects(typeof(OnboardingFlowTemplate));
                        break;
                    }
                case 43:
                    // Key 43 is read with ReadObject like keys 4 to 10, even though it sits among
                    // array keys.
                    NewsConfig = (NewsConfig)_input.ReadObject(typeof(NewsConfig));
                    break;
                case 44:
                    {
                        CrewLogos = (CrewLogoConfig[])_input.ReadObjects(typeof(CrewLogoConfig));
                        break;
                    }
                case 45:
                    {
                        LocalNotifications = (LocalNotificationConfig[])_input.ReadObjects(typeof(LocalNotificationConfig));
                        break;
                    }
                case 46:
                    {
                        // Fills the array searched by GetFeatureFlagDatabaseById, replacing the
                        // empty initial array.
                        FeatureFlagDatabase = (FeatureFlag[])_input.ReadObjects(typeof(FeatureFlag));
                        break;
                    }
                case 47:
                    {
                        DeeplinkRewards = (DeeplinkReward[])_input.ReadObjects(typeof(DeeplinkReward));
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Writes keys in ascending order from 1 to 47, the same numbering ReadKey expects; strings
        /// are omitted when null or empty and sections or arrays only when null, so an empty array
        /// is still written.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(version))
            {
                _output.Write(1, version);
            }

            if (!string.IsNullOrEmpty(minimumClientVersion))
            {
                _output.Write(2, minimumClientVersion);
            }

            if (!string.IsNullOrEmpty(maximumClientVersion))
            {
                _output.Write(3, maximumClientVersion);
            }

            if (GlobalConfig != null)
            {
                // Single sections pass true as a third argument while arrays use the two-argument
                // form; a new section or array should follow the same form as its peers.
                _output.Write(4, GlobalConfig, true);
            }

            if (SystemConfig != null)
            {
                _output.Write(5, SystemConfig, true);
            }

            if (NetworkConfig != null)
            {
                _output.Write(6, NetworkConfig, true);
            }

            if (NameConfig != null)
            {
                _output.Write(7, NameConfig, true);
            }

            if (MusicConfig != null)
            {
                _output.Write(8, MusicConfig, true);
            }

            if (AllianceConfig != null)
            {
                _output.Write(9, AllianceConfig, true);
            }

            if (ShopConfig != null)
            {
                _output.Write(10, ShopConfig, true);
            }

            // Each block below tests one field and writes it under its fixed key; removing a block
            // drops that field from output while ReadKey would still accept it.
            if (PlayerVehicleDatabase != null)
            {
                // A null array is skipped, and the reader then keeps its empty initializer, so
                // null turns into an empty array across a round trip.
                _output.Write(11, PlayerVehicleDatabase);
            }

            if (NpcVehicleDatabase != null)
            {
                _output.Write(12, NpcVehicleDatabase);
            }

            if (RivalVehicleDatabase != null)
            {
                _output.Write(13, RivalVehicleDatabase);
            }

            if (BossVehicleDatabase != null)
            {
                _output.Write(14, BossVehicleDatabase);
            }

            if (LeagueBossVehicleDatabase != null)
            {
                _output.Write(15, LeagueBossVehicleDatabase);
            }

            if (TransformationVehicleDatabase != null)
            {
                _output.Write(16, TransformationVehicleDatabase);
            }

            if (SkinConfigs != null)
            {
                _output.Write(17, SkinConfigs);
            }

            if (DroneDatabase != null)
            {
                _output.Write(18, DroneDatabase);
            }

            if (WeaponDatabase != null)
            {
                _output.Write(19, WeaponDatabase);
            }

            if (ProjectileDatabase != null)
            {
                _output.Write(20, ProjectileDatabase);
            }

            if (BuffDatabase != null)
            {
                _output.Write(21, BuffDatabase);
            }

            if (PlayerBuffDatabase != null)
            {
                _output.Write(22, PlayerBuffDatabase);
            }

            if (TagDatabase != null)
            {
                _output.Write(23, TagDatabase);
            }

            if (ZoneDatabase != null)
            {
                _output.Write(24, ZoneDatabase);
            }

            if (ObstacleDatabase != null)
            {
                _output.Write(25, ObstacleDatabase);
            }

            if (PickupDatabase != null)
            {
                _output.Write(26, PickupDatabase);
            }

            if (LootTableDatabase != null)
            {
                _output.Write(27, LootTableDatabase);
            }

            if (ChestDatabase != null)
            {
                _output.Write(28, ChestDatabase);
            }

            if (ChestTemplateItems != null)
            {
                // Written with the same two-argument call as the other arrays, although reading it
                // back needs Reward.ReadAndCreate.
                _output.Write(29, ChestTemplateItems);
            }

            if (ShopItems != null)
            {
                _output.Write(30, ShopItems);
            }

            if (InAppPurchaseSkuDatabase != null)
            {
                _output.Write(31, InAppPurchaseSkuDatabase);
            }

            if (InAppPurchaseChestDatabase != null)
            {
                _output.Write(32, InAppPurchaseChestDatabase);
            }

            if (SubscriptionConfigs != null)
            {
                _output.Write(33, SubscriptionConfigs);
            }

            if (MissionDatabase != null)
            {
                _output.Write(34, MissionDatabase);
            }

            if (MissionRankDatabase != null)
            {
                _output.Write(35, MissionRankDatabase);
            }

            if (EventDatabase != null)
            {
                _output.Write(36, EventDatabase);
            }

            if (VideoEventDatabase != null)
            {
                _output.Write(37, VideoEventDatabase);
            }

            if (LeagueRoomDatabase != null)
            {
                _output.Write(38, LeagueRoomDatabase);
            }

            if (PlayerLevelDatabase != null)
            {
                _output.Write(39, PlayerLevelDatabase);
            }

            if (TutorialDatabase != null)
            {
                _output.Write(40, TutorialDatabase);
            }

            if (TutorialPhaseDatabase != null)
            {
                _output.Write(41, TutorialPhaseDatabase);
            }

            if (OnboardingFlowDatabase != null)
            {
                _output.Write(42, OnboardingFlowDatabase);
            }

            if (NewsConfig != null)
            {
                // NewsConfig keeps the section form with true even though it is emitted between
                // arrays.
                _output.Write(43, NewsConfig, true);
            }

            if (CrewLogos != null)
            {
                _output.Write(44, CrewLogos);
            }

            if (LocalNotifications != null)
            {
                _output.Write(45, LocalNotifications);
            }

            if (FeatureFlagDatabase != null)
            {
                _output.Write(46, FeatureFlagDatabase);
            }

            if (DeeplinkRewards != null)
            {
                // Key 47 is the highest in use; a new field takes an unused number here and the
                // same number in ReadKey, and reusing an old number would make existing data load
                // into the wrong field.
                _output.Write(47, DeeplinkRewards);
            }

        }
    }


}
