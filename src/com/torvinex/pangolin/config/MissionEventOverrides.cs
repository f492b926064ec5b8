/*
 * Collects per-event replacements for how a mission is presented: intro and outro onboarding flow
 * ids, a link string, names for character, background, vehicle and stamp sprites, currency
 * strings, and vehicle prefab names. All fourteen fields are strings that default to empty; they
 * are read under keys 1 to 14 in declaration order and written back only when non-empty. The
 * IntroFlow and OutroFlow properties resolve the two flow ids into OnboardingFlowTemplate objects,
 * querying the GameConfig database each time they are read.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class MissionEventOverrides : RakshaItem
    {


        /// <summary>
        /// Empty is the default for every field here, so a reader cannot tell an override set to
        /// empty from one that was never given; neither produces a key on output.
        /// </summary>
        [DefaultValue("")]
        public string IntroFlow_id = "";
        [DefaultValue("")]
        public string OutroFlow_id = "";
        [DefaultValue("")]
        public string BackgroundImage = "";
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
        [DefaultValue("")]
        public string PickupCurrency1 = "";
        [DefaultValue("")]
        public string PickupCurrency2 = "";
        [DefaultValue("")]
        public string PickupCurrency3 = "";
        [DefaultValue("")]
        public string EventVehiclePrefab = "";
        [DefaultValue("")]
        public string EventBigVehiclePrefab = "";
        /// <summary>
        /// Both flow properties call the same onboarding flow lookup and differ only in the id they
        /// pass, so equal ids give the same lookup.
        /// </summary>
        public OnboardingFlowTemplate IntroFlow
        {
            get { return GetDb<GameConfig>().GetOnboardingFlowDatabaseById(IntroFlow_id); }
        }
        public OnboardingFlowTemplate OutroFlow
        {
            get { return GetDb<GameConfig>().GetOnboardingFlowDatabaseById(OutroFlow_id); }
        }
        public MissionEventOverrides()
        {
        }

        /// <summary>
        /// Keys 1 to 14 map one to one to the fields in declaration order. Any other key is
        /// skipped, and a repeated key leaves the last string read.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    IntroFlow_id = _input.ReadString();
                    break;
                case 2:
                    OutroFlow_id = _input.ReadString();
                    break;
                case 3:
                    BackgroundImage = _input.ReadString();
                    break;
                case 4:
                    // ExternalLinkUrl is stored exactly as read; nothing here checks its form.
                    ExternalLinkUrl = _input.ReadString();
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
                    // The four currency strings use keys 9 to 12, with the general one first and
                    // then PickupCurrency1 to PickupCurrency3.
                    PickupCurrency_General = _input.ReadString();
                    break;
                case 10:
                    PickupCurrency1 = _input.ReadString();
                    break;
                case 11:
                    PickupCurrency2 = _input.ReadString();
                    break;
                case 12:
                    PickupCurrency3 = _input.ReadString();
                    break;
                case 13:
                    EventVehiclePrefab = _input.ReadString();
                    break;
                case 14:
                    EventBigVehiclePrefab = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Writes keys in ascending order from 1 to 14, each behind the same non-empty test; a
        /// record with only VehicleSprite set produces the single key 7.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(IntroFlow_id))
            {
                _output.Write(1, IntroFlow_id);
            }

            if (!string.IsNullOrEmpty(OutroFlow_id))
            {
                _output.Write(2, OutroFlow_id);
            }

            if (!string.IsNullOrEmpty(BackgroundImage))
            {
                _output.Write(3, BackgroundImage);
            }

            if (!string.IsNullOrEmpty(ExternalLinkUrl))
            {
                _output.Write(4, ExternalLinkUrl);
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

            if (!string.IsNullOrEmpty(PickupCurrency_General))
            {
                _output.Write(9, PickupCurrency_General);
            }

            if (!string.IsNullOrEmpty(PickupCurrency1))
            {
                _output.Write(10, PickupCurrency1);
            }

            if (!string.IsNullOrEmpty(PickupCurrency2))
            {
                _output.Write(11, PickupCurrency2);
            }

            if (!string.IsNullOrEmpty(PickupCurrency3))
            {
                _output.Write(12, PickupCurrency3);
            }

            if (!string.IsNullOrEmpty(EventVehiclePrefab))
            {
                _output.Write(13, EventVehiclePrefab);
            }

            // Key 14 is the last field written. A new field needs its own key in both this method
            // and ReadKey, or it is dropped on one side.
            if (!string.IsNullOrEmpty(EventBigVehiclePrefab))
            {
                _output.Write(14, EventBigVehiclePrefab);
            }

        }
    }


}
