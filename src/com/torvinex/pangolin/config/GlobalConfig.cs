using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class GlobalConfig : RakshaItem
    {


        [DefaultValue(null)]
        public BalanceConstants BalanceConstants;
        [DefaultValue(null)]
        public VideoAdConstants VideoAdConstants;
        [DefaultValue(null)]
        public PlayerUpgrades PlayerUpgradeSet;
        [DefaultValue(1f)]
        public float DistanceScoreMod = 1f;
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
        public BotTemplate[] DefaultBots = new BotTemplate[] {};
        [DefaultValue(null)]
        public Resource RewardForRating;
        [DefaultValue("")]
        public string AndroidRatingURL = "";
        [DefaultValue("")]
        public string EndLevelInvulnerableBuff_id = "";
        [DefaultValue("")]
        public string TimedBoostBuffTag_id = "";
        [DefaultValue("")]
        public string RaceLimitedXpBuffTag_id = "";
        public string[] onboardingFlows_id = new string[] {};
        [DefaultValue(null)]
        public LoadingScreenConfig LoadingScreenConfig;
        public string[] PreCacheSprites = new string[] {};
        public string[] PreCacheTextures = new string[] {};
        public string[] PreCacheDialogs = new string[] {};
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
        public OnboardingFlowTemplate[] onboardingFlows
        {
            get { return System.Array.ConvertAll(onboardingFlows_id, GetDb<GameConfig>().GetOnboardingFlowDatabaseById); }
        }
        public GlobalConfig()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    BalanceConstants = (BalanceConstants)_input.ReadObject(typeof(BalanceConstants));
                    break;
                case 2:
                    VideoAdConstants = (VideoAdConstants)_input.ReadObject(typeof(VideoAdConstants));
                    break;
                case 3:
                    PlayerUpgradeSet = (PlayerUpgrades)_input.ReadObject(typeof(PlayerUpgrades));
                    break;
                case 4:
                    DistanceScoreMod = _input.ReadFloat();
                    break;
                case 5:
                    PlayerLevelScoreMultiplier = _input.ReadFloat();
                    break;
                case 6:
                    MaxPremiumPerRace = _input.ReadIntZ();
                    break;
                case 7:
                    ActiveMissionCount = _input.ReadIntZ();
                    break;
                case 8:
                    JobRechargeSeconds = _input.ReadIntZ();
                    break;
                case 9:
                    MaxPlayersPerRoom = _input.ReadIntZ();
                    break;
                case 10:
                    {
                        DefaultBots = (BotTemplate[])_input.ReadObjects(typeof(BotTemplate));
                        break;
                    }
                case 11:
                    RewardForRating = (Resource)_input.ReadObject(typeof(Resource));
                    break;
                case 12:
                    AndroidRatingURL = _input.ReadString();
                    break;
                case 13:
                    EndLevelInvulnerableBuff_id = _input.ReadString();
                    break;
                case 14:
                    TimedBoostBuffTag_id = _input.ReadString();
                    break;
                case 15:
                    RaceLimitedXpBuffTag_id = _input.ReadString();
                    break;
                case 16:
                    onboardingFlows_id = _input.ReadStrings();
                    break;
                case 17:
                    LoadingScreenConfig = (LoadingScreenConfig)_input.ReadObject(typeof(LoadingScreenConfig));
                    break;
                case 18:
                    PreCacheSprites = _input.ReadStrings();
                    break;
                case 19:
                    PreCacheTextures = _input.ReadStrings();
                    break;
                case 20:
                    PreCacheDialogs = _input.ReadStrings();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (BalanceConstants != null)
            {
                _output.Write(1, BalanceConstants, true);
            }

            if (VideoAdConstants != null)
            {
                _output.Write(2, VideoAdConstants, true);
            }

            if (PlayerUpgradeSet != null)
            {
                _output.Write(3, PlayerUpgradeSet, true);
            }

            if (DistanceScoreMod != 1f)
            {
                _output.Write(4, DistanceScoreMod);
            }

            if (PlayerLevelScoreMultiplier != 0f)
            {
                _output.Write(5, PlayerLevelScoreMultiplier);
            }

            if (MaxPremiumPerRace != 0)
            {
                _output.WriteZ(6, MaxPremiumPerRace);
            }

            if (ActiveMissionCount != 0)
            {
                _output.WriteZ(7, ActiveMissionCount);
            }

            if (JobRechargeSeconds != 0)
            {
                _output.WriteZ(8, JobRechargeSeconds);
            }

            if (MaxPlayersPerRoom != 0)
            {
                _output.WriteZ(9, MaxPlayersPerRoom);
            }

            if (DefaultBots != null)
            {
                _output.Write(10, DefaultBots);
            }

            if (RewardForRating != null)
            {
                _output.Write(11, RewardForRating, true);
            }

            if (!string.IsNullOrEmpty(AndroidRatingURL))
            {
                _output.Write(12, AndroidRatingURL);
            }

            if (!string.IsNullOrEmpty(EndLevelInvulnerableBuff_id))
            {
                _output.Write(13, EndLevelInvulnerableBuff_id);
            }

            if (!string.IsNullOrEmpty(TimedBoostBuffTag_id))
            {
                _output.Write(14, TimedBoostBuffTag_id);
            }

            if (!string.IsNullOrEmpty(RaceLimitedXpBuffTag_id))
            {
                _output.Write(15, RaceLimitedXpBuffTag_id);
            }

            if (onboardingFlows_id != null)
            {
                _output.Write(16, onboardingFlows_id);
            }

            if (LoadingScreenConfig != null)
            {
                _output.Write(17, LoadingScreenConfig, true);
            }

            if (PreCacheSprites != null)
            {
                _output.Write(18, PreCacheSprites);
            }

            if (PreCacheTextures != null)
            {
                _output.Write(19, PreCacheTextures);
            }

            if (PreCacheDialogs != null)
            {
                _output.Write(20, PreCacheDialogs);
            }

        }
    }


}
