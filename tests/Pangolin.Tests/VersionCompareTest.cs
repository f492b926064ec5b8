using Pangolin.Utility;
using Xunit;

namespace Pangolin.Tests
{
    public class VersionCompareTest
    {
        private const string App = "1.20.1.4082";

        // AppConfig.IsConfigCompatibleWithApp: the app is at least the minimum and below the maximum.
        private static bool Compatible(string minimum, string maximum)
        {
            return VersionCompare.Compare(App, minimum) >= 0 && VersionCompare.Compare(App, maximum) < 0;
        }

        [Fact]
        public void AConfigFitsTheAppsFromItsMinimumUpToButNotIncludingItsMaximum()
        {
            Assert.True(Compatible("1.20.1.4082", "1.21"));
            Assert.True(Compatible("1.9.9", "1.20.1.4083"));
            Assert.False(Compatible("1.20.2", "2.0"));
            Assert.False(Compatible("1.0", "1.20.1.4082"));
            Assert.False(Compatible("1.0", "1.20.1"));
        }

        [Fact]
        public void PartsCompareAsNumbersAndMissingPartsAsZero()
        {
            Assert.True(VersionCompare.Compare("1.20.0", "1.9.5") > 0);
            Assert.Equal(0, VersionCompare.Compare("1.20", "1.20.0.0"));
            Assert.Equal(new[] { 1, 20, 1, 4082 }, App.ParseVersion());
        }
    }
}
