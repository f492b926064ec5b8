/*
 * Groups gameplay tuning numbers: continue costs, a shield depletion rate, an XP table, rival
 * spawn settings, and spawn intervals for bosses and transformations, each under its own key from
 * 1 to 10. ReadKey assigns one field per key, and Write sends a field only when it differs from
 * its initial value, using Write for floats and arrays and WriteZ for the ints. The min and max of
 * each interval pair are separate keys: 7 and 8 for bosses, 9 and 10 for transformations.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class BalanceConstants : RakshaItem
    {


        /// <summary>
        /// Starts as an empty array, which Write still emits; only a null array is skipped.
        /// </summary>
        public Resource[] ContinueCosts = new Resource[] {};
        [DefaultValue(0f)]
        public float ShieldDepleteRate;
        public XPBalanceTableItem[] XPBalanceTable = new XPBalanceTableItem[] {};
        [DefaultValue(0f)]
        public float RivalSpawnMinDistance;
        [DefaultValue(0f)]
        public float RivalSpawnInterval;
        [DefaultValue(0f)]
        public float RivalXPBonusIncrease;
        /// <summary>
        /// Kept as an int, unlike the float rival interval at key 5.
        /// </summary>
        [DefaultValue(0)]
        public int BossMinSpawnInterval;
        [DefaultValue(0)]
        public int BossMaxSpawnInterval;
        [DefaultValue(0)]
        public int TransformationMinSpawnInterval;
        [DefaultValue(0)]
        public int TransformationMaxSpawnInterval;
        public BalanceConstants()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    {
                        // The cast result replaces the whole array rather than adding to it.
                        ContinueCosts = (Resource[])_input.ReadObjects(typeof(Resource));
                        break;
                    }
                case 2:
                    ShieldDepleteRate = _input.ReadFloat();
                    break;
                case 3:
                    {
                        XPBalanceTable = (XPBalanceTableItem[])_input.ReadObjects(typeof(XPBalanceTableItem));
                        break;
                    }
                case 4:
                    RivalSpawnMinDistance = _input.ReadFloat();
                    break;
                case 5:
                    RivalSpawnInterval = _input.ReadFloat();
                    break;
                case 6:
                    RivalXPBonusIncrease = _input.ReadFloat();
                    break;
                case 7:
                    BossMinSpawnInterval = _input.ReadIntZ();
                    break;
                case 8:
                    BossMaxSpawnInterval = _input.ReadIntZ();
                    break;
                case 9:
                    TransformationMinSpawnInterval = _input.ReadIntZ();
                    break;
                case 10:
                    TransformationMaxSpawnInterval = _input.ReadIntZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (ContinueCosts != null)
            {
                _output.Write(1, ContinueCosts);
            }

            // Floats are compared with an exact != 0f, so even a tiny value such as 0.0001f is
            // written, and NaN, which compares unequal to 0f, is written too.
            if (ShieldDepleteRate != 0f)
            {
                _output.Write(2, ShieldDepleteRate);
            }

            if (XPBalanceTable != null)
            {
                _output.Write(3, XPBalanceTable);
            }

            if (RivalSpawnMinDistance != 0f)
            {
                _output.Write(4, RivalSpawnMinDistance);
            }

            if (RivalSpawnInterval != 0f)
            {
                _output.Write(5, RivalSpawnInterval);
            }

            if (RivalXPBonusIncrease != 0f)
            {
                _output.Write(6, RivalXPBonusIncrease);
            }

            // The int fields use WriteZ here and ReadIntZ in ReadKey; each key must keep the same
            // pair on both sides.
            if (BossMinSpawnInterval != 0)
            {
                _output.WriteZ(7, BossMinSpawnInterval);
            }

            if (BossMaxSpawnInterval != 0)
            {
                _output.WriteZ(8, BossMaxSpawnInterval);
            }

            if (TransformationMinSpawnInterval != 0)
            {
                _output.WriteZ(9, TransformationMinSpawnInterval);
            }

            if (TransformationMaxSpawnInterval != 0)
            {
                _output.WriteZ(10, TransformationMaxSpawnInterval);
            }

        }
    }


}
