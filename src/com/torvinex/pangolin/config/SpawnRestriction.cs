/*
 * Groups the conditions attached to a spawn: player and vehicle levels, upgrade unlock flags with
 * their type and level, drone and transformation counts, a stat with an amount, active missions,
 * event, buff and buff tag, and a vehicle template with a count. ReadKey maps keys 1 to 19 to
 * these fields. Write emits them in the same order and skips default values. The five reference
 * fields are kept as id strings. The property getters turn them into templates through GameConfig,
 * with one lookup per access.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class SpawnRestriction : RakshaItem
    {


        [DefaultValue(0)]
        public int playerLevel;
        [DefaultValue(0)]
        public int playerVehicleLevel;
        [DefaultValue(false)]
        public bool playerUpgradeUnlocked;
        /// <summary>
        /// Both UpgradeType fields start at None and Write skips None, so an absent key 4 or 7
        /// reads back as None, whatever number None has.
        /// </summary>
        [DefaultValue(UpgradeType.None)]
        public UpgradeType playerUpgradeType = UpgradeType.None;
        [DefaultValue(0)]
        public int playerUpgradeLevel;
        [DefaultValue(false)]
        public bool playerVehicleUpgradeUnlocked;
        [DefaultValue(UpgradeType.None)]
        public UpgradeType playerVehicleUpgradeType = UpgradeType.None;
        [DefaultValue(0)]
        public int playerVehicleUpgradeLevel;
        [DefaultValue(0)]
        public int dronesUnlocked;
        [DefaultValue(0)]
        public int transformationsUnlocked;
        /// <summary>
        /// statType follows the same None rule. statAmount is a long, written with the long WriteZ
        /// overload and read with ReadLongZ.
        /// </summary>
        [DefaultValue(StatType.None)]
        public StatType statType = StatType.None;
        [DefaultValue(0L)]
        public long statAmount;
        /// <summary>
        /// Mission ids start as an empty array. activeMissions resolves them in order.
        /// </summary>
        public string[] activeMissions_id = new string[] {};
        [DefaultValue(false)]
        public bool anyEventMission;
        [DefaultValue("")]
        public string activeEvent_id = "";
        [DefaultValue("")]
        public string activePlayerBuff_id = "";
        [DefaultValue("")]
        public string activePlayerBuffTag_id = "";
        [DefaultValue("")]
        public string maxActiveVehicleTemplate_id = "";
        [DefaultValue(0)]
        public int maxActiveVehicle;
        /// <summary>
        /// Returns a new array on each access, with one GameConfig lookup per id, in the same order
        /// as activeMissions_id.
        /// </summary>
        public MissionTemplate[] activeMissions
        {
            get { return System.Array.ConvertAll(activeMissions_id, GetDb<GameConfig>().GetMissionDatabaseById); }
        }
        public EventTemplate activeEvent
        {
            // Each single-id getter performs its lookup on every access. An empty id is passed to
            // the lookup as it is.
            get { return GetDb<GameConfig>().GetEventDatabaseById(activeEvent_id); }
        }
        public PlayerBuffTemplate activePlayerBuff
        {
            get { return GetDb<GameConfig>().GetPlayerBuffTemplateById(activePlayerBuff_id); }
        }
        public Tag activePlayerBuffTag
        {
            get { return GetDb<GameConfig>().GetTagDatabaseById(activePlayerBuffTag_id); }
        }
        /// <summary>
        /// Resolves through GetNpcVehicleDatabaseById, so the id must name an entry of that
        /// database.
        /// </summary>
        public VehicleTemplate maxActiveVehicleTemplate
        {
            get { return GetDb<GameConfig>().GetNpcVehicleDatabaseById(maxActiveVehicleTemplate_id); }
        }
        public SpawnRestriction()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    playerLevel = _input.ReadIntZ();
                    break;
                case 2:
                    playerVehicleLevel = _input.ReadIntZ();
                    break;
                case 3:
                    playerUpgradeUnlocked = _input.ReadBool();
                    break;
                case 4:
                    // Enums are read with the plain ReadInt and cast without a range check, while
                    // counts use ReadIntZ. Each read call must match the write call for the same
                    // key in Write.
                    playerUpgradeType = (UpgradeType)_input.ReadInt();
                    break;
                case 5:
                    playerUpgradeLevel = _input.ReadIntZ();
                    break;
                case 6:
                    playerVehicleUpgradeUnlocked = _input.ReadBool();
                    break;
                case 7:
                    playerVehicleUpgradeType = (UpgradeType)_input.ReadInt();
                    break;
                case 8:
                    playerVehicleUpgradeLevel = _input.ReadIntZ();
                    break;
                case 9:
                    dronesUnlocked = _input.ReadIntZ();
                    break;
                case 10:
                    transformationsUnlocked = _input.ReadIntZ();
                    break;
                case 11:
                    statType = (StatType)_input.ReadInt();
                    break;
                case 12:
                    // statAmount is the only long field here. ReadLongZ pairs with the long WriteZ
                    // call for key 12.
                    statAmount = _input.ReadLongZ();
                    break;
                case 13:
                    activeMissions_id = _input.ReadStrings();
                    break;
                case 14:
                    anyEventMission = _input.ReadBool();
                    break;
                case 15:
                    activeEvent_id = _input.ReadString();
                    break;
                case 16:
                    activePlayerBuff_id = _input.ReadString();
                    break;
                case 17:
                    activePlayerBuffTag_id = _input.ReadString();
                    break;
                case 18:
                    maxActiveVehicleTemplate_id = _input.ReadString();
                    break;
                case 19:
                    maxActiveVehicle = _input.ReadIntZ();
                    break;
                // Keys other than 1 to 19 are skipped, so data carrying extra keys still loads.
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (playerLevel != 0)
            {
                _output.WriteZ(1, playerLevel);
            }

            if (playerVehicleLevel != 0)
            {
                _output.WriteZ(2, playerVehicleLevel);
            }

            if (playerUpgradeUnlocked)
            {
                _output.Write(3, playerUpgradeUnlocked);
            }

            // The enum is cast to int for writing, mirroring the cast from ReadInt in ReadKey.
            if (playerUpgradeType != UpgradeType.None)
            {
                _output.Write(4, (int)playerUpgradeType);
            }

            if (playerUpgradeLevel != 0)
            {
                _output.WriteZ(5, playerUpgradeLevel);
            }

            if (playerVehicleUpgradeUnlocked)
            {
                _output.Write(6, playerVehicleUpgradeUnlocked);
            }

            if (playerVehicleUpgradeType != UpgradeType.None)
            {
                _output.Write(7, (int)playerVehicleUpgradeType);
            }

            if (playerVehicleUpgradeLevel != 0)
            {
                _output.WriteZ(8, playerVehicleUpgradeLevel);
            }

            if (dronesUnlocked != 0)
            {
                _output.WriteZ(9, dronesUnlocked);
            }

            if (transformationsUnlocked != 0)
            {
                _output.WriteZ(10, transformationsUnlocked);
            }

            if (statType != StatType.None)
            {
                _output.Write(11, (int)statType);
            }

            if (statAmount != 0L)
            {
                _output.WriteZ(12, statAmount);
            }

            // Written whenever not null, so a fresh object sends key 13 even with no missions
            // listed.
            if (activeMissions_id != null)
            {
                _output.Write(13, activeMissions_id);
            }

            if (anyEventMission)
            {
                _output.Write(14, anyEventMission);
            }

            if (!string.IsNullOrEmpty(activeEvent_id))
            {
                _output.Write(15, activeEvent_id);
            }

            if (!string.IsNullOrEmpty(activePlayerBuff_id))
            {
                _output.Write(16, activePlayerBuff_id);
            }

            if (!string.IsNullOrEmpty(activePlayerBuffTag_id))
            {
                _output.Write(17, activePlayerBuffTag_id);
            }

            if (!string.IsNullOrEmpty(maxActiveVehicleTemplate_id))
            {
                _output.Write(18, maxActiveVehicleTemplate_id);
            }

            // A maxActiveVehicle of 0 is skipped, so 0 and a missing key read back the same.
            if (maxActiveVehicle != 0)
            {
                _output.WriteZ(19, maxActiveVehicle);
            }

        }
    }


}
