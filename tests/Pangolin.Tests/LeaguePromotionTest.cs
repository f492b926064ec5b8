using Xunit;

namespace Pangolin.Tests
{
    // A promotion to the next league tier, online with the server stand-in: the game asks for the tier's room, the
    // server's answer promotes the player, and the promotion dialog comes over the menu.
    public class LeaguePromotionTest : EngineTest
    {
        [Fact]
        public void APromotionToTheNextTierOpensThePromotionDialog()
        {
            using (var server = new GameServer.Server(0))
            using (new LocalEnvironment(server.Port))
            {
                App app = AppBoot.BootToMainMenu();
                AppBoot.RunUntil(() => app.Network.HaveDoneInitialSync);

                // The assertion below expects tier 2, so the player starts at tier 1.
                app.Network.RequestLeaguePromotion(app.Profile.LeagueTier + 1);
                // The promotion's reward levels the player up first: that dialog is closed as the player would.
                AppBoot.RunUntil(() =>
                {
                    var levelUp = app.RootUI.Dialogs.CurrentDialog as LevelUpDialog;
                    // The dialog is closed only once its transition is over; the wait keeps
                    // polling until then.
                    if (levelUp != null && !levelUp.IsTransitioning)
                    {
                        levelUp.Close();
                    }
                    return app.RootUI.Dialogs.CurrentDialog is LeaguePromotionDialog;
                });

                // The tier has changed by the time the promotion dialog is current.
                Assert.Equal(2, app.Profile.LeagueTier);
            }
        }
    }
}
