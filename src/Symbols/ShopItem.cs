/*
 * Fills one shop entry's UI from a ShopItemTemplate. Setup sets the image, texts, cost and buy
 * buttons, then branches on the item's chest. Other chests show currency amounts and a value
 * splash. A gacha box chest shows opened/total progress and subscribes to
 * BoxedGachaCountUpdatedEvent so the count refreshes; OnDestroy removes that listener. Update
 * rewrites the time-left label every frame, so Setup must run first because Update reads
 * ShopItemTemplate and playerShop. Both buy buttons lead to the static DefaultBuyButtonHandler,
 * which buys at once or first asks for confirmation.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin;
using com.torvinex.pangolin.events;
using System;
using com.torvinex.unityui;

class ShopItem : MonoBehaviour {
    [SerializeField]
    private UnityEngine.UI.Image itemImage = null;
    [SerializeField]
    private UnityEngine.UI.Text nameLabel = null;
    [SerializeField]
    private UnityEngine.UI.Text descriptionLabel = null;
    [SerializeField]
    private UnityEngine.UI.Text itemQuantityLabel = null;
    [SerializeField]
    private UnityEngine.UI.Image itemProgressImage = null;
    [SerializeField]
    private ButtonSymbol buyButtonWithCost = null;
    [SerializeField]
    private ButtonSymbol buyButtonNoCost = null;
    [SerializeField]
    private ResourceSymbol costResource = null;
    [SerializeField]
    private GameObject lockedOverlay = null;
    /// <summary>
    /// Filled in order with the chest's currency rewards, but only when itemQuantityLabel is not
    /// assigned.
    /// </summary>
    [SerializeField]
    private ResourceSymbol[] ResourceSymbols;

    [SerializeField]
    private UnityEngine.UI.Text durationLabel = null;

    [SerializeField]
    private GameObject valueSplash = null;
    [SerializeField]
    private UnityEngine.UI.Image valueSplashImg = null;
    [SerializeField]
    private UnityEngine.UI.Text valueLabel = null;
    [SerializeField]
    private UnityEngine.UI.Button moreInfoBtn = null;

    public ShopItemTemplate ShopItemTemplate { get; private set; }

    /// <summary>
    /// Stored by UpdateBoxGachaStatus so that CheckChestStatus, which gets only the event, can
    /// refresh the same chest.
    /// </summary>
    private ChestTemplate boxGachaChestTemplate;
    /// <summary>
    /// Stops a second subscription if Setup runs again, and tells OnDestroy whether there is a
    /// listener to remove.
    /// </summary>
    private bool boxListenerAdded = false;
    private PlayerShop playerShop;
    private string trafficSource;
    internal void Setup(ShopItemTemplate itemTemplate, PlayerShop playerShop, string trafficSource) {
        this.playerShop = playerShop;
        this.trafficSource = trafficSource;
        ShopItemTemplate = itemTemplate;

        // Attempt to activate all UI Components
        if (itemImage) {
            ResourceCache.LoadSpriteIntoImage(itemTemplate.Image, itemImage);
        }
        if (nameLabel) {
            nameLabel.text = Lang.Tran(itemTemplate.Name);
        }
        if (descriptionLabel) {
            descriptionLabel.text = Lang.Tran(itemTemplate.Description);
        }

        // A cost counts only if it is non-null with a positive amount. A zero-amount cost shows
        // the no-cost button, whose label is set near the end of Setup.
        bool hasCost = (itemTemplate.Cost != null && itemTemplate.Cost.amount > 0);
        if (costResource && hasCost) {
            costResource.Set(itemTemplate.Cost.type, itemTemplate.Cost.amount);
        }

        GameObjectUtils.SetActiveIfExists(buyButtonNoCost, !hasCost);
        GameObjectUtils.SetActiveIfExists(buyButtonWithCost, hasCost);

        if (moreInfoBtn != null) {
            moreInfoBtn.gameObject.SetActive(!string.IsNullOrEmpty(itemTemplate.MoreInfoText));
            moreInfoBtn.onClick.AddListener(() => {
                // The price is looked up at click time. It stays an empty string when the item has
                // no IAP chest template, so the Price placeholder in MoreInfoText is filled with
                // nothing.
                var iapChestTemplate = playerShop.GetIapChestTemplate(itemTemplate);
                string price = string.Empty;
                if (iapChestTemplate != null) {
                    price = PangolinIAP.GetPriceStr(iapChestTemplate.sku);
                }
                ConfirmDialog.AppendSequence(new ConfirmDialog.Parameters(Lang.Tran(itemTemplate.MoreInfoText, "Price", price), Lang.Tran("CallToAction_OK"), null, null, "UIPrefabs/MoreInfoDialog"));
            });
        }

        var hasDuration = itemTemplate.Duration > 0;
        if (durationLabel != null) {
            durationLabel.gameObject.SetActive(hasDuration);
            // Update is called to update the remaining duration if this item is timelimited
        }
        //IF the chest template is a gacha box, we add a listener to the count updated event, and bind chest status to that event to update the timer
        var chestTemplate = RewardUtil.GetChest(itemTemplate);
        // Gacha boxes take the next branch. Items with no chest at all fall to the last branch,
        // which hides the quantity label.
        if (chestTemplate != null && chestTemplate.chestType != ChestType.Gacha_Box) {
            // Attempt to activate all UI Components
            int numCurrencyRewards = RewardUtil.GetChestCurrencyAmount(itemTemplate);
            if (itemQuantityLabel != null) {
                // With 12000 currency this gives "x12,000" through the fallback pattern. Zero
                // currency leaves the label empty.
                itemQuantityLabel.text = numCurrencyRewards > 0 ? Lang.Tran("quantity-times-number", "Quantity", StringUtils.AddCommasToNumber(numCurrencyRewards), "x[Quantity]") : string.Empty;
            } else if (RewardUtil.GetRewards(chestTemplate).Any()) {
                var currencyRewards = RewardUtil.GetRewards(chestTemplate).Where(s => s is CurrencyReward);
                // Slot i shows the i-th currency reward. With two rewards and three slots, the
                // third slot is hidden.
                for (int i = 0; i < ResourceSymbols.Length; i++) {
                    CurrencyReward reward = currencyRewards.ElementAtOrDefault(i) as CurrencyReward;
                    if (reward != null) {
                        ResourceSymbols[i].Set(reward.Currency.type, RewardUtil.GetModifiedRewardAmountAtCurrentLevel(reward));
                    }
                    GameObjectUtils.SetActiveIfExists(ResourceSymbols[i], reward != null);
                }
            }

            if (valueLabel != null && valueSplash != null && valueSplashImg != null) {
                // The splash needs both a positive value amount and a translation. With an amount
                // of 50, the fallback text reads "+50%!".
                if (chestTemplate.ChestValueAmount > 0 && chestTemplate.ChestValueTranslation != null) {
                    ResourceCache.LoadSpriteIntoImage(chestTemplate.ChestValueSprite, valueSplashImg);
                    valueSplash.SetActive(true);
                    valueLabel.text = Lang.Tran(chestTemplate.ChestValueTranslation.id, "value", chestTemplate.ChestValueAmount.ToString(), "+[value]%!");
                } else {
                    valueSplash.SetActive(false);
                }
            }
        } else if (chestTemplate != null && chestTemplate.chestType == ChestType.Gacha_Box) {
            // Runs once now to fill the label and progress bar. After that, the event listener
            // keeps them current.
            UpdateBoxGachaStatus(chestTemplate);
            GachaSpinner gachaSpinner = GetComponent<GachaSpinner>();
            if(gachaSpinner != null) {
                gachaSpinner.SetChest(chestTemplate);
            }
            if (!boxListenerAdded) {
                boxListenerAdded = true;
                App.Instance.ProfileUtil.CurrentProfileBus.AddListener<BoxedGachaCountUpdatedEvent>(this.CheckChestStatus);
            }
        } else {
            GameObjectUtils.SetActiveIfExists(itemQuantityLabel, false);
        }

        if (buyButtonWithCost != null) {
            buyButtonWithCost.OnClick.AddListener(this.BuyButtonHandler);
        }
        if (buyButtonNoCost != null) {
            buyButtonNoCost.OnClick.AddListener(this.BuyButtonHandler);
            UITextSymbol buyButtonText = buyButtonNoCost.GetComponent<UITextSymbol>();

            // The no-cost button's label is chosen in this order: the store price of the linked
            // IAP chest, then OK for Apple Music upsells, then Buy.
            if (hasCost == false) {
                InAppPurchaseChestTemplate iapChestTemplate = playerShop.GetIapChestTemplate(itemTemplate);
                if (iapChestTemplate != null) {
                    buyButtonText.Text = PangolinIAP.GetPriceStr(iapChestTemplate.sku);
                } else if (itemTemplate.IsAppleMusicUpsell) {
                    buyButtonText.Text = Lang.Tran("CallToAction_OK", "OK");
                } else {
                    buyButtonText.Text = Lang.Tran("button-buy", "Buy");
                }
            }
        }

        // Lock up the item if not unlocked
        GameObjectUtils.SetActiveIfExists(lockedOverlay, !App.Instance.Profile.Stats.CheckConditions(itemTemplate.UnlockedRequirement, PlayerStats.TestTypes.And));
    }

    void Update() {
        // Items with no duration, or with no label, do nothing here. Once the expiry time is
        // reached, the label switches to an about-to-expire message instead of showing a negative
        // span.
        if (ShopItemTemplate.Duration > 0 && durationLabel != null) {
            DateTime expiry = this.playerShop.GetExpiryTime(ShopItemTemplate);
            if (expiry > DateTime.UtcNow) {
                TimeSpan remaining = expiry - DateTime.UtcNow;
                this.durationLabel.text = Lang.Tran("shop-item-timelimit", "date", DateUtils.CreateFriendlyTimeSpanString(remaining), "[date]\nremaining");
            } else {
                this.durationLabel.text = Lang.Tran("shop-item-timelimit-abouttogo", "About to expire!");
            }
        }
    }

    private void OnDestroy() {
        if (boxListenerAdded) {
            // Removes the listener so the profile bus no longer calls CheckChestStatus on a
            // destroyed object.
            App.Instance.ProfileUtil.CurrentProfileBus.RemoveListener<BoxedGachaCountUpdatedEvent>(this.CheckChestStatus);
        }
    }

    private void CheckChestStatus(BoxedGachaCountUpdatedEvent e) {
        UpdateBoxGachaStatus(boxGachaChestTemplate);
    }

    private void UpdateBoxGachaStatus(ChestTemplate chestTemplate) {
        // Both counts are shifted down by MinBoxGacha, so progress starts at zero. The total is
        // the smaller of the chest's item count and MaxBoxGacha, each minus MinBoxGacha. Example:
        // 20 items, Min 2, Max 12 gives min(18, 10) = 10. With 7 items consumed, numOpened is 5
        // and the fill is 0.5.
        int boxGachaMax = Mathf.Min(RewardUtil.GetTotalBoxItems(chestTemplate) - this.ShopItemTemplate.MinBoxGacha, this.ShopItemTemplate.MaxBoxGacha - this.ShopItemTemplate.MinBoxGacha);
        int numOpened = App.Instance.Profile.RewardCounter.GetNumberOfChestItemsConsumed(chestTemplate) - this.ShopItemTemplate.MinBoxGacha;
        this.boxGachaChestTemplate = chestTemplate;
        if (itemQuantityLabel) {
            // The NumRemaining placeholder is filled with numOpened, the shifted count of items
            // already consumed.
            var data = new Dictionary<string, string> { { "NumRemaining", StringUtils.AddCommasToNumber(numOpened) }, { "TotalAtStart", StringUtils.AddCommasToNumber(boxGachaMax)} };
            itemQuantityLabel.text = Lang.Tran("boxgacha-number-of-number", data, "[NumRemaining]/[TotalAtStart]");
        }
        if (itemProgressImage != null) {
            itemProgressImage.fillAmount = (float)numOpened / boxGachaMax;
        }

        // If the player has no reward remaining, disable the buy buttons
        bool shouldDisableBtn = chestTemplate != null && chestTemplate.chestType == ChestType.Gacha_Box && numOpened >= boxGachaMax;
        // The buttons are only hidden here, never shown again, so a finished box keeps them hidden
        // until Setup runs again.
        if (shouldDisableBtn) {
            GameObjectUtils.SetActiveIfExists(buyButtonNoCost, false);
            GameObjectUtils.SetActiveIfExists(buyButtonWithCost, false);
        }
    }

    private void BuyButtonHandler() {
        DefaultBuyButtonHandler(this.ShopItemTemplate, this.trafficSource);
    }

    /// <summary>
    /// Static so the buy flow can run without a ShopItem instance. It reads the IAP template from
    /// the current profile's shop rather than a PlayerShop passed in.
    /// </summary>
    public static void DefaultBuyButtonHandler(ShopItemTemplate shopItemTemplate, string trafficSource) {
        Action buyAction = () => {
            // OpTypes.Real and the traffic source go to the profile's purchase. The result is only
            // logged here.
            var buyResult = App.Instance.Profile.BuyShopItem(shopItemTemplate, OpTypes.Real, trafficSource);
            com.torvinex.logger.Logger.Info("UI", "IAP BuyShopItem result=", buyResult);
        };
        if (!shopItemTemplate.ShowConfirmation) {
            buyAction();
            return;
        } else {
            var iapShopItemTemplate = App.Instance.Profile.Shop.GetIapChestTemplate(shopItemTemplate);
            // Any non-null Cost, even a zero amount, takes priority over an IAP price. Failing
            // both, a generic Buy prompt without the item name is shown. In each case buyAction is
            // given to the dialog rather than run here.
            if (shopItemTemplate.Cost != null) {
                Resource thisCost = shopItemTemplate.Cost;
                ConfirmDialog.DoConfirm(thisCost, buyAction, null, Lang.Tran(shopItemTemplate.Name));
            } else if (iapShopItemTemplate != null) {
                string price = PangolinIAP.GetPriceStr(iapShopItemTemplate.sku);
                ConfirmDialog.DoConfirm(price, buyAction, null, Lang.Tran(shopItemTemplate.Name));
            } else {
                ConfirmDialog.DoConfirm(Lang.Tran("button-buy", "Buy"), buyAction, null);
            }
        }
    }
}
