/*
 * Drives the garage, drones and pickups screens from the main menu through the same callbacks
 * their buttons use. Each test then checks the profile: upgrade levels, unlocks, owned vehicles,
 * the active skin and the currency spent. Open waits until the screen has built the expected
 * number of upgrade items, and Press clicks the single item for one upgrade type, so both depend
 * on the config giving those items. Each test ends by asserting that the engine loop recorded no
 * exceptions.
 */
using System;
using System.Linq;
using com.torvinex.pangolin.config;
using StandIn;
using Xunit;
using UpgradeItem = UI.UpgradeItem;

namespace Pangolin.Tests
{
    // The garage, the drones and the pickups as the main menu opens them: each lists its upgrade items, whose buttons
    // unlock and upgrade what they show; the garage's purchase panel unlocks the vehicle in view, its paint job tab shows
    // the paints, and the drones' list scrolls to a drone the player gets while it is open.
    public class GarageTest : EngineTest
    {
        /// <summary>
        /// items is the count the screen lists for the current config. Waiting for it makes sure
        /// Press finds its item, and a wrong count never meets the wait.
        /// </summary>
        private static GarageMenu Open(App app, Action<MainMenu> button, int items)
        {
            GarageMenu menu = AppBoot.Open<GarageMenu>(app, button);
            AppBoot.RunUntil(() => menu.GetComponentsInChildren<UpgradeItem>().Length == items);
            return menu;
        }

        private static void Press(GarageMenu menu, UpgradeType type)
        {
            // Single throws if no item has the type, or if more than one does.
            menu.GetComponentsInChildren<UpgradeItem>().Single(i => i.UpgradeOption.upgradeType == type).ButtonSymbol.OnClick.Invoke();
        }

        [Fact]
        public void TheGaragesUpgradeItemsUpgradeAndUnlockTheVehiclesParts()
        {
            App app = AppBoot.BootToMainMenu();
            // 700 matches the 400 and 300 that the two presses below cost together.
            app.Profile.Resources.Add(ResourceType.SoftCurrency1, 700, false, false);
            // Read after the Add, so cash includes whatever the new profile started with.
            int cash = app.Profile.Resources.Get(ResourceType.SoftCurrency1);
            PlayerGarage garage = app.Profile.Garage;

            GarageMenu menu = Open(app, m => m.OnGarageButtonPressed(), 2);
            Press(menu, UpgradeType.MainWeapon1);
            Press(menu, UpgradeType.Armor);

            Assert.Equal(1, garage.GetUpgradeLevel(garage.CurrentVehicle, UpgradeType.MainWeapon1));
            Assert.True(garage.IsUpgradeUnlocked(garage.CurrentVehicle, UpgradeType.Armor));
            // Both purchases come out of the balance: cash minus 400 minus 300, exactly the 700
            // added.
            Assert.Equal(cash - 400 - 300, app.Profile.Resources.Get(ResourceType.SoftCurrency1));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheGaragesPurchasePanelUnlocksTheNextVehicle()
        {
            App app = AppBoot.BootToMainMenu();
            // 300 XP and 5000 soft currency are given so that the purchase panel's unlock can go
            // through.
            app.Profile.Resources.Add(ResourceType.Xp, 300, false, false);
            app.Profile.Resources.Add(ResourceType.SoftCurrency1, 5000, false, false);

            GarageMenu menu = Open(app, m => m.OnGarageButtonPressed(), 2);
            // The selector moves from the current vehicle to the next one, which the assertion
            // expects to be vehicle_muscle.
            menu.GetComponentInChildren<VehicleSelector>().NextVehicle();
            menu.GetComponentInChildren<PurchasePanel>().ButtonSymbol.OnClick.Invoke();

            Assert.NotNull(GameConfigHandler.Instance.GetVehicleIfOwned(app.Profile.Garage, GameConfigHandler.Instance.GetVehicleById("vehicle_muscle")));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheGaragesPaintJobTabPaintsTheCarAndLeavesNoPaintNew()
        {
            App app = AppBoot.BootToMainMenu();
            SkinConfig chrome = GameConfigHandler.Instance.Data.GetSkinConfigById("skin_chrome");
            // Chrome is unlocked before the garage opens, so the paint job tab can list it.
            app.Profile.Skins.UnlockSkin(chrome, true);

            GarageMenu menu = Open(app, m => m.OnGarageButtonPressed(), 2);
            // The tab button is found by its GameObject name.
            menu.GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.gameObject.name == "PaintJobTab").onClick.Invoke();
            // The tab builds its spray cans on later steps, so the test waits until chrome's item
            // exists.
            AppBoot.RunUntil(() => menu.GetComponentsInChildren<SprayCanItem>().Any(s => s.Skin == chrome));
            menu.GetComponentsInChildren<SprayCanItem>().Single(s => s.Skin == chrome).Button.OnClick.Invoke();
            menu.Close();
            // Waits until the menu is destroyed, so whatever closing applies has run before the
            // checks.
            AppBoot.RunUntil(() => menu == null);

            Assert.Same(chrome, app.Profile.Garage.GetActiveSkin());
            Assert.Empty(app.Profile.Skins.UnseenSkins);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheDronesUpgradeItemUpgradesTheDrone()
        {
            App app = AppBoot.BootToMainMenu();
            app.Profile.Resources.Add(ResourceType.SoftCurrency1, 700, false, false);
            DroneTemplate drone = GameConfigHandler.Instance.GetDroneById("drone_gunner");
            GarageMenu menu = Open(app, m => m.OnDronesButtonPressed(), 2);

            // The drone is unlocked while the drones screen is open. The unlock dialog queued over
            // it has to be closed, and the sequence runner emptied, before the upgrade button is
            // pressed.
            app.Profile.Garage.UnlockDrone(drone);
            AppBoot.RunUntil(() => app.RootUI.Dialogs.CurrentDialog is DroneUnlockedDialog);
            app.RootUI.Dialogs.CurrentDialog.Close();
            AppBoot.RunUntil(() => !app.SequenceRunner.HasAnythingToDo());
            Press(menu, UpgradeType.MainWeapon1);

            // GetDroneIfOwned maps the template to the garage's owned drone, and that drone's
            // upgrade level is read.
            Assert.Equal(1, app.Profile.Garage.GetUpgradeLevel(GameConfigHandler.Instance.GetDroneIfOwned(app.Profile.Garage, drone), UpgradeType.MainWeapon1));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ThePickupsUpgradeItemUpgradesThePickup()
        {
            App app = AppBoot.BootToMainMenu();
            app.Profile.Resources.Add(ResourceType.SoftCurrency1, 500, false, false);

            // The pickups screen lists three upgrade items, where the garage and drones screens
            // list two.
            Press(Open(app, m => m.OnPickupsButtonPressed(), 3), UpgradeType.Pickup1);

            Assert.Equal(1, app.Profile.GetUpgradeLevel(UpgradeType.Pickup1));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
