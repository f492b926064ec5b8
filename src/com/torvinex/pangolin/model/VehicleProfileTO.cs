/*
 * Holds one owned vehicle as a keyed message: its id, template, upgrade list, livery slot and
 * skin. UserProfileTO keeps a list of these under key 23. ReadKey assigns keys 1 to 5 and skips
 * any other key. Write leaves out empty or null strings and a None livery, and writes Upgrades
 * whenever the reference is non-null, even when the array is empty.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class VehicleProfileTO : ProtoItem
    {

        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string Template = "";
        public UpgradeItem[] Upgrades = new UpgradeItem[] {};
        [DefaultValue(com.torvinex.pangolin.config.LiverySlot.None)]
        public com.torvinex.pangolin.config.LiverySlot CurrentLivery = com.torvinex.pangolin.config.LiverySlot.None;
        [DefaultValue("")]
        public string CurrentSkin = "";
        public VehicleProfileTO()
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
                    Template = _input.ReadString();
                    break;
                case 3:
                    {
                        // Upgrades reuses UpgradeItem, the same type as the profile-level
                        // ItemUpgrades list, but the two lists are read independently. A repeated
                        // key 3 replaces the earlier array.
                        Upgrades = (UpgradeItem[])_input.ReadObjects(typeof(UpgradeItem));
                        break;
                    }
                case 4:
                    CurrentLivery = (com.torvinex.pangolin.config.LiverySlot)_input.ReadUint();
                    break;
                case 5:
                    CurrentSkin = _input.ReadString();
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

            if (!string.IsNullOrEmpty(Template))
            {
                _output.Write(2, Template);
            }

            if (Upgrades != null)
            {
                _output.Write(3, Upgrades);
            }

            // None is the default and is never written, so a vehicle with no livery reads back
            // through the field initializer. The enum goes out as UInt32 to match the ReadUint
            // cast on read.
            if (CurrentLivery != com.torvinex.pangolin.config.LiverySlot.None)
            {
                _output.Write(4, (UInt32)CurrentLivery);
            }

            if (!string.IsNullOrEmpty(CurrentSkin))
            {
                _output.Write(5, CurrentSkin);
            }

        }
    }


}
