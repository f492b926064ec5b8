/*
 * Defines a tag with an id, an icon and a description, stored as three string keys.
 * SpawnRestriction resolves tags by id through GameConfig.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class Tag : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string icon = "";
        [DefaultValue("")]
        public string desc = "";
        public Tag()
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
                    icon = _input.ReadString();
                    break;
                case 3:
                    desc = _input.ReadString();
                    break;
                // Unknown keys are skipped so extra data does not stop the read.
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // Each string is written only when non-empty, so a null or empty value reads back as
            // the "" initializer. A tag with no fields set writes nothing.
            if (!string.IsNullOrEmpty(id))
            {
                _output.Write(1, id);
            }

            if (!string.IsNullOrEmpty(icon))
            {
                _output.Write(2, icon);
            }

            if (!string.IsNullOrEmpty(desc))
            {
                _output.Write(3, desc);
            }

        }
    }


}
