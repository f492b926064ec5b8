using System;
using com.torvinex.servertime;
using Xunit;

namespace Pangolin.Tests
{
    [Collection("Engine")]
    public class ServerTimeTest
    {
        [Fact]
        public void AfterAServerTimestampTheGameRunsOnServerTime()
        {
            // As App sets it up without the monotonic clock, and ConnectionProvider feeds it each server header.
            ServerTime.Instance = new BasicServerTime();
            long serverNow = DateUtils.DateTimeToUnixMs(DateTime.UtcNow.AddHours(1));

            ServerTime.Instance.SetCurrentTime(serverNow);

            Assert.InRange(ServerTime.NowMs - serverNow, 0L, 1000L);
            Assert.InRange((ServerTime.Instance.GetCurrentTime() - DateTime.UtcNow).TotalMinutes, 59.9, 60.1);

            // A time on the server's clock shows on the device's clock an hour earlier (PangolinNotifications).
            DateTime keysRecharged = ServerTime.Instance.GetCurrentTime().AddMinutes(30);
            Assert.InRange((ServerTime.Instance.ServerToLocalTime(keysRecharged) - DateTime.UtcNow).TotalMinutes, 29.9, 30.1);
        }
    }
}
