using com.torvinex.alliances.model;
using com.torvinex.alliances.rpc;
using com.torvinex.pangolin.commands;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using raksha;
using UpgradeItem = com.torvinex.pangolin.model.UpgradeItem;
using Xunit;

namespace Pangolin.Tests
{
    public class RakshaTests
    {
        // A profile with the fields PlayerProfile.PopulateToTO and its components set before PlayerProfileUtil saves it.
        private static UserProfileTO SavedProfile()
        {
            return new UserProfileTO
            {
                LocalClide = "local-1",
                ServerClide = "server-1",
                Version = 3,
                SendId = ulong.MaxValue - 1,
                Name = "Driver",
                SanitisedName = "Driver",
                ProfileImage = "ProfileImages/p1",
                RegistrationDateTs = 1500000000000L,
                LastSaveSecs = 1500000000,
                LeagueTier = 2,
                LeaguePosition = 4,
                LeagueBossKilled = true,
                IsInMaintenanceMode = true,
                Counters = new UserCounters { accum1 = -12345678901L, accum8 = long.MaxValue },
                Resources = new[] { new Resource { type = ResourceType.SoftCurrency1, amount = 250 }, new Resource { type = ResourceType.Level, amount = 7 } },
                KeyChargeTsMs = 1500000001000L,
                KeyChargeProgress = 0.75f,
                ItemUpgrades = new[] { new UpgradeItem { upgradeType = UpgradeType.Pickup2, level = 3, stars = 1 } },
                CurrentVehicleTemplateId = "car_a",
                Vehicles = new[]
                {
                    new VehicleProfileTO
                    {
                        Template = "car_a",
                        CurrentLivery = LiverySlot.TwoTone3,
                        CurrentSkin = "skin_red",
                        Upgrades = new[] { new UpgradeItem { upgradeType = UpgradeType.Armor, level = 2, stars = 2 } }
                    }
                },
                Drones = new[] { new DroneProfileTO { Template = "drone_a" } },
                AvailableVehicles = new[] { "car_a", "car_b" },
                UnlockedSkins = new[] { "skin_red" },
                Stats = new[] { new StatEntryTO { Stat = StatType.HighScore, Amount = 98765 } },
                PurchaseDayStats = new[] { new PurchaseDayStat { UnixDay = 17500, PurchasesCount = 1, UsdCentsSpent = 199 } },
                MissionRank = "rank_1",
                Missions = new[] { new MissionEntryTO { Mission = "m1", Start = 10, Current = 15, Active = true, IsNew = true } },
                CompletedMissions = new[] { "m0" },
                JobChargeProgress = 1.5f,
                Events = new[]
                {
                    new EventEntryTO
                    {
                        ActiveEvent = "ev1",
                        EventState = EventStateType.Active,
                        ActiveMission = new MissionEntryTO { Mission = "em1", Complete = true },
                        CompletedMissions = new[] { "em0" }
                    }
                },
                VideoEvents = new[] { new VideoEntryTO { Event = VideoEventType.OnMainMenu, ActiveEvent = "video1", HasTimer = true, UnixEventEndSecs = 1500000100 } },
                ShopCooldownStart = -8585000000000000000L,
                ShopItemRecords = new[] { new ShopItemRecordTO { shopItemId = "offer1", chestIndex = 1, removedBecausePurchased = true } },
                CurrentSubscriptions = new[]
                {
                    new CurrentSubscription
                    {
                        subscriptionConfigId = "vip",
                        orderId = "GPA.2",
                        subscriptionStartTimestamp = 1500000000000L,
                        subscriptionExpiryTimestamp = 1600000000000L,
                        consumedChests = new[]
                        {
                            new ConsumedChest
                            {
                                consumeTimestamp = 1500000500000L,
                                rewards = new Reward[] { new CurrencyReward { Id = "vip_gems", Currency = new Resource { type = ResourceType.PremiumCurrency, amount = 20 } } }
                            }
                        }
                    }
                },
                CompletedTutorials = new[] { "tut1" },
                RedeemedDeepLinkRewards = new[] { "link1" }
            };
        }

        [Fact]
        public void ASavedProfileReadsBackWithTheSameValues()
        {
            UserProfileTO saved = SavedProfile();
            byte[] bytes = ProtoOutput.ToBytes(saved);

            UserProfileTO loaded = ProtoInput.FromBytes<UserProfileTO>(bytes);

            Assert.Equal(bytes, ProtoOutput.ToBytes(loaded));
            Assert.Equal("server-1", loaded.ServerClide);
            Assert.Equal(ulong.MaxValue - 1, loaded.SendId);
            Assert.True(loaded.LeagueBossKilled);
            Assert.Equal(long.MaxValue, loaded.Counters.accum8);
            Assert.Equal(-12345678901L, loaded.Counters.accum1);
            Assert.Equal(0.75f, loaded.KeyChargeProgress);
            Assert.Equal(new[] { ResourceType.SoftCurrency1, ResourceType.Level }, System.Array.ConvertAll(loaded.Resources, r => r.type));
            Assert.Equal(7, loaded.Resources[1].amount);
            Assert.Equal(LiverySlot.TwoTone3, loaded.Vehicles[0].CurrentLivery);
            Assert.Equal(UpgradeType.Armor, loaded.Vehicles[0].Upgrades[0].upgradeType);
            Assert.Equal(2, loaded.Vehicles[0].Upgrades[0].stars);
            Assert.Equal(new[] { "car_a", "car_b" }, loaded.AvailableVehicles);
            Assert.Equal(98765, loaded.Stats[0].Amount);
            Assert.Equal(EventStateType.Active, loaded.Events[0].EventState);
            Assert.True(loaded.Events[0].ActiveMission.Complete);
            Assert.Equal(-8585000000000000000L, loaded.ShopCooldownStart);
            var reward = Assert.IsType<CurrencyReward>(loaded.CurrentSubscriptions[0].consumedChests[0].rewards[0]);
            Assert.Equal(20, reward.Currency.amount);
        }

