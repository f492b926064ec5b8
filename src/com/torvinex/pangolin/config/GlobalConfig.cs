/*
 * Holds game-wide settings: numeric limits and multipliers, nested constant groups, string lists,
 * and string ids that point into GameConfig's template arrays. ReadKey and Write map the fields to
 * keys 1 to 31, with integers going through ReadIntZ and WriteZ, and Write leaves out values equal
 * to their defaults. The id-backed properties resolve on each access by calling
 * GetDb<GameConfig>() and the matching lookup. They return null whenever the id is empty or not
 * present in the GameConfig that call returns.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class GlobalConfig : RakshaItem
    {


        /// <summary>
        /// Integers default to 0 and Write leaves 0 out, so a 0 and a missing key read back the
        /// same; they travel through ReadIntZ and WriteZ.
        /// </summary>
        [DefaultValue(0)]
        public int RecoveryCodeFieldMaxCharacters;
        /// <summary>
        /// Each _id string is only a key; the property of the same name without _id resolves it,
        /// here against GameConfig's ChestDatabase.
        /// </summary>
        [DefaultValue("")]
        public string ServerAwardedChestConfig_id = "";
        [DefaultValue("")]
        public string TransformationLootTable_id = "";
        [DefaultValue(0)]
        public int SaveVersion;
        [DefaultValue(0)]
        public int MinimumSaveVersion;
        /// <summary>
        /// Resolved only against PlayerVehicleDatabase, so an id present only in another vehicle
        /// pool makes StartingVehicle null.
        /// </summary>
        [DefaultValue("")]
        public string StartingVehicle_id = "";
        [DefaultValue(0)]
        public int KeyRechargeSeconds;
        /// <summary>
        /// InvulnerableBuff_id, ContinueBuff_id and EndLevelInvulnerableBuff_id all resolve against
        /// BuffDatabase, so the same buff id may appear in more than one of them.
        /// </summary>
        [DefaultValue("")]
        public string InvulnerableBuff_id = "";
        [DefaultValue("")]
        public string ContinueBuff_id = "";
        [DefaultValue(null)]
        public TopLeaderboardConstants TopLeaderboardConstants;
        /// <summary>
        /// Stored as a plain string list under key 11; nothing in this class interprets its
        /// entries.
        /// </summary>
        public string[] Table = new string[] {};
        [DefaultValue(null)]
        public BalanceConstants BalanceConstants;
        [DefaultValue(null)]
        public VideoAdConstants VideoAdConstants;
        [DefaultValue(null)]
        public PlayerUpgrades PlayerUpgradeSet;
        /// <summary>
        /// This is the only field whose default is neither zero nor empty. Write skips exactly 1f,
        /// so 1.5f goes out under key 15, while 1f is left out and the reader keeps the initializer
        /// 1f.
        /// </summary>
        [DefaultValue(1f)]
        public float DistanceScoreMod = 1f;
        /// <summary>
        /// Write skips values equal to 0f, which by float comparison includes -0f, so a stored -0f
        /// reads back as the initializer 0f.
        /// </summary>
        [DefaultValue(0f)]
        public float PlayerLevelScoreMultiplier;
        [DefaultValue(0)]
        public int MaxPremiumPerRace;
        [DefaultValue(0)]
        public int ActiveMissionCount;
        [DefaultValue(0)]
        public int JobRechargeSeconds;
        [DefaultValue(0)]
        public int MaxPlayersPerRoom;
        /// <summary>
        /// Starts empty; key 21 replaces the whole array when present.
        /// </summary>
        public BotTemplate[] DefaultBots = new BotTemplate[] {};
        [DefaultValue(null)]
        public Resource RewardForRating;
        [DefaultValue("")]
        public string AndroidRatingURL = "";
        [DefaultValue("")]
        public string EndLevelInvulnerableBuff_id = "";
        /// <summary>
        /// This id and RaceLimitedXpBuffTag_id resolve against TagDatabase, not BuffDatabase, even
        /// though their names mention buffs.
        /// </summary>
        [DefaultValue("")]
        public string TimedBoostBuffTag_id = "";
        [DefaultValue("")]
        public string RaceLimitedXpBuffTag_id = "";
        /// <summary>
        /// Order matters: onboardingFlows returns flows in the same order as these ids.
        /// </summary>
        public string[] onboardingFlows_id = new string[] {};
        [DefaultValue(null)]
        public LoadingScreenConfig LoadingScreenConfig;
        /// <summary>
        /// The three pre-cache lists (keys 29 to 31) start empty and are written whenever non-null,
        /// including when empty.
        /// </summary>
        public string[] PreCacheSprites = new string[] {};
        public string[] PreCacheTextures = new string[] {};
        public string[] PreCacheDialogs = new string[] {};
        /// <summary>
        /// Nothing is cached: each get repeats GetDb&lt;GameConfig&gt;() and a linear search, so a
        /// change in the GameConfig it returns shows on the next read, and an empty or unknown id
        /// gives null.
        /// </summary>
        public ChestTemplate ServerAwardedChestConfig
        {
            get { return GetDb<GameConfig>().GetChestDatabaseById(ServerAwardedChestConfig_id); }
        }
        public LootTableTemplate TransformationLootTable
        {
            get { return GetDb<GameConfig>().GetLootTableDatabaseById(TransformationLootTable_id); }
        }
        public VehicleTemplate StartingVehicle
        {
            get { return GetDb<GameConfig>().GetPlayerVehicleDatabaseById(StartingVehicle_id); }
        }
        public BuffTemplate InvulnerableBuff
        {
            get { return GetDb<GameConfig>().GetBuffDatabaseById(InvulnerableBuff_id); }
        }
        public BuffTemplate ContinueBuff
        {
            get { return GetDb<GameConfig>().GetBuffDatabaseById(ContinueBuff_id); }
        }
        public BuffTemplate EndLevelInvulnerableBuff
        {
            get { return GetDb<GameConfig>().GetBuffDatabaseById(EndLevelInvulnerableBuff_id); }
        }
        public Tag TimedBoostBuffTag
        {
            get { return GetDb<GameConfig>().GetTagDatabaseById(TimedBoostBuffTag_id); }
        }
        public Tag RaceLimitedXpBuffTag
        {
            get { return GetDb<GameConfig>().GetTagDatabaseById(RaceLimitedXpBuffTag_id); }
        }
        /// <summary>
        /// ConvertAll keeps length and order and leaves null where an id has no match; for ids f1,
        /// missing, f2 the result is flow f1, null, flow f2. A null onboardingFlows_id makes
        /// ConvertAll throw ArgumentNullException.
        /// </summary>
        public OnboardingFlowTemplate[] onboardingFlows
        {
            get { return System.Array.ConvertAll(onboardingFlows_id, GetDb<GameConfig>().GetOnboardingFlowDatabaseById); }
        }
        /// <summary>
        /// Field initializers supply defaults, including DistanceScoreMod at 1f, before ReadKey
        /// overwrites the keys that are present.
        /// </summary>
        public GlobalConfig()
        {
        }

        /// <summary>
        /// Keys 1 to 31 map one to one onto fields; integers come from ReadIntZ and floats from
        /// ReadFloat, and Write must use the matching WriteZ or float Write for the same key.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    RecoveryCodeFieldMaxCharacters = _input.ReadIntZ();
                    break;
                case 2:
                    ServerAwardedChestConfig_id = _input.ReadString();
                    break;
                case 3:
                    TransformationLootTable_id = _input.ReadString();
                    break;
                case 4:
                    SaveVersion = _input.ReadIntZ();
                    break;
                case 5:
                    MinimumSaveVersion = _input.ReadIntZ();
                    break;
                case 6:
                    StartingVehicle_id = _input.ReadString();
                    break;
                case 7:
                    KeyRechargeSeconds = _input.ReadIntZ();
                    break;
                case 8:
                    InvulnerableBuff_id = _input.ReadString();
                    break;
                case 9:
                    ContinueBuff_id = _input.ReadString();
                    break;
                case 10:
                    TopLeaderboardConstants = (TopLeaderboardConstants)_input.ReadObject(typeof(TopLeaderboardConstants));
                    break;
                case 11:
                    // Replaces Table wholesale; a repeated key 11 keeps only the last list.
                    Table = _input.ReadStrings();
                    break;
                case 12:
                    BalanceConstants = (BalanceConstants)_input.ReadObject(typeof(BalanceConstants));
                    break;
                case 13:
                    VideoAdConstants = (VideoAdConstants)_input.ReadObject(typeof(VideoAdConstants));
                    break;
                case 14:
                    // Key 14 lands in PlayerUpgradeSet, whose name differs from its type
                    // PlayerUpgrades.
                    PlayerUpgradeSet = (PlayerUpgrades)_input.ReadObject(typeof(PlayerUpgrades));
                    break;
                case 15:
                    DistanceScoreMod = _input.ReadFloat();
                    break;
                case 16:
                    PlayerLevelScoreMultiplier = _input.ReadFloat();
                    break;
                case 17:
                    MaxPremiumPerRace = _input.ReadIntZ();
                    break;
                case 18:
                    ActiveMissionCount = _input.ReadIntZ();
                    break;
                case 19:
                    JobRechargeSeconds = _input.ReadIntZ();
                    break;
                case 20:
                    MaxPlayersPerRoom = _input.ReadIntZ();
                    break;
                case 21:
                    {
                        DefaultBots = (BotTemplate[])_input.ReadObjects(typeof(BotTemplate));
                        break;
                    }
                case 22:
                    // RewardForRating is a single Resource object, read like the other sections
                    // and null when key 22 is absent.
                    RewardForRating = (Resource)_input.ReadObject(typeof(Resource));
                    break;
                case 23:
                    AndroidRatingURL = _input.ReadString();
                    break;
                case 24:
                    EndLevelInvulnerableBuff_id = _input.ReadString();
                    break;
                case 25:
                    TimedBoostBuffTag_id = _input.ReadString();
                    break;
                case 26:
                    RaceLimitedXpBuffTag_id = _input.ReadString();
                    break;
                case 27:
                    onboardingFlows_id = _input.ReadStrings();
                    break;
                case 28:
                    LoadingScreenConfig = (LoadingScreenConfig)_input.ReadObject(typeof(LoadingScreenConfig));
                    break;
                case 29:
                    PreCacheSprites = _input.ReadStrings();
                    break;
                case 30:
                    PreCacheTextures = _input.ReadStrings();
                    break;
                case 31:
                    PreCacheDialogs = _input.ReadStrings();
                    break;
                default:
                    // Unknown keys are skipped, so input with fields beyond 31 still loads into
                    // this class.
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Emits keys 1 to 31 in order, leaving out each value that equals its default so the
        /// reader's initializers restore it.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (RecoveryCodeFieldMaxCharacters != 0)
            {
                _output.WriteZ(1, RecoveryCodeFieldMaxCharacters);
            }

            if (!string.IsNullOrEmpty(ServerAwardedChestConfig_id))
            {
                _output.Write(2, ServerAwardedChestConfig_id);
            }

            if (!string.IsNullOrEmpty(TransformationLootTable_id))
            {
                _output.Write(3, TransformationLootTable_id);
            }

            if (SaveVersion != 0)
            {
                _output.WriteZ(4, SaveVersion);
            }

            if (MinimumSaveVersion != 0)
            {
                _output.WriteZ(5, MinimumSaveVersion);
            }

            if (!string.IsNullOrEmpty(StartingVehicle_id))
            {
                _output.Write(6, StartingVehicle_id);
            }

            if (KeyRechargeSeconds != 0)
            {
                _output.WriteZ(7, KeyRechargeSeconds);
            }

            if (!string.IsNullOrEmpty(InvulnerableBuff_id))
            {
                _output.Write(8, InvulnerableBuff_id);
            }

            if (!string.IsNullOrEmpty(ContinueBuff_id))
            {
                _output.Write(9, ContinueBuff_id);
            }

            if (TopLeaderboardConstants != null)
            {
                _output.Write(10, TopLeaderboardConstants, true);
            }

            if (Table != null)
            {
                _output.Write(11, Table);
            }

            if (BalanceConstants != null)
            {
                _output.Write(12, BalanceConstants, true);
            }

            if (VideoAdConstants != null)
            {
                _output.Write(13, VideoAdConstants, true);
            }

            if (PlayerUpgradeSet != null)
            {
                _output.Write(14, PlayerUpgradeSet, true);
            }

            // Compared with 1f to match the initializer; a test against 0f would send 1f and drop
            // 0f, so a 0f value would come back as 1f.
            if (DistanceScoreMod != 1f)
            {
                _output.Write(15, DistanceScoreMod);
            }

            if (PlayerLevelScoreMultiplier != 0f)
            {
                _output.Write(16, PlayerLevelScoreMultiplier);
            }

            if (MaxPremiumPerRace != 0)
            {
                _output.WriteZ(17, MaxPremiumPerRace);
            }

            if (ActiveMissionCount != 0)
            {
                _output.WriteZ(18, ActiveMissionCount);
            }

            if (JobRechargeSeconds != 0)
            {
                _output.WriteZ(19, JobRechargeSeconds);
            }

            if (MaxPlayersPerRoom != 0)
            {
                _output.WriteZ(20, MaxPlayersPerRoom);
            }

            // Arrays and string lists are checked only for null, so an empty DefaultBots is still
            // written under key 21.
            if (DefaultBots != null)
            {
                _output.Write(21, DefaultBots);
            }

            // Written with true like the other single objects.
            if (RewardForRating != null)
            {
                _output.Write(22, RewardForRating, true);
            }

            if (!string.IsNullOrEmpty(AndroidRatingURL))
            {
                _output.Write(23, AndroidRatingURL);
            }

            if (!string.IsNullOrEmpty(EndLevelInvulnerableBuff_id))
            {
                _output.Write(24, EndLevelInvulnerableBuff_id);
            }

            if (!string.IsNullOrEmpty(TimedBoostBuffTag_id))
            {
                _output.Write(25, TimedBoostBuffTag_id);
            }

            if (!string.IsNullOrEmpty(RaceLimitedXpBuffTag_id))
            {
                _output.Write(26, RaceLimitedXpBuffTag_id);
            }

            if (onboardingFlows_id != null)
            {
                _output.Write(27, onboardingFlows_id);
            }

            if (LoadingScreenConfig != null)
            {
                _output.Write(28, LoadingScreenConfig, true);
            }

            if (PreCacheSprites != null)
            {
                _output.Write(29, PreCacheSprites);
            }

            if (PreCacheTextures != null)
            {
                _output.Write(30, PreCacheTextures);
            }

            if (PreCacheDialogs != null)
            {
                // Key 31 is the last; a new field needs the next number both here and in ReadKey.
                _output.Write(31, PreCacheDialogs);
            }

        }
    }


}
