using System;
using com.torvinex.pangolin.time;
using Xunit;

namespace Pangolin.Tests
{
    public class AndroidSystemTimeProviderTest
    {
        [Fact]
        public void BootTimeIsTheWallClockLessTheTimeSinceBoot()
        {
            var clock = new AndroidSystemTimeProvider();

            long boot = clock.GetBootTime();
            long sinceBoot = clock.GetMonotonicTime();
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            Assert.InRange(now - sinceBoot - boot, -100L, 100L);
        }
    }
}
