using com.torvinex.pangolin.commands;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using raksha;
using Xunit;

namespace Pangolin.Tests
{
    public class RakshaTests
    {
        // A message as a later version writes it: fields this reader does not know, of each wire type, around the known ones.
        private class LaterMessage : ProtoItem
        {
            public ProtoItem Known;

            /// <summary>
            /// Skips every key; this type is only ever written.
            /// </summary>
            protected override void ReadKey(int _key, ProtoInput _input)
            {
                _input.Skip();
            }

            public override void Write(ProtoOutput _output)
            {
                // Fields 900 to 905 are unknown to ConsumePurchaseResp and must all be skipped
                // when it reads them.
                _output.Write(900, "a later field");
                _output.WriteZ(901, -7L);
                _output.Write(902, 1.5f);
                _output.Write(903, 2.5d);
                _output.Write(904, new StatEntryTO { Stat = StatType.HighScore, Amount = 3 }, true);
                // The known fields sit between the unknown ones, so skipping must resume correctly
                // on both sides.
                Known.Write(_output);
                _output.Write(905, new[] { "x", "y" });
            }
        }

        [Fact]
        public void AMessageReadsBackItsRepeatedNestedAndDerivedItemsPastFieldsItDoesNotKnow()
        {
            var resp = new ConsumePurchaseResp
            {
                consumedPurchaseResults = new[]
                {
                    new ConsumePurchaseResult { result = PurchaseResult.Accepted, skuId = "gems_small", transactionId = "GPA.1" },
                    new ConsumePurchaseResult { result = PurchaseResult.Rejected, retry = true, skuId = "gems_big" }
                },
                rewards = new Reward[]
                {
                    new CurrencyReward { Id = "r1", quantity = 2, Currency = new Resource { type = ResourceType.PremiumCurrency, amount = 50 } },
                    new DroneReward { Id = "r2", Drone_id = "drone_a" }
                }
            };

            // Written as LaterMessage, read back as ConsumePurchaseResp.
            var loaded = ProtoInput.FromBytes<ConsumePurchaseResp>(ProtoOutput.ToBytes(new LaterMessage { Known = resp }));

            // Equal bytes show every known field returned and none of the unknown ones was kept.
            Assert.Equal(resp.ToBytes(), loaded.ToBytes());
            Assert.True(loaded.consumedPurchaseResults[1].retry);
            // Rewards come back as their derived types, not as the base Reward.
            Assert.Equal(50, Assert.IsType<CurrencyReward>(loaded.rewards[0]).Currency.amount);
            Assert.Equal("drone_a", Assert.IsType<DroneReward>(loaded.rewards[1]).Drone_id);
        }
    }
}
