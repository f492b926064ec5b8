/*
 * Asks to begin a purchase for a store type and a chest id. Both are keyed fields that Write sends
 * only when set, with Unknown and "" being the values left out.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class StartPurchaseReq : ProtoItem
    {

        [DefaultValue(com.torvinex.pangolin.model.StoreType.Unknown)]
        public com.torvinex.pangolin.model.StoreType storeType = com.torvinex.pangolin.model.StoreType.Unknown;
        [DefaultValue("")]
        public string inAppPurchaseChestId = "";
        public StartPurchaseReq()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // A number with no matching StoreType member is kept as is, since an enum cast
                    // does not check its range.
                    storeType = (com.torvinex.pangolin.model.StoreType)_input.ReadUint();
                    break;
                case 2:
                    inAppPurchaseChestId = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (storeType != com.torvinex.pangolin.model.StoreType.Unknown)
            {
                _output.Write(1, (UInt32)storeType);
            }

            // An empty chest id is not sent, so the reader cannot tell it from a missing one.
            if (!string.IsNullOrEmpty(inAppPurchaseChestId))
            {
                _output.Write(2, inAppPurchaseChestId);
            }

        }
    }


}
