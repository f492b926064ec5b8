/*
 * Queues a confirm dialog priced at 250 soft currency over the main menu and waits for the price
 * to show. It then checks that closing the dialog returns to the menu and leaves the sequence
 * runner with nothing to do.
 */
using System;
using com.torvinex.pangolin.config;
using UnityEngine.UI;
using Xunit;

namespace Pangolin.Tests
{
    // Dialogs as the game opens them: App boots to its main menu, then a confirm dialog is queued on its sequence runner.
    public class DialogTest : EngineTest
    {
        [Fact]
        public void AConfirmDialogOpensOnTheMenuShowingItsPriceAndIsGoneOnceClosed()
        {
            App app = AppBoot.BootToMainMenu();
            var menu = (MainMenu)app.RootUI.Dialogs.CurrentDialog;

            var price = new Resource { type = ResourceType.SoftCurrency1, amount = 250 };
            ConfirmDialog.AppendSequence(new ConfirmDialog.Parameters("Buy?", price, null, null));
            var dialog = AppBoot.Current<ConfirmDialog>(app);
            var symbol = dialog.GetComponentInChildren<ResourceSymbol>(true);
            // The ResourceSymbol's texts are filled on later steps, so the test waits for one that
            // reads 250.
            AppBoot.RunUntil(() => Array.Exists(symbol.GetComponentsInChildren<Text>(true), text => text.text == "250"));

            dialog.Close();
            Assert.True(dialog.IsClosed);
            Assert.Same(menu, app.RootUI.Dialogs.CurrentDialog);
            // Unity's == reports a destroyed object as null, so this waits until the dialog is
            // destroyed.
            AppBoot.RunUntil(() => dialog == null);
            Assert.False(app.SequenceRunner.HasAnythingToDo());
        }
    }
}
