/*
 * Pairs an armor upgrade type with a list of int levels, and a buff upgrade type with a list of
 * buff ids, and converts them to and from raksha keys 1 to 4. The buffLevels property turns the
 * stored ids into BuffTemplate objects through the GameConfig database.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class VehicleLevelSystem : RakshaItem
    {


        [DefaultValue(UpgradeType.None)]
        public UpgradeType armorUpgrade = UpgradeType.None;
        public int[] armorLevels = new int[] {};
        [DefaultValue(UpgradeType.None)]
        public UpgradeType buffUpgrade = UpgradeType.None;
        public string[] buffLevels_id = new string[] {};
        public BuffTemplate[] buffLevels
        {
            // Array.ConvertAll builds a new array on every access, with one lookup per id in the
            // same order, so ids {"x","y"} give a two-element array. It throws
            // ArgumentNullException if buffLevels_id is null.
            get { return System.Array.ConvertAll(buffLevels_id, GetDb<GameConfig>().GetBuffDatabaseById); }
        }
        public VehicleLevelSystem()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    armorUpgrade = (UpgradeType)_input.ReadInt();
                    break;
                case 2:
                    armorLevels = _input.ReadInts();
                    break;
                case 3:
                    buffUpgrade = (UpgradeType)_input.ReadInt();
                    break;
                case 4:
                    buffLevels_id = _input.ReadStrings();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (armorUpgrade != UpgradeType.None)
            {
                _output.Write(1, (int)armorUpgrade);
            }

            if (armorLevels != null)
            {
                _output.Write(2, armorLevels);
            }

            if (buffUpgrade != UpgradeType.None)
            {
                _output.Write(3, (int)buffUpgrade);
            }

            if (buffLevels_id != null)
            {
                _output.Write(4, buffLevels_id);
            }

        }
    }


}
