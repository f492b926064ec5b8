/*
 * Counts purchases for one day: UnixDay, PurchasesCount and UsdCentsSpent, all Int32 values under
 * keys 1 to 3.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class PurchaseDayStat : ProtoItem
    {

        [DefaultValue(0)]
        public Int32 UnixDay;
        [DefaultValue(0)]
        public Int32 PurchasesCount;
        [DefaultValue(0)]
        public Int32 UsdCentsSpent;
        public PurchaseDayStat()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    UnixDay = _input.ReadIntZ();
                    break;
                case 2:
                    PurchasesCount = _input.ReadIntZ();
                    break;
                case 3:
                    UsdCentsSpent = _input.ReadIntZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Each value is written with WriteZ to pair with ReadIntZ, and a zero is left out. For
        /// example, a day with PurchasesCount 0 and UsdCentsSpent 0 writes only key 1.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (UnixDay != 0)
            {
                _output.WriteZ(1, UnixDay);
            }

            if (PurchasesCount != 0)
            {
                _output.WriteZ(2, PurchasesCount);
            }

            if (UsdCentsSpent != 0)
            {
                _output.WriteZ(3, UsdCentsSpent);
            }

        }
    }


}
