/*
 * Describes pickups. PickupTemplate holds display and motion settings, the stat and upgrade it
 * relates to, and an array of PickupProgressionItem entries. Each entry can carry a resource, a
 * buff, a transformation vehicle or a random owned one, and a drone or a random owned one. Both
 * classes read keys in ReadKey, skip unknown keys, and write the same keys in Write, leaving out
 * values equal to their starting state. The id fields of an entry are resolved through the
 * GameConfig database whenever their properties are read.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class PickupTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string prefab = "";
        [DefaultValue(0f)]
        public float worldSize;
        [DefaultValue(0f)]
        public float speed;
        [DefaultValue(0f)]
        public float duration;
        [DefaultValue(false)]
        public bool rotate;
        [DefaultValue(false)]
        public bool affectedByMagnet;
        [DefaultValue("")]
        public string collectSound = "";
        /// <summary>
        /// Starts as StatType.None and is written at key 9 only when different, so an absent key
        /// reads back as None. The same holds for upgradeRef with UpgradeType.None at key 12.
        /// </summary>
        [DefaultValue(StatType.None)]
        public StatType stat = StatType.None;
        /// <summary>
        /// The two motion enums have no initializer, so they start at zero and are written at keys
        /// 10 and 11 only when nonzero.
        /// </summary>
        [DefaultValue(HorizontalPickupMotionType.Physics)]
        public HorizontalPickupMotionType horizontalMotionType;
        [DefaultValue(VerticalPickupMotionType.Physics)]
        public VerticalPickupMotionType verticalMotionType;
        [DefaultValue(UpgradeType.None)]
        public UpgradeType upgradeRef = UpgradeType.None;
        /// <summary>
        /// Read as nested objects under key 13. An absent key keeps the initial empty array.
        /// </summary>
        public PickupProgressionItem[] pickupLevels = new PickupProgressionItem[] {};
        public PickupTemplate()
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
                    worldSize = _input.ReadFloat();
                    break;
                case 4:
                    speed = _input.ReadFloat();
                    break;
                case 5:
                    duration = _input.ReadFloat();
                    break;
                case 6:
                    rotate = _input.ReadBool();
                    break;
                case 7:
                    affectedByMagnet = _input.ReadBool();
                    break;
                case 8:
                    collectSound = _input.ReadString();
                    break;
                case 9:
                    // Enum keys arrive as ints and are cast without a range check.
                    stat = (StatType)_input.ReadInt();
                    break;
                case 10:
                    horizontalMotionType = (HorizontalPickupMotionType)_input.ReadInt();
                    break;
                case 11:
                    verticalMotionType = (VerticalPickupMotionType)_input.ReadInt();
                    break;
                case 12:
                    upgradeRef = (UpgradeType)_input.ReadInt();
                    break;
                case 13:
                    {
                        pickupLevels = (PickupProgressionItem[])_input.ReadObjects(typeof(PickupProgressionItem));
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

            // Floats are written only when not exactly 0f, so a speed of 0.001f is written and 0f
            // is not.
            if (worldSize != 0f)
            {
                _output.Write(3, worldSize);
            }

            if (speed != 0f)
            {
                _output.Write(4, speed);
            }

            if (duration != 0f)
            {
                _output.Write(5, duration);
            }

            if (rotate)
            {
                _output.Write(6, rotate);
            }

            if (affectedByMagnet)
            {
                _output.Write(7, affectedByMagnet);
            }

            if (!string.IsNullOrEmpty(collectSound))
            {
                _output.Write(8, collectSound);
            }

            if (stat != StatType.None)
            {
                _output.Write(9, (int)stat);
            }

            if (horizontalMotionType != 0)
            {
                _output.Write(10, (int)horizontalMotionType);
            }

            if (verticalMotionType != 0)
            {
                _output.Write(11, (int)verticalMotionType);
            }

            if (upgradeRef != UpgradeType.None)
            {
                _output.Write(12, (int)upgradeRef);
            }

            if (pickupLevels != null)
            {
                _output.Write(13, pickupLevels);
            }

        }
    }


    /// <summary>
    /// One entry in pickupLevels. It holds an optional nested Resource at key 1, a buff id, a
    /// transformation id with a flag for a random owned transformation, and a drone id with a flag
    /// for a random owned drone, under keys 2 to 6.
    /// </summary>
    public class PickupProgressionItem : RakshaItem
    {


        /// <summary>
        /// Stays null when key 1 is absent, and Write skips it when null, so a null value
        /// round-trips as an absent key.
        /// </summary>
        [DefaultValue(null)]
        public Resource resource;
        [DefaultValue("")]
        public string buff_id = "";
        [DefaultValue("")]
        public string transformation_id = "";
        [DefaultValue(false)]
        public bool randomOwnedTransformation;
        [DefaultValue("")]
        public string drone_id = "";
        [DefaultValue(false)]
        public bool randomOwnedDrone;
        public BuffTemplate buff
        {
            get { return GetDb<GameConfig>().GetBuffDatabaseById(buff_id); }
        }
        /// <summary>
        /// Transformation ids go through the transformation vehicle lookup, which differs from the
        /// NPC vehicle lookup used by obstacle sequence items.
        /// </summary>
        public VehicleTemplate transformation
        {
            get { return GetDb<GameConfig>().GetTransformationVehicleDatabaseById(transformation_id); }
        }
        /// <summary>
        /// Each get runs GetDroneDatabaseById with the current drone_id. The randomOwnedDrone flag
        /// is stored alongside but is not used by this property.
        /// </summary>
        public DroneTemplate drone
        {
            get { return GetDb<GameConfig>().GetDroneDatabaseById(drone_id); }
        }
        public PickupProgressionItem()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // Read whole as one nested Resource object.
                    resource = (Resource)_input.ReadObject(typeof(Resource));
                    break;
                case 2:
                    buff_id = _input.ReadString();
                    break;
                case 3:
                    transformation_id = _input.ReadString();
                    break;
                case 4:
                    randomOwnedTransformation = _input.ReadBool();
                    break;
                case 5:
                    drone_id = _input.ReadString();
                    break;
                case 6:
                    randomOwnedDrone = _input.ReadBool();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (resource != null)
            {
                _output.Write(1, resource, true);
            }

            if (!string.IsNullOrEmpty(buff_id))
            {
                _output.Write(2, buff_id);
            }

            if (!string.IsNullOrEmpty(transformation_id))
            {
                _output.Write(3, transformation_id);
            }

            if (randomOwnedTransformation)
            {
                _output.Write(4, randomOwnedTransformation);
            }

            if (!string.IsNullOrEmpty(drone_id))
            {
                _output.Write(5, drone_id);
            }

            if (randomOwnedDrone)
            {
                _output.Write(6, randomOwnedDrone);
            }

        }
    }


}
