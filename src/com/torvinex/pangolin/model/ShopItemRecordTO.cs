/*
 * Records a shopItemId with a showDate, a chestIndex and a removedBecausePurchased flag, under
 * keys 1 to 4. Write leaves out an empty id, zero numbers and a false flag.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class ShopItemRecordTO : ProtoItem
    {

        [DefaultValue("")]
        public string shopItemId = "";
        [DefaultValue(0L)]
        public Int64 showDate;
        /// <summary>
        /// Starts at 0, and a 0 is not written, so index 0 and a missing key 3 read back the same.
        /// </summary>
        [DefaultValue(0)]
        public Int32 chestIndex;
        [DefaultValue(false)]
        public bool removedBecausePurchased;
        public ShopItemRecordTO()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    shopItemId = _input.ReadString();
                    break;
                case 2:
                    showDate = _input.ReadLongZ();
                    break;
                case 3:
                    chestIndex = _input.ReadIntZ();
                    break;
                case 4:
                    removedBecausePurchased = _input.ReadBool();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(shopItemId))
            {
                _output.Write(1, shopItemId);
            }

            if (showDate != 0)
            {
                _output.WriteZ(2, showDate);
            }

            if (chestIndex != 0)
            {
                _output.WriteZ(3, chestIndex);
            }

            // Written only when true; a record read without key 4 keeps false.
            if (removedBecausePurchased)
            {
                _output.Write(4, removedBecausePurchased);
            }

        }
    }


}
