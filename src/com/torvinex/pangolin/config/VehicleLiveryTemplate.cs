/*
 * Describes one vehicle livery by its slot, mask and icon. It reads these from raksha keys 1 to 3
 * and writes only the ones that differ from 0 or empty.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class VehicleLiveryTemplate : RakshaItem
    {


        [DefaultValue(LiverySlot.None)]
        public LiverySlot slot;
        [DefaultValue("")]
        public string mask = "";
        [DefaultValue("")]
        public string icon = "";
        public VehicleLiveryTemplate()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    slot = (LiverySlot)_input.ReadInt();
                    break;
                case 2:
                    mask = _input.ReadString();
                    break;
                case 3:
                    icon = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // Written only when its underlying value is non-zero, so the slot member with value 0
            // is never written and reads back from the field's default of 0.
            if (slot != 0)
            {
                _output.Write(1, (int)slot);
            }

            if (!string.IsNullOrEmpty(mask))
            {
                _output.Write(2, mask);
            }

            if (!string.IsNullOrEmpty(icon))
            {
                _output.Write(3, icon);
            }

        }
    }


}
