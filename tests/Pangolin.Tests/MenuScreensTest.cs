/*
 * Opens the main menu's screens through its button handlers and uses each one as a player would.
 * The tests toggle sound options, claim a mission and a live event's job, view the leagues and the
 * global leaderboard against a local server, rename the player, see the news once, and log out
 * from the console. Most tests wait with AppBoot.RunUntil for the UI to build, act through the
 * callbacks the buttons use, then check the profile, PlayerPrefs or the dialog stack. Each ends by
 * asserting that the engine loop recorded no exceptions.
 */
using System.Linq;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.ui;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Pangolin.Tests
{
    // The screens that the main menu opens, each made from its prefab, and what the player does on them.
    public class MenuScreensTest : EngineTest
    {
        [Fact]
        public void TheOptionsOpenOnTheirFirstTabAndSaveTheToggles()
        {
            App app = AppBoot.BootToMainMenu();
            var options = AppBoot.Open<OptionsDialog>(app, menu => menu.OnOptionsButtonPressed());
            // The toggles are set up on a later step. Waiting for an active toggle means the first
            // tab is built before its handlers are called.
            AppBoot.RunUntil(() => options.ActiveToggle != null);

            options.MusicToggleChanged(false);
            options.SoundToggleChanged(false);

            // The values are read straight after the handlers, with no step in between, so the
            // handlers must store them at once.
            Assert.False(PlayerPrefKeys.MusicEnabledValue);
            Assert.False(PlayerPrefKeys.SoundEnabledValue);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheMissionsAreListedAndACompletedOneIsClaimed()
        {
            App app = AppBoot.BootToMainMenu();
            PlayerProfile profile = app.Profile;
            var widget = AppBoot.Open<MissionsDialog>(app, menu => menu.OnMissionsButtonPressed()).GetComponent<MissionDisplayWidget>();
            // Waits until every active mission has its element in the widget.
            AppBoot.RunUntil(() => profile.Missions.ActiveMissions.All(m => widget.GetElement(m) != null));
            // A global-scope mission is picked, so that the stats added to the profile below can
            // complete it.
            PlayerMissions.MissionEntry mission = profile.Missions.ActiveMissions.First(m => m.Template.Scope == StatScopeType.Global);
            int cash = profile.Resources.Get(ResourceType.SoftCurrency1);

            // Adds exactly the mission's target amount to its stat.
            profile.Stats.Add(mission.Template.Stat, mission.Template.Amount);
            widget.GetElement(mission).Button.onClick.Invoke();
            AppBoot.RunUntil(() => mission.Entry.Resolved);

            // Only checks that the balance grew; the size of the reward is left to the config.
            Assert.True(profile.Resources.Get(ResourceType.SoftCurrency1) > cash);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheLiveEventsJobIsListedAndClaimedOnTheMissionsScreen()
        {
            App app = AppBoot.BootToMainMenu();
            PlayerProfile profile = app.Profile;
            // Level 2 is what the live event needs, and CheckEvents then starts it along with its
            // first mission.
            profile.Resources.Set(ResourceType.Level, 2);
            profile.Events.CheckEvents();
            AppBoot.RunUntil(() => profile.Events.ActiveMission != null);
            PlayerMissions.MissionEntry job = profile.Events.ActiveMission;
            var widget = AppBoot.Open<MissionsDialog>(app, menu => menu.OnMissionsButtonPressed()).GetComponent<MissionDisplayWidget>();
            AppBoot.RunUntil(() => widget.GetElement(job) != null);

            profile.Stats.Add(job.Template.Stat, job.Template.Amount);
            widget.GetElement(job).Button.onClick.Invoke();
            // The active mission is cleared once the job is claimed.
            AppBoot.RunUntil(() => profile.Events.ActiveMission == null);

            // Equal rather than greater: the fresh profile is expected to hold no event currency
            // before the claim.
            Assert.Equal(100, profile.Resources.Get(ResourceType.EventCurrency1));
            Assert.Contains(job.Template.id, profile.Events.ActiveEvent.CompletedMissions);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheLeagueViewListsTheLeaguesAndTheGlobalLeaderboard()
        {
            using (var server = new GameServer.Server(0))
            using (new LocalEnvironment(server.Port))
            {
                App app = AppBoot.BootToMainMenu();
                AppBoot.RunUntil(() => app.Network.HaveDoneInitialSync);
                // Sending the profile puts the player on the server's leaderboard, which the wait
                // below looks for by ServerClide.
                app.ProfileUtil.SaveAndSend();

                var view = AppBoot.Open<LeagueViewDialog>(app, menu => menu.OnLeagueRoomInfoButtonPressed());
                AppBoot.RunUntil(() => view.GetComponentsInChildren<LeaderboardElement>().Any(e => e.Clide == app.Profile.ServerClide));

                // The view shows one league element for each league room in the config.
                Assert.Equal(GameConfigHandler.Instance.Data.LeagueRoomDatabase.Length, view.GetComponentsInChildren<LeagueElement>().Length);
                Assert.Empty(EngineLoop.Exceptions);
            }
        }

        [Fact]
        public void ThePlayerChangesNameThroughTheMenusProfile()
        {
            App app = AppBoot.BootToMainMenu();
            var menu = (MainMenu)app.RootUI.Dialogs.CurrentDialog;

            menu.GetComponent<ProfileWidget>().ChangeName();
            var nameChange = AppBoot.Current<NameChangeDialog>(app);
            // One step lets the dialog set itself up before its input field is filled. Ready then
            // applies the name, which is checked at once.
            EngineLoop.Step();
            nameChange.GetComponentInChildren<InputField>(true).text = "Racer";
            nameChange.Ready();

            Assert.Equal("Racer", app.Profile.Name);
            // The menu's own texts pick up the new name on a later step.
            AppBoot.RunUntil(() => menu.GetComponentsInChildren<Text>(true).Any(t => t.text == "Racer"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheNewsIsSeenOnceItsDialogIsInAndNotShownAgain()
        {
            App app = AppBoot.BootToMainMenu();
            // A news config with an id not yet stored in NewsLastSeen is what makes Check queue
            // the dialog.
            GameConfigHandler.Instance.Data.NewsConfig = new NewsConfig { id = "news_update" };

            NewsDialog.Check();

            // NewsLastSeen is written while the dialog is still showing and the runner is busy,
            // not only when it closes.
            AppBoot.RunUntil(() => PlayerPrefs.GetString("NewsLastSeen", null) == "news_update");
            Assert.IsType<NewsDialog>(app.RootUI.Dialogs.CurrentDialog);
            Assert.True(app.SequenceRunner.HasAnythingToDo());
            app.RootUI.Dialogs.CurrentDialog.Close();
            AppBoot.RunUntil(() => !app.SequenceRunner.HasAnythingToDo());
            // With NewsLastSeen equal to the config's id, a second Check queues nothing.
            NewsDialog.Check();
            Assert.False(app.SequenceRunner.HasAnythingToDo());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheConsolesLogoutRestartsIntoTheDevLogin()
        {
            AppBoot.BootToMainMenu();

            // The logout takes effect on the next step. The startup scene is then loaded again and
            // must come up on the dev login dialog.
            JBConsole.RunMenu("account/Logout");
            EngineLoop.Step();
            App app = AppBoot.LoadStartupScene();

            AppBoot.Current<DevLoginDialog>(app);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
