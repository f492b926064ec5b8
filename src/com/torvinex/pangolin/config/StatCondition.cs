/*
 * Expresses one test of a stat against an amount: a scope, which stat, the comparison type and a
 * long amount, read from and written to keys 1 to 4.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class StatCondition : RakshaItem
    {


        /// <summary>
        /// The enum fields have no initializer and start at 0, and Write skips 0, so absence reads
        /// back as 0. The DefaultValue attributes name enum members. Round trips hold only while
        /// the skip check and the initial value agree.
        /// </summary>
        [DefaultValue(StatScopeType.Global)]
        public StatScopeType Scope;
        [DefaultValue(StatType.TotalScore)]
        public StatType Stat;
        [DefaultValue(EqualityType.EqualTo)]
        public EqualityType Test;
        [DefaultValue(0L)]
        public long Amount;
        public StatCondition()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    Scope = (StatScopeType)_input.ReadInt();
                    break;
                case 2:
                    Stat = (StatType)_input.ReadInt();
                    break;
                case 3:
                    Test = (EqualityType)_input.ReadInt();
                    break;
                case 4:
                    Amount = _input.ReadLongZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (Scope != 0)
            {
                _output.Write(1, (int)Scope);
            }

            if (Stat != 0)
            {
                _output.Write(2, (int)Stat);
            }

            if (Test != 0)
            {
                _output.Write(3, (int)Test);
            }

            if (Amount != 0L)
            {
                _output.WriteZ(4, Amount);
            }

        }
    }


}
