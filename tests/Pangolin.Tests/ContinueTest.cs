using StandIn;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests
{
    // The continue after a death in a race (GameRunner.RunGame): offered when the player can pay for it, or when the shop
    // has an insufficient-funds offer that covers what is missing, which the continue's button then opens.
    public class ContinueTest : EngineTest
    {
        [Fact]
        public void ADeathWithTooFewDiamondsOffersTheContinueAndTheDiamondOffer()
        {
            App app = AppBoot.BootToMainMenu();
            // The runner is built by hand, without the race's scene, and driven through its
            // coroutines.
            var runner = new GameObject("GameRunner", typeof(GameRunner)).GetComponent<GameRunner>();
            runner.StartCoroutine(runner.CreateGame(app.Profile, app.CoroutineRunner, app.Profile.Buffs.GetActiveBuffs()));
            AppBoot.RunUntil(() => runner.GameSession != null && runner.GameSession.State == GameSessionModel.GameState.Starting);
            GameSessionModel session = runner.GameSession;
            runner.StartCoroutine(runner.RunGame());
            // Moved to Playing by hand once RunGame runs.
            session.State = GameSessionModel.GameState.Playing;
            AppBoot.RunUntil(() => session.PlayerVehicle.IsActive);
            // Precondition: the new profile cannot pay for the continue, so the offer path is the
            // one taken.
            Assert.False(app.Profile.Resources.CanAfford(session.GetCurrentContinueCost()));

            session.PlayerVehicle.Health.Kill(DamageSources.Collision);
            AppBoot.RunUntil(() => session.State != GameSessionModel.GameState.Playing);
            Assert.Equal(GameSessionModel.GameState.Continue, session.State);

            Object.FindObjectOfType<ContinueHUD>().OnContinueClicked();
            AppBoot.RunUntil(() => app.RootUI.Dialogs.CurrentDialog is InsufficentFundsDialog);
            // Opening the shop's offer leaves the session waiting in Continue.
            Assert.Equal(GameSessionModel.GameState.Continue, session.State);
        }
    }
}
