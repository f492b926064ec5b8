using System;
using System.Diagnostics;
using System.Threading;
using com.torvinex.pangolin.config;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Pangolin.Tests
{
    // Dialogs as the game opens them: App boots to its main menu, then a confirm dialog is queued on its sequence runner.
    public class DialogTest : EngineTest
    {
        private static App BootToMainMenu()
        {
            App app = new GameObject("Startup").AddComponent<App>();
            RunUntil(() => app.RootUI.Dialogs.CurrentDialog is MainMenu);
            return app;
        }

        private static void RunUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(20))
            {
                EngineLoop.Step();
                Thread.Sleep(1);
            }
            Assert.True(done());
        }

        [Fact]
        public void AConfirmDialogOpensOnTheMenuAndIsGoneOnceClosed()
        {
            App app = BootToMainMenu();
            var menu = (MainMenu)app.RootUI.Dialogs.CurrentDialog;

            ConfirmDialog.AppendSequence(new ConfirmDialog.Parameters("Sure?", "OK", null, null));
            RunUntil(() => app.RootUI.Dialogs.CurrentDialog is ConfirmDialog);
            var dialog = (ConfirmDialog)app.RootUI.Dialogs.CurrentDialog;

            dialog.Close();
            Assert.True(dialog.IsClosed);
            Assert.Same(menu, app.RootUI.Dialogs.CurrentDialog);
            RunUntil(() => dialog == null);
            Assert.False(app.SequenceRunner.HasAnythingToDo());
        }

        [Fact]
        public void AConfirmDialogsResourceSymbolShowsThePrice()
        {
            App app = BootToMainMenu();

            var price = new Resource { type = ResourceType.SoftCurrency1, amount = 250 };
            ConfirmDialog.AppendSequence(new ConfirmDialog.Parameters("Buy?", price, null, null));
            RunUntil(() => app.RootUI.Dialogs.CurrentDialog is ConfirmDialog);
            var symbol = app.RootUI.Dialogs.CurrentDialog.GetComponentInChildren<ResourceSymbol>(true);

            RunUntil(() => Array.Exists(symbol.GetComponentsInChildren<Text>(true), text => text.text == "250"));
        }
    }
}
