/*
 * Holds an integer Min and Max pair that RakshaItem serializes under keys 1 and 2, using the Z
 * read and write forms on both sides; a value is omitted when it is zero. The two values are read
 * and written independently, and nothing here compares them.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class MinMax : RakshaItem
    {


        [DefaultValue(0)]
        public int Min;
        [DefaultValue(0)]
        public int Max;
        public MinMax()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    Min = _input.ReadIntZ();
                    break;
                case 2:
                    Max = _input.ReadIntZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (Min != 0)
            {
                _output.WriteZ(1, Min);
            }

            if (Max != 0)
            {
                _output.WriteZ(2, Max);
            }

        }
    }


}
