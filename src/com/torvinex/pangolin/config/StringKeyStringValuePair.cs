/*
 * Holds one string key and one string value, written as keys 1 and 2 and read back through
 * ReadKey.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class StringKeyStringValuePair : RakshaItem
    {


        [DefaultValue("")]
        public string key = "";
        [DefaultValue("")]
        public string value = "";
        public StringKeyStringValuePair()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    key = _input.ReadString();
                    break;
                case 2:
                    value = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // Null and empty strings are both skipped, so either reads back as the empty-string
            // initializer. A pair stored with null becomes "" after a round trip.
            if (!string.IsNullOrEmpty(key))
            {
                _output.Write(1, key);
            }

            if (!string.IsNullOrEmpty(value))
            {
                _output.Write(2, value);
            }

        }
    }


}
