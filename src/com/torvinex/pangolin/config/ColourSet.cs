using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class ColourSet : RakshaItem
    {


        public string[] colours = new string[] {};
        [DefaultValue(1f)]
        public float brightness = 1f;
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

            if (brightness != 1f)
            {
                _output.Write(2, brightness);
            }

        }
    }


}
