/*
 * Stores a list of colour strings, a brightness value and two texture-style names, and serialises
 * them under keys 1 to 4. Brightness is the one field whose default is not zero: it starts at 1f,
 * and Write omits it only when it is exactly 1f, so a missing key 2 reads back as 1f.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class ColourSet : RakshaItem
    {


        /// <summary>
        /// Initialised to an empty array, so Write emits key 1 even when the list is empty.
        /// </summary>
        public string[] colours = new string[] {};
        [DefaultValue(1f)]
        public float brightness = 1f;
        [DefaultValue("")]
        public string Livery = "";
        [DefaultValue("")]
        public string Specular = "";
        public ColourSet()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    colours = _input.ReadStrings();
                    break;
                case 2:
                    brightness = _input.ReadFloat();
                    break;
                case 3:
                    Livery = _input.ReadString();
                    break;
                case 4:
                    Specular = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (colours != null)
            {
                _output.Write(1, colours);
            }

            // The float is compared exactly, so a value such as 0.9999f is written while exactly
            // 1f is left out.
            if (brightness != 1f)
            {
                _output.Write(2, brightness);
            }

            if (!string.IsNullOrEmpty(Livery))
            {
                _output.Write(3, Livery);
            }

            if (!string.IsNullOrEmpty(Specular))
            {
                _output.Write(4, Specular);
            }

        }
    }


}
