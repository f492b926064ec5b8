/*
 * Stores one word to be sanitized together with its mode, read and written as keyed fields 1 and 2
 * through RakshaItem.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class SanitizedWord : RakshaItem
    {


        [DefaultValue("")]
        public string word = "";
        [DefaultValue(WordSanitizationMode.Anywhere)]
        public WordSanitizationMode mode;
        public SanitizedWord()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    word = _input.ReadString();
                    break;
                case 2:
                    // The mode travels as a plain int and is cast back without a range check, so
                    // an unlisted number becomes an unnamed enum value.
                    mode = (WordSanitizationMode)_input.ReadInt();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(word))
            {
                _output.Write(1, word);
            }

            // mode starts at 0 and 0 is skipped here, so an absent key reads back as 0.
            if (mode != 0)
            {
                _output.Write(2, (int)mode);
            }

        }
    }


}
