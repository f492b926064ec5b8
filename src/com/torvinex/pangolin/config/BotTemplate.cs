/*
 * Describes a bot by name and picture, both strings under keys 1 and 2 that are sent only when
 * non-empty and default to "" on read.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class BotTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string name = "";
        [DefaultValue("")]
        public string picture = "";
        public BotTemplate()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    name = _input.ReadString();
                    break;
                case 2:
                    picture = _input.ReadString();
                    break;
                // Any other key is skipped, so unknown content is dropped and not written back by
                // Write.
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(name))
            {
                _output.Write(1, name);
            }

            if (!string.IsNullOrEmpty(picture))
            {
                _output.Write(2, picture);
            }

        }
    }


}
