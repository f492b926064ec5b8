using System;
using System.Collections.Generic;
using com.torvinex.pangolin.events;
using Xunit;

namespace Pangolin.Tests
{
    // PlayerProfileUtil's CurrentProfileBus hears the events of whichever profile is current, so that listeners
    // need not follow the profile as it is replaced.
    public class ProfileBusTest : EngineTest
    {
        [Fact]
        public void TheCurrentProfileBusHearsOnlyTheCurrentProfileAndNoListenerOnceRemoved()
        {
            PlayerProfileUtil profiles = AppBoot.BootToMainMenu().ProfileUtil;
            PlayerProfile first = profiles.Profile;
            var heard = new List<PlayerProfile>();
            Action<PlayerDetailsChangedEvent> listener = e => heard.Add(e.PlayerProfile);
            profiles.CurrentProfileBus.AddListener(listener);

            // Heard, since first is still the current profile.
            first.SetNameAndProfileImage("Ace", "ProfileImages/ace");
            // the server knows no such player: the profile is replaced by a new one
            profiles.ReplaceProfileForRecovery();
            profiles.CreateNewPlayerIfNeeded();
            // The profile is read only after a new player is created for the replacement.
            PlayerProfile second = profiles.Profile;
            // The replaced profile's change must not reach the bus.
            first.SetNameAndProfileImage("Gone", "ProfileImages/gone");
            second.SetNameAndProfileImage("Bee", "ProfileImages/bee");
            profiles.CurrentProfileBus.RemoveListener(listener);
            // After removal nothing more is heard, so heard holds exactly first then second.
            second.SetNameAndProfileImage("Cee", "ProfileImages/cee");

            Assert.Equal(new[] { first, second }, heard);
        }
    }
}
