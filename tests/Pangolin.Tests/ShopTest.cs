using System.Linq;
using com.torvinex.pangolin.config;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Pangolin.Tests
{
    // The shop as the main menu or a currency counter opens it, once: it lists every active item, and a buy confirmed
    // inside it is granted.
    public class ShopTest : EngineTest
    {
        private static Text Label(Component dialog, string text)
        {
            return dialog.GetComponentsInChildren<Text>(true).FirstOrDefault(t => t.text == text);
        }

        [Fact]
        public void TheShopListsEveryActiveItemAndGrantsABuyConfirmedInIt()
        {
            App app = AppBoot.BootToMainMenu();
            app.Profile.Resources.Add(ResourceType.PremiumCurrency, 20, false, false);
            int diamonds = app.Profile.Resources.Get(ResourceType.PremiumCurrency);
            int cash = app.Profile.Resources.Get(ResourceType.SoftCurrency1);
            ((MainMenu)app.RootUI.Dialogs.CurrentDialog).OnShopButtonPressed();
            var shop = (ShopMenu)app.RootUI.Dialogs.CurrentDialog;
            ShopItemTemplate[] items = app.Profile.Shop.GetActiveShopItems().Where(i => !i.IsDroneMenuItem).ToArray();
            AppBoot.RunUntil(() => items.All(i => Label(shop, Lang.Tran(i.Name)) != null));
            app.OpenShopMenu("again");
            Assert.Same(shop, app.RootUI.Dialogs.CurrentDialog);

            Label(shop, Lang.Tran("shop-cash-small")).transform.parent.GetComponentInChildren<ButtonSymbol>().OnClick.Invoke();
            AppBoot.RunUntil(() => app.RootUI.Dialogs.CurrentDialog is ConfirmDialog);
            app.RootUI.Dialogs.CurrentDialog.GetComponentInChildren<ButtonSymbol>().OnClick.Invoke();

            Assert.Equal(diamonds - 20, app.Profile.Resources.Get(ResourceType.PremiumCurrency));
            Assert.Equal(cash + 2000, app.Profile.Resources.Get(ResourceType.SoftCurrency1));
            EngineLoop.Step();
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheDiamondsCounterOpensTheShop()
        {
            App app = AppBoot.BootToMainMenu();
            // The counters come back with the frame after the name prompt closes.
            EngineLoop.Step();

            app.ResourcesView.GetComponentsInChildren<ButtonSymbol>().Single(b => b.gameObject.name == "Premium").OnClick.Invoke();

            AppBoot.Current<ShopMenu>(app);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
