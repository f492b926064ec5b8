/*
 * Shop dialog that forwards a traffic source to its item list, rebuilds the list when brought back
 * to the top without a transition, and can be closed with the Escape key.
 */
using com.torvinex.logger;
using com.torvinex.pangolin;
using com.torvinex.pangolin.config;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShopMenu : BaseDialog {
    [SerializeField]
    private ShopItemList shopItemList = null;

    public void SetTrafficSource(string trafficSource) {
        if (shopItemList) {
            shopItemList.SetTrafficSource(trafficSource);
        }
    }

    public override void MovedDialogToTop(bool playTransition = true) {
        base.MovedDialogToTop(playTransition);
        // Refreshes only when no transition plays.
        if (!playTransition && shopItemList) {
            shopItemList.Refresh();
        }
    }

    protected override bool CanCloseFromEscKey => true;
}
