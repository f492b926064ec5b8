/*
 * Records one consumed chest: when it was consumed and its rewards. Write emits the timestamp only
 * when it is non-zero, and the rewards list whenever it is not null, even if it is empty.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class ConsumedChest : ProtoItem
    {

        [DefaultValue(0L)]
        public Int64 consumeTimestamp;
        public com.torvinex.pangolin.config.Reward[] rewards = new com.torvinex.pangolin.config.Reward[] {};
        public ConsumedChest()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    consumeTimestamp = _input.ReadLongZ();
                    break;
                case 2:
                    {
                        // Unlike the other object lists in this model, this one passes
                        // Reward.ReadAndCreate to ReadObjects along with the element type; the
                        // result replaces the whole rewards array.
                        rewards = (com.torvinex.pangolin.config.Reward[])_input.ReadObjects(typeof(com.torvinex.pangolin.config.Reward), com.torvinex.pangolin.config.Reward.ReadAndCreate);
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (consumeTimestamp != 0)
            {
                _output.WriteZ(1, consumeTimestamp);
            }

            if (rewards != null)
            {
                _output.Write(2, rewards);
            }

        }
    }


}
