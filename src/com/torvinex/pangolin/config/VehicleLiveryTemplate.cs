using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class VehicleLiveryTemplate : RakshaItem
    {


        [DefaultValue(LiverySlot.None)]
        public LiverySlot slot;
        [DefaultValue("")]
        public string sprite = "";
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
                    sprite = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (slot != 0)
            {
                _output.Write(1, (int)slot);
            }

            if (!string.IsNullOrEmpty(sprite))
            {
                _output.Write(2, sprite);
            }

        }
    }


}
