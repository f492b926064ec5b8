/*
 * Defines a drone template and two nested charge-related records, each filling itself from keyed
 * input and writing itself back under the same keys. DroneTemplate reads strings, enums, floats
 * and a bool directly. For arrays of nested items and single nested objects it delegates to
 * ReadObjects and ReadObject, which build DroneBuffSystem, DroneChargeSystem and the other item
 * types. DroneBuffSystem and DroneChargeSystem store only buff and pickup ids, and turn them into
 * template objects through the game config database on each property access. In every Write,
 * fields still at their starting value are omitted, so that a record read back from the output
 * ends with the same values.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class DroneTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string name = "";
        [DefaultValue("")]
        public string prefab = "";
        [DefaultValue("")]
        public string explosionPrefab = "";
        [DefaultValue("")]
        public string blurryImage = "";
        /// <summary>
        /// Starts as an empty array, so Write emits key 6 even with no colour sets. The same holds
        /// for weaponHardpoints and upgradeOptions.
        /// </summary>
        public ColourSet[] colors = new ColourSet[] {};
        [DefaultValue(DronePlacementType.Linear)]
        public DronePlacementType placementType;
        [DefaultValue(0f)]
        public float horizontalOffset;
        [DefaultValue(0f)]
        public float verticalOffset;
        [DefaultValue(false)]
        public bool permanent;
        [DefaultValue(0f)]
        public float duration;
        public WeaponHardpointItem[] weaponHardpoints = new WeaponHardpointItem[] {};
        /// <summary>
        /// The nested objects from here on start as null. They are written only when they have been
        /// set, and they remain null when their key is absent.
        /// </summary>
        [DefaultValue(null)]
        public DroneBuffSystem droneBuffSystem;
        [DefaultValue(null)]
        public DroneChargeSystem droneChargeSystem;
        [DefaultValue(null)]
        public Resource unlock_cost;
        public UpgradeItem[] upgradeOptions = new UpgradeItem[] {};
        [DefaultValue(null)]
        public VehicleUnlockRequirementOtherVehicle requireOtherVehicle;
        [DefaultValue(null)]
        public VehicleUnlockRequirementPlayerLevel requirePlayerLevel;
        [DefaultValue(null)]
        public VehicleUnlockRequirementStat requireStat;
        public DroneTemplate()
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
                    name = _input.ReadString();
                    break;
                case 3:
                    prefab = _input.ReadString();
                    break;
                case 4:
                    explosionPrefab = _input.ReadString();
                    break;
                case 5:
                    blurryImage = _input.ReadString();
                    break;
                case 6:
                    {
                        // The elements are built by ReadObjects from the type alone, with no
                        // factory, unlike ChestTemplate's Rewards.
                        colors = (ColourSet[])_input.ReadObjects(typeof(ColourSet));
                        break;
                    }
                case 7:
                    placementType = (DronePlacementType)_input.ReadInt();
                    break;
                case 8:
                    horizontalOffset = _input.ReadFloat();
                    break;
                case 9:
                    verticalOffset = _input.ReadFloat();
                    break;
                case 10:
                    permanent = _input.ReadBool();
                    break;
                case 11:
                    duration = _input.ReadFloat();
                    break;
                case 12:
                    {
                        weaponHardpoints = (WeaponHardpointItem[])_input.ReadObjects(typeof(WeaponHardpointItem));
                        break;
                    }
                case 13:
                    droneBuffSystem = (DroneBuffSystem)_input.ReadObject(typeof(DroneBuffSystem));
                    break;
                case 14:
                    droneChargeSystem = (DroneChargeSystem)_input.ReadObject(typeof(DroneChargeSystem));
                    break;
                case 15:
                    unlock_cost = (Resource)_input.ReadObject(typeof(Resource));
                    break;
                case 16:
                    {
                        upgradeOptions = (UpgradeItem[])_input.ReadObjects(typeof(UpgradeItem));
                        break;
                    }
                case 17:
                    requireOtherVehicle = (VehicleUnlockRequirementOtherVehicle)_input.ReadObject(typeof(VehicleUnlockRequirementOtherVehicle));
                    break;
                case 18:
                    requirePlayerLevel = (VehicleUnlockRequirementPlayerLevel)_input.ReadObject(typeof(VehicleUnlockRequirementPlayerLevel));
                    break;
                case 19:
                    requireStat = (VehicleUnlockRequirementStat)_input.ReadObject(typeof(VehicleUnlockRequirementStat));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Writes keys 1 to 19 in ascending order. Single nested objects all use the overload with
        /// a third argument of true, while arrays use the two-argument form.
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

            if (!string.IsNullOrEmpty(prefab))
            {
                _output.Write(3, prefab);
            }

            if (!string.IsNullOrEmpty(explosionPrefab))
            {
                _output.Write(4, explosionPrefab);
            }

            if (!string.IsNullOrEmpty(blurryImage))
            {
                _output.Write(5, blurryImage);
            }

            if (colors != null)
            {
                _output.Write(6, colors);
            }

            if (placementType != 0)
            {
                _output.Write(7, (int)placementType);
            }

            // Floats are compared exactly with 0f. Because -0f equals 0f, a negative zero is
            // omitted and reads back as positive 0f.
            if (horizontalOffset != 0f)
            {
                _output.Write(8, horizontalOffset);
            }

            if (verticalOffset != 0f)
            {
                _output.Write(9, verticalOffset);
            }

            // Only true is written. A false value is left out and reads back as the field's
            // default of false.
            if (permanent)
            {
                _output.Write(10, permanent);
            }

            if (duration != 0f)
            {
                _output.Write(11, duration);
            }

            if (weaponHardpoints != null)
            {
                _output.Write(12, weaponHardpoints);
            }

            // A null nested object is skipped entirely, so the reader leaves the field null rather
            // than building an empty object.
            if (droneBuffSystem != null)
            {
                _output.Write(13, droneBuffSystem, true);
            }

            if (droneChargeSystem != null)
            {
                _output.Write(14, droneChargeSystem, true);
            }

            if (unlock_cost != null)
            {
                _output.Write(15, unlock_cost, true);
            }

            if (upgradeOptions != null)
            {
                _output.Write(16, upgradeOptions);
            }

            if (requireOtherVehicle != null)
            {
                _output.Write(17, requireOtherVehicle, true);
            }

            if (requirePlayerLevel != null)
            {
                _output.Write(18, requirePlayerLevel, true);
            }

            if (requireStat != null)
            {
                _output.Write(19, requireStat, true);
            }

        }
    }


    /// <summary>
    /// Names an upgrade type and a list of buff ids, and serialises them under keys 1 and 2.
    /// </summary>
    public class DroneBuffSystem : RakshaItem
    {


        [DefaultValue(UpgradeType.None)]
        public UpgradeType upgradeType = UpgradeType.None;
        public string[] chargeBuff_id = new string[] {};
        public BuffTemplate[] chargeBuff
        {
            // Array.ConvertAll maps each id in order through GetBuffDatabaseById, so the result
            // has one entry per id. For example, ids ["a","b"] give a two-element array.
            // ConvertAll throws ArgumentNullException if chargeBuff_id is null.
            get { return System.Array.ConvertAll(chargeBuff_id, GetDb<GameConfig>().GetBuffDatabaseById); }
        }
        public DroneBuffSystem()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    upgradeType = (UpgradeType)_input.ReadInt();
                    break;
                case 2:
                    chargeBuff_id = _input.ReadStrings();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (upgradeType != UpgradeType.None)
            {
                _output.Write(1, (int)upgradeType);
            }

            // An empty id array is still written, and only null is left out.
            if (chargeBuff_id != null)
            {
                _output.Write(2, chargeBuff_id);
            }

        }
    }


    /// <summary>
    /// Holds the charge settings: an upgrade type, a stat type, a list of integer charge values,
    /// and one buff id and one pickup id that are resolved through the game config on each property
    /// access.
    /// </summary>
    public class DroneChargeSystem : RakshaItem
    {


        [DefaultValue(UpgradeType.None)]
        public UpgradeType upgradeType = UpgradeType.None;
        [DefaultValue(StatType.None)]
        public StatType chargeType = StatType.None;
        /// <summary>
        /// Read with ReadInts rather than a Z variant, and written through the plain Write
        /// overload, so the two sides match on key 3.
        /// </summary>
        public int[] chargeValues = new int[] {};
        [DefaultValue("")]
        public string chargeBuff_id = "";
        [DefaultValue("")]
        public string chargePickup_id = "";
        public BuffTemplate chargeBuff
        {
            // Looks the buff up on every get. An empty chargeBuff_id is passed to the database
            // lookup as it is.
            get { return GetDb<GameConfig>().GetBuffDatabaseById(chargeBuff_id); }
        }
        public PickupTemplate chargePickup
        {
            get { return GetDb<GameConfig>().GetPickupDatabaseById(chargePickup_id); }
        }
        public DroneChargeSystem()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    upgradeType = (UpgradeType)_input.ReadInt();
                    break;
                case 2:
                    chargeType = (StatType)_input.ReadInt();
                    break;
                case 3:
                    chargeValues = _input.ReadInts();
                    break;
                case 4:
                    chargeBuff_id = _input.ReadString();
                    break;
                case 5:
                    chargePickup_id = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// The two enum keys are written only when they differ from None, which matches the
        /// initialisers for both fields.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (upgradeType != UpgradeType.None)
            {
                _output.Write(1, (int)upgradeType);
            }

            if (chargeType != StatType.None)
            {
                _output.Write(2, (int)chargeType);
            }

            if (chargeValues != null)
            {
                _output.Write(3, chargeValues);
            }

            if (!string.IsNullOrEmpty(chargeBuff_id))
            {
                _output.Write(4, chargeBuff_id);
            }

            if (!string.IsNullOrEmpty(chargePickup_id))
            {
                _output.Write(5, chargePickup_id);
            }

        }
    }


}
