/*
 * Holds system-wide settings, one contact address string and a list of unsupported device model
 * names, as keys 1 and 2.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class SystemConfig : RakshaItem
    {


        [DefaultValue("")]
        public string CCSEmailAddress = "";
        public string[] UnsupportedDeviceModels = new string[] {};
        public SystemConfig()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    CCSEmailAddress = _input.ReadString();
                    break;
                case 2:
                    UnsupportedDeviceModels = _input.ReadStrings();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(CCSEmailAddress))
            {
                _output.Write(1, CCSEmailAddress);
            }

            // The model list starts empty rather than null. Key 2 is therefore written for any
            // object whose list has not been set to null, even with no entries.
            if (UnsupportedDeviceModels != null)
            {
                _output.Write(2, UnsupportedDeviceModels);
            }

        }
    }


}
