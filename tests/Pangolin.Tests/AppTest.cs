/*
 * Checks the start of the game as the host runs it: booting to the menu, the name prompt and the
 * splash, the onboarding tutorial, a restart that keeps the saved profile, and the registration of
 * the developer console menus. Tests that need a new player call AppBoot.Boot and stop before the
 * menu; the others use BootToMainMenu, which names the player "Tester" and switches the tutorials
 * off.
 */
using System.IO;
using com.torvinex.pangolin.config;
using StandIn;
using Xunit;

namespace Pangolin.Tests
{
    // The start: App boots from the startup scene's object to the main menu, as the host runs it.
    public class AppTest : EngineTest
    {
        [Fact]
        public void TheGameBootsToItsMainMenuWithANewSavedProfile()
        {
            App app = AppBoot.BootToMainMenu();

            Assert.IsType<MainMenu>(app.RootUI.Dialogs.CurrentDialog);
            Assert.Null(app.SplashScreen);
            // Boot alone has saved the new profile under the test's data path.
            Assert.True(File.Exists(Path.Combine(DataPath, "UserProfile.sav")));
            Assert.NotNull(app.RadioView);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ANewPlayerIsAskedForANameBeforeTheSplashGoes()
        {
            // Boot, not BootToMainMenu, so the name prompt stays unanswered.
            App app = AppBoot.Boot();

            AppBoot.RunUntil(() => app.RootUI.Dialogs.CurrentDialog is NameChangeDialog);
            // Sixty more frames show that neither the prompt nor the splash goes away while no
            // name is given.
            EngineLoop.Run(60);

            Assert.IsType<NameChangeDialog>(app.RootUI.Dialogs.CurrentDialog);
            Assert.NotNull(app.SplashScreen);
        }

        [Fact]
        public void ANewPlayerIsWelcomedByTheOnboardingTutorialOverTheMenu()
        {
            App app = AppBoot.Boot();
            // Boot leaves the tutorial setting as it is, unlike BootToMainMenu, which switches it
            // off, so the welcome phase can appear once a name is given.
            AppBoot.GiveName(app);

            var tutorial = AppBoot.Current<TutorialPhaseDialog>(app);
            Assert.Equal("phase_welcome", tutorial.Phase.id);
            Assert.Null(app.SplashScreen);
        }

        [Fact]
        public void ARestartedGameComesBackToTheMenuWithTheSavedProfile()
        {
            App first = AppBoot.BootToMainMenu();
            string clide = first.Profile.LocalClide;
            first.Profile.Resources.Add(ResourceType.SoftCurrency1, 1234, false, false);
            first.ProfileUtil.SaveAndSend();
            // The balance is read back after the save, so the later comparison uses what the
            // profile actually holds, whatever Add did with the grant.
            int cash = first.Profile.Resources.Get(ResourceType.SoftCurrency1);

            // Restart takes the running game down, and one engine step passes before the startup
            // scene is loaded again, as the host loads it after a restart.
            first.Restart();
            EngineLoop.Step();
            App second = AppBoot.LoadStartupScene();
            AppBoot.RunUntil(() => second.RootUI.Dialogs.CurrentDialog is MainMenu && second.SplashScreen == null);

            // The second App must be a new instance, and it must have been loaded from the saved
            // file rather than made as a new player.
            Assert.NotSame(first, second);
            Assert.Equal(clide, second.Profile.LocalClide);
            Assert.Equal("Tester", second.Profile.Name);
            Assert.Equal(cash, second.Profile.Resources.Get(ResourceType.SoftCurrency1));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheBootRegistersTheDevConsolesMenus()
        {
            AppBoot.BootToMainMenu();

            // RunMenu succeeds only for a registered path, and running the switch's off entry also
            // turns the device setting off.
            Assert.True(JBConsole.RunMenu("switch/pangolin.AppsFlyerEnabled/off"));
            Assert.False(DeviceSettings.AppsFlyerEnabled);
        }
    }
}
