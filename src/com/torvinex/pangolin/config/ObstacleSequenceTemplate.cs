/*
 * Describes weighted obstacle sequences. ObstacleSequenceTemplate holds the selection weighting,
 * distance and cooldown settings, five lane-disable flags and a list of ObstacleSequenceItem
 * entries. Each entry names an obstacle template or a vehicle, along with its spawn placement and
 * delays. Both classes read keyed fields in ReadKey, skipping unknown keys, and write the same
 * keys in Write, omitting values equal to their initial state. The items resolve their template
 * and vehicle ids through the GameConfig database on each property access.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class ObstacleSequenceTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        /// <summary>
        /// Starts at 1f rather than 0. Write omits it only at exactly 1f, so an absent key 2 reads
        /// back as 1f.
        /// </summary>
        [DefaultValue(1f)]
        public float weighting = 1f;
        [DefaultValue(0f)]
        public float minDistance;
        [DefaultValue(false)]
        public bool flippable;
        [DefaultValue(0f)]
        public float minSpawnCooldownDistance;
        [DefaultValue(0f)]
        public float maxSpawnCooldownDistance;
        [DefaultValue(0f)]
        public float disableVehicleSpawningDistance;
        /// <summary>
        /// The lane flags map to keys 8 to 12 in order, disableLane1 at 8 through disableLane5 at
        /// 12. False is never written, so only the flags that are set appear in the output.
        /// </summary>
        [DefaultValue(false)]
        public bool disableLane1;
        [DefaultValue(false)]
        public bool disableLane2;
        [DefaultValue(false)]
        public bool disableLane3;
        [DefaultValue(false)]
        public bool disableLane4;
        [DefaultValue(false)]
        public bool disableLane5;
        /// <summary>
        /// Read as nested ObstacleSequenceItem objects under key 13. The initial empty array stays
        /// when the key is absent.
        /// </summary>
        public ObstacleSequenceItem[] obstacles = new ObstacleSequenceItem[] {};
        public ObstacleSequenceTemplate()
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
                    weighting = _input.ReadFloat();
                    break;
                case 3:
                    minDistance = _input.ReadFloat();
                    break;
                case 4:
                    flippable = _input.ReadBool();
                    break;
                case 5:
                    minSpawnCooldownDistance = _input.ReadFloat();
                    break;
                case 6:
                    maxSpawnCooldownDistance = _input.ReadFloat();
                    break;
                case 7:
                    disableVehicleSpawningDistance = _input.ReadFloat();
                    break;
                case 8:
                    disableLane1 = _input.ReadBool();
                    break;
                case 9:
                    disableLane2 = _input.ReadBool();
                    break;
                case 10:
                    disableLane3 = _input.ReadBool();
                    break;
                case 11:
                    disableLane4 = _input.ReadBool();
                    break;
                case 12:
                    disableLane5 = _input.ReadBool();
                    break;
                case 13:
                    {
                        obstacles = (ObstacleSequenceItem[])_input.ReadObjects(typeof(ObstacleSequenceItem));
                        break;
                    }
                default:
                    // Unknown keys are skipped, so input carrying extra keys still loads the known
                    // ones.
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

            // Compared exactly: a weighting of 0.999f is written, while 1f is not.
            if (weighting != 1f)
            {
                _output.Write(2, weighting);
            }

            if (minDistance != 0f)
            {
                _output.Write(3, minDistance);
            }

            if (flippable)
            {
                _output.Write(4, flippable);
            }

            if (minSpawnCooldownDistance != 0f)
            {
                _output.Write(5, minSpawnCooldownDistance);
            }

            if (maxSpawnCooldownDistance != 0f)
            {
                _output.Write(6, maxSpawnCooldownDistance);
            }

            if (disableVehicleSpawningDistance != 0f)
            {
                _output.Write(7, disableVehicleSpawningDistance);
            }

            // Booleans are emitted only when true, and a missing key reads back as false from the
            // field default.
            if (disableLane1)
            {
                _output.Write(8, disableLane1);
            }

            if (disableLane2)
            {
                _output.Write(9, disableLane2);
            }

            if (disableLane3)
            {
                _output.Write(10, disableLane3);
            }

            if (disableLane4)
            {
                _output.Write(11, disableLane4);
            }

            if (disableLane5)
            {
                _output.Write(12, disableLane5);
            }

            // Only a null list is skipped, so the initial empty array is still passed to Write.
            if (obstacles != null)
            {
                _output.Write(13, obstacles);
            }

        }
    }


    /// <summary>
    /// One step in a sequence, stored under keys 1 to 8. It names an obstacle template by
    /// template_id and a vehicle by vehicle_id, plus spawn position type, lane, lane clamping, time
    /// and distance delays and a follow speed.
    /// </summary>
    public class ObstacleSequenceItem : RakshaItem
    {


        [DefaultValue("")]
        public string template_id = "";
        [DefaultValue("")]
        public string vehicle_id = "";
        /// <summary>
        /// There is no initializer, so the enum starts at its zero value. That is what Write tests
        /// against at key 3 and what an absent key leaves.
        /// </summary>
        [DefaultValue(ObstacleSpawnType.FixedPosition)]
        public ObstacleSpawnType spawnPositionType;
        /// <summary>
        /// spawnLane is a float, not an int, so fractional lane values are read and written
        /// unchanged.
        /// </summary>
        [DefaultValue(0f)]
        public float spawnLane;
        [DefaultValue(false)]
        public bool clampToLane;
        [DefaultValue(0f)]
        public float timeDelay;
        [DefaultValue(0f)]
        public float distanceDelay;
        [DefaultValue(0f)]
        public float followPlayerSpeed;
        /// <summary>
        /// Looked up anew on every get. Obstacle templates and NPC vehicles use separate lookups,
        /// so the two ids are not interchangeable.
        /// </summary>
        public ObstacleTemplate template
        {
            get { return GetDb<GameConfig>().GetObstacleDatabaseById(template_id); }
        }
        public VehicleTemplate vehicle
        {
            get { return GetDb<GameConfig>().GetNpcVehicleDatabaseById(vehicle_id); }
        }
        public ObstacleSequenceItem()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    template_id = _input.ReadString();
                    break;
                case 2:
                    vehicle_id = _input.ReadString();
                    break;
                case 3:
                    // The int is cast straight to ObstacleSpawnType, so numbers without a named
                    // member are kept as they are.
                    spawnPositionType = (ObstacleSpawnType)_input.ReadInt();
                    break;
                case 4:
                    spawnLane = _input.ReadFloat();
                    break;
                case 5:
                    clampToLane = _input.ReadBool();
                    break;
                case 6:
                    timeDelay = _input.ReadFloat();
                    break;
                case 7:
                    distanceDelay = _input.ReadFloat();
                    break;
                case 8:
                    followPlayerSpeed = _input.ReadFloat();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(template_id))
            {
                _output.Write(1, template_id);
            }

            if (!string.IsNullOrEmpty(vehicle_id))
            {
                _output.Write(2, vehicle_id);
            }

            if (spawnPositionType != 0)
            {
                _output.Write(3, (int)spawnPositionType);
            }

            if (spawnLane != 0f)
            {
                _output.Write(4, spawnLane);
            }

            if (clampToLane)
            {
                _output.Write(5, clampToLane);
            }

            if (timeDelay != 0f)
            {
                _output.Write(6, timeDelay);
            }

            if (distanceDelay != 0f)
            {
                _output.Write(7, distanceDelay);
            }

            if (followPlayerSpeed != 0f)
            {
                _output.Write(8, followPlayerSpeed);
            }

        }
    }


}
