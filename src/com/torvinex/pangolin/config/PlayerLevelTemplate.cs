/*
 * Describes one player level: its number, the XP needed, a fuel refresh flag, a list of resource
 * rewards, four reward scale factors, and ids for a vehicle, a transformation and a chest shown as
 * rewards. ReadKey assigns each keyed field and Write emits it under the same key. Write omits
 * values equal to the initial ones, so an absent key leaves that initial value in place. The three
 * Display properties resolve their ids against the GameConfig database each time they are read.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class PlayerLevelTemplate : RakshaItem
    {


        [DefaultValue(0)]
        public int Level;
        [DefaultValue(0)]
        public int XpRequired;
        [DefaultValue(false)]
        public bool RefreshFuel;
        /// <summary>
        /// Starts as an empty array rather than null, so it can be iterated without a null check
        /// when key 4 never appears on read.
        /// </summary>
        public Resource[] Rewards = new Resource[] {};
        /// <summary>
        /// The scale factors start at 1f and are written only when they differ from it; a level
        /// with all four at 1f serializes none of them.
        /// </summary>
        [DefaultValue(1f)]
        public float RewardScaleSoftCurrency1 = 1f;
        [DefaultValue(1f)]
        public float RewardScalePremium = 1f;
        [DefaultValue(1f)]
        public float RewardScaleXp = 1f;
        [DefaultValue(1f)]
        public float RewardScaleEventCurrency1 = 1f;
        [DefaultValue("")]
        public string DisplayVehicleReward_id = "";
        [DefaultValue("")]
        public string DisplayTransformationReward_id = "";
        [DefaultValue("")]
        public string DisplayChestReward_id = "";
        /// <summary>
        /// Each read calls GetDb&lt;GameConfig&gt;() with the stored id, and no result is cached.
        /// </summary>
        public VehicleTemplate DisplayVehicleReward
        {
            get { return GetDb<GameConfig>().GetPlayerVehicleDatabaseById(DisplayVehicleReward_id); }
        }
        public VehicleTemplate DisplayTransformationReward
        {
            get { return GetDb<GameConfig>().GetTransformationVehicleDatabaseById(DisplayTransformationReward_id); }
        }
        public ChestTemplate DisplayChestReward
        {
            get { return GetDb<GameConfig>().GetChestDatabaseById(DisplayChestReward_id); }
        }
        public PlayerLevelTemplate()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    Level = _input.ReadIntZ();
                    break;
                case 2:
                    XpRequired = _input.ReadIntZ();
                    break;
                case 3:
                    RefreshFuel = _input.ReadBool();
                    break;
                // The whole array is replaced by what ReadObjects returns; if key 4 appears twice,
                // only the last array read is kept.
                case 4:
                    {
                        Rewards = (Resource[])_input.ReadObjects(typeof(Resource));
                        break;
                    }
                case 5:
                    RewardScaleSoftCurrency1 = _input.ReadFloat();
                    break;
                case 6:
                    RewardScalePremium = _input.ReadFloat();
                    break;
                case 7:
                    RewardScaleXp = _input.ReadFloat();
                    break;
                case 8:
                    RewardScaleEventCurrency1 = _input.ReadFloat();
                    break;
                case 9:
                    DisplayVehicleReward_id = _input.ReadString();
                    break;
                case 10:
                    DisplayTransformationReward_id = _input.ReadString();
                    break;
                case 11:
                    DisplayChestReward_id = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (Level != 0)
            {
                _output.WriteZ(1, Level);
            }

            if (XpRequired != 0)
            {
                _output.WriteZ(2, XpRequired);
            }

            // False is the initial value and is not written, so reading with key 3 absent keeps
            // false.
            if (RefreshFuel)
            {
                _output.Write(3, RefreshFuel);
            }

            // Unlike the other fields, rewards are written whenever the array is not null, even
            // when it is empty, so key 4 appears for the initial empty array too.
            if (Rewards != null)
            {
                _output.Write(4, Rewards);
            }

            // The comparison is exact, so a value such as 1.0000001f counts as changed and is
            // written under key 5.
            if (RewardScaleSoftCurrency1 != 1f)
            {
                _output.Write(5, RewardScaleSoftCurrency1);
            }

            if (RewardScalePremium != 1f)
            {
                _output.Write(6, RewardScalePremium);
            }

            if (RewardScaleXp != 1f)
            {
                _output.Write(7, RewardScaleXp);
            }

            if (RewardScaleEventCurrency1 != 1f)
            {
                _output.Write(8, RewardScaleEventCurrency1);
            }

            if (!string.IsNullOrEmpty(DisplayVehicleReward_id))
            {
                _output.Write(9, DisplayVehicleReward_id);
            }

            if (!string.IsNullOrEmpty(DisplayTransformationReward_id))
            {
                _output.Write(10, DisplayTransformationReward_id);
            }

            if (!string.IsNullOrEmpty(DisplayChestReward_id))
            {
                _output.Write(11, DisplayChestReward_id);
            }

        }
    }


}
