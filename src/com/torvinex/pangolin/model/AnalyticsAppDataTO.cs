/*
 * Carries app data for analytics: an id, a version string and a platform. Strings are written only
 * when non-empty, and the platform only when it is not Platform.NA, which is also the field's
 * starting value, so omitted fields read back unchanged.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class AnalyticsAppDataTO : ProtoItem
    {

        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string version = "";
        [DefaultValue(Platform.NA)]
        public Platform platform = Platform.NA;
        public AnalyticsAppDataTO()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    id = _input.ReadString();
                    break;
                case 2:
                    version = _input.ReadString();
                    break;
                case 3:
                    // Read as an unsigned int to pair with the UInt32 cast in Write; the enum cast
                    // has no range check, so an unlisted number stays in the field as it is.
                    platform = (Platform)_input.ReadUint();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(id))
            {
                _output.Write(1, id);
            }

            if (!string.IsNullOrEmpty(version))
            {
                _output.Write(2, version);
            }

            if (platform != Platform.NA)
            {
                _output.Write(3, (UInt32)platform);
            }

        }
    }


}
