/*
 * Describes an upgrade option: its type and category, text and art references, an unlock cost,
 * per-level costs, level and star counts, and up to three unlock requirements. ReadKey maps keys 1
 * through 14 onto these fields. It reads nested objects for the cost and requirement entries and a
 * Resource array for key 8. Write emits the same keys in ascending order and leaves out each field
 * still at its initial value. The exception is levelCost, which is written whenever it is
 * non-null.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class UpgradeItem : RakshaItem
    {


        [DefaultValue(UpgradeType.None)]
        public UpgradeType upgradeType = UpgradeType.None;
        [DefaultValue(UpgradeCategoryType.NA)]
        public UpgradeCategoryType upgradeCategory;
        [DefaultValue("")]
        public string locString = "";
        [DefaultValue("")]
        public string locDesc = "";
        [DefaultValue("")]
        public string icon = "";
        [DefaultValue("")]
        public string sfx = "";
        [DefaultValue(null)]
        public Resource unlockCost;
        public Resource[] levelCost = new Resource[] {};
        [DefaultValue(0)]
        public int maxLevel;
        [DefaultValue(0)]
        public int stars;
        [DefaultValue(0)]
        public int levelsPerStar;
        [DefaultValue(null)]
        public VehicleUnlockRequirementOtherVehicle requireOtherVehicle;
        [DefaultValue(null)]
        public VehicleUnlockRequirementPlayerLevel requirePlayerLevel;
        [DefaultValue(null)]
        public VehicleUnlockRequirementStat requireStat;
        public UpgradeItem()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    upgradeType = (UpgradeType)_input.ReadInt();
                    break;
                case 2:
                    upgradeCategory = (UpgradeCategoryType)_input.ReadInt();
                    break;
                case 3:
                    locString = _input.ReadString();
                    break;
                case 4:
                    locDesc = _input.ReadString();
                    break;
                case 5:
                    icon = _input.ReadString();
                    break;
                case 6:
                    sfx = _input.ReadString();
                    break;
                case 7:
                    unlockCost = (Resource)_input.ReadObject(typeof(Resource));
                    break;
                case 8:
                    {
                        // Replaces levelCost with the array that ReadObjects returns; the cast
                        // throws InvalidCastException if that array is not a Resource[].
                        levelCost = (Resource[])_input.ReadObjects(typeof(Resource));
                        break;
                    }
                case 9:
                    // The three counts use the Z reader, matching WriteZ in Write for keys 9 to
                    // 11; changing one side without the other breaks round trips.
                    maxLevel = _input.ReadIntZ();
                    break;
                case 10:
                    stars = _input.ReadIntZ();
                    break;
                case 11:
                    levelsPerStar = _input.ReadIntZ();
                    break;
                case 12:
                    requireOtherVehicle = (VehicleUnlockRequirementOtherVehicle)_input.ReadObject(typeof(VehicleUnlockRequirementOtherVehicle));
                    break;
                case 13:
                    requirePlayerLevel = (VehicleUnlockRequirementPlayerLevel)_input.ReadObject(typeof(VehicleUnlockRequirementPlayerLevel));
                    break;
                case 14:
                    requireStat = (VehicleUnlockRequirementStat)_input.ReadObject(typeof(VehicleUnlockRequirementStat));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Nested objects are written with the trailing true argument, while the levelCost array
        /// goes through the array overload without it.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (upgradeType != UpgradeType.None)
            {
                _output.Write(1, (int)upgradeType);
            }

            if (upgradeCategory != 0)
            {
                _output.Write(2, (int)upgradeCategory);
            }

            if (!string.IsNullOrEmpty(locString))
            {
                _output.Write(3, locString);
            }

            if (!string.IsNullOrEmpty(locDesc))
            {
                _output.Write(4, locDesc);
            }

            if (!string.IsNullOrEmpty(icon))
            {
                _output.Write(5, icon);
            }

            if (!string.IsNullOrEmpty(sfx))
            {
                _output.Write(6, sfx);
            }

            if (unlockCost != null)
            {
                _output.Write(7, unlockCost, true);
            }

            // An empty levelCost is still non-null and is written; only null suppresses key 8.
            if (levelCost != null)
            {
                _output.Write(8, levelCost);
            }

            if (maxLevel != 0)
            {
                _output.WriteZ(9, maxLevel);
            }

            if (stars != 0)
            {
                _output.WriteZ(10, stars);
            }

            if (levelsPerStar != 0)
            {
                _output.WriteZ(11, levelsPerStar);
            }

            // Each requirement is independent: any combination of the three, including none, can
            // be present, and each is written under its own key.
            if (requireOtherVehicle != null)
            {
                _output.Write(12, requireOtherVehicle, true);
            }

            if (requirePlayerLevel != null)
            {
                _output.Write(13, requirePlayerLevel, true);
            }

            if (requireStat != null)
            {
                _output.Write(14, requireStat, true);
            }

        }
    }


}
