/*
 * Pairs an id with a sprite name and serialises the two strings under keys 1 and 2. Write omits a
 * string when it is null or empty, which reads back as the empty-string default.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class CrewLogoConfig : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string sprite = "";
        public CrewLogoConfig()
        {
        }

        /// <summary>
        /// Any key other than 1 or 2 is passed to Skip instead of being stored.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    id = _input.ReadString();
                    break;
                case 2:
                    sprite = _input.ReadString();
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

            if (!string.IsNullOrEmpty(sprite))
            {
                _output.Write(2, sprite);
            }

        }
    }


}
