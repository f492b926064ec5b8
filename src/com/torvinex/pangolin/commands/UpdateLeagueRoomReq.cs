/*
 * Sends a tier id together with a user profile; key 1 holds the string and key 2 the nested
 * profile, and each is written only when set.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class UpdateLeagueRoomReq : ProtoItem
    {

        [DefaultValue("")]
        public string tierId = "";
        [DefaultValue(null)]
        public com.torvinex.pangolin.model.UserProfileTO profile;
        public UpdateLeagueRoomReq()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    tierId = _input.ReadString();
                    break;
                case 2:
                    // The profile is null until key 2 is read, and Write checks it for null, so a
                    // request may omit it.
                    profile = (com.torvinex.pangolin.model.UserProfileTO)_input.ReadObject(typeof(com.torvinex.pangolin.model.UserProfileTO));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // A tier id of null or "" is not sent.
            if (!string.IsNullOrEmpty(tierId))
            {
                _output.Write(1, tierId);
            }

            if (profile != null)
            {
                _output.Write(2, profile, true);
            }

        }
    }


}
