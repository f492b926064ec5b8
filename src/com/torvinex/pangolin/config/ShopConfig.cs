/*
 * Carries two shop-wide integer settings for time-limited bundles, read and written as keys 1 and
 * 2.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class ShopConfig : RakshaItem
    {


        [DefaultValue(0)]
        public int TimeLimitedBundleDisplayAmount;
        [DefaultValue(0)]
        public int TimeLimitedBundleCooldown;
        public ShopConfig()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // Both fields use the Z int calls. ReadIntZ here must stay paired with WriteZ
                    // in Write, or a value written by one would be read wrongly by the other.
                    TimeLimitedBundleDisplayAmount = _input.ReadIntZ();
                    break;
                case 2:
                    TimeLimitedBundleCooldown = _input.ReadIntZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // Zero is skipped on write and is also each field's starting value, so a missing key
            // reads back as 0.
            if (TimeLimitedBundleDisplayAmount != 0)
            {
                _output.WriteZ(1, TimeLimitedBundleDisplayAmount);
            }

            if (TimeLimitedBundleCooldown != 0)
            {
                _output.WriteZ(2, TimeLimitedBundleCooldown);
            }

        }
    }


}
