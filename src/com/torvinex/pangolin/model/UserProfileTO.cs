/*
 * Holds a player's saved profile as a keyed message with keys 1 to 47. It covers names and ids,
 * league fields, counters and resources, upgrades, vehicles and drones, skin lists, stats,
 * missions, events, buffs, shop records, subscriptions and completion lists. ReadKey is called
 * once per key found in the input and assigns the matching field, building nested lists with
 * ReadObjects and string lists with ReadStrings. Write goes through the same keys in ascending
 * order and leaves out scalars at their default and references that are null. A field whose key is
 * absent keeps its initializer, so a freshly read profile has empty arrays and strings rather than
 * nulls; Counters is the one exception.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class UserProfileTO : ProtoItem
    {

        /// <summary>
        /// Every string field starts as "" so an absent key leaves it non-null. Write skips null
        /// and "" alike, so either one reads back as "".
        /// </summary>
        [DefaultValue("")]
        public string LocalClide = "";
        [DefaultValue("")]
        public string ServerClide = "";
        /// <summary>
        /// Signed integer fields are read here with ReadIntZ or ReadLongZ and written with WriteZ
        /// in Write. The reader and writer variants for each key must stay paired this way.
        /// </summary>
        [DefaultValue(0)]
        public Int32 Version;
        /// <summary>
        /// SendId is the only unsigned integer here, and it uses the plain Write with ReadUlong
        /// instead of the Z variants.
        /// </summary>
        [DefaultValue(0UL)]
        public UInt64 SendId;
        [DefaultValue("")]
        public string Name = "";
        [DefaultValue("")]
        public string SanitisedName = "";
        [DefaultValue("")]
        public string ProfileImage = "";
        /// <summary>
        /// RegistrationDateTs is a 64-bit value that goes through the Z long pair. Zero is never
        /// written, so after a round trip zero and an unset date look the same.
        /// </summary>
        [DefaultValue(0L)]
        public Int64 RegistrationDateTs;
        [DefaultValue(0)]
        public Int32 LastSaveSecs;
        [DefaultValue(false)]
        public bool RequireNewName;
        [DefaultValue(false)]
        public bool IsInMaintenanceMode;
        [DefaultValue("")]
        public string DeeplinkRef = "";
        /// <summary>
        /// League integers are left out at zero, so a zero tier or position cannot be told apart
        /// from an absent key.
        /// </summary>
        [DefaultValue(0)]
        public Int32 LeagueTier;
        [DefaultValue(0)]
        public Int32 LeaguePosition;
        [DefaultValue(false)]
        public bool LeagueBossKilled;
        /// <summary>
        /// Counters has no initializer, unlike every other reference field here, so it stays null
        /// until key 16 is read and callers must check for that. Write passes true as a third
        /// argument for this field and no other.
        /// </summary>
        [DefaultValue(null)]
        public UserCounters Counters;
        /// <summary>
        /// Array fields start empty rather than null, so a profile that lacked their keys can be
        /// iterated straight away. Reading the key again assigns the new result, which replaces the
        /// old array rather than adding to it.
        /// </summary>
        public com.torvinex.pangolin.config.Resource[] Resources = new com.torvinex.pangolin.config.Resource[] {};
        [DefaultValue(0L)]
        public Int64 KeyChargeTsMs;
        /// <summary>
        /// Progress values are floats, read with ReadFloat and written with the plain Write. They
        /// are left out only when exactly 0.
        /// </summary>
        [DefaultValue(0f)]
        public Single KeyChargeProgress;
        public UpgradeItem[] ItemUpgrades = new UpgradeItem[] {};
        [DefaultValue("")]
        public string CurrentVehicleId = "";
        [DefaultValue("")]
        public string CurrentVehicleTemplateId = "";
        /// <summary>
        /// Each vehicle entry carries its own Upgrades list, which is read and written apart from
        /// ItemUpgrades under key 20.
        /// </summary>
        public VehicleProfileTO[] Vehicles = new VehicleProfileTO[] {};
        public DroneProfileTO[] Drones = new DroneProfileTO[] {};
        public string[] AvailableVehicles = new string[] {};
        public string[] UnlockedSkins = new string[] {};
        public string[] UnseenSkins = new string[] {};
        /// <summary>
        /// Stats and DayStats share the StatEntryTO type but use keys 28 and 29, so on read each
        /// list fills only from its own key.
        /// </summary>
        public StatEntryTO[] Stats = new StatEntryTO[] {};
        public StatEntryTO[] DayStats = new StatEntryTO[] {};
        public PurchaseDayStat[] PurchaseDayStats = new PurchaseDayStat[] {};
        [DefaultValue("")]
        public string MissionRank = "";
        public MissionEntryTO[] Missions = new MissionEntryTO[] {};
        /// <summary>
        /// The string lists at keys 25 to 27, 33 and 45 to 47 are read with ReadStrings and written
        /// with the string-array Write overload.
        /// </summary>
        public string[] CompletedMissions = new string[] {};
        [DefaultValue(0L)]
        public Int64 JobChargeTsMs;
        [DefaultValue(0f)]
        public Single JobChargeProgress;
        public EventEntryTO[] Events = new EventEntryTO[] {};
        public VideoEntryTO[] VideoEvents = new VideoEntryTO[] {};
        [DefaultValue(0)]
        public Int32 VideoAdsCooldown;
        public ActiveBuffTO[] ActiveBuffs = new ActiveBuffTO[] {};
        [DefaultValue(0L)]
        public Int64 ShopCooldownStart;
        [DefaultValue(0L)]
        public Int64 ShopNextOfferNotification;
        [DefaultValue(false)]
        public bool ShopNextOfferNotificationShown;
        public ShopItemRecordTO[] ShopItemRecords = new ShopItemRecordTO[] {};
        public CurrentSubscription[] CurrentSubscriptions = new CurrentSubscription[] {};
        public string[] CompletedTutorials = new string[] {};
        public string[] CompletedOnboardingFlows = new string[] {};
        public string[] RedeemedDeepLinkRewards = new string[] {};
        public UserProfileTO()
        {
        }

        /// <summary>
        /// The case numbers are the wire format. Renumbering a case, or giving a new field a number
        /// already in use, makes existing data load into the wrong field. A new field needs a case
        /// here and a write under the same number in Write, with matching reader and writer
        /// variants.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    LocalClide = _input.ReadString();
                    break;
                case 2:
                    ServerClide = _input.ReadString();
                    break;
                case 3:
                    Version = _input.ReadIntZ();
                    break;
                case 4:
                    SendId = _input.ReadUlong();
                    break;
                case 5:
                    Name = _input.ReadString();
                    break;
                case 6:
                    SanitisedName = _input.ReadString();
                    break;
                case 7:
                    ProfileImage = _input.ReadString();
                    break;
                case 8:
                    RegistrationDateTs = _input.ReadLongZ();
                    break;
                case 9:
                    LastSaveSecs = _input.ReadIntZ();
                    break;
                case 10:
                    RequireNewName = _input.ReadBool();
                    break;
                case 11:
                    IsInMaintenanceMode = _input.ReadBool();
                    break;
                case 12:
                    DeeplinkRef = _input.ReadString();
                    break;
                case 13:
                    LeagueTier = _input.ReadIntZ();
                    break;
                case 14:
                    LeaguePosition = _input.ReadIntZ();
                    break;
                case 15:
                    LeagueBossKilled = _input.ReadBool();
                    break;
                case 16:
                    // Assigning replaces whatever Counters held, so a second key 16 discards the
                    // first object instead of merging the two.
                    Counters = (UserCounters)_input.ReadObject(typeof(UserCounters));
                    break;
                case 17:
                    {
                        Resources = (com.torvinex.pangolin.config.Resource[])_input.ReadObjects(typeof(com.torvinex.pangolin.config.Resource));
                        break;
                    }
                case 18:
                    KeyChargeTsMs = _input.ReadLongZ();
                    break;
                case 19:
                    KeyChargeProgress = _input.ReadFloat();
                    break;
                case 20:
                    {
                        ItemUpgrades = (UpgradeItem[])_input.ReadObjects(typeof(UpgradeItem));
                        break;
                    }
                case 21:
                    CurrentVehicleId = _input.ReadString();
                    break;
                case 22:
                    CurrentVehicleTemplateId = _input.ReadString();
                    break;
                case 23:
                    {
                        Vehicles = (VehicleProfileTO[])_input.ReadObjects(typeof(VehicleProfileTO));
                        break;
                    }
                case 24:
                    {
                        Drones = (DroneProfileTO[])_input.ReadObjects(typeof(DroneProfileTO));
                        break;
                    }
                case 25:
                    // String lists need no cast, because ReadStrings is assigned to string[]
                    // directly. As with the object lists, a repeated key keeps only the later
                    // list.
                    AvailableVehicles = _input.ReadStrings();
                    break;
                case 26:
                    UnlockedSkins = _input.ReadStrings();
                    break;
                case 27:
                    UnseenSkins = _input.ReadStrings();
                    break;
                case 28:
                    {
                        Stats = (StatEntryTO[])_input.ReadObjects(typeof(StatEntryTO));
                        break;
                    }
                case 29:
                    {
                        DayStats = (StatEntryTO[])_input.ReadObjects(typeof(StatEntryTO));
                        break;
                    }
                case 30:
                    {
                        PurchaseDayStats = (PurchaseDayStat[])_input.ReadObjects(typeof(PurchaseDayStat));
                        break;
                    }
                case 31:
                    MissionRank = _input.ReadString();
                    break;
                case 32:
                    {
                        Missions = (MissionEntryTO[])_input.ReadObjects(typeof(MissionEntryTO));
                        break;
                    }
                case 33:
                    CompletedMissions = _input.ReadStrings();
                    break;
                case 34:
                    JobChargeTsMs = _input.ReadLongZ();
                    break;
                case 35:
                    JobChargeProgress = _input.ReadFloat();
                    break;
                case 36:
                    {
                        Events = (EventEntryTO[])_input.ReadObjects(typeof(EventEntryTO));
                        break;
                    }
                case 37:
                    {
                        VideoEvents = (VideoEntryTO[])_input.ReadObjects(typeof(VideoEntryTO));
                        break;
                    }
                case 38:
                    VideoAdsCooldown = _input.ReadIntZ();
                    break;
                case 39:
                    {
                        ActiveBuffs = (ActiveBuffTO[])_input.ReadObjects(typeof(ActiveBuffTO));
                        break;
                    }
                case 40:
                    ShopCooldownStart = _input.ReadLongZ();
                    break;
                case 41:
                    ShopNextOfferNotification = _input.ReadLongZ();
                    break;
                case 42:
                    ShopNextOfferNotificationShown = _input.ReadBool();
                    break;
                case 43:
                    {
                        ShopItemRecords = (ShopItemRecordTO[])_input.ReadObjects(typeof(ShopItemRecordTO));
                        break;
                    }
                case 44:
                    {
                        CurrentSubscriptions = (CurrentSubscription[])_input.ReadObjects(typeof(CurrentSubscription));
                        break;
                    }
                case 45:
                    CompletedTutorials = _input.ReadStrings();
                    break;
                case 46:
                    CompletedOnboardingFlows = _input.ReadStrings();
                    break;
                case 47:
                    RedeemedDeepLinkRewards = _input.ReadStrings();
                    break;
                // Skipping unknown keys lets input with extra fields load. Those values are not
                // stored anywhere, though, so the next Write leaves them out.
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Writes in ascending key order. Scalars at their default of 0, false or "" are left out
        /// and read back through the initializers, so changing an initializer also means changing
        /// its default check here. Reference fields are checked only for null, so an empty array is
        /// still handed to the output.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(LocalClide))
            {
                _output.Write(1, LocalClide);
            }

            if (!string.IsNullOrEmpty(ServerClide))
            {
                _output.Write(2, ServerClide);
            }

            if (Version != 0)
            {
                _output.WriteZ(3, Version);
            }

            if (SendId != 0)
            {
                _output.Write(4, SendId);
            }

            if (!string.IsNullOrEmpty(Name))
            {
                _output.Write(5, Name);
            }

            if (!string.IsNullOrEmpty(SanitisedName))
            {
                _output.Write(6, SanitisedName);
            }

            if (!string.IsNullOrEmpty(ProfileImage))
            {
                _output.Write(7, ProfileImage);
            }

            if (RegistrationDateTs != 0)
            {
                _output.WriteZ(8, RegistrationDateTs);
            }

            if (LastSaveSecs != 0)
            {
                _output.WriteZ(9, LastSaveSecs);
            }

            // Booleans are written only when true, so false and an absent key read back the same.
            if (RequireNewName)
            {
                _output.Write(10, RequireNewName);
            }

            if (IsInMaintenanceMode)
            {
                _output.Write(11, IsInMaintenanceMode);
            }

            if (!string.IsNullOrEmpty(DeeplinkRef))
            {
                _output.Write(12, DeeplinkRef);
            }

            if (LeagueTier != 0)
            {
                _output.WriteZ(13, LeagueTier);
            }

            if (LeaguePosition != 0)
            {
                _output.WriteZ(14, LeaguePosition);
            }

            if (LeagueBossKilled)
            {
                _output.Write(15, LeagueBossKilled);
            }

            // A Counters object whose eight values are all zero is still handed to the output
            // here; only a null reference is left out.
            if (Counters != null)
            {
                _output.Write(16, Counters, true);
            }

            // The initializers keep the arrays non-null unless other code assigns null, so each
            // list field is normally written, whether empty or not.
            if (Resources != null)
            {
                _output.Write(17, Resources);
            }

            if (KeyChargeTsMs != 0)
            {
                _output.WriteZ(18, KeyChargeTsMs);
            }

            // The comparison with 0 is exact, so any nonzero progress, however small, is written,
            // while 0 reads back through the initializer.
            if (KeyChargeProgress != 0)
            {
                _output.Write(19, KeyChargeProgress);
            }

            if (ItemUpgrades != null)
            {
                _output.Write(20, ItemUpgrades);
            }

            if (!string.IsNullOrEmpty(CurrentVehicleId))
            {
                _output.Write(21, CurrentVehicleId);
            }

            if (!string.IsNullOrEmpty(CurrentVehicleTemplateId))
            {
                _output.Write(22, CurrentVehicleTemplateId);
            }

            if (Vehicles != null)
            {
                _output.Write(23, Vehicles);
            }

            if (Drones != null)
            {
                _output.Write(24, Drones);
            }

            if (AvailableVehicles != null)
            {
                _output.Write(25, AvailableVehicles);
            }

            if (UnlockedSkins != null)
            {
                _output.Write(26, UnlockedSkins);
            }

            if (UnseenSkins != null)
            {
                _output.Write(27, UnseenSkins);
            }

            if (Stats != null)
            {
                _output.Write(28, Stats);
            }

            if (DayStats != null)
            {
                _output.Write(29, DayStats);
            }

            if (PurchaseDayStats != null)
            {
                _output.Write(30, PurchaseDayStats);
            }

            if (!string.IsNullOrEmpty(MissionRank))
            {
                _output.Write(31, MissionRank);
            }

            if (Missions != null)
            {
                _output.Write(32, Missions);
            }

            if (CompletedMissions != null)
            {
                _output.Write(33, CompletedMissions);
            }

            if (JobChargeTsMs != 0)
            {
                _output.WriteZ(34, JobChargeTsMs);
            }

            // This uses the same exact-zero test as key 19. The two charge pairs, keys 18 and 19
            // and keys 34 and 35, are written independently of each other.
            if (JobChargeProgress != 0)
            {
                _output.Write(35, JobChargeProgress);
            }

            if (Events != null)
            {
                _output.Write(36, Events);
            }

            if (VideoEvents != null)
            {
                _output.Write(37, VideoEvents);
            }

            if (VideoAdsCooldown != 0)
            {
                _output.WriteZ(38, VideoAdsCooldown);
            }

            if (ActiveBuffs != null)
            {
                _output.Write(39, ActiveBuffs);
            }

            if (ShopCooldownStart != 0)
            {
                _output.WriteZ(40, ShopCooldownStart);
            }

            if (ShopNextOfferNotification != 0)
            {
                _output.WriteZ(41, ShopNextOfferNotification);
            }

            if (ShopNextOfferNotificationShown)
            {
                _output.Write(42, ShopNextOfferNotificationShown);
            }

            if (ShopItemRecords != null)
            {
                _output.Write(43, ShopItemRecords);
            }

            if (CurrentSubscriptions != null)
            {
                _output.Write(44, CurrentSubscriptions);
            }

            if (CompletedTutorials != null)
            {
                _output.Write(45, CompletedTutorials);
            }

            if (CompletedOnboardingFlows != null)
            {
                _output.Write(46, CompletedOnboardingFlows);
            }

            // Key 47 is the highest in use, so a new field takes a new number with a matching case
            // in ReadKey.
            if (RedeemedDeepLinkRewards != null)
            {
                _output.Write(47, RedeemedDeepLinkRewards);
            }

        }
    }


}
