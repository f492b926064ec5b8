/*
 * Request to consume rewards by id, with a nested UserProfileTO. Keys other than 1 and 2 are
 * skipped on reading.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class ConsumeRewardsReq : ProtoItem
    {

        /// <summary>
        /// Starts empty rather than null; Write sends the array whenever it is not null.
        /// </summary>
        public string[] rewardIds = new string[] {};
        [DefaultValue(null)]
        public com.torvinex.pangolin.model.UserProfileTO userProfile;
        public ConsumeRewardsReq()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    rewardIds = _input.ReadStrings();
                    break;
                case 2:
                    // Left null when key 2 is absent, and then not written.
                    userProfile = (com.torvinex.pangolin.model.UserProfileTO)_input.ReadObject(typeof(com.torvinex.pangolin.model.UserProfileTO));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (rewardIds != null)
            {
                _output.Write(1, rewardIds);
            }

            if (userProfile != null)
            {
                _output.Write(2, userProfile, true);
            }

        }
    }


}
