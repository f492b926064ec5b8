/*
 * Pairs an id with an array of UpgradeItem entries and reads or writes them as keys 1 and 2,
 * skipping unknown keys on read.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class PlayerUpgrades : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        public UpgradeItem[] upgradeOptions = new UpgradeItem[] {};
        public PlayerUpgrades()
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
                    {
                        upgradeOptions = (UpgradeItem[])_input.ReadObjects(typeof(UpgradeItem));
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

            // The array is written whenever it is not null, even when it is empty. Reading key 2
            // replaces the whole array rather than appending to it.
            if (upgradeOptions != null)
            {
                _output.Write(2, upgradeOptions);
            }

        }
    }


}
