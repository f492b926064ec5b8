/*
 * Tests the profile of a freshly booted game in four ways. A chest award must add its cash. A
 * mission must complete on exactly its stat amount. A load must fall back to the earlier save when
 * the newest is truncated or locked. An upgrade the player can't afford must be refused without
 * changing cash or level.
 */
using System.IO;
using System.Linq;
using com.torvinex.pangolin.config;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests
{
    // The player's profile as the booted game holds it: rewards, missions, saving and spending.
    public class ProfileTest : EngineTest
    {
        [Fact]
        public void AChestsCurrencyRewardAddsToTheResources()
        {
            PlayerProfile profile = AppBoot.BootToMainMenu().Profile;
            int cash = profile.Resources.Get(ResourceType.SoftCurrency1);

            var result = profile.AwardChest(GameConfigHandler.Instance.Data.GetChestDatabaseById("chest_cash_small"), "Test");

            Assert.Equal(PlayerProfile.AwardChestResult.Success, result);
            // The "chest_cash_small" chest is expected to grant 2000 SoftCurrency1: with 500
            // before, 2500 after.
            Assert.Equal(cash + 2000, profile.Resources.Get(ResourceType.SoftCurrency1));
        }

        [Fact]
        public void AMissionCompletesWhenItsStatReachesItsAmount()
        {
            PlayerProfile profile = AppBoot.BootToMainMenu().Profile;
            // Missions fill in after boot, so the loop runs until the active count reaches the
            // configured count.
            AppBoot.RunUntil(() => profile.Missions.ActiveMissionCount == GameConfigHandler.Instance.GlobalConfig.ActiveMissionCount);
            // The first active mission with global scope is used, so adding to profile stats
            // advances it.
            PlayerMissions.MissionEntry mission = profile.Missions.ActiveMissions.First(m => m.Entry.Active && m.Template.Scope == StatScopeType.Global);
            PlayerMissions.MissionEntry completed = null;
            profile.Missions.OnMissionComplete.AddListener(m => completed = m);

            // One short of the target, e.g. 4 of an Amount of 5, must leave the mission
            // incomplete; the single-argument Add must then bring it to exactly 5.
            profile.Stats.Add(mission.Template.Stat, mission.Template.Amount - 1);
            Assert.False(mission.Entry.Complete);
            profile.Stats.Add(mission.Template.Stat);

            Assert.True(mission.Entry.Complete);
            // The listener must get the same entry object, not a copy.
            Assert.Same(mission, completed);
        }

        [Fact]
        public void ABrokenOrUnreadableSaveGivesWayToTheOneBeforeIt()
        {
            App app = AppBoot.BootToMainMenu();
            // Two saves: the first holds the starting cash, the second holds it plus 1000, e.g.
            // 500 then 1500.
            app.ProfileUtil.SaveAndSend();
            int cash = app.Profile.Resources.Get(ResourceType.SoftCurrency1);
            app.Profile.Resources.Add(ResourceType.SoftCurrency1, 1000, false, false);
            app.ProfileUtil.SaveAndSend();

            string save = Application.persistentDataPath + PlayerProfileUtil.UserProfilePath;
            // Cutting the newest save to its first 20 bytes leaves it unreadable, so the load must
            // return the first save: same LocalClide and 500, not 1500.
            File.WriteAllBytes(save, File.ReadAllBytes(save).Take(20).ToArray());
            var loaded = new PlayerProfileUtil();
            loaded.LoadFromDisk();

            Assert.Equal(app.Profile.LocalClide, loaded.Profile.LocalClide);
            Assert.Equal(cash, loaded.Profile.Resources.Get(ResourceType.SoftCurrency1));

            // Held open by another with no sharing, the save can't be read.
            using (File.Open(save, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                loaded = new PlayerProfileUtil();
                loaded.LoadFromDisk();
            }
            Assert.Equal(cash, loaded.Profile.Resources.Get(ResourceType.SoftCurrency1));
        }

        [Fact]
        public void AnUpgradeCostingMoreThanThePlayerHasIsRefused()
        {
            PlayerProfile profile = AppBoot.BootToMainMenu().Profile;
            VehicleTemplate vehicle = GameConfigHandler.Instance.Data.GetPlayerVehicleDatabaseById(profile.Garage.CurrentVehicle.Template);
            int cash = profile.Resources.Get(ResourceType.SoftCurrency1);
            // Spending all but one leaves exactly 1, e.g. 3000 minus 2999; the test relies on the
            // upgrade costing more than that.
            profile.Resources.Spend(ResourceType.SoftCurrency1, cash - 1);
            int level = profile.Garage.GetUpgradeLevel(profile.Garage.CurrentVehicle, UpgradeType.MainWeapon1);

            Assert.Equal(PlayerGarage.UpgradeVehicleResult.Error_CantAffordUpgrade, profile.Garage.UpgradeVehicle(vehicle, UpgradeType.MainWeapon1));

            // A refused upgrade must charge nothing and leave the level where it was.
            Assert.Equal(1, profile.Resources.Get(ResourceType.SoftCurrency1));
            Assert.Equal(level, profile.Garage.GetUpgradeLevel(profile.Garage.CurrentVehicle, UpgradeType.MainWeapon1));
        }
    }
}
