using Xunit;

namespace Pangolin.Tests
{
    public class SoundTest : EngineTest
    {
        [Fact]
        public void EffectsFollowTheSoundSwitchWhileMusicPlaysRegardless()
        {
            Sound sound = Sound.EnsureInitialized();
            Assert.NotNull(sound);
            Assert.Same(sound, Sound.EnsureInitialized());

            PlayerPrefKeys.SoundEnabledValue = false;
            Assert.False(sound.Play("explosion"));
            Assert.True(sound.PlayMusic("radio_track_1"));
            Assert.Equal(Sound.MusicStates.Play, sound.MusicState);

            PlayerPrefKeys.SoundEnabledValue = true;
            Assert.True(sound.Play("explosion"));
        }
    }
}
