using com.torvinex.pangolin.config;
using StandIn;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests
{
    // The end of a race as a player meets it: FinishedHUD plays the results, whose intro sequences are restarted as
    // each results page turns on (BaseResults.Activate), then goes back to the main menu.
    public class ResultsTest : EngineTest
    {
        [Fact]
        public void ARaceFromTheMainMenuPlaysItsResultsThroughAndBanksItsCash()
        {
            App app = AppBoot.BootToMainMenu();
            // the diamonds for a continue, so that one is offered
            app.Profile.Resources.Add(ResourceType.PremiumCurrency, 10, false, false);
            int cash = app.Profile.Resources.Get(ResourceType.SoftCurrency1);
            ((MainMenu)app.RootUI.Dialogs.CurrentDialog).OnPlayButtonPressed();
            GameRunner runner = null;
            // runner is assigned inside the condition, so once RunUntil returns it holds the
            // GameRunner found.
            AppBoot.RunUntil(() => (runner = Object.FindObjectOfType<GameRunner>()) != null && runner.GameSession != null
                                   && runner.GameSession.State == GameSessionModel.GameState.Starting);
            GameSessionModel session = runner.GameSession;

            // the first tap, a cash pickup driven into, then the player's vehicle destroyed and the continue declined
            session.State = GameSessionModel.GameState.Playing;
            VehicleModel player = session.PlayerVehicle;
            AppBoot.RunUntil(() => player.IsActive);
            session.PickupSpawnStrategy.SpawnPickup.Fire(GameConfigHandler.Instance.Data.GetPickupDatabaseById("pickup_cash"), player);
            // One step collects the pickup, so the race has cash to bank.
            EngineLoop.Step();
            player.Health.Kill(DamageSources.Collision);
            AppBoot.RunUntil(() => session.State == GameSessionModel.GameState.Continue);
            // A second for the continue screen to come up before its HUD is looked up.
            EngineLoop.RunSeconds(1f);
            Object.FindObjectOfType<ContinueHUD>().OnSkipContinueClicked();

            FinishedHUD results = Object.FindObjectOfType<FinishedHUD>();
            AppBoot.RunUntil(() => results.Blocker.activeSelf);
            // Read while the session still exists, before returning to the menu.
            int won = session.SessionResources.Get(ResourceType.SoftCurrency1);
            Assert.True(won > 0);
            Assert.True(results.ScoreResults.gameObject.activeInHierarchy);
            Assert.Equal(ScoreTracker.GetCommaShortenedScore(session.ScoreTracking.TotalScore), results.ScoreResults.ScoreLabel.text);

            results.Finished();
            // Only back at the menu, with the GameRunner gone, is the race's cash checked in the
            // profile: 500 held plus 120 won gives 620.
            AppBoot.RunUntil(() => app.RootUI.Dialogs.CurrentDialog is MainMenu && Object.FindObjectOfType<GameRunner>() == null);
            Assert.Equal(cash + won, app.Profile.Resources.Get(ResourceType.SoftCurrency1));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
