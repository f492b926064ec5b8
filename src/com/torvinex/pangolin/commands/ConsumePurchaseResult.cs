/*
 * Result of consuming a purchase, with the sku, chest and transaction ids it concerns and whether
 * to try again. ReadKey sets a field only when its key arrives, so absent fields keep their
 * initial values. Write leaves out each field still at that value, so the two match on a round
 * trip.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class ConsumePurchaseResult : ProtoItem
    {

        /// <summary>
        /// Rejected is both the initial value and the one Write omits, so a result with no key 1
        /// reads as Rejected.
        /// </summary>
        [DefaultValue(PurchaseResult.Rejected)]
        public PurchaseResult result = PurchaseResult.Rejected;
        [DefaultValue(false)]
        public bool retry;
        [DefaultValue("")]
        public string skuId = "";
        [DefaultValue("")]
        public string inAppPurchaseChestId = "";
        [DefaultValue("")]
        public string transactionId = "";
        public ConsumePurchaseResult()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // An unsigned number cast to the enum; a number without a name is kept as is.
                    result = (PurchaseResult)_input.ReadUint();
                    break;
                case 2:
                    retry = _input.ReadBool();
                    break;
                case 3:
                    skuId = _input.ReadString();
                    break;
                case 4:
                    inAppPurchaseChestId = _input.ReadString();
                    break;
                case 5:
                    transactionId = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (result != PurchaseResult.Rejected)
            {
                _output.Write(1, (UInt32)result);
            }

            // Only true is written; a missing key 2 reads as false.
            if (retry)
            {
                _output.Write(2, retry);
            }

            if (!string.IsNullOrEmpty(skuId))
            {
                _output.Write(3, skuId);
            }

            if (!string.IsNullOrEmpty(inAppPurchaseChestId))
            {
                _output.Write(4, inAppPurchaseChestId);
            }

            if (!string.IsNullOrEmpty(transactionId))
            {
                _output.Write(5, transactionId);
            }

        }
    }


}
