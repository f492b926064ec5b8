/*
 * Holds a list of destruction stages for a vehicle, each naming a prefab with a minimum and
 * maximum health threshold, and converts both classes to and from raksha keys. VehicleDestruction
 * reads and writes its array under key 1. Each DestructionItem uses keys 1 to 3 and omits empty or
 * zero fields on write.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class VehicleDestruction : RakshaItem
    {


        public DestructionItem[] destructionLevels = new DestructionItem[] {};
        public VehicleDestruction()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    {
                        // Replaces the whole array in one read, so a later key 1 overrides an
                        // earlier one.
                        destructionLevels = (DestructionItem[])_input.ReadObjects(typeof(DestructionItem));
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (destructionLevels != null)
            {
                _output.Write(1, destructionLevels);
            }

        }
    }


    public class DestructionItem : RakshaItem
    {


        [DefaultValue("")]
        public string prefab = "";
        /// <summary>
        /// No relation between the two thresholds is checked here. A threshold of 0f is omitted on
        /// write and reads back as 0f from the field default.
        /// </summary>
        [DefaultValue(0f)]
        public float minHealthThreshold;
        [DefaultValue(0f)]
        public float maxHealthThreshold;
        public DestructionItem()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    prefab = _input.ReadString();
                    break;
                case 2:
                    minHealthThreshold = _input.ReadFloat();
                    break;
                case 3:
                    maxHealthThreshold = _input.ReadFloat();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(prefab))
            {
                _output.Write(1, prefab);
            }

            if (minHealthThreshold != 0f)
            {
                _output.Write(2, minHealthThreshold);
            }

            if (maxHealthThreshold != 0f)
            {
                _output.Write(3, maxHealthThreshold);
            }

        }
    }


}
