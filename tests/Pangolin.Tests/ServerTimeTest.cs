using System;
using System.Diagnostics;
using com.torvinex.network.proto;
using StandIn;
using Xunit;

namespace Pangolin.Tests
{
    // The game's clock: App sets ServerTime up at start (the monotonic clock, which the baked config switches on), and
    // ConnectionProvider hands it the timestamp of each gateway header.
    public class ServerTimeTest : EngineTest
    {
        [Fact]
        public void TheGameRunsOnTheServersTimeAndKeepsItOverARestartWithNoServer()
        {
            App first = AppBoot.Boot();
            AppBoot.RunUntil(() => first.Network != null && first.Network.ConnectionProvider != null);
            long serverNow = DateUtils.DateTimeToUnixMs(DateTime.UtcNow.AddHours(1));
            var clock = Stopwatch.StartNew();

            first.Network.ConnectionProvider.ReceiveServerClientHeader(new ServerClientMessageHeader { status = GatewayStatus.OK, timestamp = serverNow });

            Assert.InRange(ServerTime.NowMs - serverNow, 0L, 100L);
            DateTime serverClock = ServerTime.Instance.GetCurrentTime();
            Assert.InRange((serverClock - DateTime.UtcNow).TotalMinutes, 59.9, 60.1);
            // a time on the server's clock shows on the device's clock an hour earlier (PangolinNotifications)
            Assert.InRange((ServerTime.Instance.ServerToLocalTime(serverClock.AddMinutes(30)) - DateTime.UtcNow).TotalMinutes, 29.9, 30.1);

            first.Restart();
            EngineLoop.Step();
            App second = AppBoot.LoadStartupScene();
            AppBoot.RunUntil(() => second.Network != null);

            Assert.InRange(ServerTime.NowMs - serverNow - clock.ElapsedMilliseconds, -100L, 100L);
        }
    }
}
