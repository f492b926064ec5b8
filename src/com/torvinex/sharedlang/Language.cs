/*
 * Holds a language entry in the raksha format: its id, name, default culture and enabled flag.
 * ReadKey stores fields 1 to 4, and Write emits only the values that differ from their defaults. A
 * field left out on the wire therefore keeps its initializer value when read back.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.sharedlang
{
    public class Language : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string name = "";
        [DefaultValue("")]
        public string defaultCulture = "";
        [DefaultValue(false)]
        public bool enabled;
        public bool IsEnabled()
        {
            return enabled;
        }
        public Language()
        {
        }

        /// <summary>
        /// Field numbers here must match those in Write. Any number with no case is skipped, so
        /// input carrying extra fields still reads.
        /// </summary>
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
                    defaultCulture = _input.ReadString();
                    break;
                case 4:
                    enabled = _input.ReadBool();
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

            if (!string.IsNullOrEmpty(name))
            {
                _output.Write(2, name);
            }

            if (!string.IsNullOrEmpty(defaultCulture))
            {
                _output.Write(3, defaultCulture);
            }

            // False is never written; a reader that gets no field 4 keeps the initializer's false.
            if (enabled)
            {
                _output.Write(4, enabled);
            }

        }
    }


}
