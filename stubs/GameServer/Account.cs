// Stands in for the game server: one player's account, as the game last told it.
using com.torvinex.pangolin.model;

namespace GameServer
{
    public class Account
    {
        public string Clide;
        public string Cinta;
        public string Username;
        public string Ticket;

        /// <summary>The profile the game last sent, or null.</summary>
        public UserProfileTO Profile;

        /// <summary>The league room the game last asked for.</summary>
        public string LeagueTierId = "";
    }
}
