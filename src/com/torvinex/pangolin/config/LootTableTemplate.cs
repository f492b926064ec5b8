/*
 * Defines a loot table as an id, a quantity and a list of weighted loot items; each item names a
 * pickup by id, carries a float weighting and may hold a spawn restriction. LootTableTemplate
 * reads and writes its items as nested LootItem records. Each LootItem resolves its pickup through
 * the GameConfig database when the pickup property is read. Both types leave default values out of
 * the output.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class LootTableTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        /// <summary>
        /// quantity defaults to 1 rather than 0, and Write compares it against 1, so a table read
        /// without key 2 gets 1.
        /// </summary>
        [DefaultValue(1)]
        public int quantity = 1;
        public LootItem[] lootItems = new LootItem[] {};
        public LootTableTemplate()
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
                    quantity = _input.ReadIntZ();
                    break;
                case 3:
                    {
                        lootItems = (LootItem[])_input.ReadObjects(typeof(LootItem));
                        break;
                    }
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

            if (quantity != 1)
            {
                _output.WriteZ(2, quantity);
            }

            if (lootItems != null)
            {
                _output.Write(3, lootItems);
            }

        }
    }


    public class LootItem : RakshaItem
    {


        [DefaultValue("")]
        public string pickup_id = "";
        [DefaultValue(1f)]
        public float weighting = 1f;
        /// <summary>
        /// spawnRestriction stays null unless key 3 is present, and Write skips it when it is null,
        /// so a null value round-trips as null.
        /// </summary>
        [DefaultValue(null)]
        public SpawnRestriction spawnRestriction;
        public PickupTemplate pickup
        {
            // Resolves pickup_id on each access and caches nothing.
            get { return GetDb<GameConfig>().GetPickupDatabaseById(pickup_id); }
        }
        public LootItem()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    pickup_id = _input.ReadString();
                    break;
                case 2:
                    weighting = _input.ReadFloat();
                    break;
                case 3:
                    spawnRestriction = (SpawnRestriction)_input.ReadObject(typeof(SpawnRestriction));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(pickup_id))
            {
                _output.Write(1, pickup_id);
            }

            // The weighting is compared with 1f exactly, so any other float, including 0f, is
            // written.
            if (weighting != 1f)
            {
                _output.Write(2, weighting);
            }

            if (spawnRestriction != null)
            {
                _output.Write(3, spawnRestriction, true);
            }

        }
    }


}
