using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class MissionEventOverrides : RakshaItem
    {


        [DefaultValue("")]
        public string ExternalLinkUrl = "";
        [DefaultValue("")]
        public string CharacterSprite = "";
        [DefaultValue("")]
        public string CharacterBgSprite = "";
        [DefaultValue("")]
        public string VehicleSprite = "";
        [DefaultValue("")]
        public string MissionStampSprite = "";
        [DefaultValue("")]
        public string PickupCurrency_General = "";
        public MissionEventOverrides()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    ExternalLinkUrl = _input.ReadString();
                    break;
                case 2:
                    CharacterSprite = _input.ReadString();
                    break;
                case 3:
                    CharacterBgSprite = _input.ReadString();
                    break;
                case 4:
                    VehicleSprite = _input.ReadString();
                    break;
                case 5:
                    MissionStampSprite = _input.ReadString();
                    break;
                case 6:
                    PickupCurrency_General = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(ExternalLinkUrl))
            {
                _output.Write(1, ExternalLinkUrl);
            }

            if (!string.IsNullOrEmpty(CharacterSprite))
            {
                _output.Write(2, CharacterSprite);
            }

            if (!string.IsNullOrEmpty(CharacterBgSprite))
            {
                _output.Write(3, CharacterBgSprite);
            }

            if (!string.IsNullOrEmpty(VehicleSprite))
            {
                _output.Write(4, VehicleSprite);
            }

            if (!string.IsNullOrEmpty(MissionStampSprite))
            {
                _output.Write(5, MissionStampSprite);
            }

            if (!string.IsNullOrEmpty(PickupCurrency_General))
            {
                _output.Write(6, PickupCurrency_General);
            }

        }
    }


}
