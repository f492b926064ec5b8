using com.torvinex.pangolin.model;

namespace com.torvinex.pangolin.util
{
    /// <summary>
    /// How leaderboards name their players: the sanitised name, except for the player's own entry.
    /// </summary>
    public static class LeaderboardUtil
    {
        public static string GetName(LeagueRoomEntryModel entry)
        {
            return entry.Name;
        }

        public static string GetName(LeagueRoomEntryTO entry)
        {
            return new LeagueRoomEntryModel(entry).Name;
        }
    }
}
