/*
 * Returns the state gathered by a sync: the user profile, two flags, the league room, the alliance
 * and a list of rewards, each under its own key from 1 to 6. ReadKey builds nested objects with
 * ReadObject, and Write sends them with the extra true argument. Booleans are sent only when true
 * and references only when non-null. A false flag or missing object therefore produces no key, and
 * the reader keeps its initial value.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class SyncResp : ProtoItem
    {

        [DefaultValue(null)]
        public com.torvinex.pangolin.model.UserProfileTO userProfile;
        [DefaultValue(false)]
        public bool restorePending;
        [DefaultValue(false)]
        public bool isDebug;
        [DefaultValue(null)]
        public com.torvinex.pangolin.model.LeagueRoomTO leagueRoom;
        [DefaultValue(null)]
        public com.torvinex.alliances.model.AllianceTO alliance;
        /// <summary>
        /// The only field here with an array initializer; the other reference fields start as null.
        /// </summary>
        public com.torvinex.pangolin.config.Reward[] rewards = new com.torvinex.pangolin.config.Reward[] {};
        public SyncResp()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    userProfile = (com.torvinex.pangolin.model.UserProfileTO)_input.ReadObject(typeof(com.torvinex.pangolin.model.UserProfileTO));
                    break;
                case 2:
                    restorePending = _input.ReadBool();
                    break;
                case 3:
                    isDebug = _input.ReadBool();
                    break;
                case 4:
                    leagueRoom = (com.torvinex.pangolin.model.LeagueRoomTO)_input.ReadObject(typeof(com.torvinex.pangolin.model.LeagueRoomTO));
                    break;
                case 5:
                    alliance = (com.torvinex.alliances.model.AllianceTO)_input.ReadObject(typeof(com.torvinex.alliances.model.AllianceTO));
                    break;
                case 6:
                    {
                        // Unlike the other array reads, this one passes Reward.ReadAndCreate to
                        // ReadObjects as the way to build each element, rather than the type
                        // alone.
                        rewards = (com.torvinex.pangolin.config.Reward[])_input.ReadObjects(typeof(com.torvinex.pangolin.config.Reward), com.torvinex.pangolin.config.Reward.ReadAndCreate);
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (userProfile != null)
            {
                _output.Write(1, userProfile, true);
            }

            if (restorePending)
            {
                _output.Write(2, restorePending);
            }

            if (isDebug)
            {
                _output.Write(3, isDebug);
            }

            if (leagueRoom != null)
            {
                _output.Write(4, leagueRoom, true);
            }

            if (alliance != null)
            {
                _output.Write(5, alliance, true);
            }

            // rewards is written whenever it is non-null, including when it is empty.
            if (rewards != null)
            {
                _output.Write(6, rewards);
            }

        }
    }


}
