using com.torvinex.pangolin.config;
using Xunit;

namespace Pangolin.Tests
{
    // A live event (PlayerEvents) shows while its dates cover the game's time and starts, with its first mission, only
    // for a player of its level.
    public class LiveEventTest : EngineTest
    {
        [Fact]
        public void TheLiveEventStartsOnceThePlayerReachesItsLevel()
        {
            App app = AppBoot.BootToMainMenu();
            PlayerEvents events = app.Profile.Events;
            // The event already shows for a player below its level, but it is not active.
            AppBoot.RunUntil(() => events.ShowingEvent != null);
            Assert.Null(events.ActiveEvent);

            // Setting the level does not start the event: CheckEvents is called for that.
            app.Profile.Resources.Set(ResourceType.Level, 2);
            events.CheckEvents();
            AppBoot.RunUntil(() => events.ActiveEvent != null);

            Assert.Equal("mission_event_rivals", events.ActiveMission.Template.id);
        }
    }
}
