/*
 * Pairs a deviceCinta string with a user profile under keys 1 and 2, using the same read and write
 * layout as the league room request but with a device string in place of the tier.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class UpdateProfileAudit : ProtoItem
    {

        [DefaultValue("")]
        public string deviceCinta = "";
        [DefaultValue(null)]
        public com.torvinex.pangolin.model.UserProfileTO userProfile;
        public UpdateProfileAudit()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // deviceCinta keeps "" if key 1 is absent, and Write omits it when null or
                    // empty.
                    deviceCinta = _input.ReadString();
                    break;
                case 2:
                    userProfile = (com.torvinex.pangolin.model.UserProfileTO)_input.ReadObject(typeof(com.torvinex.pangolin.model.UserProfileTO));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(deviceCinta))
            {
                _output.Write(1, deviceCinta);
            }

            if (userProfile != null)
            {
                // The profile is written with the extra true argument used for every single nested
                // object in these messages.
                _output.Write(2, userProfile, true);
            }

        }
    }


}
