using System;
using StandIn;
using Xunit;

namespace Pangolin.Tests
{
    public class NetworkManagerTest : EngineTest
    {
        [Fact]
        public void TheLastProfileSendTimeIsReadBackToTheSecondOnTheNextStart()
        {
            var network = new NetworkManager();
            network.MarkLastProfileSendTime();
            DateTime sent = network.LastProfileSendTime;

            EngineLoop.Reset();
            var next = new NetworkManager();

            Assert.Equal(sent.AddTicks(-(sent.Ticks % TimeSpan.TicksPerSecond)), next.LastProfileSendTime);
        }
    }
}
