/*
 * Three serializable records, each describing one condition for unlocking a vehicle: owning
 * another vehicle by id, reaching a player level, or reaching a stat value. Each class reads its
 * fields key by key in ReadKey and writes them in Write using the same key numbers, so the two
 * methods must be edited together. Write omits any field still at its initialized value, and a
 * reader that starts from a new instance gets that value back for the missing key.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class VehicleUnlockRequirementOtherVehicle : RakshaItem
    {


        [DefaultValue("")]
        public string vehicle_id = "";
        /// <summary>
        /// Resolved through the GameConfig database on every access; only vehicle_id is stored and
        /// serialized, so the template itself never goes through Write.
        /// </summary>
        public VehicleTemplate vehicle
        {
            get { return GetDb<GameConfig>().GetPlayerVehicleDatabaseById(vehicle_id); }
        }
        public VehicleUnlockRequirementOtherVehicle()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    vehicle_id = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // Null and empty ids are both omitted, so either one reads back as the empty string
            // the field starts with.
            if (!string.IsNullOrEmpty(vehicle_id))
            {
                _output.Write(1, vehicle_id);
            }

        }
    }


    public class VehicleUnlockRequirementPlayerLevel : RakshaItem
    {


        [DefaultValue(0)]
        public int level;
        public VehicleUnlockRequirementPlayerLevel()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // Read with ReadIntZ to match the WriteZ call that writes key 1 in Write.
                    level = _input.ReadIntZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (level != 0)
            {
                _output.WriteZ(1, level);
            }

        }
    }


    public class VehicleUnlockRequirementStat : RakshaItem
    {


        [DefaultValue(StatType.TotalScore)]
        public StatType stat;
        [DefaultValue(0f)]
        public float value;
        public VehicleUnlockRequirementStat()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    stat = (StatType)_input.ReadInt();
                    break;
                case 2:
                    value = _input.ReadFloat();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (stat != 0)
            {
                _output.Write(1, (int)stat);
            }

            if (value != 0f)
            {
                _output.Write(2, value);
            }

        }
    }


}
