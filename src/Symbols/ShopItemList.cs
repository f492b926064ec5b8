/*
 * Rebuilds the shop's scrolling content from the profile's active shop items, packing items
 * narrower than full width into shared row prefabs. Refresh destroys all current children and
 * recreates a ShopItem for each visible template, handing each the stored traffic source. Start
 * does the first build and subscribes to profile events: stat, buff, subscription and
 * item-activation changes trigger a full rebuild. A removed single-width item is destroyed in
 * place, while a removed item from a shared row forces a rebuild.
 */
using com.torvinex.pangolin.config;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.torvinex.pangolin.events;

public class ShopItemList : MonoBehaviour {
    [SerializeField]
    private RectTransform content = null;
    [SerializeField]
    private RectTransform rowPrefab = null;
    [SerializeField]
    private RectTransform externalLinksPrefab = null;

    /// <summary>
    /// Mirrors the ShopItems created by the last Refresh, so removal events can find them by
    /// template id.
    /// </summary>
    private readonly List<ShopItem> activeItems = new List<ShopItem>();
    /// <summary>
    /// Row that multi-per-row items are being packed into, and the fraction of its width already
    /// used (0 to 1).
    /// </summary>
    private RectTransform currentRow = null;
    private float currentRowOffset = 0;
    /// <summary>
    /// Must be set before Refresh runs to reach the ShopItems it creates.
    /// </summary>
    private string trafficSource;

    public void SetTrafficSource(string trafficSource) {
        this.trafficSource = trafficSource;
    }

    /// <summary>
    /// The listeners take gameObject as an owner argument alongside the handler.
    /// </summary>
    void Start() {
        Refresh();
        var profileBus = App.Instance.ProfileUtil.CurrentProfileBus;
        profileBus.AddListener<StatUpdate>(HandleStatUpdate, gameObject);
        profileBus.AddListener<BuffsChangedEvent>(HandleBuffChanged, gameObject);
        profileBus.AddListener<SubscriptionAddedEvent>(HandleSubscriptionAdded, gameObject);
        profileBus.AddListener<SubscriptionRemovedEvent>(HandleSubscriptionRemoved, gameObject);
        profileBus.AddListener<ShopItemRemovedEvent>(HandleShopItemRemoved, gameObject);
        profileBus.AddListener<ShopItemActivatedEvent>(HandleShopItemActivated, gameObject);
    }

    private void HandleShopItemActivated(ShopItemActivatedEvent obj) {
        Refresh();
    }

    /// <summary>
    /// Ids are compared with an ordinal, case-sensitive match, and items without a template never
    /// match.
    /// </summary>
    private void HandleShopItemRemoved(ShopItemRemovedEvent @event) {
        for (int i = 0; i < activeItems.Count; i++) {
            ShopItem item = activeItems[i];
            var matched = item.ShopItemTemplate == null ? false : string.Equals(item.ShopItemTemplate.Id, @event.shopItemId, StringComparison.Ordinal);
            if (matched) {
                // Only destroy the ShopItem if it doesn't belong to a ShopItemRow with multiple items.
                if (item.ShopItemTemplate.NumPerRow <= 1) {
                    Destroy(item.gameObject);
                    // After destroying the item, now remove it from the list
                    activeItems.RemoveAt(i--);
                } else {
                    // Removing one item from a shared row would leave a gap, so the whole list is
                    // rebuilt. Refresh replaces activeItems, so the loop must stop.
                    Refresh();
                    break;
                }
            }
        }
    }

    private void HandleSubscriptionRemoved(SubscriptionRemovedEvent obj) {
        // Unity objects compare as false once destroyed, so a late event does not rebuild a dead
        // list.
        if (this) {
            Refresh();
        }
    }

    private void HandleSubscriptionAdded(SubscriptionAddedEvent obj) {
        if (this) {
            Refresh();
        }
    }

    private void HandleBuffChanged(BuffsChangedEvent obj) {
        if (this) {
            Refresh();
        }
    }

    /// <summary>
    /// Rebuilds only when some shop item's visible or unlocked requirement names the same tracking
    /// scope and stat type as the update.
    /// </summary>
    private void HandleStatUpdate(StatUpdate stat) {
        // only refresh if there is something that could be impacted by this State
        if (this && GameConfigHandler.Instance.Data.ShopItems.Any((si) => si.VisibleRequirement.Concat(si.UnlockedRequirement).Any((vr) => vr.Scope == stat.TrackingScope && vr.Stat == stat.StatType))) {
            Refresh();
        }
    }

    public void Refresh() {
        // Clearing everything first means each Refresh builds the list from scratch instead of
        // updating it.
        content.gameObject.DestroyChildren();
        activeItems.Clear();
        App.Instance.Profile.Shop.PlayerHasSeenOffer();
        // Drone menu items are left out. The second OrderBy becomes the primary sort and the first
        // its stable tie-break. Because false sorts before true, special offers come first, each
        // group ordered by Order.
        IEnumerable<ShopItemTemplate> shopItems = App.Instance.Profile.Shop.GetActiveShopItems();
        // While also ordering Special offers to the bottom
        foreach (ShopItemTemplate shopItem in shopItems.Where(si => !si.IsDroneMenuItem).OrderBy(si => si.Order).OrderBy(si => !si.IsSpecialOffer)) {
            RectTransform attachRoot = content;
            // Items are packed left to right. With NumPerRow 3, the offset goes 0.333, 0.667, then
            // 1.0; that sum exceeds 1 by less than the tolerance, so it still fits. The fourth
            // item would reach 1.333 and opens a new row.
            if (shopItem.NumPerRow > 1) {
                // 1 - shopItem.NumPerRow will result in floating point imprecision
                float itemSize = 1.0F / shopItem.NumPerRow;
                // The small tolerance lets rounding in the summed fractions pass as a full row
                // instead of spilling the last item into a new one.
                if (currentRow == null || currentRowOffset + itemSize - 1.0f > 0.00024414062f) {
                    currentRow = App.Instance.RootUI.AddPrefabToLayer(rowPrefab, content);
                    currentRowOffset = itemSize;
                } else {
                    currentRowOffset += itemSize;
                }
                attachRoot = currentRow;
            } else {
                // A full-width item ends any open row, so the next narrow item starts a fresh one.
                currentRow = null;
                currentRowOffset = 0;
            }

            // Each template names its own prefab, loaded from Resources by that path.
            ShopItem prefab = Resources.Load<ShopItem>(shopItem.Prefab);
            ShopItem item = App.Instance.RootUI.AddPrefabToLayer(prefab, attachRoot);
            activeItems.Add(item);
            // Setup runs after the item is added to its parent and recorded.
            item.Setup(shopItem, App.Instance.Profile.Shop, this.trafficSource);
        }

        // The external links block, when a prefab is assigned, always lands after every shop item.
        AddExternalLinks();
    }

    private void AddExternalLinks() {
        if (externalLinksPrefab != null) {
            App.Instance.RootUI.AddPrefabToLayer(externalLinksPrefab, content);
        }
    }
}
