/*
 * Stores a string id with a boolean and moves both through the raksha keyed format: ReadKey sets
 * id from key 1 and enabled from key 2 and skips any other key, while Write emits only values that
 * differ from their defaults.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class FeatureFlag : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue(false)]
        public bool enabled;
        public FeatureFlag()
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

            // A false flag writes nothing, so the reader keeps enabled at its default false.
            if (enabled)
            {
                _output.Write(2, enabled);
            }

        }
    }


}
