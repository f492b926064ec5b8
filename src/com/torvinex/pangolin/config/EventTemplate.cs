using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class EventTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string Name = "";
        [DefaultValue("")]
        public string Desc = "";
        [DefaultValue("")]
        public string Image = "";
        [DefaultValue("")]
        public string CharacterSprite = "";
        [DefaultValue("")]
        public string CharacterBgSprite = "";
        [DefaultValue("")]
        public string VehicleSprite = "";
        [DefaultValue("")]
        public string MissionStampSprite = "";
        [DefaultValue("")]
        public string AllMissionsCompleted = "";
        [DefaultValue("")]
        public string EventEnded = "";
        [DefaultValue("")]
        public string PickupCurrency_General = "";
        [DefaultValue("")]
        public string PickupCurrency1 = "";
        [DefaultValue("")]
        public string PickupCurrency2 = "";
        [DefaultValue("")]
        public string PickupCurrency3 = "";
        public EventTemplate()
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
                    Name = _input.ReadString();
                    break;
                case 3:
                    Desc = _input.ReadString();
                    break;
                case 4:
                    Image = _input.ReadString();
                    break;
                case 5:
                    CharacterSprite = _input.ReadString();
                    break;
                case 6:
                    CharacterBgSprite = _input.ReadString();
                    break;
                case 7:
                    VehicleSprite = _input.ReadString();
                    break;
                case 8:
                    MissionStampSprite = _input.ReadString();
                    break;
                case 9:
                    AllMissionsCompleted = _input.ReadString();
                    break;
                case 10:
                    EventEnded = _input.ReadString();
                    break;
                case 11:
                    PickupCurrency_General = _input.ReadString();
                    break;
                case 12:
                    PickupCurrency1 = _input.ReadString();
                    break;
                case 13:
                    PickupCurrency2 = _input.ReadString();
                    break;
                case 14:
                    PickupCurrency3 = _input.ReadString();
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

            if (!string.IsNullOrEmpty(Name))
            {
                _output.Write(2, Name);
            }

            if (!string.IsNullOrEmpty(Desc))
            {
                _output.Write(3, Desc);
            }

            if (!string.IsNullOrEmpty(Image))
            {
                _output.Write(4, Image);
            }

            if (!string.IsNullOrEmpty(CharacterSprite))
            {
                _output.Write(5, CharacterSprite);
            }

            if (!string.IsNullOrEmpty(CharacterBgSprite))
            {
                _output.Write(6, CharacterBgSprite);
            }

            if (!string.IsNullOrEmpty(VehicleSprite))
            {
                _output.Write(7, VehicleSprite);
            }

            if (!string.IsNullOrEmpty(MissionStampSprite))
            {
                _output.Write(8, MissionStampSprite);
            }

            if (!string.IsNullOrEmpty(AllMissionsCompleted))
            {
                _output.Write(9, AllMissionsCompleted);
            }

            if (!string.IsNullOrEmpty(EventEnded))
            {
                _output.Write(10, EventEnded);
            }

            if (!string.IsNullOrEmpty(PickupCurrency_General))
            {
                _output.Write(11, PickupCurrency_General);
            }

            if (!string.IsNullOrEmpty(PickupCurrency1))
            {
                _output.Write(12, PickupCurrency1);
            }

            if (!string.IsNullOrEmpty(PickupCurrency2))
            {
                _output.Write(13, PickupCurrency2);
            }

            if (!string.IsNullOrEmpty(PickupCurrency3))
            {
                _output.Write(14, PickupCurrency3);
            }

        }
    }


}
