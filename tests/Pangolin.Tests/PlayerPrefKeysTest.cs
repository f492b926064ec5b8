using StandIn;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests
{
    public class PlayerPrefKeysTest : EngineTest
    {
        [Fact]
        public void OptionsChosenBeforeARestartAreReadBackAfterIt()
        {
            PlayerPrefKeys.MusicEnabledValue = false;
            PlayerPrefKeys.ControlSensitivityValue = 0.8f;
            PlayerPrefs.Save();

            EngineLoop.Reset();
            PlayerPrefKeys.RefreshCaches();

            Assert.False(PlayerPrefKeys.MusicEnabledValueCached);
            Assert.Equal(0.8f, PlayerPrefKeys.ControlSensitivityValueCached);
            Assert.True(PlayerPrefKeys.SoundEnabledValueCached);
        }
    }
}
