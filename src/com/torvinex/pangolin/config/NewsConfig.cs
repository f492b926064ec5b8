/*
 * Describes one news entry: an id, stat conditions, a character image name and three text ids for
 * the title, body and button. ReadKey fills one field per key from 1 to 6 and skips unknown keys.
 * Write mirrors the same numbers, dropping empty strings and a null condition list. Only the ids
 * are stored, and the class itself has no property that resolves them.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class NewsConfig : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        public StatCondition[] conditions = new StatCondition[] {};
        [DefaultValue("")]
        public string characterImage = "";
        [DefaultValue("")]
        public string titleText_id = "";
        [DefaultValue("")]
        public string bodyText_id = "";
        [DefaultValue("")]
        public string buttonText_id = "";
        public NewsConfig()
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
                    {
                        // The parsed array replaces the field. When key 2 is absent, the empty
                        // array from the initializer stays, so conditions is null only if code
                        // sets it so.
                        conditions = (StatCondition[])_input.ReadObjects(typeof(StatCondition));
                        break;
                    }
                case 3:
                    characterImage = _input.ReadString();
                    break;
                case 4:
                    titleText_id = _input.ReadString();
                    break;
                case 5:
                    bodyText_id = _input.ReadString();
                    break;
                case 6:
                    buttonText_id = _input.ReadString();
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

            // An empty conditions array is still written, since only null is skipped.
            if (conditions != null)
            {
                _output.Write(2, conditions);
            }

            if (!string.IsNullOrEmpty(characterImage))
            {
                _output.Write(3, characterImage);
            }

            if (!string.IsNullOrEmpty(titleText_id))
            {
                _output.Write(4, titleText_id);
            }

            if (!string.IsNullOrEmpty(bodyText_id))
            {
                _output.Write(5, bodyText_id);
            }

            if (!string.IsNullOrEmpty(buttonText_id))
            {
                _output.Write(6, buttonText_id);
            }

        }
    }


}
