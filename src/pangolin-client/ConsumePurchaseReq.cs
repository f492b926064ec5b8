/*
 * Carries a purchase to be consumed: a store type, the receipt JSON, the local price, its currency
 * code and the store locale, under keys 1 to 5. Reading fills the matching field for each key and
 * skips the rest.
 */
using System;


using raksha;



namespace com.torvinex.pangolin.commands
{
    public class ConsumePurchaseReq : ProtoItem
    {

        public com.torvinex.pangolin.model.StoreType storeType = new com.torvinex.pangolin.model.StoreType();
        public string receiptJson = "";
        public string localPrice = "";
        public string currencyCode = "";
        public string storeLocale = "";
        public ConsumePurchaseReq()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // The unsigned value is cast straight to StoreType; a C# enum cast does not
                    // check the value, so an unknown number is kept as is.
                    storeType = (com.torvinex.pangolin.model.StoreType)_input.ReadUint();
                    break;
                case 2:
                    receiptJson = _input.ReadString();
                    break;
                case 3:
                    localPrice = _input.ReadString();
                    break;
                case 4:
                    currencyCode = _input.ReadString();
                    break;
                case 5:
                    storeLocale = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// All five fields are written unconditionally, with storeType sent as its underlying
        /// unsigned number.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            _output.Write(1, (UInt32)storeType);
            _output.Write(2, receiptJson);
            _output.Write(3, localPrice);
            _output.Write(4, currencyCode);
            _output.Write(5, storeLocale);
        }
    }


}
