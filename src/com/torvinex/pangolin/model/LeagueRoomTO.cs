/*
 * Holds a league room as a list of LeagueRoomEntryTO rows under key 1. ReadKey replaces the whole
 * list, and Write sends it whenever it is not null, including when it is empty.
 */
using raksha;




namespace com.torvinex.pangolin.model
{
    public class LeagueRoomTO : ProtoItem
    {

        /// <summary>
        /// Starts empty rather than null, so a room read from data without key 1 has zero entries.
        /// </summary>
        public LeagueRoomEntryTO[] Entries = new LeagueRoomEntryTO[] {};
        public LeagueRoomTO()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    {
                        Entries = (LeagueRoomEntryTO[])_input.ReadObjects(typeof(LeagueRoomEntryTO));
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (Entries != null)
            {
                _output.Write(1, Entries);
            }

        }
    }


}
