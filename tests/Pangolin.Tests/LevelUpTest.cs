using com.torvinex.pangolin.config;
using StandIn;
using Xunit;

namespace Pangolin.Tests
{
    // The level-up dialog as the main menu shows it when the player reaches a new level: a row for each level of the
    // ten under way, the new level's reward given.
    public class LevelUpTest : EngineTest
    {
        [Fact]
        public void TheLevelUpDialogShowsItsRewardRows()
        {
            App app = AppBoot.BootToMainMenu();

            // 100 XP lifts a new player a level, and that opens the level-up dialog.
            app.Profile.Resources.Add(ResourceType.Xp, 100, true, false);
            var dialog = AppBoot.Current<LevelUpDialog>(app);
            // The rows are read only once the dialog can close.
            AppBoot.RunUntil(() => dialog.CanClose);

            LevelUpReward[] rows = dialog.RewardContent.GetComponentsInChildren<LevelUpReward>();
            Assert.Equal(11, rows.Length);
            // The check marks end between rows 2 and 3 after this level-up.
            Assert.True(rows[2].CheckIcon.enabled);
            Assert.False(rows[3].CheckIcon.enabled);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
