/*
 * Configures what a zone spawns: a spawn mode, vehicle and obstacle spawn intervals, lists of
 * enemy, rival and boss vehicles stored as id arrays, and obstacle sequences stored as nested
 * objects. ReadKey fills the id arrays with ReadStrings and the obstacles with ReadObjects, and
 * Write emits keys 1 to 9 in order. The Enemies, Rivals and Bosses properties each build a fresh
 * VehicleTemplate array by passing every id through a different GameConfig lookup.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class ZoneFaunaTemplate : RakshaItem
    {


        [DefaultValue(AISpawnMode.StandardLanes)]
        public AISpawnMode SpawnMode;
        /// <summary>
        /// The minimum and maximum intervals are stored as separate keys; nothing in this class
        /// checks that the minimum is not above the maximum.
        /// </summary>
        [DefaultValue(0)]
        public int MinVehicleSpawnInterval;
        [DefaultValue(0)]
        public int MaxVehicleSpawnInterval;
        [DefaultValue(0f)]
        public float InitialNoObstacleInterval;
        [DefaultValue(0f)]
        public float ObstacleSpawnInterval;
        /// <summary>
        /// The three id arrays start empty and are written whenever they are not null, even when
        /// empty.
        /// </summary>
        public string[] Enemies_id = new string[] {};
        public string[] Rivals_id = new string[] {};
        public string[] Bosses_id = new string[] {};
        public ObstacleSequenceTemplate[] Obstacles = new ObstacleSequenceTemplate[] {};
        public VehicleTemplate[] Enemies
        {
            // ConvertAll returns a new array of the same length as Enemies_id on every access,
            // each element coming from GetNpcVehicleDatabaseById; a null Enemies_id makes
            // ConvertAll throw ArgumentNullException.
            get { return System.Array.ConvertAll(Enemies_id, GetDb<GameConfig>().GetNpcVehicleDatabaseById); }
        }
        public VehicleTemplate[] Rivals
        {
            // Same pattern as Enemies but through the rival lookup, so these ids are resolved only
            // against that database.
            get { return System.Array.ConvertAll(Rivals_id, GetDb<GameConfig>().GetRivalVehicleDatabaseById); }
        }
        public VehicleTemplate[] Bosses
        {
            get { return System.Array.ConvertAll(Bosses_id, GetDb<GameConfig>().GetBossVehicleDatabaseById); }
        }
        public ZoneFaunaTemplate()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    SpawnMode = (AISpawnMode)_input.ReadInt();
                    break;
                case 2:
                    MinVehicleSpawnInterval = _input.ReadIntZ();
                    break;
                case 3:
                    MaxVehicleSpawnInterval = _input.ReadIntZ();
                    break;
                case 4:
                    InitialNoObstacleInterval = _input.ReadFloat();
                    break;
                case 5:
                    ObstacleSpawnInterval = _input.ReadFloat();
                    break;
                case 6:
                    // ReadStrings replaces the whole array rather than adding to it.
                    Enemies_id = _input.ReadStrings();
                    break;
                case 7:
                    Rivals_id = _input.ReadStrings();
                    break;
                case 8:
                    Bosses_id = _input.ReadStrings();
                    break;
                case 9:
                    {
                        Obstacles = (ObstacleSequenceTemplate[])_input.ReadObjects(typeof(ObstacleSequenceTemplate));
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (SpawnMode != 0)
            {
                _output.Write(1, (int)SpawnMode);
            }

            if (MinVehicleSpawnInterval != 0)
            {
                _output.WriteZ(2, MinVehicleSpawnInterval);
            }

            if (MaxVehicleSpawnInterval != 0)
            {
                _output.WriteZ(3, MaxVehicleSpawnInterval);
            }

            if (InitialNoObstacleInterval != 0f)
            {
                _output.Write(4, InitialNoObstacleInterval);
            }

            if (ObstacleSpawnInterval != 0f)
            {
                _output.Write(5, ObstacleSpawnInterval);
            }

            if (Enemies_id != null)
            {
                _output.Write(6, Enemies_id);
            }

            if (Rivals_id != null)
            {
                _output.Write(7, Rivals_id);
            }

            if (Bosses_id != null)
            {
                _output.Write(8, Bosses_id);
            }

            if (Obstacles != null)
            {
                _output.Write(9, Obstacles);
            }

        }
    }


}