        // A profile as a later version writes it: fields this reader does not know, of each wire type, around the known ones.
        private class LaterProfile : ProtoItem
        {
            public UserProfileTO Known;

            protected override void ReadKey(int _key, ProtoInput _input)
            {
                _input.Skip();
            }

            public override void Write(ProtoOutput _output)
            {
                _output.Write(900, "a later field");
                _output.WriteZ(901, -7L);
                _output.Write(902, 1.5f);
                _output.Write(903, 2.5d);
                _output.Write(904, new StatEntryTO { Stat = StatType.HighScore, Amount = 3 }, true);
                Known.Write(_output);
                _output.Write(905, new[] { "x", "y" });
            }
        }

        [Fact]
        public void FieldsTheReaderDoesNotKnowAreSkippedAndTheRestStillRead()
        {
            UserProfileTO known = SavedProfile();

            UserProfileTO loaded = ProtoInput.FromBytes<UserProfileTO>(ProtoOutput.ToBytes(new LaterProfile { Known = known }));

            Assert.Equal(ProtoOutput.ToBytes(known), ProtoOutput.ToBytes(loaded));
            Assert.Equal("Driver", loaded.Name);
        }

        [Fact]
        public void AConsumePurchaseRespReadsBackItsResultsAndEachKindOfReward()
        {
            var resp = new ConsumePurchaseResp
            {
                consumedPurchaseResults = new[]
                {
                    new ConsumePurchaseResult { result = PurchaseResult.Accepted, skuId = "gems_small", inAppPurchaseChestId = "chest_gems", transactionId = "GPA.1" },
                    new ConsumePurchaseResult { result = PurchaseResult.Rejected, retry = true, skuId = "gems_big" }
                },
                rewards = new Reward[]
                {
                    new CurrencyReward { Id = "r1", quantity = 2, Currency = new Resource { type = ResourceType.PremiumCurrency, amount = 50 } },
                    new DroneReward { Id = "r2", Drone_id = "drone_a" }
                }
            };

            var loaded = ProtoInput.FromBytes<ConsumePurchaseResp>(resp.ToBytes());

            Assert.Equal(2, loaded.consumedPurchaseResults.Length);
            Assert.Equal(PurchaseResult.Accepted, loaded.consumedPurchaseResults[0].result);
            Assert.Equal("chest_gems", loaded.consumedPurchaseResults[0].inAppPurchaseChestId);
            Assert.Equal("GPA.1", loaded.consumedPurchaseResults[0].transactionId);
            Assert.Equal(PurchaseResult.Rejected, loaded.consumedPurchaseResults[1].result);
            Assert.True(loaded.consumedPurchaseResults[1].retry);
            var currency = Assert.IsType<CurrencyReward>(loaded.rewards[0]);
            Assert.Equal("r1", currency.Id);
            Assert.Equal(2, currency.quantity);
            Assert.Equal(ResourceType.PremiumCurrency, currency.Currency.type);
            Assert.Equal(50, currency.Currency.amount);
            Assert.Equal("drone_a", Assert.IsType<DroneReward>(loaded.rewards[1]).Drone_id);
        }

        [Fact]
        public void APersistedRequestComesBackAsItsOwnTypeWithItsFieldsAndTheCommonOnes()
        {
            var saved = new PersistedUpdateLeagueRoom
            {
                id = 5,
                gameConfigVersion = "game-1",
                langConfigVersion = "lang-1",
                clientUtcTimeMs = 1500000000000L,
                analyticsData = new AnalyticsDataTO { app = new AnalyticsAppDataTO { id = "app", platform = Platform.ANDROID } },
                wantedTier = "tier2",
                beingPromoted = true,
                profile = SavedProfile()
            };
            byte[] bytes = ProtoOutput.ToBytes(saved);

            var loaded = ProtoInput.FromBytes<BaseCommsPersistence>(bytes, null);

            var room = Assert.IsType<PersistedUpdateLeagueRoom>(loaded);
            Assert.Equal("tier2", room.wantedTier);
            Assert.True(room.beingPromoted);
            Assert.Equal("server-1", room.profile.ServerClide);
            Assert.Equal(5, room.id);
            Assert.Equal("game-1", room.gameConfigVersion);
            Assert.Equal("lang-1", room.langConfigVersion);
            Assert.Equal(1500000000000L, room.clientUtcTimeMs);
            Assert.Equal(Platform.ANDROID, room.analyticsData.app.platform);
        }

        [Fact]
        public void ACrewCreatedWithALogoComesBackWithIt()
        {
            var resp = new CreateAllianceResponse
            {
                alliance = new AllianceTO
                {
                    id = "crew1",
                    type = AllianceType.OPEN,
                    info = new PangolinAllianceInfoTO { name = "Crew", description = "Fast", logo = "logo3" }
                }
            };

            var loaded = ProtoInput.FromBytes<CreateAllianceResponse>(resp.ToBytes());

            var info = Assert.IsType<PangolinAllianceInfoTO>(loaded.alliance.info);
            Assert.Equal("logo3", info.logo);
            Assert.Equal("Crew", info.name);
            Assert.Equal(AllianceType.OPEN, loaded.alliance.type);
        }
    }
}
