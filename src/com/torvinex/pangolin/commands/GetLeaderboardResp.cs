/*
 * Returns a page of leaderboard entries plus the caller's own rank, read and written as keys 1 and
 * 2.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class GetLeaderboardResp : ProtoItem
    {

        public com.torvinex.pangolin.model.LeagueRoomEntryTO[] Players = new com.torvinex.pangolin.model.LeagueRoomEntryTO[] {};
        /// <summary>
        /// -1 marks no position: Write omits -1, so a message without key 2 reads back as -1, while
        /// a real position of 0 is still sent.
        /// </summary>
        [DefaultValue(-1)]
        public Int32 MyPosition = -1;
        public GetLeaderboardResp()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    {
                        Players = (com.torvinex.pangolin.model.LeagueRoomEntryTO[])_input.ReadObjects(typeof(com.torvinex.pangolin.model.LeagueRoomEntryTO));
                        break;
                    }
                case 2:
                    MyPosition = _input.ReadIntZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // An empty Players array is still written; only null is skipped.
            if (Players != null)
            {
                _output.Write(1, Players);
            }

            if (MyPosition != -1)
            {
                _output.WriteZ(2, MyPosition);
            }

        }
    }


}
