/*
 * One row of a league room: a Clide string, a score and a nested LeagueRoomPlayerInfoTO, under
 * keys 1 to 3.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class LeagueRoomEntryTO : ProtoItem
    {

        [DefaultValue("")]
        public string Clide = "";
        [DefaultValue(0L)]
        public Int64 Score;
        [DefaultValue(null)]
        public LeagueRoomPlayerInfoTO PlayerInfo;
        public LeagueRoomEntryTO()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    Clide = _input.ReadString();
                    break;
                case 2:
                    // Read with ReadLongZ to match the WriteZ in Write; a zero score is not
                    // written, so it reads back as 0.
                    Score = _input.ReadLongZ();
                    break;
                case 3:
                    PlayerInfo = (LeagueRoomPlayerInfoTO)_input.ReadObject(typeof(LeagueRoomPlayerInfoTO));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(Clide))
            {
                _output.Write(1, Clide);
            }

            if (Score != 0)
            {
                _output.WriteZ(2, Score);
            }

            // PlayerInfo stays null when key 3 is absent, so callers must check for null before
            // using it.
            if (PlayerInfo != null)
            {
                _output.Write(3, PlayerInfo, true);
            }

        }
    }


}
