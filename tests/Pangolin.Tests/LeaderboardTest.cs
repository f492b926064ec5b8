using System;
using System.IO;
using System.Linq;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.network;
using StandIn;
using Xunit;

namespace Pangolin.Tests
{
    // The global leaderboard as the game asks for it (GetLeaderboardCommand) from the server stand-in, once two players
    // have sent their profiles, each from a device (data folder) of its own.
    public class LeaderboardTest : EngineTest
    {
        // Boots a player to the main menu, gives it a race's high score and XP, and sends its profile; gives its clide.
        private static string SendProfile(long highScore, int xp)
        {
            App app = AppBoot.BootToMainMenu();
            // The profile is changed only after the initial sync.
            AppBoot.RunUntil(() => app.Network.HaveDoneInitialSync);
            app.Profile.UpdateScoreStats(highScore);
            app.Profile.Resources.Add(ResourceType.Xp, xp, false, false);
            bool sent = false;
            // Only a send that carries this high score counts, so an earlier send does not end the
            // wait.
            app.Profile.EventBus.AddListener<UserProfileSent>(e => sent |= e.profileTo.Stats.Any(s => s.Stat == StatType.HighScore && s.Amount == highScore));
            app.ProfileUtil.SaveAndSend();
            AppBoot.RunUntil(() => sent);
            return app.Profile.ServerClide;
        }

        [Fact]
        public void TheLeaderboardRanksThePlayersFromOneByHighScoreWithTheirProfilesLevels()
        {
            using (var server = new GameServer.Server(0))
            using (new LocalEnvironment(server.Port))
            {
                string leader = SendProfile(500, 100);
                // Second device: the first app is shut down, PANGOLIN_DATA moves to a new
                // subfolder (deleted with the test's root), and the engine is reset.
                AppBoot.Shutdown();
                Environment.SetEnvironmentVariable("PANGOLIN_DATA", Directory.CreateDirectory(Path.Combine(DataPath, "second")).FullName);
                EngineLoop.Reset();
                // The environment is chosen again after the reset, as LocalEnvironment did before
                // the first boot.
                EnvironmentPrefs.environment = "local";
                string second = SendProfile(200, 0);

                var command = new GetLeaderboardCommand(0, 10, true);
                App.Instance.CoroutineRunner.StartProfiledCoroutine("GlobalLeaderboardFetch", command.Fetch());
                AppBoot.RunUntil(() => command.IsFinished());

                Assert.Equal(new[] { leader, second }, command.Players.Select(p => p.Clide));
                // 100 XP lifts the leader to level 2; the second player, with 0 XP, stays at 1.
                Assert.Equal(new[] { 2, 1 }, command.Players.Select(p => p.PlayerInfo.Level));
                // The current player is the second one, so its position, counted from one, is 2.
                Assert.Equal(2, command.MyPosition);
            }
        }
    }
}
