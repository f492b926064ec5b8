/*
 * Describes one in-app purchase SKU: its own id, two store identifier strings, a nominal price
 * integer and a subscription flag, serialized through the keyed ReadKey/Write pair that RakshaItem
 * records use. Keys 1 to 5 map to the fields in declaration order, and any other key is skipped,
 * so unknown keys do not stop the read.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class InAppPurchaseSkuTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string playStoreSkuId = "";
        [DefaultValue("")]
        public string googlePlaySku = "";
        [DefaultValue(0)]
        public int nominalUsdCentsValue;
        [DefaultValue(false)]
        public bool isSubscription;
        public InAppPurchaseSkuTemplate()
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
                    playStoreSkuId = _input.ReadString();
                    break;
                case 3:
                    googlePlaySku = _input.ReadString();
                    break;
                case 4:
                    // The price uses the Z form of the read here and WriteZ in Write, and the two
                    // sides must use the same form or the value is misread.
                    nominalUsdCentsValue = _input.ReadIntZ();
                    break;
                case 5:
                    isSubscription = _input.ReadBool();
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

            if (!string.IsNullOrEmpty(playStoreSkuId))
            {
                _output.Write(2, playStoreSkuId);
            }

            if (!string.IsNullOrEmpty(googlePlaySku))
            {
                _output.Write(3, googlePlaySku);
            }

            if (nominalUsdCentsValue != 0)
            {
                _output.WriteZ(4, nominalUsdCentsValue);
            }

            // A false flag and a zero price are both left out of the output, and a reader restores
            // them from the field defaults.
            if (isSubscription)
            {
                _output.Write(5, isSubscription);
            }

        }
    }


}
