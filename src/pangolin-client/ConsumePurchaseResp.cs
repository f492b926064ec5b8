/*
 * Returns the results of consuming purchases and the rewards granted, as repeated objects under
 * keys 1 and 2. Both arrays start empty, so an absent key leaves an empty array rather than null.
 */
using raksha;



namespace com.torvinex.pangolin.commands
{
    public class ConsumePurchaseResp : ProtoItem
    {

        public ConsumePurchaseResult[] consumedPurchaseResults = new ConsumePurchaseResult[] {};
        public com.torvinex.pangolin.config.Reward[] rewards = new com.torvinex.pangolin.config.Reward[] {};
        public ConsumePurchaseResp()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    {
                        consumedPurchaseResults = (ConsumePurchaseResult[])_input.ReadObjects(typeof(ConsumePurchaseResult));
                        break;
                    }
                case 2:
                    {
                        // Rewards are built through Reward.ReadAndCreate, while the results at key
                        // 1 are read by type alone.
                        rewards = (com.torvinex.pangolin.config.Reward[])_input.ReadObjects(typeof(com.torvinex.pangolin.config.Reward), com.torvinex.pangolin.config.Reward.ReadAndCreate);
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// An array is left out only when null; an empty array still reaches Write.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (consumedPurchaseResults != null)
            {
                _output.Write(1, consumedPurchaseResults);
            }

            if (rewards != null)
            {
                _output.Write(2, rewards);
            }

        }
    }


}
