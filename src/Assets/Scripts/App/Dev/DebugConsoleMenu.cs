/*
 * Registers developer console menu entries that flip saved device switches, change the console
 * zoom, switch language, and edit purchase records, shop cooldowns, bundle stats and fake purchase
 * events on the current player profile. Initialize calls RegisterMenus, and every entry reaches
 * the console through Register, which passes a slash-separated path and a callback to
 * JBConsole.AddMenu. Most actions work on App.Instance.Profile. Several handlers edit profile data
 * by a round trip: fill a new UserProfileTO, change one field, then load it back. A static
 * constructor can start a coroutine that logs the count of open file descriptors every ten
 * seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;
using Fabric;
using com.torvinex.network.proto;
using com.torvinex.pangolin;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using com.torvinex.rpc;
using Logger = SpaceApe.Logger.Logger;
using Random = System.Random;
using System.Diagnostics;

public class DebugConsoleMenu
{
    /// <summary>
    /// Logger channel used for most of this class's console output.
    /// </summary>
    public static string LogCh = "DebugConsole";
    public static string VideoCh = "VideoAds";
    public static string OnboardingCh = "Onboarding";

    /// <summary>
    /// Runs once, before the type is first used; when the device setting is on it starts the
    /// descriptor watcher, which needs App.Instance to exist at that moment.
    /// </summary>
    static DebugConsoleMenu()
    {
        if (DeviceSettings.WatchOpenFileDescriptors)
        {
            StartWatchOpenFileDescriptors();
        }
    }

    public void Initialize()
    {
        RegisterMenus();
    }

    /// <summary>
    /// Adds one console entry; the name is a slash-separated path such as switch/&lt;key&gt;/on or
    /// test/iap/Records/Print.
    /// </summary>
    private void Register(string name, Action callback, params KeyCode[] keysCombo)
    {
        JBConsole.AddMenu(name, callback);
    }

    /// <summary>
    /// The hidden-in-production group is registered before the production group, in that order.
    /// </summary>
    private void RegisterMenus()
    {
        RegisterMenusHiddenInProd();
        RegisterMenusAvailableInProd();
    }

    private void RegisterMenusHiddenInProd()
    {
    }
  
    /// <summary>
    /// Enables only liveEvent in the config database and gives it a schedule built from startTime
    /// and periodLength. Dialogs are closed first and the main menu is reopened afterwards when no
    /// game is starting or active.
    /// </summary>
    private static void SetupTestEvent(EventTemplate liveEvent, long startTime, long periodLength, bool clearExisting, bool applyOffset)
    {
        //If we're in the main menu close the dialogs and re-open after setting up the events
        //Otherwise it will be cleared by GotoMainMenu
        var needToOpenMainMenu = !App.Instance.IsStartingGame && !App.Instance.IsGameActive;
        if (needToOpenMainMenu)
        {
            App.Instance.RootUI.Dialogs.CloseAllDialogs();
        }

        PlayerEvents events = App.Instance.Profile.Events;

        // Removes stored progress entries whose ActiveEvent is this event by exporting the events
        // to a transfer object, filtering its array and importing it back; entries for other
        // events are kept.
        if (clearExisting)
        {
            UserProfileTO to = new UserProfileTO(); events.PopulateToTO(to);

            to.Events = Array.FindAll(to.Events, e => e.ActiveEvent != liveEvent.id);

            events.PopulateFromTO(to);
        }

        // Every event in the database is touched: the one matching liveEvent.id is enabled and all
        // the others are switched off.
        foreach (var e in GameConfigHandler.Instance.Data.EventDatabase)
        {
            e.Enabled = e.id == liveEvent.id;
            if (e.Enabled)
            {
                e.MustGoOnlineToStart = false;
                // With startTime 1,000,000, periodLength 100,000 and no offset this gives show
                // 900,000, start 1,000,000, end 1,100,000 and hide 1,200,000; with applyOffset and
                // an offset of 20,000, start becomes 980,000 and end and hide move back with it,
                // while show stays at 900,000.
                e.StartDateMsecs = startTime - (applyOffset ? e.GetEventStartOffset() : 0);
                e.ShowDateMsecs = startTime - periodLength;
                e.EndDateMsecs = e.StartDateMsecs + periodLength;
                e.HideDateMsecs = e.EndDateMsecs + periodLength;

                Logger.InfoCh(LogCh, "Setup test event ", e.id,
                    "show@", DateUtils.UnixMsToDateTime(e.ShowDateMsecs),
                    "start@", DateUtils.UnixMsToDateTime(e.StartDateMsecs),
                    "end@", DateUtils.UnixMsToDateTime(e.EndDateMsecs),
                    "hide@", DateUtils.UnixMsToDateTime(e.HideDateMsecs));
            }
        }

        // Re-evaluates the player's events against the new dates before the menu is reopened.
        events.CheckEvents();

        if (needToOpenMainMenu)
        {
            App.Instance.GotoMainMenu();
        }
    }

    private void RegisterMenusAvailableInProd()
    {
        // The DEV_LOGIN preference is written before the console is hidden and the app restarts,
        // so it is already saved when the restart begins.
        Register("account/Logout", () =>
        {
            PlayerPrefs.SetInt("DEV_LOGIN", 1);
            JBConsole.instance.Visible = false;
            App.Instance.Restart();
        });

        // Each listed setting gets an on entry and an off entry under switch/<Key>/. The value is
        // written through the setting's Value property, and the log notes that a restart may be
        // needed.
        var switches = new[]
            {
                DeviceSettings.KinesisFirehoseEnabled,
                DeviceSettings.AppsFlyerEnabled,
                DeviceSettings.IAP_ErrorBeforeServerConsumes,
                DeviceSettings.SimulateAskToBuyInSandbox,
                DeviceSettings.IAP_ConsumePurchaseRetryOnce,
                DeviceSettings.IAP_ConsumePurchaseAlwaysRetry,
            };

        foreach (DeviceSettings.PlayerPrefsBool prop in switches)
        {
            // Per-iteration copy, so each pair of closures keeps its own setting.
            var capturedProp = prop;
            Register("switch/" + capturedProp.Key + "/on", () =>
            {
                capturedProp.Value = true;
                Logger.InfoCh("switch", capturedProp.Key, "=", capturedProp.Value, "(might have to restart for it to take effect)");
            });
            Register("switch/" + capturedProp.Key + "/off", () =>
            {
                capturedProp.Value = false;
                Logger.InfoCh("switch", capturedProp.Key, "=", capturedProp.Value, "(might have to restart for it to take effect)");
            });
        }

        Register("console/zoom++", () =>
        {
            // Each step changes BaseDPI by 10 and saves the new value under console_dpi.
            JBConsole.instance.BaseDPI += 10;
            PlayerPrefs.SetInt("console_dpi", JBConsole.instance.BaseDPI);
        });

        Register("console/zoom--", () =>
        {
            JBConsole.instance.BaseDPI -= 10;
            PlayerPrefs.SetInt("console_dpi", JBConsole.instance.BaseDPI);
        });

        // One entry per configured language. Choosing the current language does nothing; otherwise
        // the language is changed and the analytics user properties are tracked again.
        foreach (var langConfig in LangConfigHandler.Instance.Data.languages)
        {
            var lang = langConfig;
            Register("lang/" + lang.id, () =>
            {
                if (DeviceSettings.Language != lang.id)
                {
                    DeviceSettings.SetLanguage(lang.id);

                    PangolinAnalytics.TrackUserProperties();

                    Logger.Log(string.Format("Language set to {0}.", DeviceSettings.Language));
                }
            });
        }

        Register("dev/net/Diag UI", NetworkDiagnostics.ToggleUI);

        // Prints one line per stored purchase day: UnixDay is turned into milliseconds and then
        // into a date, shown with the purchase count and the USD cents spent.
        Register("test/iap/Records/Print", () =>
        {
            PlayerProfile p = App.Instance.Profile;
            UserProfileTO to = new UserProfileTO(); p.Stats.PopulateToTO(to);

            foreach (PurchaseDayStat pds in to.PurchaseDayStats)
            {
                var day = DateUtils.UnixMsToDateTime(DateUtils.DaysToMillis(pds.UnixDay)).ToShortDateString();
                Logger.InfoCh(LogCh, day, "number of purchases:", pds.PurchasesCount, "total USD cents spent:", pds.UsdCentsSpent);
            }
        });

        Register("test/iap/Records/Clear", () =>
        {
            PlayerProfile p = App.Instance.Profile;
            UserProfileTO to = new UserProfileTO(); p.Stats.PopulateToTO(to);

            // Replaces the records with an empty array, not null, and writes it back through the
            // same round trip.
            to.PurchaseDayStats = new PurchaseDayStat[0];

            p.Stats.PopulateFromTO(to);
        });

        // today comes from server time as a Unix day number and is fixed when the menus are
        // registered, so the Add entries keep the dates from registration time.
        var today = DateUtils.DateTimeToUnixDays(ServerTime.Instance.GetCurrentTime());

        // The distinct nominal SKU prices in cents, sorted ascending; SKUs priced 499, 999 and 499
        // give [499, 999].
        var pricePoints = GameConfigHandler
            .Instance
            .Data
            .InAppPurchaseSkuDatabase
            .Select(s => s.nominalUsdCentsValue)
            .Distinct()
            .ToArray();

        Array.Sort(pricePoints);

        // Builds 16 days, from today-15 up to today, each with one Add entry per price point.
        for (int i = 15; i >= 0; i--)
        {
            var day = today - i;
            var date = DateUtils.UnixMsToDateTime(DateUtils.DaysToMillis(day));
            var dateString = date.ToString("yy-MMM-dd ddd");

            for (var j = 0; j < pricePoints.Length; j++)
            {
                var pricePoint = pricePoints[j];
                // day and pricePoint are declared inside the loops, so each closure keeps its own
                // date and price; 499 cents is labelled 4.99 in the current culture's currency
                // format.
                Register("test/iap/Records/Add/" + dateString + "/" + (pricePoint / 100.0).ToString("C"), () =>
                {
                    PlayerProfile p = App.Instance.Profile;
                    p.Stats
                     .AddToPurchaseDayStat(pricePoint, day);
                }
                );

            }
        }

        // Moves the shop cooldown start to DateTime.MinValue, stored in its ToBinary long form,
        // loads it back, then marks the profile dirty.
        Register("test/iap/Reset Shop Cooldown", () =>
        {
            PlayerProfile p = App.Instance.Profile;

            PlayerShop s = p.Shop;

            UserProfileTO to = new UserProfileTO();
            s.PopulateToTO(to);
            to.ShopCooldownStart = DateTime.MinValue.ToBinary();
            s.PopulateFromTO(to);

            p.MarkDirty();
        });

        // Two-step confirmation: only the Yes path consumes all purchases without rewards, and
        // both Yes and No return the console menu to its root.
        Register("test/iap/Consume All/Without rewards/Really?/Yes", () =>
        {
            PangolinIAP.ConsumeEverythingWithoutAnyReward();
            JBConsole.instance.Menu.PopToRoot();
        });
        Register("test/iap/Consume All/Without rewards/Really?/No", () =>
        {
            JBConsole.instance.Menu.PopToRoot();
        });

        Register("test/bundles/print spend", () =>
        {
            // Reads the global-scope totals for spend, count and mean, and logs them on the
            // PlayerShop channel.
            var spend = App.Instance.ProfileUtil.Profile.Stats.Get(StatType.IAPSpend, StatScopeType.Global);
            var count = App.Instance.ProfileUtil.Profile.Stats.Get(StatType.IAPCount, StatScopeType.Global);
            var mean = App.Instance.ProfileUtil.Profile.Stats.Get(StatType.MeanIAPSpend, StatScopeType.Global);

            Logger.LogCh("PlayerShop", "IAP spend stats:");
            Logger.LogCh("PlayerShop", "IAPSpend", spend);
            Logger.LogCh("PlayerShop", "IAPCount", count);
            Logger.LogCh("PlayerShop", "IAPMean", mean);
        });

        // A fake consumed entry exists only for shop items that have chests and a positive
        // Duration, and only for chests whose chest and sku references are set. The name uses the
        // item Id and the chest index, so an item with two valid chests gets .0 and .1.
        foreach (ShopItemTemplate sit in GameConfigHandler.Instance.Data.ShopItems)
        {
            var chests = sit.IapChest;
            if (chests != null && sit.Duration > 0)
            {
                for (var y = 0; y < chests.Length; y++)
                {
                    var chest = chests[y];
                    // The id strings are copied to locals before the closure, so the fired event
                    // carries this chest's ids.
                    string iapChestSku = chest.sku_id;
                    string iapChestChest = chest.chest_id;
                    if (chest.chest != null && chest.sku != null)
                    {
                        Register("test/iap/fake events/" + sit.Id + "." + y + "/consumed", () =>
                        {
                            App.Instance.Profile.EventBus.Fire(new PurchaseConsumedEvent
                            {
                                chestId = iapChestChest,
                                skuId = iapChestSku
                            });
                        });
                    }
                }
            }
        }

        Register("test/bundles/print count", () =>
        {
            Logger.LogCh("PlayerShop", "IAP count stats:");

            // Walks every StatType whose integer value lies between IapBundle1Count and
            // IapBundle5Count inclusive, then the stack sizes from 1 to 10; any other member
            // numbered inside a range is included too.
            for (int i = (int)StatType.IapBundle1Count; i <= (int)StatType.IapBundle5Count; i++)
            {
                var count = App.Instance.ProfileUtil.Profile.Stats.Get((StatType)i, StatScopeType.Global);

                // The G format prints the enum member's name, or the number if no member has that
                // value.
                Logger.LogCh("PlayerShop", ((StatType)i).ToString("G"), count);
            }

            for (int i = (int)StatType.IapBundle1StackSize; i <= (int)StatType.IapBundle10StackSize; i++)
            {
                var count = App.Instance.ProfileUtil.Profile.Stats.Get((StatType)i, StatScopeType.Global);

                Logger.LogCh("PlayerShop", ((StatType)i).ToString("G"), count);
            }
        });

        // Passing null clears the override; the 5 and 60 entries set it in seconds, as their log
        // text states.
        Register("test/bundles/cooldown/no override", () =>
        {
            App.Instance.ProfileUtil.Profile.Shop.SetCooldownOverride(null);

            Logger.LogCh("PlayerShop", "Cleared shop cooldown override.");
        });

        Register("test/bundles/cooldown/5 seconds", () =>
        {
            App.Instance.ProfileUtil.Profile.Shop.SetCooldownOverride(5);

            Logger.LogCh("PlayerShop", "Set shop cooldown override to 5 seconds.");
        });

        Register("test/bundles/cooldown/60 seconds", () =>
        {
            App.Instance.ProfileUtil.Profile.Shop.SetCooldownOverride(60);

            Logger.LogCh("PlayerShop", "Set shop cooldown override to 60 seconds.");
        });

        Register("test/bundles/stats/wipe spend/yes", () =>
        {
            // Zeroes all three global spend stats together, so the mean stays consistent with
            // spend and count.
            App.Instance.ProfileUtil.Profile.Stats.Set(StatType.IAPSpend, 0);
            App.Instance.ProfileUtil.Profile.Stats.Set(StatType.IAPCount, 0);
            App.Instance.ProfileUtil.Profile.Stats.Set(StatType.MeanIAPSpend, 0);

            Logger.LogCh("PlayerShop", "IAP spend, count and mean purchase stats reset to zero");
        });

        Register("test/bundles/stats/wipe count/yes", () =>
        {
            // Uses the same two enum ranges as the print count entry, setting each stat to zero.
            for (int i = (int)StatType.IapBundle1Count; i <= (int)StatType.IapBundle5Count; i++)
            {
                App.Instance.ProfileUtil.Profile.Stats.Set((StatType)i, 0);
            }

            for (int i = (int)StatType.IapBundle1StackSize; i <= (int)StatType.IapBundle10StackSize; i++)
            {
                App.Instance.ProfileUtil.Profile.Stats.Set((StatType)i, 0);
            }

            Logger.LogCh("PlayerShop", "IapBundle 1-15 purchase stats reset to zero");
        });

        // Each entry passes a conversion-data test routine straight to the console as its
        // callback.
        Register("appsflyer/conversiondata/clear", AppsFlyerTesting.ClearAppsFlyerFirstInstallConversionData);
        Register("appsflyer/conversiondata/test_organic", AppsFlyerTesting.TestOrganicConversionData);
        Register("appsflyer/conversiondata/test_deeplink", AppsFlyerTesting.TestDeepLinkConversionData);
        Register("appsflyer/conversiondata/test_broken_json", AppsFlyerTesting.TestBrokenJsonConversionData);
        Register("appsflyer/conversiondata/test_non_organic_ios", AppsFlyerTesting.TestNonOrganicConversionDataIOS);
    }

    /// <summary>
    /// Logs the size of the queued request list and each of its entries, then does the same for the
    /// requests awaiting responses.
    /// </summary>
    static void PrintNetworkRequests()
    {
        Logger.InfoCh(LogCh, App.Instance.Network.NetworkRequests.Count, "queued network requests:");
        foreach (var req in App.Instance.Network.NetworkRequests)
        {
            Logger.InfoCh(LogCh, req);
        }

        Logger.InfoCh(LogCh, App.Instance.Network.AwaitingResponses.Count, "network requests awaiting responses:");
        foreach (var req in App.Instance.Network.AwaitingResponses)
        {
            Logger.InfoCh(LogCh, req);
        }
    }

    /// <summary>
    /// Finds the music object by the scene path Audio/MUSIC and sets its group pitch; if that
    /// object is absent, GameObject.Find returns null and the GetComponent call throws.
    /// </summary>
    private static void SetMusicSpeed(float speed)
    {
        GameObject musicGo = GameObject.Find("Audio/MUSIC");
        GroupComponent group = musicGo.GetComponent<GroupComponent>();
        group.SetPitch(speed);
    }

    /// <summary>
    /// Counts the entries under /proc/&lt;pid&gt;/fd, one per open descriptor on Linux-style
    /// systems such as Android; where that directory does not exist, Directory.GetFiles throws.
    /// </summary>
    public static int CountOpenFileDescriptors()
    {
        string pid = System.Diagnostics.Process.GetCurrentProcess().Id.ToString();
        return Directory.GetFiles("/proc/" + pid + "/fd").Length;
    }

    static System.Collections.IEnumerator watchOpenFileDescriptorsInstance;

    static void StartWatchOpenFileDescriptors()
    {
        // The coroutine runs on App.Instance, so it lasts as long as that object keeps running
        // coroutines.
        App.Instance.StartCoroutine(watchOpenFileDescriptorsInstance = WatchOpenFileDescriptors_Coroutine());
    }

    static IEnumerator WatchOpenFileDescriptors_Coroutine()
    {
        // Loops for the life of the coroutine. WaitForSecondsRealtime uses unscaled time, so the
        // 10-second interval holds even when the time scale is zero.
        while (true)
        {
            Logger.InfoCh("lsof", "Number of open descriptors", CountOpenFileDescriptors());
            yield return new WaitForSecondsRealtime(10f);
        }
    }
}
