/*
 * Holds four explosion numbers, a float range and a float damage plus two integer delay bounds,
 * and serialises them under keys 1 to 4. Each value is written only when it is nonzero, and the
 * integers use the ReadIntZ and WriteZ pair.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class ExplodeSettings : RakshaItem
    {


        [DefaultValue(0f)]
        public float Range;
        [DefaultValue(0f)]
        public float Damage;
        [DefaultValue(0)]
        public int MinDelayDamage;
        [DefaultValue(0)]
        public int MaxDelayDamage;
        public ExplodeSettings()
        {
        }

        /// <summary>
        /// Keys 1 and 2 read floats, and keys 3 and 4 read integers with ReadIntZ. Any other key is
        /// passed to Skip.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    Range = _input.ReadFloat();
                    break;
                case 2:
                    Damage = _input.ReadFloat();
                    break;
                case 3:
                    MinDelayDamage = _input.ReadIntZ();
                    break;
                case 4:
                    MaxDelayDamage = _input.ReadIntZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Floats are compared exactly with 0f, and integers with 0. A skipped field reads back as
        /// zero, which matches the fields' default starting values.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (Range != 0f)
            {
                _output.Write(1, Range);
            }

            if (Damage != 0f)
            {
                _output.Write(2, Damage);
            }

            if (MinDelayDamage != 0)
            {
                // WriteZ here must stay paired with ReadIntZ on keys 3 and 4.
                _output.WriteZ(3, MinDelayDamage);
            }

            if (MaxDelayDamage != 0)
            {
                _output.WriteZ(4, MaxDelayDamage);
            }

        }
    }


}
