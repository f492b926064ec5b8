/*
 * Defines a subscription: its id and name, a linked player buff, and a redeem period with a
 * per-period limit and chest. ReadKey fills keys 1 to 6, and Write emits them while omitting empty
 * strings and zero numbers. The buff and chest are stored as ids. The playerBuff and periodChest
 * getters resolve them through GameConfig on each access.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class SubscriptionConfig : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string name = "";
        [DefaultValue("")]
        public string playerBuff_id = "";
        /// <summary>
        /// redeemPeriod is a long, read with ReadLongZ and written with the long WriteZ overload,
        /// while periodRedeemLimit uses the int calls.
        /// </summary>
        [DefaultValue(0L)]
        public long redeemPeriod;
        [DefaultValue(0)]
        public int periodRedeemLimit;
        [DefaultValue("")]
        public string periodChest_id = "";
        /// <summary>
        /// Each getter looks up its id on every access. An empty id is passed to the lookup
        /// unchanged.
        /// </summary>
        public PlayerBuffTemplate playerBuff
        {
            get { return GetDb<GameConfig>().GetPlayerBuffTemplateById(playerBuff_id); }
        }
        public ChestTemplate periodChest
        {
            get { return GetDb<GameConfig>().GetChestDatabaseById(periodChest_id); }
        }
        public SubscriptionConfig()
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
                    name = _input.ReadString();
                    break;
                case 3:
                    playerBuff_id = _input.ReadString();
                    break;
                case 4:
                    redeemPeriod = _input.ReadLongZ();
                    break;
                case 5:
                    periodRedeemLimit = _input.ReadIntZ();
                    break;
                case 6:
                    periodChest_id = _input.ReadString();
                    break;
                // Unknown keys are skipped rather than failing the read.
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

            if (!string.IsNullOrEmpty(name))
            {
                _output.Write(2, name);
            }

            if (!string.IsNullOrEmpty(playerBuff_id))
            {
                _output.Write(3, playerBuff_id);
            }

            if (redeemPeriod != 0L)
            {
                _output.WriteZ(4, redeemPeriod);
            }

            if (periodRedeemLimit != 0)
            {
                _output.WriteZ(5, periodRedeemLimit);
            }

            if (!string.IsNullOrEmpty(periodChest_id))
            {
                _output.Write(6, periodChest_id);
            }

        }
    }


}
