/*
 * Holds one upgrade's type, level and stars as a keyed message, which the vehicle and user
 * profiles keep in lists. ReadKey assigns the field for keys 1 to 3 and skips any other key. Write
 * emits each field only when it differs from its default, so an absent key leaves the initializer
 * value in place.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class UpgradeItem : ProtoItem
    {

        [DefaultValue(com.torvinex.pangolin.config.UpgradeType.MainWeapon1)]
        public com.torvinex.pangolin.config.UpgradeType upgradeType = com.torvinex.pangolin.config.UpgradeType.MainWeapon1;
        [DefaultValue(0)]
        public Int32 level;
        [DefaultValue(0)]
        public Int32 stars;
        public UpgradeItem()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    upgradeType = (com.torvinex.pangolin.config.UpgradeType)_input.ReadUint();
                    break;
                case 2:
                    // Level and stars are written only through WriteZ, so their reads must stay on
                    // ReadIntZ for keys 2 and 3.
                    level = _input.ReadIntZ();
                    break;
                case 3:
                    stars = _input.ReadIntZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (upgradeType != com.torvinex.pangolin.config.UpgradeType.MainWeapon1)
            {
                _output.Write(1, (UInt32)upgradeType);
            }

            if (level != 0)
            {
                _output.WriteZ(2, level);
            }

            if (stars != 0)
            {
                _output.WriteZ(3, stars);
            }

        }
    }


}
