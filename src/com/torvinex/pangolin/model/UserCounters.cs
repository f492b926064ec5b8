/*
 * Holds eight 64-bit counters under keys 1 to 8 as a keyed message, which UserProfileTO carries
 * under key 16. Every counter goes through the Z long reader and writer. A zero counter is not
 * written, and a missing key leaves the counter at zero, so zero and absent read back alike. Keys
 * above 8 are skipped, so input with more counters still loads.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class UserCounters : ProtoItem
    {

        [DefaultValue(0L)]
        public Int64 accum1;
        [DefaultValue(0L)]
        public Int64 accum2;
        [DefaultValue(0L)]
        public Int64 accum3;
        [DefaultValue(0L)]
        public Int64 accum4;
        [DefaultValue(0L)]
        public Int64 accum5;
        [DefaultValue(0L)]
        public Int64 accum6;
        [DefaultValue(0L)]
        public Int64 accum7;
        [DefaultValue(0L)]
        public Int64 accum8;
        public UserCounters()
        {
        }

        /// <summary>
        /// Called once per key found in the input. Each case only assigns, so a key that appears
        /// twice keeps its later value.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    accum1 = _input.ReadLongZ();
                    break;
                case 2:
                    accum2 = _input.ReadLongZ();
                    break;
                case 3:
                    accum3 = _input.ReadLongZ();
                    break;
                case 4:
                    accum4 = _input.ReadLongZ();
                    break;
                case 5:
                    accum5 = _input.ReadLongZ();
                    break;
                case 6:
                    accum6 = _input.ReadLongZ();
                    break;
                case 7:
                    accum7 = _input.ReadLongZ();
                    break;
                case 8:
                    accum8 = _input.ReadLongZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Writes in ascending key order, 1 to 8. An all-zero instance writes no fields, yet the
        /// profile still hands it to the output whenever its reference is non-null.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (accum1 != 0)
            {
                _output.WriteZ(1, accum1);
            }

            if (accum2 != 0)
            {
                _output.WriteZ(2, accum2);
            }

            if (accum3 != 0)
            {
                _output.WriteZ(3, accum3);
            }

            if (accum4 != 0)
            {
                _output.WriteZ(4, accum4);
            }

            if (accum5 != 0)
            {
                _output.WriteZ(5, accum5);
            }

            if (accum6 != 0)
            {
                _output.WriteZ(6, accum6);
            }

            if (accum7 != 0)
            {
                _output.WriteZ(7, accum7);
            }

            if (accum8 != 0)
            {
                _output.WriteZ(8, accum8);
            }

        }
    }


}
