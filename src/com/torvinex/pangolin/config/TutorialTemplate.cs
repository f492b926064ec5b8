/*
 * Holds a tutorial's text and sprite plus a stat condition made of Stat, Test, Amount and
 * OnceOnly, and converts it to and from raksha keys 1 through 8. ReadKey fills fields as keys
 * arrive and skips unknown ones. Write omits any field still at its zero, empty or false value, so
 * the reader's initial values stand in for it.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class TutorialTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string Title = "";
        [DefaultValue("")]
        public string Content = "";
        [DefaultValue("")]
        public string CharacterSprite = "";
        [DefaultValue(StatType.TotalScore)]
        public StatType Stat;
        [DefaultValue(EqualityType.EqualTo)]
        public EqualityType Test;
        [DefaultValue(0L)]
        public long Amount;
        [DefaultValue(false)]
        public bool OnceOnly;
        public TutorialTemplate()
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
                    Title = _input.ReadString();
                    break;
                case 3:
                    Content = _input.ReadString();
                    break;
                case 4:
                    CharacterSprite = _input.ReadString();
                    break;
                case 5:
                    Stat = (StatType)_input.ReadInt();
                    break;
                case 6:
                    Test = (EqualityType)_input.ReadInt();
                    break;
                case 7:
                    // Amount is read with the Z reader, which matches the WriteZ call under key 7
                    // in Write; the two must change together.
                    Amount = _input.ReadLongZ();
                    break;
                case 8:
                    OnceOnly = _input.ReadBool();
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

            if (!string.IsNullOrEmpty(Title))
            {
                _output.Write(2, Title);
            }

            if (!string.IsNullOrEmpty(Content))
            {
                _output.Write(3, Content);
            }

            if (!string.IsNullOrEmpty(CharacterSprite))
            {
                _output.Write(4, CharacterSprite);
            }

            // Stat and Test are skipped when their underlying value is 0, whichever enum member
            // that is, and are read back by casting the int.
            if (Stat != 0)
            {
                _output.Write(5, (int)Stat);
            }

            if (Test != 0)
            {
                _output.Write(6, (int)Test);
            }

            if (Amount != 0L)
            {
                _output.WriteZ(7, Amount);
            }

            if (OnceOnly)
            {
                _output.Write(8, OnceOnly);
            }

        }
    }


}
