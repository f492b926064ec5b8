/*
 * Boots the game online against a local GameServer.Server, whose port is read back from
 * server.Port and handed to LocalEnvironment. It starts a purchase the billing layer does not pay
 * for and steps frames until the failure dialog's text appears. It then checks that no purchase
 * was consumed, that premium currency is unchanged and that the IAP count stat is still zero.
 */
using System.Linq;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using UnityEngine.UI;
using Xunit;

namespace Pangolin.Tests
{
    // In-app purchases as the game makes them, online with the server stand-in, on the billing stand-in that answers unpaid.
    public class PurchaseTest : EngineTest
    {
        private static bool Shows(BaseDialog dialog, string text)
        {
            // Passing true includes inactive children, so text on a hidden part of the dialog
            // still matches. A null dialog, which is normal before any dialog opens, gives false.
            return dialog != null && dialog.GetComponentsInChildren<Text>(true).Any(t => t.text != null && t.text.Contains(text));
        }

        [Fact]
        public void AnUnpaidPurchaseEndsInTheFailedDialogAndGrantsNothing()
        {
            using (var server = new GameServer.Server(0))
            using (new LocalEnvironment(server.Port))
            {
                App app = AppBoot.BootToMainMenu();
                // The purchase is started only after the initial sync, so it takes the online
                // path.
                AppBoot.RunUntil(() => app.Network.HaveDoneInitialSync);
                PlayerProfile profile = app.Profile;
                int diamonds = profile.Resources.Get(ResourceType.PremiumCurrency);
                bool consumed = false;
                profile.EventBus.AddListener<PurchaseConsumedEvent>(e => consumed = true);

                PangolinIAP.StartPurchase(GameConfigHandler.Instance.Data.GetInAppPurchaseChestDatabaseById("iap_diamonds_small"), "test");
                AppBoot.RunUntil(() => Shows(app.RootUI.Dialogs.CurrentDialog as BaseDialog, "you have not been charged"));

                // Each of the three checks is a separate way a reward could have been granted.
                Assert.False(consumed);
                Assert.Equal(diamonds, profile.Resources.Get(ResourceType.PremiumCurrency));
                Assert.Equal(0, profile.Stats.Get(StatType.IAPCount));
            }
        }
    }
}
