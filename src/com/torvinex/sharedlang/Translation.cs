/*
 * Holds a translation for one id as key and value pairs. The id is field 1; the texts are field 2,
 * read back as one array through ProtoInput.ReadObjects. An empty id is left out.
 */
using raksha;

using com.torvinex.pangolin.config;

using System.ComponentModel;

namespace com.torvinex.sharedlang
{
    public class Translation : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        public StringKeyStringValuePair[] texts = new StringKeyStringValuePair[] {};
        public Translation()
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
                        // ReadObjects builds its array with the requested element type, so this
                        // cast holds.
                        texts = (StringKeyStringValuePair[])_input.ReadObjects(typeof(StringKeyStringValuePair));
                        break;
                    }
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

            // An empty array is still written. Only null is left out, and a reader then keeps the
            // empty initializer.
            if (texts != null)
            {
                _output.Write(2, texts);
            }

        }
    }


}
