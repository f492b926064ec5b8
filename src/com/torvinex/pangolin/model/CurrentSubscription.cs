/*
 * Holds a subscription: its config id, an order id, start and expiry timestamps, and the chests
 * already consumed under it as ConsumedChest entries. ReadKey fills one field per key, and Write
 * sends them back under the same keys, leaving out empty strings, zero timestamps and a null chest
 * list.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class CurrentSubscription : ProtoItem
    {

        [DefaultValue("")]
        public string subscriptionConfigId = "";
        [DefaultValue("")]
        public string orderId = "";
        [DefaultValue(0L)]
        public Int64 subscriptionStartTimestamp;
        [DefaultValue(0L)]
        public Int64 subscriptionExpiryTimestamp;
        /// <summary>
        /// Starts as an empty array so code can loop over it before any data is loaded; key 5
        /// replaces the whole array rather than adding to it.
        /// </summary>
        public ConsumedChest[] consumedChests = new ConsumedChest[] {};
        public CurrentSubscription()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    subscriptionConfigId = _input.ReadString();
                    break;
                case 2:
                    orderId = _input.ReadString();
                    break;
                case 3:
                    subscriptionStartTimestamp = _input.ReadLongZ();
                    break;
                case 4:
                    subscriptionExpiryTimestamp = _input.ReadLongZ();
                    break;
                case 5:
                    {
                        consumedChests = (ConsumedChest[])_input.ReadObjects(typeof(ConsumedChest));
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Timestamps go through WriteZ to pair with ReadLongZ in ReadKey. A null consumedChests is
        /// left out and reads back as the empty initializer array, while an empty one is still
        /// written.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(subscriptionConfigId))
            {
                _output.Write(1, subscriptionConfigId);
            }

            if (!string.IsNullOrEmpty(orderId))
            {
                _output.Write(2, orderId);
            }

            if (subscriptionStartTimestamp != 0)
            {
                _output.WriteZ(3, subscriptionStartTimestamp);
            }

            if (subscriptionExpiryTimestamp != 0)
            {
                _output.WriteZ(4, subscriptionExpiryTimestamp);
            }

            if (consumedChests != null)
            {
                _output.Write(5, consumedChests);
            }

        }
    }


}
