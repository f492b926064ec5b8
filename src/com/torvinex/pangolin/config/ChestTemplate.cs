/*
 * Holds one chest definition as a flat record. The raksha base class fills it by calling ReadKey
 * once per field key, and Write serialises it back under the same keys 1 to 12. Write leaves out
 * any field that still holds its starting zero or empty value, so a record that is written and
 * read again comes back with the same values. ChestValueTranslation is not stored: it resolves
 * ChestValueTranslation_id through the language database each time it is read.
 */
using raksha;

using com.torvinex.sharedlang;

using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class ChestTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        /// <summary>
        /// There is no initialiser, so the field starts at the enum's numeric zero. Write skips key
        /// 2 only when the value is zero, so an absent key reads back to that same starting value.
        /// </summary>
        [DefaultValue(ChestType.All)]
        public ChestType chestType;
        [DefaultValue("")]
        public string ChestName = "";
        [DefaultValue("")]
        public string prefab = "";
        [DefaultValue("")]
        public string Icon = "";
        [DefaultValue("")]
        public string ChestOpenSprite = "";
        [DefaultValue("")]
        public string ChestClosedSprite = "";
        [DefaultValue("")]
        public string ChestValueSprite = "";
        [DefaultValue(0)]
        public int ChestValueAmount;
        [DefaultValue("")]
        public string ChestValueTranslation_id = "";
        [DefaultValue("")]
        public string UIEnableGroup = "";
        /// <summary>
        /// Starts as an empty array rather than null, so Write emits key 12 even when there are no
        /// rewards. Only a null array is left out.
        /// </summary>
        public Reward[] Rewards = new Reward[] {};
        public Translation ChestValueTranslation
        {
            // Runs a database lookup on every get with no caching. Only the id string is
            // serialised, never the resolved translation.
            get { return GetDb<LangConfig>().GetTranslationById(ChestValueTranslation_id); }
        }
        public ChestTemplate()
        {
        }

        /// <summary>
        /// Assigns the value for one field key. Any key outside 1 to 12 goes to the default branch
        /// and is passed to Skip instead of being stored.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    id = _input.ReadString();
                    break;
                case 2:
                    chestType = (ChestType)_input.ReadInt();
                    break;
                case 3:
                    ChestName = _input.ReadString();
                    break;
                case 4:
                    prefab = _input.ReadString();
                    break;
                case 5:
                    Icon = _input.ReadString();
                    break;
                case 6:
                    ChestOpenSprite = _input.ReadString();
                    break;
                case 7:
                    ChestClosedSprite = _input.ReadString();
                    break;
                case 8:
                    ChestValueSprite = _input.ReadString();
                    break;
                case 9:
                    ChestValueAmount = _input.ReadIntZ();
                    break;
                case 10:
                    ChestValueTranslation_id = _input.ReadString();
                    break;
                case 11:
                    UIEnableGroup = _input.ReadString();
                    break;
                case 12:
                    {
                        // Unlike the other reads in this switch, this one passes
                        // Reward.ReadAndCreate to ReadObjects as the way to build each element.
                        Rewards = (Reward[])_input.ReadObjects(typeof(Reward), Reward.ReadAndCreate);
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Emits the keys in ascending order. Each key is guarded so that strings that are null or
        /// empty, zero numbers and null arrays produce no output.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(id))
            {
                _output.Write(1, id);
            }

            // Compares the enum against numeric zero rather than against a named member, which
            // matches the uninitialised field.
            if (chestType != 0)
            {
                _output.Write(2, (int)chestType);
            }

            if (!string.IsNullOrEmpty(ChestName))
            {
                _output.Write(3, ChestName);
            }

            if (!string.IsNullOrEmpty(prefab))
            {
                _output.Write(4, prefab);
            }

            if (!string.IsNullOrEmpty(Icon))
            {
                _output.Write(5, Icon);
            }

            if (!string.IsNullOrEmpty(ChestOpenSprite))
            {
                _output.Write(6, ChestOpenSprite);
            }

            if (!string.IsNullOrEmpty(ChestClosedSprite))
            {
                _output.Write(7, ChestClosedSprite);
            }

            if (!string.IsNullOrEmpty(ChestValueSprite))
            {
                _output.Write(8, ChestValueSprite);
            }

            if (ChestValueAmount != 0)
            {
                // WriteZ pairs with ReadIntZ on key 9. A ChestValueAmount of 0 is skipped and
                // reads back as the field's default of 0.
                _output.WriteZ(9, ChestValueAmount);
            }

            if (!string.IsNullOrEmpty(ChestValueTranslation_id))
            {
                _output.Write(10, ChestValueTranslation_id);
            }

            if (!string.IsNullOrEmpty(UIEnableGroup))
            {
                _output.Write(11, UIEnableGroup);
            }

            // An empty Rewards array passes this check and is still written.
            if (Rewards != null)
            {
                _output.Write(12, Rewards);
            }

        }
    }


}
