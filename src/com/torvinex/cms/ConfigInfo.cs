/*
 * Names one config by type, variant and version, each string written only when non-empty.
 * GetConfigCommand fills one from its handle, sending an empty string for a missing variant or
 * version, and compares the server's version with its own to decide whether a newer config came
 * back.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.cms
{
    public class ConfigInfo : ProtoItem
    {


        [DefaultValue("")]
        public string type = "";
        [DefaultValue("")]
        public string variant = "";
        [DefaultValue("")]
        public string version = "";
        public ConfigInfo()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    type = _input.ReadString();
                    break;
                case 2:
                    variant = _input.ReadString();
                    break;
                case 3:
                    // GetConfigCommand compares this as a string, so an equal string means no
                    // newer config.
                    version = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(type))
            {
                _output.Write(1, type);
            }

            if (!string.IsNullOrEmpty(variant))
            {
                _output.Write(2, variant);
            }

            if (!string.IsNullOrEmpty(version))
            {
                _output.Write(3, version);
            }

        }
    }


}
