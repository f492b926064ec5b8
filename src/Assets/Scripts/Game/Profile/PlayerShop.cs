/*
 * Keeps each player's state for a shop of timed offers: which items are showing, when they expire,
 * a cooldown before empty slots are refilled, and whether special offers are new to the player.
 * RefreshShop runs the cycle in this order: expire old records, fill free slots by weighted random
 * choice once the cooldown has passed, flag unseen special offers, then raise a pending repeat
 * notification. Purchases come in through the profile event bus and mark the matching record,
 * which starts the cooldown. PopulateFromTO and PopulateToTO load and save the state, and the list
 * of seen special-offer ids goes to a separate JSON file under persistentDataPath. Changes call
 * profile.MarkDirty and fire shop events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.Core.Internal;
using com.torvinex.logger;
using com.torvinex.pangolin;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using JsonFx.Json;
using UnityEngine;

public class PlayerShop : IDisposable, IProfileComponent
{
    public const string PlayerShopLogChannel = "PlayerShop";
    /// <summary>
    /// Begins with a slash because it is joined to persistentDataPath by plain string
    /// concatenation.
    /// </summary>
    public static string PlayerShopCacheFilename = "/PlayerShop.json";

    /// <summary>
    /// Set to true when an item is activated, when an unseen special offer appears, or when a
    /// repeat notification fires. Only PlayerHasSeenOffer clears it, and PopulateToTO does not save
    /// it.
    /// </summary>
    public bool NewOffersAvailable { get; private set; }

    /// <summary>
    /// The cooldown ends at this value plus the cooldown seconds. A value far in the past means the
    /// cooldown has already finished, so free slots can be filled at once.
    /// </summary>
    private DateTime shopCooldownStart;
    private DateTime nextOfferNotification;
    /// <summary>
    /// Marks a pending repeat notification. It is saved to the profile as
    /// ShopNextOfferNotificationShown.
    /// </summary>
    private bool nextOfferNotificationShouldBeShown;
    /// <summary>
    /// Keyed by shop item id. An expired item with several chests keeps its record so its
    /// chestIndex can advance.
    /// </summary>
    private Dictionary<string, ShopItemRecordTO> shopItemRecords = new Dictionary<string, ShopItemRecordTO>();
    /// <summary>
    /// Special-offer ids that were active the last time a new offer was found. CheckShopForNewItems
    /// compares against this list.
    /// </summary>
    private List<string> lastSeenShopTemplateIds = new List<string>();
    private PlayerProfile profile;

    private int? cooldownOverride;

    public PlayerShop(PlayerProfile profile)
    {
        this.profile = profile;

        // Dispose must be called to remove this listener from the profile bus.
        profile.EventBus.AddListener<PurchaseConsumedEvent>(HandlePurchaseConsumedEvent);
    }

    public void Dispose()
    {
        profile.EventBus.RemoveListener<PurchaseConsumedEvent>(HandlePurchaseConsumedEvent);
    }

    /// <summary>
    /// Returns null for a null record. Otherwise it looks up the template by id and picks the chest
    /// at the record's index.
    /// </summary>
    private static InAppPurchaseChestTemplate GetCurrentIapChest(ShopItemRecordTO record)
    {
        InAppPurchaseChestTemplate chest = null;
        if (record != null)
        {
            ShopItemTemplate shopItem = GameConfigHandler.Instance.Data.GetShopItemById(record.shopItemId);
            chest = GetCurrentIapChest(record, shopItem);
        }
        return chest;
    }

    private static InAppPurchaseChestTemplate GetCurrentIapChest(ShopItemRecordTO record, ShopItemTemplate shopItem)
    {
        InAppPurchaseChestTemplate chest = null;
        if (shopItem.IapChest != null)
        {
            // The clamp keeps a saved index usable when the config has fewer chests, for example a
            // saved index of 3 with two chests resolves to 1.
            int chestIndex = Mathf.Clamp(record.chestIndex, 0, shopItem.IapChest.Length - 1);
            chest = shopItem.IapChest[chestIndex];
        }
        return chest;
    }

    /// <summary>
    /// A purchase matches a record only when both the chest id and the SKU match, compared
    /// ordinally.
    /// </summary>
    private void HandlePurchaseConsumedEvent(PurchaseConsumedEvent @event)
    {
        foreach (ShopItemRecordTO shopItemRecord in shopItemRecords.Values)
        {
            InAppPurchaseChestTemplate chest = GetCurrentIapChest(shopItemRecord);
            if (chest != null && string.Equals(@event.chestId, chest.chest_id, StringComparison.Ordinal) && string.Equals(@event.skuId, chest.sku_id, StringComparison.Ordinal))
            {
                // The record is kept but flagged, so IsShopItemActive treats it as inactive and
                // the slot counts as free.
                shopItemRecord.removedBecausePurchased = true;
                EnsureCooldownStarted();
                profile.EventBus.Fire(new ShopItemRemovedEvent { shopItemId = shopItemRecord.shopItemId });
                profile.MarkDirty();
                RefreshShop();
                // Only the first match is handled. Leaving the loop here also matters because
                // RefreshShop can remove entries from the dictionary being enumerated.
                break;
            }
        }
    }

    /// <summary>
    /// Expiry runs first so freed slots are counted when filling. Activation runs before the
    /// new-offer check so freshly activated special offers get flagged.
    /// </summary>
    public void RefreshShop()
    {
        HandleExpiredItems();
        ActivateNewItems();
        CheckShopForNewItems();
        CheckForRepeatedSpecialOfferNotification();
    }

    public void PlayerHasSeenOffer()
    {
        NewOffersAvailable = false;
    }

    // use null to revert to the default value from designer config
    public void SetCooldownOverride(int? seconds)
    {
        cooldownOverride = seconds;
    }

    /// <summary>
    /// If no special offer is active, the pending flag stays set and the check is retried on the
    /// next refresh.
    /// </summary>
    private void CheckForRepeatedSpecialOfferNotification()
    {
        // check that the time has come & there is a notification requested
        if (nextOfferNotificationShouldBeShown && DateTime.UtcNow >= nextOfferNotification)
        {
            // check that there are special offers in the shop
            bool specialOfferAvailable = false;
            List<ShopItemTemplate> activeItems = GetActiveShopItems().ToList();
            foreach (ShopItemTemplate activeItem in activeItems)
            {
                if (activeItem.IsSpecialOffer)
                {
                    specialOfferAvailable = true;
                    break;
                }
            }

            if (specialOfferAvailable)
            {
                nextOfferNotificationShouldBeShown = false;
                NewOffersAvailable = true;
                profile.MarkDirty();
                profile.EventBus.Fire(new ShopItemNotificationUpdate());
            }
        }
    }

    private int GetTimeLimitedBundleCooldown()
    {
        if (cooldownOverride != null)
        {
            return cooldownOverride.Value;
        }
        return GameConfigHandler.Instance.Data.ShopConfig.TimeLimitedBundleCooldown;
    }

    /// <summary>
    /// Example: display amount 3 with 1 active item gives two activation attempts. Each attempt
    /// skips items already active, so the same template cannot be picked twice.
    /// </summary>
    private void ActivateNewItems()
    {
        ShopConfig shopConfig = GameConfigHandler.Instance.Data.ShopConfig;
        if (shopConfig != null && DateTime.UtcNow >= GetShopCooldownFinish())
        {
            int activeCount = CountActiveTimedShopItems();
            int diff = shopConfig.TimeLimitedBundleDisplayAmount - activeCount;
            if (diff > 0)
            {
                Logger.InfoCh(PlayerShopLogChannel, "Shop status: active items:", activeCount, "slots to fill:", diff);
                bool changed = false;
                for (int i = 0; i < diff; i++)
                {
                    changed |= TryActivateItem();
                }

                if (changed)
                {
                    profile.MarkDirty();
                }
            }
        }
    }

    /// <summary>
    /// With an override of 0, the finish equals the start, so there is effectively no cooldown.
    /// </summary>
    public DateTime GetShopCooldownFinish()
    {
        return shopCooldownStart.AddSeconds(GetTimeLimitedBundleCooldown());
    }

    /// <summary>
    /// Passing the time already stored returns early. Once that notification has fired, passing the
    /// same time again does not re-arm it.
    /// </summary>
    public void SetNextOfferNotificationTime(DateTime time)
    {
        if (nextOfferNotification == time)
        {
            return;
        }

        nextOfferNotification = time;
        nextOfferNotificationShouldBeShown = true;
        profile.MarkDirty();
    }

    public void ResetNextOfferNotificationTime()
    {
        if (!nextOfferNotificationShouldBeShown)
        {
            // time not set, nothing to do
            return;
        }
        nextOfferNotification = DateTime.MinValue;
        nextOfferNotificationShouldBeShown = false;
        profile.MarkDirty();
    }

    /// <summary>
    /// Triggers only when an active special offer is missing from the seen list. The list is then
    /// replaced with every currently active special offer, so an offer that disappears never
    /// triggers it.
    /// </summary>
    private void CheckShopForNewItems()
    {
        List<ShopItemTemplate> activeItems = GetActiveShopItems().ToList();
        foreach (ShopItemTemplate activeItem in activeItems)
        {
            if (activeItem.IsSpecialOffer && !lastSeenShopTemplateIds.Contains(activeItem.Id))
            {
                NewOffersAvailable = true;
                SaveShopState(activeItems);
                break;
            }
        }
    }

    private void SaveShopState(List<ShopItemTemplate> templates)
    {
        lastSeenShopTemplateIds.Clear();
        foreach (ShopItemTemplate template in templates)
        {
            if (template.IsSpecialOffer)
            {
                lastSeenShopTemplateIds.Add(template.Id);
            }
        }
    }

    /// <summary>
    /// Candidates are visible, timed items that are not currently active. A null result from the
    /// weighted pick means nothing was activated.
    /// </summary>
    private bool TryActivateItem()
    {
        IEnumerable<ShopItemTemplate> timedItems = GameConfigHandler.Instance.Data.ShopItems
            .Where(si => profile.Stats.CheckConditions(si.VisibleRequirement) && si.Duration > 0 && !IsShopItemActive(si));
        ShopItemTemplate template = GameSessionModel.SelectWeighted<ShopItemTemplate>(timedItems, f => f.Weighting);
        bool changed = (template != null);
        if (changed)
        {
            ActivateItem(template);
        }
        return changed;
    }

    private void ActivateItem(ShopItemTemplate template)
    {
        // Only showDate, shopItemId and the purchased flag are set here. chestIndex is left as the
        // record holds it.
        ShopItemRecordTO record = shopItemRecords.Ensure(template.Id);
        record.showDate = DateTime.UtcNow.ToBinary();
        record.shopItemId = template.Id;
        record.removedBecausePurchased = false;
        NewOffersAvailable = true;
        Logger.InfoCh(PlayerShopLogChannel, "Activated shop item",record.shopItemId, record.chestIndex, DateTime.FromBinary(record.showDate));
        PangolinAnalytics.TrackShopItemActivated(template);
        profile.EventBus.Fire(new ShopItemActivatedEvent {shopItemId = template.Id});
    }

    /// <summary>
    /// The two checks are separate, so one call can refresh twice. If the first refresh expires an
    /// item and starts a cooldown longer than zero, the second check no longer passes.
    /// </summary>
    public void CheckShopUpdate()
    {
        // if any timer expired, refresh
        if (DateTime.UtcNow >= GetNextExpiryTime())
        {
            RefreshShop();
        }

        if (DateTime.UtcNow >= GetShopCooldownFinish())
        {
            RefreshShop();
        }
    }

    /// <summary>
    /// Iterates over a copy (ToArray) so records can be removed during the loop. A showDate of
    /// MinValue marks a record already reset after expiry, and it is skipped.
    /// </summary>
    private void HandleExpiredItems()
    {
        foreach (KeyValuePair<string, ShopItemRecordTO> kvp in shopItemRecords.ToArray())
        {
            ShopItemTemplate template = GameConfigHandler.Instance.Data.GetShopItemById(kvp.Key);
            if (template != null)
            {
                ShopItemRecordTO record = kvp.Value;
                DateTime showDate = DateTime.FromBinary(record.showDate);
                if (template.Duration > 0 && showDate > DateTime.MinValue && DateTime.UtcNow >= showDate.AddSeconds(template.Duration))
                {
                    // item expired. switch index, reset show date, remove if there's only one chest
                    if (template.IapChest.Length > 1)
                    {
                        // Resetting showDate makes the record dormant. IsShopItemActive then sees
                        // it as expired until it is reactivated.
                        record.showDate = DateTime.MinValue.ToBinary();
                        record.chestIndex = Mathf.Clamp(record.chestIndex + 1, 0, template.IapChest.Length - 1);
                        Logger.InfoCh(PlayerShopLogChannel, "Shop item expired. Chest index is now:", record.chestIndex, record.shopItemId);
                    }
                    else
                    {
                        shopItemRecords.Remove(kvp.Key);
                    }
                    EnsureCooldownStarted();
                    profile.MarkDirty();
                    profile.EventBus.Fire(new ShopItemRemovedEvent { shopItemId = kvp.Key });
                }
            }
            else
            {
                // shop item no longer exists, get rid of it (E.G. schedule changed, etc.)
                shopItemRecords.Remove(kvp.Key);
                profile.MarkDirty();
                profile.EventBus.Fire(new ShopItemRemovedEvent { shopItemId = kvp.Key });
            }
        }
    }

    /// <summary>
    /// A running cooldown is not extended. Example: with a 3600-second cooldown started 600 seconds
    /// ago, it still ends in 3000 seconds.
    /// </summary>
    private void EnsureCooldownStarted()
    {
        // do not reset timer, if there's a cooldown running already.
        if (DateTime.UtcNow >= GetShopCooldownFinish())
        {
            shopCooldownStart = DateTime.UtcNow;
            Logger.InfoCh(PlayerShopLogChannel, "Starting shop cooldown ", shopCooldownStart, TimeSpan.FromSeconds(GetTimeLimitedBundleCooldown()));
        }
        else
        {
            Logger.InfoCh(PlayerShopLogChannel, "Cooldown already in progress, not changing cooldown.");
        }
    }

    /// <summary>
    /// Replaces all records. If two records share an id, the later one wins. The seen-offer list is
    /// then reloaded from its file.
    /// </summary>
    public void PopulateFromTO(UserProfileTO userProfile)
    {
        shopCooldownStart = DateTime.FromBinary(userProfile.ShopCooldownStart);
        Logger.InfoCh(PlayerShopLogChannel, "Shop loaded. cooldown started at:", shopCooldownStart);

        nextOfferNotification = DateTime.FromBinary(userProfile.ShopNextOfferNotification);
        nextOfferNotificationShouldBeShown = userProfile.ShopNextOfferNotificationShown;

        shopItemRecords = new Dictionary<string, ShopItemRecordTO>();
        foreach (ShopItemRecordTO record in userProfile.ShopItemRecords)
        {
            shopItemRecords[record.shopItemId] = record;
            Logger.InfoCh(PlayerShopLogChannel, "id", record.shopItemId, "show date",
                DateTime.FromBinary(record.showDate), "chest index", record.chestIndex);
        }

        LoadShopCache();
    }

    /// <summary>
    /// A missing, empty or unreadable file leaves the list empty, so every active special offer
    /// counts as new at the next check.
    /// </summary>
    private void LoadShopCache()
    {
        lastSeenShopTemplateIds = new List<string>();

        string path = Application.persistentDataPath + PlayerShopCacheFilename;
        try
        {
            if (!System.IO.File.Exists(path))
            {
                return;
            }
            string data = System.IO.File.ReadAllText(path);
            if (string.IsNullOrEmpty(data))
            {
                return;
            }
            string[] idList = JsonReader.Deserialize<string[]>(data);
            lastSeenShopTemplateIds.AddRange(idList);
        }
        catch (Exception e)
        {
            Logger.WarnCh(PlayerShopLogChannel, "Exception when reading from shop cache:", e.Message);
        }
    }

    /// <summary>
    /// Saving the profile also rewrites the seen-offer file as a side effect.
    /// </summary>
    public void PopulateToTO(UserProfileTO userProfile)
    {
        userProfile.ShopNextOfferNotification = nextOfferNotification.ToBinary();
        userProfile.ShopNextOfferNotificationShown = nextOfferNotificationShouldBeShown;
        userProfile.ShopCooldownStart = shopCooldownStart.ToBinary();
        userProfile.ShopItemRecords = shopItemRecords.Values.ToArray();

        SaveShopCache();
    }

    private void SaveShopCache()
    {
        try
        {
            string listString = JsonWriter.Serialize(lastSeenShopTemplateIds);
            string path = Application.persistentDataPath + PlayerShopCacheFilename;
            System.IO.File.WriteAllText(path, listString);
        }
        catch (Exception e)
        {
            Logger.WarnCh(PlayerShopLogChannel, "Exception when saving shop cache:", e.Message);
        }
    }

    /// <summary>
    /// Returns MinValue when the item has no record.
    /// </summary>
    public DateTime GetExpiryTime(ShopItemTemplate shopItem)
    {
        ShopItemRecordTO record;
        if (shopItemRecords.TryGetValue(shopItem.Id, out record))
        {
            return DateTime.FromBinary(record.showDate) + TimeSpan.FromSeconds(shopItem.Duration);
        }
        return DateTime.MinValue;
    }

    /// <summary>
    /// Returns the earliest expiry across all records. Records whose template no longer exists
    /// count as MaxValue, and with no records the result is MaxValue, so CheckShopUpdate's expiry
    /// check does not pass.
    /// </summary>
    public DateTime GetNextExpiryTime()
    {
        if (shopItemRecords.IsNullOrEmpty())
        {
            return DateTime.MaxValue;
        }
        return shopItemRecords.Values.Min(sir =>
        {
            ShopItemTemplate template = GameConfigHandler.Instance.Data.GetShopItemById(sir.shopItemId);
            if (template != null)
            {
                return DateTime.FromBinary(sir.showDate) + TimeSpan.FromSeconds(template.Duration);
            }
            return DateTime.MaxValue;
        });
    }

    /// <summary>
    /// Uses the first chest when the item has no record. A null entry is logged but still returned.
    /// </summary>
    public InAppPurchaseChestTemplate GetIapChestTemplate(ShopItemTemplate shopItem)
    {
        if (shopItem.IapChest == null || shopItem.IapChest.Length == 0)
        {
            return null;
        }

        int chestIndex = 0;
        ShopItemRecordTO record;
        if (shopItemRecords.TryGetValue(shopItem.Id, out record))
        {
            chestIndex = Mathf.Clamp(record.chestIndex, 0, shopItem.IapChest.Length - 1);
        }

        InAppPurchaseChestTemplate chest = shopItem.IapChest[chestIndex];
        if (chest == null)
        {
            Logger.ErrorCh(PlayerShopLogChannel, "Shop item had null IapChest entry in slot:", chestIndex, shopItem.Id);
        }
        return chest;
    }

    /// <summary>
    /// Example: an item with duration 3600 shown 1800 seconds ago stays active for 1800 more. Items
    /// with Duration of 0 or less skip the timer checks entirely.
    /// </summary>
    private bool IsShopItemActive(ShopItemTemplate template)
    {
        if (template.Duration > 0)
        {
            ShopItemRecordTO record;
            if (!shopItemRecords.TryGetValue(template.Id, out record))
            {
                return false;
            }
            if (record.removedBecausePurchased)
            {
                return false;
            }
            bool isExpired = DateTime.UtcNow >= DateTime.FromBinary(record.showDate).AddSeconds(template.Duration);
            if (isExpired)
            {
                return false;
            }
        }

        // check if bundle has a daily cooldown chest locked
        ChestTemplate chest = template.GetChest();
        if (chest != null && !profile.RewardCounter.CanConsumeChest(chest))
        {
            return false;
        }

        // Collects subscription rewards from every chest of the item. If any of their configs is
        // already active for the player, the item is hidden.
        IEnumerable<SubscriptionReward> subRewards = from ic in template.IapChest
            from reward in ic.chest.Rewards where reward is SubscriptionReward select (SubscriptionReward)reward;

        if (subRewards.Any())
        {
            // if any reward matches, thi entry is subscription based
            if (subRewards.Any(sub => App.Instance.Profile.Subscriptions.IsSubscriptionConfigActive(sub.subscriptionConfig_id)))
            {
                // this entry is a sub chest and already have the subscription active
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Counts only timed items that are visible to the player. This count is compared against the
    /// display amount in ActivateNewItems.
    /// </summary>
    public int CountActiveTimedShopItems()
    {
        int activeCount = 0;
        foreach (ShopItemTemplate si in GameConfigHandler.Instance.Data.ShopItems)
        {
            if (si.Duration <= 0)
            {
                continue;
            }
            bool visible = profile.Stats.CheckConditions(si.VisibleRequirement);
            if (visible && IsShopItemActive(si))
            {
                activeCount++;
            }
        }
        return activeCount;
    }

    /// <summary>
    /// The query is lazy and re-evaluated on each enumeration. Callers take ToList so they work
    /// from one snapshot.
    /// </summary>
    public IEnumerable<ShopItemTemplate> GetActiveShopItems()
    {
        return GameConfigHandler.Instance.Data.ShopItems.Where(si => profile.Stats.CheckConditions(si.VisibleRequirement) && IsShopItemActive(si));
    }

    /// <summary>
    /// Keeps upsell items whose chest rewards are all currency of the given resource. An empty
    /// reward list also passes the All check.
    /// </summary>
    public IEnumerable<ShopItemTemplate> GetInsufficientFundsItems(ResourceType resource)
    {
        IEnumerable<ShopItemTemplate> result = GetActiveShopItems();
        result = result.Where(si => si.IsInsufficientFundsUpsell);
        result = result.Where(si => si.GetChest().Rewards.All(reward => reward is CurrencyReward && ((CurrencyReward)reward).Currency.type == resource));
        return result;
    }

    /// <summary>
    /// Items are sorted ascending by the matching reward's quantity. The first whose
    /// Currency.amount reaches requiredQuantity is returned, or null if none does.
    /// </summary>
    public ShopItemTemplate GetFirstInsufficientFundsItem(ResourceType resource, int requiredQuantity)
    {
        IEnumerable<ShopItemTemplate> items = GetInsufficientFundsItems(resource);
        items = items.OrderBy(item => item.GetChest().Rewards.Find(r => r is CurrencyReward && ((CurrencyReward) r).Currency.type == resource).quantity);
        foreach (ShopItemTemplate item in items)
        {
            Reward reward = item.GetChest().Rewards.Find(r => r is CurrencyReward && ((CurrencyReward) r).Currency.type == resource);
            CurrencyReward crw = (CurrencyReward) reward;
            if (crw.Currency.amount >= requiredQuantity)
            {
                return item;
            }
        }
        return null;
        
    }
}
