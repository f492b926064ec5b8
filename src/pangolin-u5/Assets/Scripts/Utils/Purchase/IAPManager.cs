/*
 * Wraps the OpenIAB billing plugin for the game. Initialise maps each configured SKU to its store
 * SKU, subscribes static handlers to OpenIABEventManager events and starts billing; after that,
 * the billing-supported callback and later reconnects run inventory queries that fill the Prices
 * cache. A purchase runs as a coroutine: a server StartPurchaseCommand must succeed before OpenIAB
 * is asked to buy. The store's success callback then hands the purchase to Consume_Sequence, which
 * sends a ConsumePurchaseCommand with local price data, applies rewards and stats, and only then
 * tells the store to consume. Purchases whose price is not yet known wait in
 * purchasesAwaitingPriceInfo and are retried after the next inventory query, while one shared
 * transition lock blocks the UI during pending steps.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using com.torvinex.logger;
using com.torvinex.pangolin.commands;
using com.torvinex.rpc;
using com.torvinex.network;
using com.torvinex.unityui;
using JsonFx.Json;
using OnePF;
using UnityEngine;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.iap;
using UnityEngine.Events;

#endregion

public static class PangolinIAP
{
    /// <summary>
    /// UI lock returned by ShowTransition and held while a purchase or restore is pending.
    /// HideTransition releases it and nulls it, so at most one lock is held at a time.
    /// </summary>
    private static SAUITransitionLock transitionLock;
    /// <summary>
    /// Set by the first Initialise call that finds platform SKUs. Later calls only refresh prices
    /// instead of subscribing the event handlers again, which would make each store callback run
    /// once per subscription.
    /// </summary>
    private static bool alreadyInitialised = false;
    /// <summary>
    /// Written only by the billing supported and not-supported callbacks. It gates inventory
    /// queries from Initialise and from network changes, and StartPurchaseTask refuses to buy while
    /// it is false.
    /// </summary>
    private static bool billingSupported = false;
    /// <summary>
    /// Purchases that reached the price check in Consume_Sequence before their SKU had an entry in
    /// Prices. Each OrderId is added at most once, and the list is re-consumed and cleared by the
    /// next successful inventory query.
    /// </summary>
    private static List<Purchase> purchasesAwaitingPriceInfo = new List<Purchase>();
    /// <summary>
    /// Store price details keyed by config SKU id, the same id passed to mapSku. Filled by
    /// OnQueryInventorySucceededEvent and read for display strings, analytics and the consume
    /// request.
    /// </summary>
    private static Dictionary<string, SkuDetails> Prices = new Dictionary<string, SkuDetails>();
    /// <summary>
    /// Store-specific lookups; every SKU mapping, store id, public key and store type used in this
    /// class comes from this instance.
    /// </summary>
    private static IIapPlatform iapPlatform = new IapPlatform();
    /// <summary>
    /// Chest of the last purchase started; it is set once the server start step is reached and is
    /// only checked for null when a success callback arrives.
    /// </summary>
    private static InAppPurchaseChestTemplate purchaseInProgress = null;

    /// <summary>
    /// Time of the last start that passed the debounce. It starts as DateTime.MinValue, so the
    /// first call always passes.
    /// </summary>
    private static DateTime lastStartPurchaseTime;

    /// <summary>
    /// Can be called more than once: the first call with usable SKUs wires up OpenIAB, and later
    /// calls only re-query prices when billing is supported and the network is connected.
    /// </summary>
    public static void Initialise()
    {
        // All returns true for an empty SKU database too, so an empty config also skips IAP setup.
        var skuConfigIsInvalid = GameConfigHandler.Instance.Data.InAppPurchaseSkuDatabase.All(sku => string.IsNullOrEmpty(iapPlatform.GetPlatformSku(sku)));
        if (skuConfigIsInvalid)
        {
            // Returning before alreadyInitialised is set means a later call checks the config
            // again.
            Logger.InfoCh("iap", "Not initializing IAP, no SKUs for this platform");
            return;
        }
        Logger.InfoCh("iap", "Initialize", alreadyInitialised);
        if (!alreadyInitialised)
        {
            alreadyInitialised = true;

            // Makes sure the component whose static events are subscribed below exists on a
            // persistent object before the plugin is started.
            GetOrCreateStaticGameObject<OpenIABEventManager>("OpenIABEventManager");

            // map all skus first
            foreach (var skuConfig in GameConfigHandler.Instance.Data.InAppPurchaseSkuDatabase)
            {
                // mapSku lets later OpenIAB calls use the config id while the store sees the
                // platform SKU; because Purchase.Sku may come back as either form, GetPrice and
                // Consume_Sequence also search by store SKU.
                var platformSku = iapPlatform.GetPlatformSku(skuConfig);
                if (!string.IsNullOrEmpty(platformSku))
                {
                    Logger.InfoCh("iap", "Map SKU", platformSku, "->", skuConfig.id);
                    OpenIAB.mapSku(skuConfig.id, iapPlatform.GetStoreId(), platformSku);
                }
                else
                {
                    Logger.InfoCh("iap", "No platform SKU for " + skuConfig.id);
                }
            }
            // Handlers are attached before OpenIAB.init so the billing-support outcome raised
            // after init is not missed.
            OpenIABEventManager.billingSupportedEvent += OnBillingSupportedEvent;
            OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;
            OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;
            OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailedEvent;
            OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
            OpenIABEventManager.purchaseDeferredEvent += OnPurchaseDeferredEvent;
            OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailedEvent;
            OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumeSucceededEvent;
            OpenIABEventManager.consumePurchaseFailedEvent += OnConsumeFailedEvent;
            OpenIABEventManager.restoreFailedEvent += OnRestoreFailedEvent;
            OpenIABEventManager.transactionRestoredEvent += OnTransactionRestoredEvent;
            OpenIABEventManager.restoreSucceededEvent += OnRestoreSucceededEvent;
            // The outcome of init arrives through billingSupportedEvent or
            // billingNotSupportedEvent; the key dictionary holds a single entry for this
            // platform's store.
            OpenIAB.init(new Options()
                         {
                             simulateAskToBuyInSandbox = (bool)DeviceSettings.SimulateAskToBuyInSandbox, 
                             storeKeys = new Dictionary<string, string>()
                             {
                                 { iapPlatform.GetStoreId(), iapPlatform.GetStorePublicKey() },
                             },
                         });
            // A reconnect re-queries inventory, so prices are loaded even when billing support was
            // reported while offline.
            App.Instance.Network.OnNetworkStateChanged += HandleNetworkStateChanged;
        }
        else
        {
            // If we have already quried inventory, let's refetch prices
            if (billingSupported && App.Instance.Network.State == NetworkManager.NetworkState.Connected)
            {
                // Refreshes prices, and also consumes any purchases the store still holds, through
                // OnQueryInventorySucceededEvent.
                QueryInventory();
            }
        }
    }

    /// <summary>
    /// Does nothing until billing support has been reported; OnBillingSupportedEvent covers a
    /// connection that already exists at that moment.
    /// </summary>
    private static void HandleNetworkStateChanged(NetworkManager.NetworkState networkState)
    {
        if (billingSupported && networkState == NetworkManager.NetworkState.Connected)
        {
            QueryInventory();
        }
    }

    /// <summary>
    /// The leading "/" makes GameObject.Find search only root objects. The object is kept across
    /// scene loads, is flagged not to be saved, and receives T only when it lacks that component.
    /// </summary>
    private static T GetOrCreateStaticGameObject<T>(string name) where T : MonoBehaviour
    {
        var go = GameObject.Find("/" + name) ?? new GameObject("OpenIABEventManager");
        GameObject.DontDestroyOnLoad(go);
        go.hideFlags = HideFlags.DontSave;
        return go.AddMissingComponent<T>();
    }

    /// <summary>
    /// This is for internal debugging and is not user exposed
    /// </summary>
    public static void ConsumeEverythingWithoutAnyReward()
    {
        // The handlers are attached after the query call. The permanent
        // OnQueryInventorySucceededEvent handler also receives this result.
        OpenIAB.queryInventory();
        OpenIABEventManager.queryInventorySucceededEvent += ConsumeEverythingWithoutAnyReward_OnInventoryQueried;
        OpenIABEventManager.queryInventoryFailedEvent += ConsumeEverythingWithoutAnyReward_OnInventoryFailed;
    }

    /// <summary>
    /// Each owned purchase is consumed directly with the store, skipping Consume_Sequence and the
    /// server, so no rewards, stats or analytics are applied. Both one-shot handlers are removed
    /// first.
    /// </summary>
    private static void ConsumeEverythingWithoutAnyReward_OnInventoryQueried(Inventory inventory)
    {
        OpenIABEventManager.queryInventorySucceededEvent -= ConsumeEverythingWithoutAnyReward_OnInventoryQueried;
        OpenIABEventManager.queryInventoryFailedEvent -= ConsumeEverythingWithoutAnyReward_OnInventoryFailed;
        var purchases = inventory.GetAllPurchases();
        foreach (var purchase in purchases)
        {
            OpenIAB.consumeProduct(purchase);
        }
    }

    /// <summary>
    /// Removes both one-shot handlers so that a later inventory query does not trigger another bulk
    /// consume.
    /// </summary>
    private static void ConsumeEverythingWithoutAnyReward_OnInventoryFailed(string obj)
    {
        OpenIABEventManager.queryInventorySucceededEvent -= ConsumeEverythingWithoutAnyReward_OnInventoryQueried;
        OpenIABEventManager.queryInventoryFailedEvent -= ConsumeEverythingWithoutAnyReward_OnInventoryFailed;
        Logger.ErrorCh("iap", -1, "Failed to query inventory: ", obj);
    }

    /// <summary>
    /// Billing support may be reported while offline; in that case the query waits for
    /// HandleNetworkStateChanged.
    /// </summary>
    private static void OnBillingSupportedEvent()
    {
        billingSupported = true;
        if (App.Instance.Network.State == NetworkManager.NetworkState.Connected)
        {
            QueryInventory();
        }
    }

    /// <summary>
    /// Only config ids with a store SKU on this platform are queried. For example, with configs a
    /// and b where only a has a platform SKU, the query is ["a"]. Results come back through the
    /// inventory succeeded or failed events.
    /// </summary>
    private static void QueryInventory()
    {
        string[] skusWithPlatformIds = GameConfigHandler.Instance.Data.InAppPurchaseSkuDatabase
            .Where(skuConfig => !string.IsNullOrEmpty(iapPlatform.GetPlatformSku(skuConfig)))
            .Select(skuConfig => skuConfig.id).ToArray();

        Logger.InfoCh("iap", "Querying inventory of IAPs: ", string.Join(", ", skusWithPlatformIds));
        OpenIAB.queryInventory(skusWithPlatformIds);
    }

    /// <summary>
    /// After this, StartPurchaseTask shows the not-supported dialog and reconnects no longer query
    /// inventory.
    /// </summary>
    private static void OnBillingNotSupportedEvent(string errorMessage)
    {
        billingSupported = false;

        Logger.WarnCh("iap", "Got OnBillingNotSupportedEvent ", errorMessage);
    }

    /// <summary>
    /// Caches price details per config id, then passes each purchase the store still holds to
    /// Consume with retry permitted and userInitiated false, so purchases left unfinished earlier
    /// are delivered now.
    /// </summary>
    private static void OnQueryInventorySucceededEvent(Inventory inventory)
    {
        var sb = new StringBuilder();
        foreach (var skuConfig in GameConfigHandler.Instance.Data.InAppPurchaseSkuDatabase)
        {
            var hasDetails = inventory.HasDetails(skuConfig.id);
            if (hasDetails)
            {
                var details = inventory.GetSkuDetails(skuConfig.id);
                sb.AppendLine(details.ToString());
                // Overwrites by config id, so each successful query refreshes prices.
                Prices[skuConfig.id] = details;
            }
            else if (!string.IsNullOrEmpty(iapPlatform.GetPlatformSku(skuConfig)))
            {
                // Warns only for SKUs expected on this platform; SKUs without a platform id are
                // skipped silently.
                Logger.WarnCh("iap", "SKU " + skuConfig.id + " has NO details");
            }
        }
        Logger.InfoCh("iap", "Inventory:\n", sb.ToString());

        var purchases = inventory.GetAllPurchases();
        foreach (var purchase in purchases)
        {
            Consume(purchase, true, false);

            // Dropping the matching order from the waiting list keeps the same OrderId from being
            // consumed twice in this pass.
            var matching = purchasesAwaitingPriceInfo.Find(p => p.OrderId == purchase.OrderId);
            if (matching != null)
            {
                purchasesAwaitingPriceInfo.Remove(matching);
            }
        }

        // Each Consume call runs its sequence only until the first yield, which comes before the
        // price check. The Clear below therefore happens first, and a purchase that still lacks a
        // price is added back rather than lost.
        foreach (var purchase in purchasesAwaitingPriceInfo)
        {
            Consume(purchase, true, false);
        }
        purchasesAwaitingPriceInfo.Clear();
    }

    private static void OnQueryInventoryFailedEvent(string errorMessage)
    {
        Logger.WarnCh("iap", "Got OnQueryInventoryFailedEvent ", errorMessage);
    }

    /// <summary>
    /// Returns the server client id to attach to a store purchase, falling back to the local id
    /// when none is set. The subscription path in Consume_Sequence compares
    /// purchase.DeveloperPayload with ServerClide and logs a mismatch.
    /// </summary>
    public static string GetDeveloperPayload(this InAppPurchaseChestTemplate iapChest)
    {
        var clide = App.Instance.Profile.ServerClide;
        if (string.IsNullOrEmpty(clide))
        {
            clide = App.Instance.Profile.LocalClide;
            Logger.WarnCh("iap", "IAP will probably fail because we don't have a network clide. using local clide", clide);
        }
        return clide;
    }

    /// <summary>
    /// Uses the store's localized price when it is cached; otherwise formats the nominal cents as
    /// dollars. For example, 499 gives "$4.99", and N2 adds group separators in the current
    /// culture, so 199999 gives "$1,999.99".
    /// </summary>
    public static string GetPriceStr(this InAppPurchaseSkuTemplate sku)
    {
        string priceStr = null;
        SkuDetails details;
        if (Prices.TryGetValue(sku.id, out details))
        {
            priceStr = details.Price;
        }

        if (string.IsNullOrEmpty(priceStr))
        {
            priceStr = "$" + (sku.nominalUsdCentsValue / 100f).ToString("N2");
        }

        return priceStr;
    }

    /// <summary>
    /// Tries purchase.Sku as a config id first, then maps it back from a store SKU to its config
    /// id. A null result makes Consume_Sequence park the purchase until prices arrive.
    /// </summary>
    private static SkuDetails GetPrice(Purchase purchase)
    {
        SkuDetails skuDetails;
        if (!Prices.TryGetValue(purchase.Sku, out skuDetails))
        {
            var template = GetSkuTemplateByStoreSku(purchase.Sku);
            if (template != null)
            {
                Prices.TryGetValue(template.id, out skuDetails);
            }
        }
        return skuDetails;
    }

    /// <summary>
    /// Null until an inventory query has cached details for the chest's sku_id.
    /// </summary>
    public static SkuDetails GetSkuDetails(InAppPurchaseChestTemplate iapChest)
    {
        SkuDetails skuDetails = null;
        Prices.TryGetValue(iapChest.sku_id, out skuDetails);
        return skuDetails;
    }

    /// <summary>
    /// Linear search that returns the first config whose platform SKU equals skuId, or null when
    /// none matches.
    /// </summary>
    private static InAppPurchaseSkuTemplate GetSkuTemplateByStoreSku(string skuId)
    {
        return GameConfigHandler.Instance.Data.InAppPurchaseSkuDatabase.FirstOrDefault(config => iapPlatform.GetPlatformSku(config) == skuId);
    }

    /// <summary>
    /// The coroutine runs on App.Instance, so it outlives the caller.
    /// </summary>
    public static void StartPurchase(InAppPurchaseChestTemplate iapChest, string trafficSource)
    {
        App.Instance.StartCoroutine(StartPurchaseTask(iapChest, trafficSource));
    }

    /// <summary>
    /// Each exit after ShowTransition releases the lock, except the final store call: that lock
    /// stays held until the purchase succeeded, deferred or failed callback hides it.
    /// </summary>
    public static IEnumerator StartPurchaseTask(InAppPurchaseChestTemplate iapChest, string trafficSource)
    {
        // Debounce: a call within two seconds of the last accepted one is dropped silently. For
        // example, starts at 10.0 s and 11.5 s give a 1.5 s gap, so the second is dropped; a start
        // at 12.1 s passes. The timestamp is taken before the checks below, so a failed attempt
        // also blocks retries for two seconds.
        var now = DateTime.Now;
        if ((now - lastStartPurchaseTime).TotalSeconds < 2)
        {
            yield break;
        }
        lastStartPurchaseTime = now;
        if (!billingSupported)
        {
            BasicDialog.Show(App.Instance.CoroutineRunner, Lang.Tran("iap-not-supported", "Sorry, in app purchases are not supported"), true);
            yield break;
        }

        // The lock is shown before any network wait, so the UI stays blocked while connecting.
        ShowTransition();

        // Only the Disconnected state triggers a connect attempt. Any other state that is not
        // Connected goes straight to the failure check below.
        if (App.Instance.Network.State == NetworkManager.NetworkState.Disconnected)
        {
            // attempt to wake network
            yield return App.Instance.Network.TryConnectNow(3);
        }

        if (App.Instance.Network.State != NetworkManager.NetworkState.Connected)
        {
            HideTransition();
            BasicDialog.Show(App.Instance.CoroutineRunner, Lang.Tran("iap-not-connected", "Sorry, cannot connect to start in app purchase"), true);
            yield break;
        }

        // Set before the server call, so it remains set even when the start is refused.
        purchaseInProgress = iapChest;

        // Stays Unknown if the callback never runs or the response is null, and Unknown fails the
        // Ok check below.
        var startPurchaseResult = StartPurchaseResult.Unknown;

        // The callback writes the captured local; RunCommand returns once the call leaves the
        // pending states or times out.
        var cmd = new StartPurchaseCommand(iapPlatform.GetStoreType(), iapChest.id, response =>
        {
            if (response != null)
            {
                startPurchaseResult = response.result;
            }
            else
            {
                Logger.ErrorCh("iap", 8, "Start purchase had null response");
            }
        });

        yield return App.Instance.StartCoroutine(RunCommand(cmd, GameConfigHandler.Instance.Data.NetworkConfig.StartPurchaseTimeout));

        // After a timeout the result is normally still Unknown, so even a status other than Fail
        // ends the attempt at the next check.
        if (cmd.CallStatus == null || cmd.CallStatus.Status == NetworkCallStatus.Fail)
        {
            HideTransition();
            BasicDialog.AppendSequence(Lang.Tran("iap-not-network-problem", "Sorry, could not connect to start in app purchase"), true);
            yield break;
        }
        // A server refusal is only logged; no dialog is shown.
        if (startPurchaseResult != StartPurchaseResult.Ok)
        {
            Logger.ErrorCh("iap", 22, "Error starting purchase", startPurchaseResult.ToString());
            HideTransition();
            yield break;
        }

        // The attempt is recorded only after the server accepted the start and before the store
        // purchase flow begins.
        TrackStartPurchase(iapChest, trafficSource);

        Logger.InfoCh("iap", "calling OpenIAB.purchaseProduct", "iapChest.sku_id", iapChest.sku_id, "devpayload", iapChest.GetDeveloperPayload());
        // Both calls carry the same developer payload, and their outcome arrives through the
        // purchase events.
        if (iapChest.sku.isSubscription)
        {
            OpenIAB.purchaseSubscription(iapChest.sku_id, iapChest.GetDeveloperPayload());
        }
        else
        {
            OpenIAB.purchaseProduct(iapChest.sku_id, iapChest.GetDeveloperPayload());
        }
    }

    /// <summary>
    /// Builds the iap.attempt event with the chest, SKU, optional traffic source and nominal cents.
    /// Local price fields are added only when Prices holds the SKU; otherwise the whole cache, or
    /// the serializer's error message, is logged.
    /// </summary>
    private static void TrackStartPurchase(InAppPurchaseChestTemplate iapChest, string trafficSource)
    {
        var analyticsParameters = new Dictionary<string, object>
        {
            { "attributes:iap_crate_id", iapChest.id },
            { "attributes:iap_sku", iapChest.sku_id },
        };
        if (!string.IsNullOrEmpty(trafficSource))
        {
            analyticsParameters["attributes:iap_traffic_source"] = trafficSource;
        }
        var sku = iapChest.sku;
        if (sku != null)
        {
            analyticsParameters["attributes:iap_usd_cents"] = sku.nominalUsdCentsValue.ToString();
        }
        SkuDetails details;
        if (Prices.TryGetValue(iapChest.sku_id, out details))
        {
            analyticsParameters["attributes:iap_local_paid"] = details.GetPriceValue();
            analyticsParameters["attributes:iap_local_currency"] = details.CurrencyCode;
        }
        else
        {
            string serializedPrices;
            try
            {
                serializedPrices = JsonWriter.Serialize(Prices);
            }
            catch (Exception e)
            {
                serializedPrices = e.Message;
            }
            Logger.ErrorCh("iap", 18, "Non fatal error: Didn't get SKU details for ", iapChest.sku_id, " in ", serializedPrices);
        }
        PangolinAnalytics.AddClientParameters(analyticsParameters);
        PangolinAnalytics.AddApplicationParameters(analyticsParameters);
        Analytics.TrackEvent("iap.attempt", analyticsParameters);
    }

    /// <summary>
    /// Calls to this method are kept only in builds that define the NOT_FULL_RELEASE symbol.
    /// </summary>
    [System.Diagnostics.Conditional("NOT_FULL_RELEASE")]
    private static void FakeConsume(InAppPurchaseChestTemplate bundle)
    {
    }

    /// <summary>
    /// The lock is released as soon as the store reports success, so the server consume runs with
    /// the UI unblocked.
    /// </summary>
    private static void OnPurchaseSucceededEvent(Purchase purchase)
    {
        Logger.LogCh("iap", "purchase succeeded event " + JsonWriter.Serialize(purchase));
        HideTransition();

        if (purchaseInProgress == null)
        {
            Logger.WarnCh("iap", 17, "Got OnPurchaseSucceededEvent without purchase in progress!");
        }

        // Throwing here leaves the purchase unconsumed with the store, so the next successful
        // inventory query picks it up through Consume.
        if ((bool)DeviceSettings.IAP_ErrorBeforeServerConsumes)
        {
            throw new Exception("IAP - feature flag requested to simulate an error after purchase");
        }

        // retryPermitted is true, and userInitiated true is forwarded to
        // ServerRewardClaimStartEvent.
        Consume(purchase, true, true);
    }

    /// <summary>
    /// A deferred purchase is not consumed here. The player sees a waiting dialog and an
    /// iap.deferred event carries the SKU plus the order id when present.
    /// </summary>
    private static void OnPurchaseDeferredEvent(Purchase purchase)
    {
        Logger.LogCh("iap", "OnPurchaseDeferredEvent " + JsonWriter.Serialize(purchase));
        HideTransition();
        BasicDialog.AppendSequence(Lang.Tran("iap-deferred-body", "Waiting for approval for the transaction."), true);

        var analyticsParameters = new Dictionary<string, object>
        {
            { "attributes:iap_sku", purchase.Sku },
        };
        if (purchase != null && !string.IsNullOrEmpty(purchase.OrderId))
        {
            analyticsParameters["attributes:iap_order_id"] = purchase.OrderId;
        }
        PangolinAnalytics.AddClientParameters(analyticsParameters);
        PangolinAnalytics.AddApplicationParameters(analyticsParameters);
        Analytics.TrackEvent("iap.deferred", analyticsParameters);
    }

    /// <summary>
    /// Cancellations are only logged; other failures show a dialog saying the player was not
    /// charged.
    /// </summary>
    private static void OnPurchaseFailedEvent(int errorCode, string errorMessage)
    {
        Logger.LogCh("iap", "OnPurchaseFailedEvent " + errorCode + " " + errorMessage);

        HideTransition();
        if (!OpenIABEventManager.IsPurchaseErrorCodeCancel(errorCode))
        {
            BasicDialog.AppendSequence(Lang.Tran("iap-failed-body", "error", errorMessage, "Purchase failed. Don't worry, you have not been charged!"), true);
            Logger.WarnCh("iap", "Got OnPurchaseFailedEvent errorCode=", errorCode, "errorMessage=", errorMessage);
        }
        else
        {
            Logger.InfoCh("iap", "Got OnPurchaseFailedEven for a cancel");
        }
    }

    /// <summary>
    /// Unity does not start coroutines on an inactive object, hence the warning before starting.
    /// </summary>
    private static void Consume(Purchase purchase, bool retryPermitted, bool userInitiated)
    {
        if (!App.Instance.isActiveAndEnabled)
        {
            Logger.WarnCh("iap", "Trying to start consume, but app not active and enabled so will probably just fail!");
        }
        App.Instance.StartCoroutine(Consume_Sequence(purchase, retryPermitted, userInitiated));
    }

    /// <summary>
    /// Steps in order: resolve the SKU template, run subscription receipt checks, connect, look up
    /// the price, send the server consume, hand out rewards, handle each result, and finally
    /// consume with the store. An early exit leaves the purchase with the store for a later
    /// inventory query.
    /// </summary>
    private static IEnumerator Consume_Sequence(Purchase purchase, bool retryPermitted, bool userInitiated)
    {
        if (purchase == null)
        {
            Logger.ErrorCh("iap", 22, "Purchase is null for consume?!", purchase);
            HideTransition();
            yield break;
        }

        // purchase.Sku may be a config id or a store SKU, so the store SKU lookup is the fallback.
        var skuTemplate = GameConfigHandler.Instance.Data.GetInAppPurchaseSkuDatabaseById(purchase.Sku);
        if (skuTemplate == null)
        {
            skuTemplate = GetSkuTemplateByStoreSku(purchase.Sku);
        }
        // For subscriptions the receipt is decoded from the token and matched by order id. A
        // cancellation at or before now removes local subscriptions for that order and stops, with
        // no server call.
        if (skuTemplate != null && skuTemplate.isSubscription)
        {
            var decodeJob = new ReceiptDecoderJob(purchase.Token);
            yield return decodeJob.RunDecode();
            var receipt = decodeJob.iapReceipts != null ? decodeJob.iapReceipts.Find(ir => ir.transactionId == purchase.OrderId) : null;

            if (receipt != null
                && receipt.cancellationDate != null
                && receipt.cancellationDate <= DateTime.UtcNow)
            {
                Logger.WarnCh("iap", "Subscription cancelled at ", receipt.cancellationDate);
                App.Instance.Profile.Subscriptions.RemoveSubscriptions(sub => sub.orderId == purchase.OrderId);
                yield break;
            }

            // A subscription already recorded for this order ends the sequence; a payload mismatch
            // is only logged.
            bool subscriptionAlreadyActive = App.Instance.Profile.Subscriptions.DoesSubscriptionExist(purchase.OrderId);
            if (App.Instance.Profile.ServerClide != purchase.DeveloperPayload)
            {
                Logger.WarnCh("iap", "Subscription developer payload incorrect", App.Instance.Profile.ServerClide, "!=", purchase.DeveloperPayload);
            }

            if (subscriptionAlreadyActive)
            {
                yield break;
            }
        }

        Logger.LogCh("iap", "Starting consume sequence", purchase, "order id", purchase.OrderId, "sku", purchase.Sku, "network state", App.Instance.Network.State);
        // One short connect attempt always runs, even when already connected; a longer attempt
        // using ConsumePurchaseTimeout follows only if that fails.
        yield return App.Instance.Network.TryConnectNow(3);
        if (App.Instance.Network.State != NetworkManager.NetworkState.Connected)
        {
            // If we're in the build redirect scenario 
            Logger.WarnCh("iap", "Network not connected, assuming we're doing prod->review redirect & retrying connection");

            yield return App.Instance.Network.TryConnectNow(GameConfigHandler.Instance.Data.NetworkConfig.ConsumePurchaseTimeout);
        }

        // Authentication is required as well as a connection. The purchase stays with the store,
        // and a reconnect triggers an inventory query that retries it.
        if (App.Instance.Network.State != NetworkManager.NetworkState.Connected || !App.Instance.Network.ConnectionProvider.IsAuthenticated)
        {
            Logger.WarnCh("iap", "Could not connect to complete in app purchase, will try again when restarting the app online", purchase, "order id", purchase.OrderId, "sku", purchase.Sku);
            BasicDialog.AppendSequence(Lang.Tran("iap-network-consumeproblem", "Sorry, could not connect to complete in app purchase, will try again when restarting the app online"), true);
            HideTransition();
            yield break; // nothing we can do
        }

        // The request needs currency, value and store country. Without them the purchase is parked
        // once per OrderId.
        var price = GetPrice(purchase);
        if (price == null)
        {
            Logger.WarnCh("iap", 22, "Failed to find price for purchase", purchase, purchase != null ? purchase.Sku : string.Empty, " storing to retry after prices become available.");
            if (purchasesAwaitingPriceInfo.Find(p => p.OrderId == purchase.OrderId) == null)
            {
                purchasesAwaitingPriceInfo.Add(purchase);
            }
            HideTransition();
            yield break;
        }

        ConsumePurchaseResp consumePurchaseResp = null;
        // The request carries the serialized store purchase plus local price data. A null response
        // leaves consumePurchaseResp null, and the steps below then treat the call as having no
        // rewards or results.
        var cmd = new ConsumePurchaseCommand(iapPlatform.GetStoreType(), price.CurrencyCode, price.GetPriceValue(), price.StoreCountry, purchase.Serialize(), response =>
        {
            if (response != null)
            {
                Logger.InfoCh("iap", "Got consume purchase response for", purchase, "order id", purchase.OrderId, "sku", purchase.Sku, "results", response.consumedPurchaseResults, "rewards", response.rewards);
                consumePurchaseResp = response;
            }
            else
            {
                Logger.ErrorCh("iap", 8, "Start purchase had null response");
            }
        });

        yield return App.Instance.StartCoroutine(RunCommand(cmd, GameConfigHandler.Instance.Data.NetworkConfig.ConsumePurchaseTimeout));
        // On failure the purchase is left with the store and no dialog is shown.
        if (cmd.CallStatus == null || cmd.CallStatus.Status == NetworkCallStatus.Fail)
        {
            HideTransition();
            Logger.ErrorCh("iap", 22, "Failed to complete consume purchase command", cmd.CallStatus != null ? cmd.CallStatus.Status.ToString() : "NULL");
            yield break;
        }

        if (price != null)
        {
            App.Instance.Profile.Stats.AddToPurchaseDayStat(skuTemplate.nominalUsdCentsValue);
        }

        Logger.LogCh("iap", "OnConsumeFinished ", consumePurchaseResp);
        // The one-shot listener is added before Fire so a completion raised during Fire is not
        // missed; with rewards, the lock stays held until that completion event.
        var gotAnyServerRewards = consumePurchaseResp != null && consumePurchaseResp.rewards != null && consumePurchaseResp.rewards.Length > 0;
        var profileEventBus = App.Instance.Profile.EventBus;
        if (gotAnyServerRewards)
        {
            profileEventBus.AddOneShotListener<ServerRewardClaimCompleteEvent>(evt =>
                                                                               {
                                                                                   HideTransition();
                                                                               });
            profileEventBus.Fire(new ServerRewardClaimStartEvent
                                 {
                                     Rewards = consumePurchaseResp.rewards, 
                                     UserInitiated = userInitiated
                                 });
        }
        else
        {
            HideTransition();
        }

        // A retry request from any result, or either debug flag, sends the purchase through once
        // more with retryPermitted false, so one Consume call makes at most two server attempts.
        // The store consume is skipped on this path, and clearing RetryOnce makes that flag act a
        // single time.
        if (consumePurchaseResp != null && consumePurchaseResp.consumedPurchaseResults != null && consumePurchaseResp.consumedPurchaseResults.Length > 0)
        {
            var anyRetry = false;
            foreach (var result in consumePurchaseResp.consumedPurchaseResults)
            {
                anyRetry |= result.retry;
            }

            if (anyRetry || (bool) DeviceSettings.IAP_ConsumePurchaseAlwaysRetry || (bool) DeviceSettings.IAP_ConsumePurchaseRetryOnce)
            {
                DeviceSettings.IAP_ConsumePurchaseRetryOnce.Value = false;
                Logger.WarnCh("iap", "Consume attempt asked for a retry. We are not telling OpenIAB to consume.", "retryPermitted:", retryPermitted);
                if (retryPermitted)
                {
                    Consume(purchase, false, userInitiated);
                }
                else
                {
                    BasicDialog.AppendSequence(Lang.Tran("iap-consume-failed", "Consume purchase failed"), true);
                }
            }
            else
            {
                foreach (var result in consumePurchaseResp.consumedPurchaseResults)
                {
                    // Subscription results are only logged; other results go through
                    // consumePurchase for stats, events and analytics.
                    if (skuTemplate != null && result.skuId == skuTemplate.id && skuTemplate.isSubscription)
                    {
                        Logger.LogCh("iap", "Subscription consume purchase result " + JsonWriter.Serialize(result) + " skuTemplate=" + JsonWriter.Serialize(skuTemplate));
                    }
                    else
                    {
                        consumePurchase(result, purchase);
                    }
                }

                // Subscriptions may get consumed while they're active (auto renewing subscriptions, for instance) so only call consumeProduct for non-subscriptions
                bool nonSubscriptionOrWeDontKnow = skuTemplate == null || !skuTemplate.isSubscription;
                // With results but no rewards, or for subscriptions, the purchase stays with the
                // store.
                if (gotAnyServerRewards /*transaction succeeded*/ && nonSubscriptionOrWeDontKnow)
                {
                    Logger.LogCh("iap", "OpenIAB.consumeProduct", purchase);
                    OpenIAB.consumeProduct(purchase);
                }
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iPhone, an empty result list offers a receipt refresh through
            // OpenIAB.RefreshReceipt, or lets the player ignore it.
            BasicDialog.AppendSequence(Lang.Tran("iap-emptyreceipt-body", "The receipt for your purchase does not appear to be current, should we refresh it or ignore it?"), false,
                                       new BasicDialog.Button
                                       {
                                           Text = Lang.Tran("button-receipt-refresh", "Refresh"), 
                                           Action = OpenIAB.RefreshReceipt, 
                                           IsClose = true,
                                       },
                                       new BasicDialog.Button
                                       {
                                           Text = Lang.Tran("button-receipt-ignore", "Ignore"), 
                                           IsClose = true,
                                       });
        }
        else
        {
            // On other platforms, an empty or missing result list only shows a failure dialog.
            BasicDialog.AppendSequence(Lang.Tran("iap-consume-failed", "Consume purchase failed"), true);
        }
    }

    /// <summary>
    /// Enqueues and flushes the command, then polls once per frame until its status leaves null,
    /// Stale or Pending, or until timeoutMs passes. For example, with 5000 it gives up on the first
    /// frame at or after five seconds and cancels the call. Callers read cmd.CallStatus to find out
    /// how it went.
    /// </summary>
    private static IEnumerator RunCommand<ReqType, RespType>(AbstractRpcCommand<ReqType, RespType> cmd, int timeoutMs)
        where ReqType : raksha.ProtoItem, new()
        where RespType : raksha.ProtoItem, new()
    {
        Logger.InfoCh("iap", "RunCommand Starting", cmd);
        App.Instance.Network.EnqueueRequest(cmd, true);
        App.Instance.Network.ForceFlushAllPending();

        var timeoutAt = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (cmd.CallStatus == null || cmd.CallStatus.Status == NetworkCallStatus.Stale || cmd.CallStatus.Status == NetworkCallStatus.Pending)
        {
            if (DateTime.UtcNow >= timeoutAt)
            {
                Logger.LogCh("iap", "RunCommand Timed out", cmd);
                if (cmd.CallStatus != null)
                {
                    cmd.CallStatus.Cancel();
                }
                yield break;
            }
            yield return null;
        }
        Logger.InfoCh("iap", "RunCommand Finished", cmd);
    }

    /// <summary>
    /// Applies one server result. Accepted updates stats, fires PurchaseConsumedEvent and sends
    /// analytics; Rejected shows a dialog unless retry is set; AlreadyConsumed consumes with the
    /// store so the store stops holding the purchase. The method returns true only for Rejected
    /// with retry.
    /// </summary>
    private static bool consumePurchase(ConsumePurchaseResult purchaseResult, Purchase purchase)
    {
        var retry = false;

        if (purchaseResult != null)
        {
            switch (purchaseResult.result)
            {
                case PurchaseResult.Accepted:
                    // update stats from the IAP
                    var profile = App.Instance.Profile;
                    // The chest must match both the chest id and the SKU id; its configured stat,
                    // if any, goes up by one.
                    var inAppPurchaseChestTemplate = ArrayUtils.Find(GameConfigHandler.Instance.Data.InAppPurchaseChestDatabase, iapc => iapc.chest_id == purchaseResult.inAppPurchaseChestId && iapc.sku_id == purchaseResult.skuId);
                    if (inAppPurchaseChestTemplate != null)
                    {
                        if (inAppPurchaseChestTemplate.increaseStatOnSuccess != StatType.None)
                        {
                            profile.Stats.Add(inAppPurchaseChestTemplate.increaseStatOnSuccess, 1);
                        }
                    }
                    else
                    {
                        Logger.WarnCh("iap", "Failed to find IAP Chest for inAppPurchaseChestId=", purchaseResult.inAppPurchaseChestId, "purchaseSku=", purchaseResult.skuId);
                    }

                    var skuTemplate = GameConfigHandler.Instance.Data.GetInAppPurchaseSkuDatabaseById(purchaseResult.skuId);
                    if (skuTemplate != null)
                    {
                        var nominalUsdCentsValue = skuTemplate.nominalUsdCentsValue;
                        profile.Stats.Add(StatType.IAPSpend, nominalUsdCentsValue);
                        profile.Stats.Add(StatType.IAPCount, 1);
                        // The mean is computed from the global totals after this purchase is
                        // added; for example, 499 and 999 cents over two purchases give 1498 / 2 =
                        // 749.
                        profile.Stats.Set(StatType.MeanIAPSpend, profile.Stats.Get(StatType.IAPSpend, StatScopeType.Global) / profile.Stats.Get(StatType.IAPCount, StatScopeType.Global));

                        if (nominalUsdCentsValue > profile.Stats.Get(StatType.IAPBestSpend, StatScopeType.Global))
                        {
                            profile.Stats.Set(StatType.IAPBestSpend, nominalUsdCentsValue);
                        }

                    }
                    else
                    {
                        Logger.ErrorCh("iap", 19, "consumePurchase purchaseResult=", purchaseResult.result, "SKU not found! purchaseSku=", purchaseResult.skuId);
                    }

                    // The event fires even when the chest or SKU lookup failed.
                    profile.EventBus.Fire(new PurchaseConsumedEvent
                                          {
                                              chestId = purchaseResult.inAppPurchaseChestId,
                                              skuId = purchaseResult.skuId
                                          });

                    // Stats are updated before tracking, so the IAPCount check there already
                    // includes this purchase.
                    TrackConsumeEvent(purchaseResult, purchase);

                    break;
                case PurchaseResult.Rejected:
                    Logger.WarnCh("iap", "consumePurchase purchaseResult=", purchaseResult.result, "retryFlag=", purchaseResult.retry);
                    if (purchaseResult.retry)
                    {
                        retry = true;
                    }
                    else
                    {
                        BasicDialog.AppendSequence(Lang.Tran("iap-rejected-body", "Transaction rejected. If you think this is a problem please contact support."), true);
                    }

                    break;
                case PurchaseResult.AlreadyConsumed:
                    if (purchase != null)
                    {
                        Logger.LogCh("iap", "consumePurchase purchaseResult=", purchaseResult.result, "purchaseOrderId=", purchase.OrderId, "purchaseSku=", purchase.Sku, " CONSUMING ALREADY-CONSUMED PURCHASE!");
                        OpenIAB.consumeProduct(purchase);
                    }
                    else
                    {
                        Logger.WarnCh("iap", "consumePurchase purchaseResult=", purchaseResult.result, " No purchase, not consuming");
                    }
                    break;
            }
        }
        else
        {
            // Reached only when purchaseResult is null.
            Logger.WarnCh("iap", "consumePurchase on " + (purchaseResult != null ? " purchase with result " + purchaseResult.result : "null consume purchase"));
        }

        return retry;
    }

    /// <summary>
    /// Sends iap.success with the SKU, nominal cents, local price when cached, chest, order id and,
    /// on Android, the purchase token. A global IAPCount of 1 marks the first payment. AppsFlyer
    /// revenue uses the cached store price, or else USD from nominal cents, for example 499 gives
    /// "4.99".
    /// </summary>
    private static void TrackConsumeEvent(ConsumePurchaseResult purchaseResult, Purchase purchase)
    {
        var analyticsParameters = new Dictionary<string, object>
        {
            { "attributes:iap_sku", purchaseResult.skuId },
        };

        var skuTemplate = GameConfigHandler.Instance.Data.GetInAppPurchaseSkuDatabaseById(purchaseResult.skuId);
        SkuDetails skuDetails = null;
        if (skuTemplate != null)
        {
            analyticsParameters["attributes:iap_usd_cents"] = skuTemplate.nominalUsdCentsValue.ToString();
            if (Prices.TryGetValue(skuTemplate.id, out skuDetails))
            {
                analyticsParameters["attributes:iap_local_paid"] = skuDetails.GetPriceValue();
                analyticsParameters["attributes:iap_local_currency"] = skuDetails.CurrencyCode;
            }
        }
        else
        {
            Logger.ErrorCh("iap", 19, "OnConsume sku not found", purchaseResult.skuId);
        }
        if (!string.IsNullOrEmpty(purchaseResult.inAppPurchaseChestId))
        {
            analyticsParameters["attributes:iap_crate_id"] = purchaseResult.inAppPurchaseChestId;
        }
        if (!string.IsNullOrEmpty(purchaseResult.transactionId))
        {
            analyticsParameters["attributes:iap_order_id"] = purchaseResult.transactionId;
        }
        PangolinAnalytics.AddClientParameters(analyticsParameters);
        PangolinAnalytics.AddApplicationParameters(analyticsParameters);
        if (Application.platform == RuntimePlatform.Android
            && purchase != null
            && !string.IsNullOrEmpty(purchase.Token))
        {
            analyticsParameters["attributes:iap_purchase_token"] = purchase.Token;
        }
        Analytics.TrackEvent("iap.success", analyticsParameters);

        if (App.Instance.Profile.Stats.Get(StatType.IAPCount, StatScopeType.Global) == 1)
        {
            AppsFlyerUtils.TrackFirstPayment(purchase.Sku);
        }

        var appsFlyerParams = new Dictionary<string, string>{
                { "af_quantity", "1"},
        };
        if (skuDetails != null)
        {
            appsFlyerParams.Add("af_currency", skuDetails.CurrencyCode);
            appsFlyerParams.Add("af_revenue", skuDetails.GetPriceValue());
        }
        else if (skuTemplate != null)
        {
            appsFlyerParams.Add("af_currency", "USD");
            appsFlyerParams.Add("af_revenue", (skuTemplate.nominalUsdCentsValue / 100f).ToString("F2"));
        }
        AppsFlyerUtils.TrackPayment(appsFlyerParams);
    }

    /// <summary>
    /// Store consume results are only logged; rewards were already handled by the server response
    /// in Consume_Sequence.
    /// </summary>
    private static void OnConsumeSucceededEvent(Purchase purchase)
    {
        Logger.LogCh("iap", "Got OnConsumeSucceededEvent ", JsonWriter.Serialize(purchase));
    }

    private static void OnConsumeFailedEvent(string errorMessage)
    {
        Logger.WarnCh("iap", "Got OnConsumeFailedEvent ", errorMessage);
    }

    /// <summary>
    /// Releases the lock taken by RestorePurchases.
    /// </summary>
    private static void OnRestoreFailedEvent(string errorMessage)
    {
        HideTransition();
        Logger.ErrorCh("iap", 16, "Got OnRestoreFailedEvent ", errorMessage);
    }

    /// <summary>
    /// Restored purchases reach Consume through the inventory query that starts here.
    /// </summary>
    private static void OnRestoreSucceededEvent()
    {
        QueryInventory();
        HideTransition();
        Logger.LogCh("iap", "Got OnRestoreSucceededEvent");
    }

    private static void OnTransactionRestoredEvent(string payload)
    {
        Logger.LogCh("iap", "Got OnTransactionRestoredEvent ", payload);
    }

    /// <summary>
    /// Releasing any held lock first keeps only one lock alive.
    /// </summary>
    private static void ShowTransition()
    {
        HideTransition();
        transitionLock = App.Instance.RootUI.ShowRandomTransition();
    }

    private static void HideTransition()
    {
        if (transitionLock != null)
        {
            transitionLock.Release();
            transitionLock = null;
        }
    }

    /// <summary>
    /// The lock stays held until the restore succeeded or failed event arrives.
    /// </summary>
    public static void RestorePurchases()
    {
        ShowTransition();
        OpenIAB.restoreTransactions();
    }
}

/// <summary>
/// Store-specific lookups used by PangolinIAP; a null or empty platform SKU marks a config SKU that
/// is not sold on this platform.
/// </summary>
public interface IIapPlatform
{
    string GetPlatformSku(InAppPurchaseSkuTemplate sku);
    string GetStoreId();
    com.torvinex.pangolin.model.StoreType GetStoreType();
    string GetStorePublicKey();
}
