/*
 * Drives crew flows through the menu dialogs against a game server started for each test and
 * reached through a local environment set to its port. Each test boots to the main menu, waits for
 * the first network sync and grants exactly the crew creation cost. It then clicks through the
 * dialogs and uses RunUntil to wait for the expected state. It ends by checking that EngineLoop
 * recorded no exceptions.
 */
using System.Linq;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using com.torvinex.pangolin.ui.alliance;
using com.torvinex.pangolin.ui.alliances;
using StandIn;
using UnityEngine.UI;
using Xunit;

namespace Pangolin.Tests
{
    // Crews, from the main menu, online with the server stand-in.
    public class AllianceTest : EngineTest
    {
        /// <summary>
        /// Built with port 0; whatever its Port property then reports is what the local environment
        /// is given.
        /// </summary>
        private readonly GameServer.Server server = new GameServer.Server(0);
        private readonly LocalEnvironment local;

        public AllianceTest()
        {
            local = new LocalEnvironment(server.Port);
        }

        public override void Dispose()
        {
            // The local environment is disposed before the server it was pointed at.
            base.Dispose();
            local.Dispose();
            server.Dispose();
        }

        // Boots online, with what a crew costs to create.
        private static App BootWithCrewMoney()
        {
            App app = AppBoot.BootToMainMenu();
            // The grant below is made only once the first sync has completed.
            AppBoot.RunUntil(() => app.Network.HaveDoneInitialSync);
            app.Profile.Resources.Add(GameConfigHandler.Instance.Data.AllianceConfig.createAllianceCost, false, true, false);
            return app;
        }

        [Fact]
        public void APlayerInNoCrewCreatesOneAndSeesItsScreen()
        {
            App app = BootWithCrewMoney();

            // The alliance button on the main menu opens the no-crew dialog, and its create button
            // leads to the create dialog.
            AppBoot.Open<NotInAllianceDialog>(app, menu => menu.OnAllianceButtonPressed()).ClickCreateAlliance();
            AppBoot.Current<CreateAllianceDialog>(app).ClickCreateAlliance();

            // Creation completes asynchronously, so the loop runs until the dialog stack holds the
            // in-crew dialog.
            AppBoot.RunUntil(() => app.RootUI.Dialogs.ContainsDialog(d => d is InAllianceDialog));
            Assert.NotNull(app.Profile.Alliance.MyAlliance);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void APlayerWhoLeftTheirCrewFindsItAndJoinsAgain()
        {
            App app = BootWithCrewMoney();
            PlayerAlliance alliance = app.Profile.Alliance;
            // Another crew comes first in what the server gives: the search must leave it out.
            foreach (string name in new[] { "Sky Kings", "Road Rats" })
            {
                // Each pass creates a crew, waits until the profile holds it, leaves it and waits
                // until it is gone, so both names exist for the search while the player belongs to
                // neither.
                alliance.StartCreateAlliance(new PangolinAllianceInfoTO { name = name }, null, null);
                AppBoot.RunUntil(() => alliance.MyAlliance != null);
                alliance.StartLeaveAlliance(null, null);
                AppBoot.RunUntil(() => alliance.MyAlliance == null);
            }

            AppBoot.Open<NotInAllianceDialog>(app, menu => menu.OnAllianceButtonPressed()).ClickFindAlliance();
            var find = AppBoot.Current<FindAllianceDialog>(app);
            var search = find.GetComponentInChildren<InputField>();
            search.text = "road";
            // Setting text does not raise onEndEdit, so it is invoked by hand to start the search.
            search.onEndEdit.Invoke(search.text);
            AppBoot.RunUntil(() => find.GetComponentInChildren<AllianceJoinButton>() != null);
            // "road" must match only "Road Rats", giving one join row.
            Assert.Single(find.GetComponentsInChildren<AllianceJoinButton>());
            find.GetComponentInChildren<AllianceJoinButton>().GetComponentInChildren<ButtonSymbol>().OnClick.Invoke();
            // Joining asks for confirmation in a basic dialog, and its first button symbol is
            // clicked.
            AppBoot.Current<BasicDialog>(app).GetComponentsInChildren<ButtonSymbol>().First().OnClick.Invoke();

            AppBoot.Current<InAllianceDialog>(app);
            Assert.Equal("Road Rats", alliance.MyAlliance.Info.name);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
