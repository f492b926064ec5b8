/*
 * Shows a dialog offering a shop item when the player is short of a resource, and reports the
 * outcome through caller-supplied success and cancel callbacks. DoPromptPurchase starts a
 * coroutine that loads the prefab, adds it as a dialog, calls Setup and then waits until the
 * dialog is closed. Setup works out the shortfall, picks the first shop item for that shortfall,
 * fills in the texts, places the item's prefab and subscribes to reward-claim events. Close
 * removes that subscription. Setup reads the chosen item without a null check, so callers use
 * CanPromptPurchase first to learn whether such an item exists.
 */
using System;
using System.Collections;
using com.torvinex.pangolin;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InsufficentFundsDialog : BaseDialog
{
    private const string DefaultResourcePath = "UIPrefabs/IsufficentFundsDialog";

    [SerializeField] private Text title;
    [SerializeField] private Text content;
    [SerializeField] private ButtonSymbol buyButtonWithCost;
    [SerializeField] private ButtonSymbol buyButtonNoCost;
    [SerializeField] private ResourceSymbol costResource;
    [SerializeField] private RectTransform shopItemContainer;
    [SerializeField] private Button bg;

    private Parameters data;
    private ShopItemTemplate shopItemTemplate;
    private Resource cost;

    /// <summary>
    /// Carries the request from DoPromptPurchase through Sequence into Setup; ResourcePath selects
    /// which dialog prefab Sequence loads.
    /// </summary>
    public struct Parameters
    {
        public Resource Cost;
        public Action SuccessAction;
        public Action CancelAction;
        public string ResourcePath;

        public Parameters(Resource cost, Action successAction, Action cancelAction, string resourcePath = DefaultResourcePath)
        {
            this.Cost = cost;
            this.SuccessAction = successAction;
            this.CancelAction = cancelAction;
            this.ResourcePath = resourcePath;
        }
    }


    private void Setup(Parameters data)
    {
        this.data = data;

        // Shortfall is the cost minus what the profile holds, e.g. a cost of 500 with 320 owned
        // gives 180, which is what the shop lookup and analytics receive.
        var needed = data.Cost.amount - App.Instance.Profile.Resources.Get(data.Cost.type);
        this.shopItemTemplate = App.Instance.Profile.Shop.GetFirstInsufficientFundsItem(data.Cost.type, needed);
        var chestTemplate = RewardUtil.GetChest(this.shopItemTemplate);
        PangolinAnalytics.TrackInGameInsufficientPurchase(chestTemplate.id, data.Cost, needed);
        var purchaseAmount = RewardUtil.GetChestCurrencyAmount(this.shopItemTemplate);
        title.text = Lang.Tran("insufficent-funds-title-"+data.Cost.type.ToString().ToLower());
        content.text = Lang.Tran("insufficent-funds-body-" + data.Cost.type.ToString().ToLower(), "buyAmount", StringUtils.AddCommasToInt(purchaseAmount));
        // The price label is only filled when the offered item has a positive price, otherwise it
        // keeps whatever the prefab shows.
        var hasCost = (this.shopItemTemplate.Cost != null) && (this.shopItemTemplate.Cost.amount > 0);
        if (costResource && hasCost)
        {
            costResource.Set(this.shopItemTemplate.Cost.type, shopItemTemplate.Cost.amount, 0, 0);
        }

        var shopItemPrefab = Resources.Load<ShopItem>(this.shopItemTemplate.Prefab);
        ShopItem thisShopItem = App.Instance.RootUI.AddPrefabToLayer<ShopItem>(shopItemPrefab, this.shopItemContainer);

        RectTransform shopItemTransform = thisShopItem.transform as RectTransform;
        // Anchors and pivot are all centred, so the zero local position below places the item in
        // the middle of the container.
        shopItemTransform.anchorMax = shopItemTransform.anchorMin = shopItemTransform.pivot = Vector2.one / 2f;
        shopItemTransform.localPosition = Vector3.zero;

        thisShopItem.Setup(this.shopItemTemplate, App.Instance.Profile.Shop, "insufficentFundsDialog");

        // Tapping the background counts as declining: the dialog closes first and then the cancel
        // callback, if any, runs.
        bg.onClick.AddListener(() => {
            Close();
            if (data.CancelAction != null)
            {
                data.CancelAction();
            }
        });

        // Every claim completion on the profile bus reaches HandlePurchase until Close removes
        // this listener.
        App.Instance.Profile.EventBus.AddListener<ServerRewardClaimCompleteEvent>(HandlePurchase);
    }

    private static IEnumerator Sequence(Parameters data)
    {
        var dialogPrefab = Resources.Load<InsufficentFundsDialog>(data.ResourcePath);
        var dialog = App.Instance.RootUI.AddDialogPrefab(dialogPrefab);
        dialog.Setup(data);
        // Holds the coroutine open one frame at a time until the dialog reports it is closed.
        while (!dialog.IsClosed)
        {
            yield return null;
        }
    }

    public static void DoPromptPurchase(Resource cost, Action successAction, Action cancelAction)
    {
        App.Instance.CoroutineRunner.StartProfiledCoroutine("InsufficentFundsDialog", InsufficentFundsDialog.Sequence(new Parameters(cost, successAction, cancelAction)));
    }

    public static bool CanPromptPurchase(Resource cost)
    {
        var needed = cost.amount - App.Instance.Profile.Resources.Get(cost.type);
        var shopItemTemplate = App.Instance.Profile.Shop.GetFirstInsufficientFundsItem(cost.type, needed);
        return shopItemTemplate != null;
    }

    /// <summary>
    /// A claim with rewards calls success and closes the dialog; a claim without rewards calls
    /// cancel but leaves the dialog open. If there are rewards but no success callback, the dialog
    /// stays open and nothing runs.
    /// </summary>
    private void HandlePurchase(ServerRewardClaimCompleteEvent e)
    {
        if (e.Rewards != null && this.data.SuccessAction != null)
        {
            this.data.SuccessAction();
            Close();
        }
        else if (e.Rewards == null && this.data.CancelAction != null)
        {
            this.data.CancelAction();
        }
    }

    public override void Close()
    {
        // Unsubscribing here stops later claim events from firing callbacks for a dialog that is
        // no longer shown.
        App.Instance.Profile.EventBus.RemoveListener<ServerRewardClaimCompleteEvent>(HandlePurchase);

        base.Close();        
    }
}
