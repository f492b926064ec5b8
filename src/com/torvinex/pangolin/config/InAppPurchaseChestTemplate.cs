/*
 * Holds one record that links a purchasable chest to a store SKU by their string ids, plus a stat
 * to raise when the purchase succeeds. ReadKey fills one field per key as the keys arrive. Write
 * emits only the fields that differ from their defaults, so a reader of that output gets the
 * missing values back from the field initializers.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class InAppPurchaseChestTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string chest_id = "";
        [DefaultValue("")]
        public string sku_id = "";
        [DefaultValue(StatType.None)]
        public StatType increaseStatOnSuccess = StatType.None;
        /// <summary>
        /// Resolves chest_id through the GameConfig database on every access and caches nothing, so
        /// a change to chest_id shows at once; sku does the same with sku_id.
        /// </summary>
        public ChestTemplate chest
        {
            get { return GetDb<GameConfig>().GetChestDatabaseById(chest_id); }
        }
        public InAppPurchaseSkuTemplate sku
        {
            get { return GetDb<GameConfig>().GetInAppPurchaseSkuDatabaseById(sku_id); }
        }
        public InAppPurchaseChestTemplate()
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
                    chest_id = _input.ReadString();
                    break;
                case 3:
                    sku_id = _input.ReadString();
                    break;
                case 4:
                    // The stat travels as its integer value, which pairs with the int cast in
                    // Write.
                    increaseStatOnSuccess = (StatType)_input.ReadInt();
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

            if (!string.IsNullOrEmpty(chest_id))
            {
                _output.Write(2, chest_id);
            }

            if (!string.IsNullOrEmpty(sku_id))
            {
                _output.Write(3, sku_id);
            }

            if (increaseStatOnSuccess != StatType.None)
            {
                _output.Write(4, (int)increaseStatOnSuccess);
            }

        }
    }


}
