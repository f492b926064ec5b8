/*
 * Describes one obstacle: prefab, health and health type, damage, points, geometry and movement,
 * foreshadow settings, links to buffs, a portal zone and a loot table, a dodge stat with its
 * delay, and weapon hardpoints. ReadKey assigns the field for each key from 1 to 21 and skips
 * others. Write emits the same keys for every field that differs from its starting value. Four
 * properties turn the stored ids into BuffTemplate, ZoneTemplate and LootTableTemplate objects
 * through the GameConfig database each time they are read.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class ObstacleTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string prefab = "";
        /// <summary>
        /// health and pointsValue use the Z read and write pair: health as an int at key 3 and
        /// pointsValue as a long at key 6. ReadKey and Write must use the same form for each.
        /// </summary>
        [DefaultValue(0)]
        public int health;
        /// <summary>
        /// There is no initializer, so the field starts at the enum's zero value, and Write skips
        /// key 4 only when it is zero.
        /// </summary>
        [DefaultValue(HealthType.Scaling)]
        public HealthType healthType;
        [DefaultValue(0f)]
        public float damage;
        [DefaultValue(0L)]
        public long pointsValue;
        [DefaultValue(0f)]
        public float boundingHeight;
        [DefaultValue(0f)]
        public float startDistance;
        [DefaultValue(0f)]
        public float movementSpeed;
        [DefaultValue(false)]
        public bool speedRelativeToRoad;
        [DefaultValue(ForeshadowType.Screen)]
        public ForeshadowType foreshadowType;
        /// <summary>
        /// Key 12 holds a prefab name separate from prefab at key 2. Both strings are omitted when
        /// empty.
        /// </summary>
        [DefaultValue("")]
        public string foreshadowPrefab = "";
        [DefaultValue(0f)]
        public float foreshadowOffset;
        [DefaultValue(0f)]
        public float lockOffset;
        [DefaultValue("")]
        public string activeBuff_id = "";
        [DefaultValue("")]
        public string onHitBuff_id = "";
        [DefaultValue("")]
        public string portalDestination_id = "";
        [DefaultValue("")]
        public string lootTable_id = "";
        /// <summary>
        /// Initialized to StatType.None and written at key 19 only when it differs from None, so a
        /// missing key reads back as None. Unlike the zero tests used for the other enums here,
        /// this one checks against the named member.
        /// </summary>
        [DefaultValue(StatType.None)]
        public StatType DodgedStat = StatType.None;
        [DefaultValue(0f)]
        public float DodgeAwardDelay;
        /// <summary>
        /// Hardpoints arrive as nested WeaponHardpointItem objects under key 21. An absent key
        /// keeps the empty array.
        /// </summary>
        public WeaponHardpointItem[] weaponHardpoints = new WeaponHardpointItem[] {};
        /// <summary>
        /// activeBuff and onHitBuff go through the same buff lookup with different ids, so both may
        /// resolve to the same buff entry.
        /// </summary>
        public BuffTemplate activeBuff
        {
            get { return GetDb<GameConfig>().GetBuffDatabaseById(activeBuff_id); }
        }
        public BuffTemplate onHitBuff
        {
            get { return GetDb<GameConfig>().GetBuffDatabaseById(onHitBuff_id); }
        }
        /// <summary>
        /// Resolves portalDestination_id to a zone. Each get repeats the lookup, so hold the result
        /// if it is needed several times.
        /// </summary>
        public ZoneTemplate portalDestination
        {
            get { return GetDb<GameConfig>().GetZoneDatabaseById(portalDestination_id); }
        }
        public LootTableTemplate lootTable
        {
            get { return GetDb<GameConfig>().GetLootTableDatabaseById(lootTable_id); }
        }
        public ObstacleTemplate()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    id = _input.ReadString();
                    break;
                case 2:
                    prefab = _input.ReadString();
                    break;
                case 3:
                    health = _input.ReadIntZ();
                    break;
                case 4:
                    // Enum values come in as plain ints and are cast without a range check.
                    healthType = (HealthType)_input.ReadInt();
                    break;
                case 5:
                    damage = _input.ReadFloat();
                    break;
                case 6:
                    pointsValue = _input.ReadLongZ();
                    break;
                case 7:
                    boundingHeight = _input.ReadFloat();
                    break;
                case 8:
                    startDistance = _input.ReadFloat();
                    break;
                case 9:
                    movementSpeed = _input.ReadFloat();
                    break;
                case 10:
                    speedRelativeToRoad = _input.ReadBool();
                    break;
                case 11:
                    foreshadowType = (ForeshadowType)_input.ReadInt();
                    break;
                case 12:
                    foreshadowPrefab = _input.ReadString();
                    break;
                case 13:
                    foreshadowOffset = _input.ReadFloat();
                    break;
                case 14:
                    lockOffset = _input.ReadFloat();
                    break;
                case 15:
                    activeBuff_id = _input.ReadString();
                    break;
                case 16:
                    onHitBuff_id = _input.ReadString();
                    break;
                case 17:
                    portalDestination_id = _input.ReadString();
                    break;
                case 18:
                    lootTable_id = _input.ReadString();
                    break;
                case 19:
                    DodgedStat = (StatType)_input.ReadInt();
                    break;
                case 20:
                    DodgeAwardDelay = _input.ReadFloat();
                    break;
                case 21:
                    {
                        weaponHardpoints = (WeaponHardpointItem[])_input.ReadObjects(typeof(WeaponHardpointItem));
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(id))
            {
                _output.Write(1, id);
            }

            if (!string.IsNullOrEmpty(prefab))
            {
                _output.Write(2, prefab);
            }

            if (health != 0)
            {
                _output.WriteZ(3, health);
            }

            if (healthType != 0)
            {
                _output.Write(4, (int)healthType);
            }

            // Float fields are compared with exact equality to 0f. Any nonzero value, however
            // small, is written, and -0f counts as zero.
            if (damage != 0f)
            {
                _output.Write(5, damage);
            }

            if (pointsValue != 0L)
            {
                _output.WriteZ(6, pointsValue);
            }

            if (boundingHeight != 0f)
            {
                _output.Write(7, boundingHeight);
            }

            if (startDistance != 0f)
            {
                _output.Write(8, startDistance);
            }

            if (movementSpeed != 0f)
            {
                _output.Write(9, movementSpeed);
            }

            // Booleans are written only when true; an absent key leaves them false.
            if (speedRelativeToRoad)
            {
                _output.Write(10, speedRelativeToRoad);
            }

            if (foreshadowType != 0)
            {
                _output.Write(11, (int)foreshadowType);
            }

            if (!string.IsNullOrEmpty(foreshadowPrefab))
            {
                _output.Write(12, foreshadowPrefab);
            }

            if (foreshadowOffset != 0f)
            {
                _output.Write(13, foreshadowOffset);
            }

            if (lockOffset != 0f)
            {
                _output.Write(14, lockOffset);
            }

            if (!string.IsNullOrEmpty(activeBuff_id))
            {
                _output.Write(15, activeBuff_id);
            }

            if (!string.IsNullOrEmpty(onHitBuff_id))
            {
                _output.Write(16, onHitBuff_id);
            }

            if (!string.IsNullOrEmpty(portalDestination_id))
            {
                _output.Write(17, portalDestination_id);
            }

            if (!string.IsNullOrEmpty(lootTable_id))
            {
                _output.Write(18, lootTable_id);
            }

            if (DodgedStat != StatType.None)
            {
                _output.Write(19, (int)DodgedStat);
            }

            if (DodgeAwardDelay != 0f)
            {
                _output.Write(20, DodgeAwardDelay);
            }

            // Only null is skipped, so an empty hardpoint array still reaches Write.
            if (weaponHardpoints != null)
            {
                _output.Write(21, weaponHardpoints);
            }

        }
    }


}
