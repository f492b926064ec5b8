/*
 * Returns the updated league room as a single nested object under key 1; ReadKey creates it with
 * ReadObject, and Write sends it only when it is not null.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class UpdateLeagueRoomResp : ProtoItem
    {

        [DefaultValue(null)]
        public com.torvinex.pangolin.model.LeagueRoomTO leagueRoom;
        public UpdateLeagueRoomResp()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // When key 1 is missing, the field stays null, so code reading it needs a null
                    // check.
                    leagueRoom = (com.torvinex.pangolin.model.LeagueRoomTO)_input.ReadObject(typeof(com.torvinex.pangolin.model.LeagueRoomTO));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (leagueRoom != null)
            {
                _output.Write(1, leagueRoom, true);
            }

        }
    }


}
