using System;
using System.Diagnostics;
using System.Threading;
using com.torvinex.unityui;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Pangolin.Tests
{
    // Boots the game as the host does: the startup scene's object (Resources/Startup.prefab.txt), which carries App,
    // then the engine's frames. Each boot starts as a new process would, with no config loaded; Shutdown takes the
    // game down the way it restarts itself (App.Restart), so that no App outlives its test.
    public static class AppBoot
    {
        public static App Boot()
        {
            // Nulled so that the next read of Instance loads the config afresh, as at a process
            // start.
            GameConfigHandler.Instance = null;
            LangConfigHandler.Instance = null;
            // The billing's event manager: PangolinIAP makes it once a process and keeps it from scene to scene, as it
            // does through App.Restart. An earlier boot in this process made it and the engine's reset took it away.
            Object.DontDestroyOnLoad(new GameObject("OpenIABEventManager", typeof(OnePF.OpenIABEventManager)));
            return LoadStartupScene();
        }

        // What the host does when the startup scene loads, at the start and when the game restarts itself.
        public static App LoadStartupScene()
        {
            Object.Instantiate(Resources.Load<GameObject>("Startup")).name = "App";
            return App.Instance;
        }

        // Boots until the main menu is the current dialog and the splash is gone, with the tutorials switched off (the
        // game's own setting), so that the menu stays. A new player is asked for a name first: it is given, as the player
        // would.
        public static App BootToMainMenu()
        {
            // Set before Boot, so the new App starts with the tutorials off.
            PlayerPrefKeys.TutorialValue = false;
            App app = Boot();
            GiveName(app);
            RunUntil(() => app.RootUI.Dialogs.CurrentDialog is MainMenu && app.SplashScreen == null);
            return app;
        }

        // Waits for the menu or the name prompt over it, and answers the prompt as a new player would.
        public static void GiveName(App app)
        {
            RunUntil(() => app.SplashScreen == null || app.RootUI.Dialogs.CurrentDialog is NameChangeDialog);
            var nameChange = app.RootUI.Dialogs.CurrentDialog as NameChangeDialog;
            if (nameChange != null)
            {
                EngineLoop.Step();
                // true: the field is found even while it is inactive.
                nameChange.GetComponentInChildren<InputField>(true).text = "Tester";
                nameChange.Ready();
            }
        }

        // Presses a button of the main menu and waits for the dialog it opens.
        public static T Open<T>(App app, Action<MainMenu> press) where T : BaseDialog
        {
            // Throws if the main menu is not the current dialog.
            press((MainMenu)app.RootUI.Dialogs.CurrentDialog);
            return Current<T>(app);
        }

        // Waits for a dialog of the given type to be the current one.
        public static T Current<T>(App app) where T : SABaseDialog
        {
            RunUntil(() => app.RootUI.Dialogs.CurrentDialog is T);
            return (T)app.RootUI.Dialogs.CurrentDialog;
        }

        // Steps the engine until done, for at most 20 seconds of this machine's time.
        public static void RunUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            // This is machine time, not game time, so a condition that never holds fails after 20
            // seconds instead of hanging.
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(20))
            {
                EngineLoop.Step();
                Thread.Sleep(1);
            }
            // done is asked once more, so a wait that timed out fails here.
            Assert.True(done());
        }

        public static void Shutdown()
        {
            // Only an App that got as far as having its coroutine runner is restarted.
            if (App.Instance != null && App.Instance.CoroutineRunner != null)
            {
                App.Instance.Restart();
            }
            // The handlers are dropped as well, so the next boot loads them again.
            GameConfigHandler.Instance = null;
            LangConfigHandler.Instance = null;
        }
    }
}
