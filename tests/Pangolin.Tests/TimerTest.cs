using StandIn;
using Xunit;

namespace Pangolin.Tests
{
    public class TimerTest : EngineTest
    {
        [Fact]
        public void TimeSpentPausedDoesNotCount()
        {
            var timer = new Timer();
            timer.Start(2f);
            EngineLoop.RunSeconds(1f);
            timer.Pause();
            EngineLoop.RunSeconds(5f);
            timer.Resume();

            Assert.InRange(timer.GetCompletionPercentage(), 0.45f, 0.55f);
            Assert.False(timer.Finished);
            EngineLoop.RunSeconds(1.1f);
            Assert.True(timer.Finished);
        }
    }
}
