/*
 * Holds the full configuration of one vehicle: identity and level, prefab and sound references,
 * movement and handling values, health and scoring, spawn weighting and restrictions, liveries,
 * upgrades, and unlock cost and requirements. ReadKey maps raksha keys 1 through 53 onto these
 * fields, reading nested objects for sub-configurations and lists for liveries and upgrades, and
 * skips any other key. Write emits the same keys in ascending order and omits each field that
 * still equals its initializer, so the reader's initial values fill the gaps. Four properties turn
 * stored ids into buff, zone, loot table and skin objects through the GameConfig database.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class VehicleTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string name = "";
        [DefaultValue(0)]
        public int level;
        [DefaultValue("")]
        public string prefab = "";
        [DefaultValue("")]
        public string armorPrefab = "";
        [DefaultValue("")]
        public string shieldPrefab = "";
        [DefaultValue("")]
        public string explosionPrefab = "";
        [DefaultValue("")]
        public string specular = "";
        [DefaultValue("")]
        public string SFXLoop = "";
        [DefaultValue("")]
        public string explosionSfx = "";
        [DefaultValue(MissionTagType.NA)]
        public MissionTagType missionTag;
        [DefaultValue(0f)]
        public float worldSize;
        [DefaultValue(0f)]
        public float speed;
        [DefaultValue(0)]
        public int health;
        [DefaultValue(HealthType.Scaling)]
        public HealthType healthType;
        [DefaultValue(0f)]
        public float collisionDamage;
        [DefaultValue(0L)]
        public long pointsValue;
        /// <summary>
        /// Defaults to 1f rather than 0, and Write skips it only at exactly 1f. The initializer and
        /// that test must agree, or a value is lost on the round trip. For example, if the
        /// initializer were changed to 2f but the test left at 1f, a stored 1f would be omitted and
        /// read back as 2f.
        /// </summary>
        [DefaultValue(1f)]
        public float distanceScoreMultiplier = 1f;
        /// <summary>
        /// Write compares this field with StatType.None rather than 0, which matches its explicit
        /// initializer.
        /// </summary>
        [DefaultValue(StatType.None)]
        public StatType DodgedStat = StatType.None;
        [DefaultValue(0f)]
        public float DodgeAwardDelay;
        [DefaultValue(HandlingType.Fixed)]
        public HandlingType handlingType;
        [DefaultValue(HandlingDirection.Horizontal)]
        public HandlingDirection handlingDirection;
        /// <summary>
        /// Another 1f default; key 23 is written only when the value differs from 1f.
        /// </summary>
        [DefaultValue(1f)]
        public float handlingMultiplier = 1f;
        [DefaultValue(0f)]
        public float handlingPosition;
        [DefaultValue(0f)]
        public float handlingDelay;
        [DefaultValue(0f)]
        public float playerDriveDistance;
        [DefaultValue(false)]
        public bool permanent;
        [DefaultValue(0f)]
        public float duration;
        [DefaultValue(0)]
        public int droneCount;
        /// <summary>
        /// The _id strings here are what gets stored and serialized; the matching properties below
        /// resolve them to objects on demand.
        /// </summary>
        [DefaultValue("")]
        public string activeBuff_id = "";
        [DefaultValue("")]
        public string forcedZoneChange_id = "";
        /// <summary>
        /// Like DodgedStat, its omitted value is the None member, which matches the initializer.
        /// </summary>
        [DefaultValue(EventPrefabOverrideType.None)]
        public EventPrefabOverrideType eventPrefabOverride = EventPrefabOverrideType.None;
        [DefaultValue(null)]
        public WeaponSystemTemplate weaponSystem;
        [DefaultValue(null)]
        public VehicleLevelSystem levelSystem;
        [DefaultValue(null)]
        public VehicleDestruction destruction;
        [DefaultValue(null)]
        public ExplodeSettings explodeSettings;
        [DefaultValue("")]
        public string lootTable_id = "";
        /// <summary>
        /// Defaults to 1f and is written under key 38 only when it differs, so an absent key reads
        /// back as 1f.
        /// </summary>
        [DefaultValue(1f)]
        public float weighting = 1f;
        /// <summary>
        /// Defaults to 0 and is written under key 39 only when non-zero, unlike weighting, whose
        /// baseline is 1f.
        /// </summary>
        [DefaultValue(0f)]
        public float weightingScalingFactor;
        [DefaultValue(0f)]
        public float minDistance;
        [DefaultValue(0f)]
        public float nextSpawnDelay;
        /// <summary>
        /// Stored and serialized independently of laneRestriction, and each is written on its own
        /// condition.
        /// </summary>
        [DefaultValue(false)]
        public bool hasLaneRestriction;
        [DefaultValue(0)]
        public int laneRestriction;
        /// <summary>
        /// Declared among the spawn fields but carried under key 53, the highest key, so it is read
        /// and written after the unlock requirements.
        /// </summary>
        [DefaultValue(false)]
        public bool tierFlagship;
        [DefaultValue(null)]
        public SpawnRestriction spawnRestriction;
        /// <summary>
        /// Holds a LiverySlot value, the same type as each livery's slot field, and is written only
        /// when its underlying value is non-zero.
        /// </summary>
        [DefaultValue(LiverySlot.None)]
        public LiverySlot defaultLivery;
        [DefaultValue("")]
        public string defaultSkin_id = "";
        /// <summary>
        /// Starts as an empty, non-null array, so Write emits key 47 even for a vehicle with no
        /// liveries.
        /// </summary>
        public VehicleLiveryTemplate[] liveries = new VehicleLiveryTemplate[] {};
        /// <summary>
        /// The unlock cost and the three requirement objects use keys 48 and 50 to 52; each is
        /// optional and independent of the others.
        /// </summary>
        [DefaultValue(null)]
        public Resource unlockCost;
        /// <summary>
        /// Also starts empty but non-null, so key 49 is always written unless the array is set to
        /// null.
        /// </summary>
        public UpgradeItem[] upgradeOptions = new UpgradeItem[] {};
        [DefaultValue(null)]
        public VehicleUnlockRequirementOtherVehicle requireOtherVehicle;
        [DefaultValue(null)]
        public VehicleUnlockRequirementPlayerLevel requirePlayerLevel;
        [DefaultValue(null)]
        public VehicleUnlockRequirementStat requireStat;
        /// <summary>
        /// Each of these four properties calls GetDb&lt;GameConfig&gt;() and its lookup on every
        /// access, with no caching, so a change to the id field takes effect on the next read.
        /// </summary>
        public BuffTemplate activeBuff
        {
            get { return GetDb<GameConfig>().GetBuffDatabaseById(activeBuff_id); }
        }
        public ZoneTemplate forcedZoneChange
        {
            get { return GetDb<GameConfig>().GetZoneDatabaseById(forcedZoneChange_id); }
        }
        public LootTableTemplate lootTable
        {
            get { return GetDb<GameConfig>().GetLootTableDatabaseById(lootTable_id); }
        }
        public SkinConfig defaultSkin
        {
            get { return GetDb<GameConfig>().GetSkinConfigById(defaultSkin_id); }
        }
        public VehicleTemplate()
        {
        }

        /// <summary>
        /// Each case replaces its field outright, so a repeated key keeps its last value. Nested
        /// objects and arrays are read whole and cast, and the cast throws InvalidCastException if
        /// the type read differs.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    id = _input.ReadString();
                    break;
                case 2:
                    name = _input.ReadString();
                    break;
                case 3:
                    // The integer fields level, health, droneCount and laneRestriction use
                    // ReadIntZ, and pointsValue uses ReadLongZ. Each matches a WriteZ under the
                    // same key in Write, and both sides must change together.
                    level = _input.ReadIntZ();
                    break;
                case 4:
                    prefab = _input.ReadString();
                    break;
                case 5:
                    armorPrefab = _input.ReadString();
                    break;
                case 6:
                    shieldPrefab = _input.ReadString();
                    break;
                case 7:
                    explosionPrefab = _input.ReadString();
                    break;
                case 8:
                    specular = _input.ReadString();
                    break;
                case 9:
                    SFXLoop = _input.ReadString();
                    break;
                case 10:
                    explosionSfx = _input.ReadString();
                    break;
                case 11:
                    // Enums arrive as plain ints and are cast without a range check, so a number
                    // with no named member is kept as it is.
                    missionTag = (MissionTagType)_input.ReadInt();
                    break;
                case 12:
                    worldSize = _input.ReadFloat();
                    break;
                case 13:
                    speed = _input.ReadFloat();
                    break;
                case 14:
                    health = _input.ReadIntZ();
                    break;
                case 15:
                    healthType = (HealthType)_input.ReadInt();
                    break;
                case 16:
                    collisionDamage = _input.ReadFloat();
                    break;
                case 17:
                    pointsValue = _input.ReadLongZ();
                    break;
                case 18:
                    distanceScoreMultiplier = _input.ReadFloat();
                    break;
                case 19:
                    DodgedStat = (StatType)_input.ReadInt();
                    break;
                case 20:
                    DodgeAwardDelay = _input.ReadFloat();
                    break;
                case 21:
                    handlingType = (HandlingType)_input.ReadInt();
                    break;
                case 22:
                    handlingDirection = (HandlingDirection)_input.ReadInt();
                    break;
                case 23:
                    handlingMultiplier = _input.ReadFloat();
                    break;
                case 24:
                    handlingPosition = _input.ReadFloat();
                    break;
                case 25:
                    handlingDelay = _input.ReadFloat();
                    break;
                case 26:
                    playerDriveDistance = _input.ReadFloat();
                    break;
                case 27:
                    permanent = _input.ReadBool();
                    break;
                case 28:
                    duration = _input.ReadFloat();
                    break;
                case 29:
                    droneCount = _input.ReadIntZ();
                    break;
                case 30:
                    activeBuff_id = _input.ReadString();
                    break;
                case 31:
                    forcedZoneChange_id = _input.ReadString();
                    break;
                case 32:
                    eventPrefabOverride = (EventPrefabOverrideType)_input.ReadInt();
                    break;
                case 33:
                    // Sub-configurations are read as nested objects and replace the null default;
                    // a vehicle with none of keys 33 to 36 keeps them null.
                    weaponSystem = (WeaponSystemTemplate)_input.ReadObject(typeof(WeaponSystemTemplate));
                    break;
                case 34:
                    levelSystem = (VehicleLevelSystem)_input.ReadObject(typeof(VehicleLevelSystem));
                    break;
                case 35:
                    destruction = (VehicleDestruction)_input.ReadObject(typeof(VehicleDestruction));
                    break;
                case 36:
                    explodeSettings = (ExplodeSettings)_input.ReadObject(typeof(ExplodeSettings));
                    break;
                case 37:
                    lootTable_id = _input.ReadString();
                    break;
                case 38:
                    weighting = _input.ReadFloat();
                    break;
                case 39:
                    weightingScalingFactor = _input.ReadFloat();
                    break;
                case 40:
                    minDistance = _input.ReadFloat();
                    break;
                case 41:
                    nextSpawnDelay = _input.ReadFloat();
                    break;
                case 42:
                    hasLaneRestriction = _input.ReadBool();
                    break;
                case 43:
                    laneRestriction = _input.ReadIntZ();
                    break;
                case 44:
                    spawnRestriction = (SpawnRestriction)_input.ReadObject(typeof(SpawnRestriction));
                    break;
                case 45:
                    defaultLivery = (LiverySlot)_input.ReadInt();
                    break;
                case 46:
                    defaultSkin_id = _input.ReadString();
                    break;
                case 47:
                    {
                        // The livery and upgrade lists replace the empty initial arrays only when
                        // their keys appear.
                        liveries = (VehicleLiveryTemplate[])_input.ReadObjects(typeof(VehicleLiveryTemplate));
                        break;
                    }
                case 48:
                    unlockCost = (Resource)_input.ReadObject(typeof(Resource));
                    break;
                case 49:
                    {
                        upgradeOptions = (UpgradeItem[])_input.ReadObjects(typeof(UpgradeItem));
                        break;
                    }
                case 50:
                    requireOtherVehicle = (VehicleUnlockRequirementOtherVehicle)_input.ReadObject(typeof(VehicleUnlockRequirementOtherVehicle));
                    break;
                case 51:
                    requirePlayerLevel = (VehicleUnlockRequirementPlayerLevel)_input.ReadObject(typeof(VehicleUnlockRequirementPlayerLevel));
                    break;
                case 52:
                    requireStat = (VehicleUnlockRequirementStat)_input.ReadObject(typeof(VehicleUnlockRequirementStat));
                    break;
                case 53:
                    tierFlagship = _input.ReadBool();
                    break;
                // Keys outside 1 to 53 are passed to Skip rather than assigned.
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Keys go out in ascending order, and each test matches the field's initializer. Empty
        /// strings, zeros, false and null are dropped, while the three 1f fields are dropped only
        /// at 1f. A new vehicle with only id "v" set therefore writes key 1 and then only keys 47
        /// and 49, because those arrays are empty but non-null.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(id))
            {
                _output.Write(1, id);
            }

            if (!string.IsNullOrEmpty(name))
            {
                _output.Write(2, name);
            }

            if (level != 0)
            {
                _output.WriteZ(3, level);
            }

            if (!string.IsNullOrEmpty(prefab))
            {
                _output.Write(4, prefab);
            }

            if (!string.IsNullOrEmpty(armorPrefab))
            {
                _output.Write(5, armorPrefab);
            }

            if (!string.IsNullOrEmpty(shieldPrefab))
            {
                _output.Write(6, shieldPrefab);
            }

            if (!string.IsNullOrEmpty(explosionPrefab))
            {
                _output.Write(7, explosionPrefab);
            }

            if (!string.IsNullOrEmpty(specular))
            {
                _output.Write(8, specular);
            }

            if (!string.IsNullOrEmpty(SFXLoop))
            {
                _output.Write(9, SFXLoop);
            }

            if (!string.IsNullOrEmpty(explosionSfx))
            {
                _output.Write(10, explosionSfx);
            }

            // missionTag, healthType, handlingType, handlingDirection and defaultLivery are tested
            // against 0 rather than a named member, so whichever member has the value 0 is the one
            // left out.
            if (missionTag != 0)
            {
                _output.Write(11, (int)missionTag);
            }

            if (worldSize != 0f)
            {
                _output.Write(12, worldSize);
            }

            if (speed != 0f)
            {
                _output.Write(13, speed);
            }

            if (health != 0)
            {
                _output.WriteZ(14, health);
            }

            if (healthType != 0)
            {
                _output.Write(15, (int)healthType);
            }

            if (collisionDamage != 0f)
            {
                _output.Write(16, collisionDamage);
            }

            if (pointsValue != 0L)
            {
                _output.WriteZ(17, pointsValue);
            }

            // Skipped only at exactly 1f; a multiplier of 0f is written, since 0f differs from the
            // default.
            if (distanceScoreMultiplier != 1f)
            {
                _output.Write(18, distanceScoreMultiplier);
            }

            // DodgedStat and eventPrefabOverride are tested against their None members, which
            // matches their explicit initializers.
            if (DodgedStat != StatType.None)
            {
                _output.Write(19, (int)DodgedStat);
            }

            if (DodgeAwardDelay != 0f)
            {
                _output.Write(20, DodgeAwardDelay);
            }

            if (handlingType != 0)
            {
                _output.Write(21, (int)handlingType);
            }

            if (handlingDirection != 0)
            {
                _output.Write(22, (int)handlingDirection);
            }

            if (handlingMultiplier != 1f)
            {
                _output.Write(23, handlingMultiplier);
            }

            if (handlingPosition != 0f)
            {
                _output.Write(24, handlingPosition);
            }

            if (handlingDelay != 0f)
            {
                _output.Write(25, handlingDelay);
            }

            if (playerDriveDistance != 0f)
            {
                _output.Write(26, playerDriveDistance);
            }

            if (permanent)
            {
                _output.Write(27, permanent);
            }

            if (duration != 0f)
            {
                _output.Write(28, duration);
            }

            if (droneCount != 0)
            {
                _output.WriteZ(29, droneCount);
            }

            if (!string.IsNullOrEmpty(activeBuff_id))
            {
                _output.Write(30, activeBuff_id);
            }

            if (!string.IsNullOrEmpty(forcedZoneChange_id))
            {
                _output.Write(31, forcedZoneChange_id);
            }

            if (eventPrefabOverride != EventPrefabOverrideType.None)
            {
                _output.Write(32, (int)eventPrefabOverride);
            }

            // Nested objects are written with the trailing true argument, while the liveries and
            // upgradeOptions arrays use the array overload without it.
            if (weaponSystem != null)
            {
                _output.Write(33, weaponSystem, true);
            }

            if (levelSystem != null)
            {
                _output.Write(34, levelSystem, true);
            }

            if (destruction != null)
            {
                _output.Write(35, destruction, true);
            }

            if (explodeSettings != null)
            {
                _output.Write(36, explodeSettings, true);
            }

            if (!string.IsNullOrEmpty(lootTable_id))
            {
                _output.Write(37, lootTable_id);
            }

            if (weighting != 1f)
            {
                _output.Write(38, weighting);
            }

            if (weightingScalingFactor != 0f)
            {
                _output.Write(39, weightingScalingFactor);
            }

            if (minDistance != 0f)
            {
                _output.Write(40, minDistance);
            }

            if (nextSpawnDelay != 0f)
            {
                _output.Write(41, nextSpawnDelay);
            }

            // The flag and laneRestriction are tested separately. A true flag with laneRestriction
            // 0 writes key 42 but not key 43, and the reader's default of 0 restores the missing
            // value.
            if (hasLaneRestriction)
            {
                _output.Write(42, hasLaneRestriction);
            }

            if (laneRestriction != 0)
            {
                _output.WriteZ(43, laneRestriction);
            }

            if (spawnRestriction != null)
            {
                _output.Write(44, spawnRestriction, true);
            }

            if (defaultLivery != 0)
            {
                _output.Write(45, (int)defaultLivery);
            }

            if (!string.IsNullOrEmpty(defaultSkin_id))
            {
                _output.Write(46, defaultSkin_id);
            }

            // Only null suppresses these arrays; an empty array is still written.
            if (liveries != null)
            {
                _output.Write(47, liveries);
            }

            if (unlockCost != null)
            {
                _output.Write(48, unlockCost, true);
            }

            if (upgradeOptions != null)
            {
                _output.Write(49, upgradeOptions);
            }

            if (requireOtherVehicle != null)
            {
                _output.Write(50, requireOtherVehicle, true);
            }

            if (requirePlayerLevel != null)
            {
                _output.Write(51, requirePlayerLevel, true);
            }

            if (requireStat != null)
            {
                _output.Write(52, requireStat, true);
            }

            // tierFlagship goes last because it has the highest key, not because of where its
            // field is declared.
            if (tierFlagship)
            {
                _output.Write(53, tierFlagship);
            }

        }
    }


}
