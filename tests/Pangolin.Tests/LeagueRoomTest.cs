using System.Linq;
using com.torvinex.pangolin.model;
using Xunit;

namespace Pangolin.Tests
{
    // LeagueRoomModel keeps the last league room from the server in LeagueCache.json (JsonFx), and shows it from there
    // when it is asked to refresh before the server has sent one.
    public class LeagueRoomTest : EngineTest
    {
        [Fact]
        public void TheLeagueRoomFromTheServerIsShownFromTheCacheAfterARestart()
        {
            App app = AppBoot.BootToMainMenu();
            var rival = new LeagueRoomEntryTO { Clide = "rival", Score = 4200, PlayerInfo = new LeagueRoomPlayerInfoTO { Name = "Rival", ProfileImage = "ProfileImages/rival", Level = 7 } };
            // This writes LeagueCache.json in this test's data folder.
            new LeagueRoomModel().RecieveNewData(new LeagueRoomTO { Entries = new[] { rival } });

            // A second model stands for a restart. With no new room from the server, it can only
            // show the cached one.
            var restarted = new LeagueRoomModel();
            restarted.StartRefresh();

            // The cached rival comes first, then the player's own entry under its server or local
            // clide.
            Assert.Equal(new[] { "rival", app.Profile.GetServerOrLocalClide() }, restarted.Entries.Select(e => e.Clide));
            LeagueRoomEntryModel cached = restarted.Entries[0];
            Assert.Equal(4200, cached.Score);
            Assert.Equal("Rival", cached.Name);
            Assert.Equal(7, cached.Level);
            Assert.Equal("ProfileImages/rival", cached.PortraitSprite);
        }
    }
}
