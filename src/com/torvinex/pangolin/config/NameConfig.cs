/*
 * Holds character-count bounds and a list of sanitized words for names, moved to and from keyed
 * fields. Write omits zero bounds and a null word list. On read, a missing key leaves zero bounds
 * and the empty array from the initializers.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class NameConfig : RakshaItem
    {


        [DefaultValue(0)]
        public int MinimumCharacters;
        [DefaultValue(0)]
        public int MaximumCharacters;
        public SanitizedWord[] SanitizedWords = new SanitizedWord[] {};
        public NameConfig()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    MinimumCharacters = _input.ReadIntZ();
                    break;
                case 2:
                    MaximumCharacters = _input.ReadIntZ();
                    break;
                case 3:
                    {
                        // Replaces the whole array with the items read under key 3, rather than
                        // adding them to the existing list.
                        SanitizedWords = (SanitizedWord[])_input.ReadObjects(typeof(SanitizedWord));
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // Zero acts as unset: a bound of 0 is never written and reads back as 0.
            if (MinimumCharacters != 0)
            {
                _output.WriteZ(1, MinimumCharacters);
            }

            if (MaximumCharacters != 0)
            {
                _output.WriteZ(2, MaximumCharacters);
            }

            if (SanitizedWords != null)
            {
                _output.Write(3, SanitizedWords);
            }

        }
    }


}
