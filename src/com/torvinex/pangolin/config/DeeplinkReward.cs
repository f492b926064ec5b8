/*
 * Links an id and a scheme reference to a chest by its id, and serialises the three strings under
 * keys 1 to 3. The reward property is not stored: it looks up reward_id in the game config's chest
 * database each time it is read, so only the id travels through ReadKey and Write.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class DeeplinkReward : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string schemeRef = "";
        [DefaultValue("")]
        public string reward_id = "";
        public ChestTemplate reward
        {
            // The lookup runs on every get, so a chest id that has no entry yields whatever
            // GetChestDatabaseById returns for it.
            get { return GetDb<GameConfig>().GetChestDatabaseById(reward_id); }
        }
        public DeeplinkReward()
        {
        }

        /// <summary>
        /// Keys other than 1 to 3 fall through to Skip and leave the fields unchanged.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    id = _input.ReadString();
                    break;
                case 2:
                    schemeRef = _input.ReadString();
                    break;
                case 3:
                    reward_id = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// An empty reward_id is not written, and it reads back as the empty string.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(id))
            {
                _output.Write(1, id);
            }

            if (!string.IsNullOrEmpty(schemeRef))
            {
                _output.Write(2, schemeRef);
            }

            if (!string.IsNullOrEmpty(reward_id))
            {
                _output.Write(3, reward_id);
            }

        }
    }


}
