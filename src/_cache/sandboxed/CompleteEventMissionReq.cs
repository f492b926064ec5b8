/*
 * Carries a request to complete one mission of an event: the event and mission identifiers under
 * keys 1 and 2, and an optional user profile as a nested object under key 3. ReadKey fills the
 * matching field for each key and skips the rest.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class CompleteEventMissionReq : ProtoItem
    {


        public string eventId = "";
        public string missionId = "";
        [DefaultValue(null)]
        public com.torvinex.pangolin.model.UserProfileTO userProfile;
        public CompleteEventMissionReq()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    eventId = _input.ReadString();
                    break;
                case 2:
                    missionId = _input.ReadString();
                    break;
                case 3:
                    userProfile = (com.torvinex.pangolin.model.UserProfileTO)_input.ReadObject(typeof(com.torvinex.pangolin.model.UserProfileTO));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Both identifiers are written even when empty, while userProfile is left out when null
        /// and then stays null on read.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            _output.Write(1, eventId);
            _output.Write(2, missionId);
            if (userProfile != null)
            {
                _output.Write(3, userProfile, true);
            }

        }
    }


}
