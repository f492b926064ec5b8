/*
 * Describes one shop entry: display texts and assets, layout order, cost, the chests it links to,
 * duration and weighting, several boolean flags, box gacha bounds, and two lists of stat
 * conditions for visibility and unlocking. ReadKey fills fields from keys 1 to 22 and skips any
 * other key. Write emits the same keys in order and omits values equal to their initial defaults.
 * Chest references are stored as id strings. They are resolved through the GameConfig database
 * only when Chest or IapChest is read, not during ReadKey.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class ShopItemTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string Id = "";
        [DefaultValue("")]
        public string Name = "";
        [DefaultValue("")]
        public string Description = "";
        [DefaultValue("")]
        public string MoreInfoText = "";
        [DefaultValue("")]
        public string Image = "";
        [DefaultValue("")]
        public string Prefab = "";
        [DefaultValue(0)]
        public int Order;
        /// <summary>
        /// NumPerRow starts at 1 and Write skips 1, so a missing key 8 reads back as 1, not 0. Keep
        /// the initializer and the check in Write matched.
        /// </summary>
        [DefaultValue(1)]
        public int NumPerRow = 1;
        /// <summary>
        /// Cost has no initializer, so it stays null unless key 9 is present, and Write omits it
        /// while null.
        /// </summary>
        [DefaultValue(null)]
        public Resource Cost;
        [DefaultValue("")]
        public string Chest_id = "";
        /// <summary>
        /// Ids of in-app purchase chests. IapChest maps each id to its template in the same order.
        /// </summary>
        public string[] IapChest_id = new string[] {};
        [DefaultValue(0)]
        public int Duration;
        [DefaultValue(1f)]
        public float Weighting = 1f;
        [DefaultValue(false)]
        public bool ShowConfirmation;
        [DefaultValue(false)]
        public bool IsSpecialOffer;
        [DefaultValue(false)]
        public bool IsDroneMenuItem;
        [DefaultValue(false)]
        public bool IsInsufficientFundsUpsell;
        [DefaultValue(false)]
        public bool IsAppleMusicUpsell;
        [DefaultValue(0)]
        public int MinBoxGacha;
        [DefaultValue(0)]
        public int MaxBoxGacha;
        /// <summary>
        /// Both requirement lists start empty rather than null. Write tests only for null, so it is
        /// called for keys 21 and 22 even on a fresh object.
        /// </summary>
        public StatCondition[] VisibleRequirement = new StatCondition[] {};
        public StatCondition[] UnlockedRequirement = new StatCondition[] {};
        public ChestTemplate Chest
        {
            // Looks up the chest by Chest_id on every get, with no caching, so changing Chest_id
            // changes the result at once.
            get { return GetDb<GameConfig>().GetChestDatabaseById(Chest_id); }
        }
        public InAppPurchaseChestTemplate[] IapChest
        {
            // Builds a new array on every get by passing each id through the GameConfig lookup.
            // The result has the same length and order as IapChest_id. Keep the result rather than
            // reading the property in a loop.
            get { return System.Array.ConvertAll(IapChest_id, GetDb<GameConfig>().GetInAppPurchaseChestDatabaseById); }
        }
        public ShopItemTemplate()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    Id = _input.ReadString();
                    break;
                case 2:
                    Name = _input.ReadString();
                    break;
                case 3:
                    Description = _input.ReadString();
                    break;
                case 4:
                    MoreInfoText = _input.ReadString();
                    break;
                case 5:
                    Image = _input.ReadString();
                    break;
                case 6:
                    Prefab = _input.ReadString();
                    break;
                case 7:
                    Order = _input.ReadIntZ();
                    break;
                case 8:
                    NumPerRow = _input.ReadIntZ();
                    break;
                case 9:
                    // ReadObject decodes a nested Resource and returns it untyped, hence the cast.
                    // A repeated key 9 replaces the previous Cost.
                    Cost = (Resource)_input.ReadObject(typeof(Resource));
                    break;
                case 10:
                    Chest_id = _input.ReadString();
                    break;
                case 11:
                    // A repeated key replaces the whole array rather than appending to it.
                    IapChest_id = _input.ReadStrings();
                    break;
                case 12:
                    Duration = _input.ReadIntZ();
                    break;
                case 13:
                    Weighting = _input.ReadFloat();
                    break;
                case 14:
                    ShowConfirmation = _input.ReadBool();
                    break;
                case 15:
                    IsSpecialOffer = _input.ReadBool();
                    break;
                case 16:
                    IsDroneMenuItem = _input.ReadBool();
                    break;
                case 17:
                    IsInsufficientFundsUpsell = _input.ReadBool();
                    break;
                case 18:
                    IsAppleMusicUpsell = _input.ReadBool();
                    break;
                case 19:
                    MinBoxGacha = _input.ReadIntZ();
                    break;
                case 20:
                    MaxBoxGacha = _input.ReadIntZ();
                    break;
                case 21:
                    {
                        // The nested entries are decoded as StatCondition items, and the result is
                        // cast to the typed array.
                        VisibleRequirement = (StatCondition[])_input.ReadObjects(typeof(StatCondition));
                        break;
                    }
                case 22:
                    {
                        UnlockedRequirement = (StatCondition[])_input.ReadObjects(typeof(StatCondition));
                        break;
                    }
                // Unknown keys are skipped, so data carrying extra fields still loads.
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(Id))
            {
                _output.Write(1, Id);
            }

            if (!string.IsNullOrEmpty(Name))
            {
                _output.Write(2, Name);
            }

            if (!string.IsNullOrEmpty(Description))
            {
                _output.Write(3, Description);
            }

            if (!string.IsNullOrEmpty(MoreInfoText))
            {
                _output.Write(4, MoreInfoText);
            }

            if (!string.IsNullOrEmpty(Image))
            {
                _output.Write(5, Image);
            }

            if (!string.IsNullOrEmpty(Prefab))
            {
                _output.Write(6, Prefab);
            }

            if (Order != 0)
            {
                _output.WriteZ(7, Order);
            }

            if (NumPerRow != 1)
            {
                _output.WriteZ(8, NumPerRow);
            }

            if (Cost != null)
            {
                _output.Write(9, Cost, true);
            }

            if (!string.IsNullOrEmpty(Chest_id))
            {
                _output.Write(10, Chest_id);
            }

            // Arrays are written whenever they are not null, including when empty, because the
            // fields start as empty arrays rather than null.
            if (IapChest_id != null)
            {
                _output.Write(11, IapChest_id);
            }

            if (Duration != 0)
            {
                _output.WriteZ(12, Duration);
            }

            if (Weighting != 1f)
            {
                _output.Write(13, Weighting);
            }

            // Booleans are written only when true. False is the starting value, so absence reads
            // back as false.
            if (ShowConfirmation)
            {
                _output.Write(14, ShowConfirmation);
            }

            if (IsSpecialOffer)
            {
                _output.Write(15, IsSpecialOffer);
            }

            if (IsDroneMenuItem)
            {
                _output.Write(16, IsDroneMenuItem);
            }

            if (IsInsufficientFundsUpsell)
            {
                _output.Write(17, IsInsufficientFundsUpsell);
            }

            if (IsAppleMusicUpsell)
            {
                _output.Write(18, IsAppleMusicUpsell);
            }

            if (MinBoxGacha != 0)
            {
                _output.WriteZ(19, MinBoxGacha);
            }

            if (MaxBoxGacha != 0)
            {
                _output.WriteZ(20, MaxBoxGacha);
            }

            if (VisibleRequirement != null)
            {
                _output.Write(21, VisibleRequirement);
            }

            if (UnlockedRequirement != null)
            {
                _output.Write(22, UnlockedRequirement);
            }

        }
    }


}
