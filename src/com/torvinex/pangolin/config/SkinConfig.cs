/*
 * A skin's config read from and written to a raksha item under keys 1 to 6. ReadKey only sets the
 * fields whose keys appear, so a missing key leaves the field at its initial value. Write leaves
 * out each field that still holds that value, so both ends must start from the same defaults.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class SkinConfig : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string name = "";
        /// <summary>
        /// Starts as an empty array rather than null, so code reading colours never meets null
        /// unless one is assigned.
        /// </summary>
        public string[] colours = new string[] {};
        [DefaultValue(1f)]
        public float brightness = 1f;
        [DefaultValue(0)]
        public int liveries;
        [DefaultValue(false)]
        public bool autoUnlock;
        public SkinConfig()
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
                    name = _input.ReadString();
                    break;
                case 3:
                    colours = _input.ReadStrings();
                    break;
                case 4:
                    brightness = _input.ReadFloat();
                    break;
                case 5:
                    // The Z read matches the WriteZ in Write; the two must stay paired for the
                    // number to come back unchanged.
                    liveries = _input.ReadIntZ();
                    break;
                case 6:
                    autoUnlock = _input.ReadBool();
                    break;
                // Keys this class does not know are skipped rather than failing the read.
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

            if (!string.IsNullOrEmpty(name))
            {
                _output.Write(2, name);
            }

            // Written whenever it is not null, even when empty, unlike the two strings.
            if (colours != null)
            {
                _output.Write(3, colours);
            }

            // Written only when it differs from 1, since a reader starts from 1f; for example, 0.5
            // is written and 1 is left out.
            if (brightness != 1f)
            {
                _output.Write(4, brightness);
            }

            if (liveries != 0)
            {
                _output.WriteZ(5, liveries);
            }

            if (autoUnlock)
            {
                _output.Write(6, autoUnlock);
            }

        }
    }


}
