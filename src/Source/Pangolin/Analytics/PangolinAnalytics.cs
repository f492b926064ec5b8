/*
 * Builds and sends named analytics events for sessions, app views, crashes, ads, user properties,
 * store bundles, rewards, races, in-game purchases, missions, tutorials, config changes, music
 * sync, deep links and music interruptions. Each public Track method creates a fresh string-keyed
 * dictionary and fills its event-specific "attributes:" entries. It then calls the shared
 * Add...Parameters helpers, which stamp application, client, attribution, A/B testing, race or
 * vehicle context into that same dictionary, and hands it to Analytics.TrackEvent. Keys are
 * namespaced by prefix (application:, client:, attribution:, attributes:, root:), and the helpers
 * write through the indexer, so a repeated key keeps the last value written. TrackSessionStart
 * also records the UTC start time in the shared static SessionStartTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using CrashLogging;
using OnePF;
using UnityEngine;

/// <summary>
/// Analytics.
/// </summary>
public class PangolinAnalytics
{
    // Standard events ================================================================================================

    /// <summary>
    /// Function that returns current session id.
    /// </summary>
    /// <returns>session id.</returns>
    public static Guid GetSessionId()
    {
        // Reads the id from the Analytics singleton on every call, so the result is whatever
        // session that instance holds at that moment.
        return Analytics.GetInstance().SessionId;
    }
    
    /// <summary>
    /// Left at default(DateTime) until TrackSessionStart runs, and then overwritten on each later
    /// session start; being static, it is one value shared by every caller.
    /// </summary>
    static public DateTime SessionStartTime;
    /// <summary>
    /// Reports login to the logger manager with the profile's GetServerOrLocalClide value and a
    /// fixed version string.
    /// </summary>
    protected virtual void DoOnLoggedIn()
    {
        PlayerProfile profile = App.Instance.Profile;
        AnalyticsLoggerManager.instance.OnLoggedIn(profile.GetServerOrLocalClide(), "1.20.1.4082");
    }

    #region Common parameters

    /// <summary>
    /// Overwrites any existing attribution keys with the SDK's current id and a fixed provider
    /// name.
    /// </summary>
    public static void AddAttributionParameters(Dictionary<string, object> parameters)
    {
        parameters["attribution:id"] = AppsFlyer.getAppsFlyerId();
        parameters["attribution:provider"] = "AppsFlyer";
    }

    public static string GetAppId()
    {
        var appId = "YOUR_APP_ID";
        return appId;
    }

    /// <summary>
    /// GameConfigHandler.Instance is dereferenced without a check, so config must be loaded before
    /// any event that uses this helper; the other values come from the Unity Application class or
    /// are fixed strings.
    /// </summary>
    public static void AddApplicationParameters(Dictionary<string, object> parameters)
    {
        parameters["application:app_id"] = GetAppId();
        parameters["application:app_version"] = "1.20.1.4082";
        parameters["application:config_version"] = GameConfigHandler.Instance.Version;
        parameters["application:unity_version"] = Application.unityVersion;
        parameters["application:package_name"] = Application.bundleIdentifier;
        parameters["application:title"] = "Fastlane: Road to Revenge";
    }

    /// <summary>
    /// Null-guarded at two levels: with no App instance nothing is added, and with no profile the
    /// two player ids are skipped but the connection key is still written.
    /// </summary>
    public static void AddClientParameters(Dictionary<string, object> parameters)
    {
        if (App.Instance != null)
        {
            var profile = App.Instance.Profile;
            if (profile != null)
            {
                parameters["client:player_id"] = profile.ServerClide;
                parameters["client:player_local_id"] = profile.LocalClide;
            }
            // The state name is lowercased, so a state named Connected is sent as "connected";
            // when Network is null, a fixed marker is sent with its casing unchanged.
            parameters["client:connection"] = App.Instance.Network != null ? App.Instance.Network.State.ToString().ToLower() : "NetworkNotInitialised";
        }

    }

    /// <summary>
    /// Extracts A/B test assignments from the config version string: everything after the first '+'
    /// is a ';'-separated list of name=variant pairs. For example "12+hud=b;;shop=a=x" yields one
    /// entry {name: hud, variant: b}, because the empty segment is filtered out and "shop=a=x"
    /// splits into three parts and is dropped.
    /// </summary>
    public static void AddTestingParameters(Dictionary<string, object> parameters)
    {
        var version = GameConfigHandler.Instance.Data.GetVersion();
        var index = version.IndexOf('+');
        // With no '+', or with '+' as the last character (e.g. "12+"), the root:testing key is not
        // written at all, rather than being set to an empty array.
        if (index != -1 && (index + 1) != version.Length)
        {
            var raws = version.Substring(index + 1)
                    .Split(';')
                    .Where(variantPart => variantPart.Length > 0)
                    .Select(variantPart => variantPart.Split('='))
                    .Where(variantSplitArray => variantSplitArray.Length == 2)
                    .Select(
                        variantSplitArray =>
                            new Dictionary<string, object>
                            {
                                {"name", variantSplitArray[0]},
                                {"variant", variantSplitArray[1]}
                            }
                    );
            // ToArray runs the lazy query once and stores an array of dictionaries; it can be
            // empty, e.g. "12+;" produces a zero-length array.
            parameters["root:testing"] = raws.ToArray();
        }
    }

    /// <summary>
    /// Records the current vehicle's weapon and armor upgrade levels from the garage, plus
    /// profile-wide pickup levels, each as a string. App.Instance, its Profile and the garage's
    /// current vehicle are used without null checks, unlike in AddClientParameters.
    /// </summary>
    public static void AddVehicleParameters(Dictionary<string, object> parameters)
    {
        var profile = App.Instance.Profile;
        var currentVehicle = profile.Garage.CurrentVehicle;
        var vehicleTemplate = GameConfigHandler.Instance.Data.GetPlayerVehicleDatabaseById(currentVehicle.Template);

        parameters["attributes:vehicle_id"] = vehicleTemplate.id;
        parameters["attributes:main_weapon_1_level"] = profile.Garage.GetUpgradeLevel(currentVehicle, UpgradeType.MainWeapon1).ToString();
        parameters["attributes:main_weapon_2_level"] = profile.Garage.GetUpgradeLevel(currentVehicle, UpgradeType.MainWeapon2).ToString();
        parameters["attributes:side_weapon_1_level"] = profile.Garage.GetUpgradeLevel(currentVehicle, UpgradeType.SideWeapon1).ToString();
        parameters["attributes:side_weapon_2_level"] = profile.Garage.GetUpgradeLevel(currentVehicle, UpgradeType.SideWeapon2).ToString();
        parameters["attributes:side_weapon_3_level"] = profile.Garage.GetUpgradeLevel(currentVehicle, UpgradeType.SideWeapon3).ToString();
        parameters["attributes:armor_level"] = profile.Garage.GetUpgradeLevel(currentVehicle, UpgradeType.Armor).ToString();
        // These five levels are read from the profile rather than from the current vehicle, so
        // they do not change when the player switches vehicles.
        parameters["attributes:nitro_level"] = profile.GetUpgradeLevel(UpgradeType.Pickup1).ToString();
        parameters["attributes:magnet_level"] = profile.GetUpgradeLevel(UpgradeType.Pickup2).ToString();
        parameters["attributes:repair_level"] = profile.GetUpgradeLevel(UpgradeType.Pickup3).ToString();
        parameters["attributes:score_multiplier_level"] = profile.GetUpgradeLevel(UpgradeType.Pickup4).ToString();
        parameters["attributes:double_fire_level"] = profile.GetUpgradeLevel(UpgradeType.Pickup5).ToString();

        // The first three transformation templates are indexed directly, so that database needs at
        // least three entries. Find returns the default value when the player owns no vehicle with
        // that template, and that value is passed to GetUpgradeLevel unchanged.
        var talon = profile.Garage.Vehicles.Find(s => s.Template == GameConfigHandler.Instance.Data.TransformationVehicleDatabase[0].id);
        parameters["attributes:talon_level"] = profile.Garage.GetUpgradeLevel(talon, UpgradeType.Buff).ToString();
        var vulcan = profile.Garage.Vehicles.Find(s => s.Template == GameConfigHandler.Instance.Data.TransformationVehicleDatabase[1].id);
        parameters["attributes:vulcan_level"] = profile.Garage.GetUpgradeLevel(vulcan, UpgradeType.Buff).ToString();
        var tempest = profile.Garage.Vehicles.Find(s => s.Template == GameConfigHandler.Instance.Data.TransformationVehicleDatabase[2].id);
        parameters["attributes:tempest_level"] = profile.Garage.GetUpgradeLevel(tempest, UpgradeType.Buff).ToString();
    }

    /// <summary>
    /// Snapshots one race from the session: race id, player name, level and league, time, the score
    /// broken into distance, kill and bonus parts, race-scoped pickup and kill counts, boss result,
    /// last obstacle, continues and premium spent.
    /// </summary>
    public static void AddCommonRaceParameters(GameSessionModel gameSession, Dictionary<string, object> parameters)
    {
        var leagueRoomEntryTemplate = GameConfigHandler.Instance.GetLeagueRoomEntry(gameSession.Player);
        // The multiplier key is added only when a league room entry exists for the player, and it
        // is stored as its raw value rather than a string.
        if (leagueRoomEntryTemplate != null)
        {
            parameters["attributes:race_league_multiplier"] = leagueRoomEntryTemplate.multiplier;
        }

        parameters["attributes:race_id"] = gameSession.RaceID.ToString();
        parameters["attributes:player_name"] = gameSession.Player.Name;
        parameters["attributes:player_level"] = gameSession.Player.Resources.Get(ResourceType.Level).ToString();
        parameters["attributes:race_league"] = gameSession.Player.LeagueTier.ToString();
        parameters["attributes:race_position_start"] = gameSession.Player.LeaguePosition.ToString();
        parameters["attributes:race_time"] = gameSession.DriveTime.ToString();
        parameters["attributes:race_total_score"] = gameSession.ScoreTracking.TotalScore.ToString();
        parameters["attributes:race_distance_score"] = gameSession.ScoreTracking.DistanceScore.ToString();
        parameters["attributes:race_kill_score"] = gameSession.ScoreTracking.KillScore.ToString();
        parameters["attributes:race_bonus_score"] = gameSession.ScoreTracking.BonusScore.ToString();
        parameters["attributes:race_pickup_transformations"] = gameSession.Player.Stats.Get(StatType.PickupTransformation, StatScopeType.Race).ToString();
        parameters["attributes:race_pickup_speed_boost"] = gameSession.Player.Stats.Get(StatType.PickupSpeedBoost, StatScopeType.Race).ToString();
        parameters["attributes:race_pickup_score_multiplier"] = gameSession.Player.Stats.Get(StatType.PickupScoreMultiplier, StatScopeType.Race).ToString();
        parameters["attributes:vehicles_destroyed"] = gameSession.Player.Stats.Get(StatType.VehiclesDestroyed, StatScopeType.Race).ToString();
        parameters["attributes:rivals_destroyed"] = gameSession.Player.Stats.Get(StatType.RivalsKilled, StatScopeType.Race).ToString();
        parameters["attributes:race_league_boss_defeated"] = gameSession.LeaguePromotionBossDefeated.ToString();
        parameters["attributes:race_last_obstacle"] = gameSession.LastObstacleSpawned.ToString();
        parameters["attributes:race_last_obstacle_time"] = gameSession.LastObstacleSpawnTime.ToString();
        parameters["attributes:race_continues_used"] = gameSession.ContinueCount.ToString();
        parameters["attributes:race_premium_spent"] = gameSession.PremiumSpent.ToString();
    }

    #endregion

    #region App funnels

    /// <summary>
    /// Function that tracks session start metric.
    /// </summary>
    public static void TrackSessionStart()
    {
        // The start event carries all four context groups: application, client, attribution and
        // testing.
        const string eventName = "session.start";
        var parameters = new Dictionary<string, object>();
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        AddAttributionParameters(parameters);
        AddTestingParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);
        // Set after TrackEvent returns, so the event is sent before the timestamp changes; before
        // the first start, the field still holds its default.
        SessionStartTime = DateTime.UtcNow;
    }

    public static void TrackSessionEnd()
    {
        const string eventName = "session.end";
        var parameters = new Dictionary<string, object>();
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        AddAttributionParameters(parameters);
        AddTestingParameters(parameters);
        // Adds whatever Analytics.AddSessionEndParameters supplies on top of the same four context
        // groups that session.start sends.
        Analytics.AddSessionEndParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);
    }

    /// <summary>
    /// Carries only the page name plus application and client context; no testing or attribution
    /// data.
    /// </summary>
    public static void TrackAppView(string appFunnelPage)
    {
        const string eventName = "app.view";
        var parameters = new Dictionary<string, object>();
        parameters["attributes:app_funnel_page"] = appFunnelPage;
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);
    }

    /// <summary>
    /// Attaches no crash details, only application and client context.
    /// </summary>
    public static void TrackAppCrash()
    {
        const string eventName = "app.crash";
        var parameters = new Dictionary<string, object>();
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);
    }

    #endregion

    #region Ad

    /// <summary>
    /// Offer, start and complete differ only in event name; all three delegate to TrackAd.
    /// </summary>
    public static void TrackAdOffer(AdsType type, long timeRemaining, string reward)
    {
        const string eventName = "ad.offer";
        TrackAd(eventName, type, timeRemaining, reward);
    }

    public static void TrackAdStart(AdsType type, long timeRemaining, string reward)
    {
        const string eventName = "ad.start";
        TrackAd(eventName, type, timeRemaining, reward);
    }

    public static void TrackAdComplete(AdsType type, long timeRemaining, string reward)
    {
        const string eventName = "ad.complete";
        TrackAd(eventName, type, timeRemaining, reward);
    }

    private static void TrackAd(string eventName, AdsType type, long timeRemaining, string reward)
    {
        var parameters = new Dictionary<string, object>();
        // The format is stored as the AdsType value itself, while time remaining is converted to a
        // string.
        parameters["attributes:ad_format"] = type;
        parameters["attributes:ad_time_remaining"] = timeRemaining.ToString();
        parameters["attributes:ad_reward"] = reward;
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);
    }

    #endregion

    #region User properties

    /// <summary>
    /// User properties tracking function.
    /// </summary>
    public static void TrackUserProperties()
    {
        // Reads name and image from App.Instance.Profile without null checks, and the language
        // from DeviceSettings.
        const string eventName = "user.properties";
        var parameters = new Dictionary<string, object>();
        parameters["attributes:player_name"] = App.Instance.Profile.Name;
        parameters["attributes:player_profile_image"] = App.Instance.Profile.ProfileImage;
        parameters["attributes:player_language"] = DeviceSettings.Language;
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);
    }

    #endregion

    #region IAP

    /// <summary>
    /// Only shop items that map to an IAP chest template produce an event; other items return
    /// without sending anything.
    /// </summary>
    public static void TrackShopItemActivated(ShopItemTemplate itemTemplate)
    {
        var iapChestTemplate = App.Instance.Profile.Shop.GetIapChestTemplate(itemTemplate);
        if (iapChestTemplate == null)
        {
            return;
        }

        const string eventName = "bundle.start";
        var skuDetails = PangolinIAP.GetSkuDetails(iapChestTemplate);
        var skuTemplate = GameConfigHandler.Instance.Data.GetInAppPurchaseSkuDatabaseById(iapChestTemplate.sku_id);

        var parameters = new Dictionary<string, object>();
        parameters["attributes:iap_crate_id"] = iapChestTemplate.id;
        // When store SKU details are missing, both local-price keys still get a fixed marker
        // string, so they are always present.
        parameters["attributes:iap_local_currency"] = skuDetails != null ? skuDetails.CurrencyCode : "MissingSkuDetails";
        parameters["attributes:iap_local_paid"] = skuDetails != null ? skuDetails.GetPriceValue() : "MissingSkuDetails";
        parameters["attributes:iap_sku"] = iapChestTemplate.sku_id;
        // The USD-cents value comes from the game config's SKU entry rather than the store, so it
        // does not depend on skuDetails being available.
        parameters["attributes:iap_usd_cents"] = skuTemplate.nominalUsdCentsValue;
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);
    }

    #endregion

    #region Reward

    /// <summary>
    /// The item group is the runtime type name of the reward object, or a fixed marker when reward
    /// is null; the quantity comes from the argument, not from the reward.
    /// </summary>
    public static void TrackReward(Reward reward, string reward_source, string item, long quantity)
    {
        const string eventName = "reward.receive";
        var parameters = new Dictionary<string, object>();
        parameters["attributes:ig_item"] = item;
        parameters["attributes:ig_item_group"] = reward != null ? reward.GetType().Name : "UnknownReward";
        parameters["attributes:ig_item_quantity"] = quantity.ToString();
        parameters["attributes:reward_source"] = reward_source;

        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);
    }

    #endregion

    #region Race events

    /// <summary>
    /// Sends one race.end event with full race and vehicle context, then seven race.collect events:
    /// four resources and three pickup stats. These are sent even when an amount is zero.
    /// </summary>
    public static void TrackRaceEnd(GameSessionModel gameSession)
    {
        const string eventName = "race.end";
        var parameters = new Dictionary<string, object>();
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        AddCommonRaceParameters(gameSession, parameters);
        AddVehicleParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);

        // now also register any resources collected during race
        TrackRaceCollect(gameSession, ResourceType.SoftCurrency1, gameSession.SessionResources.Get(ResourceType.SoftCurrency1));
        // An int resource amount selects the ResourceType overload, so these four events are
        // grouped as "Resource".
        TrackRaceCollect(gameSession, ResourceType.PremiumCurrency, gameSession.SessionResources.Get(ResourceType.PremiumCurrency));
        TrackRaceCollect(gameSession, ResourceType.Xp, gameSession.SessionResources.Get(ResourceType.Xp));
        TrackRaceCollect(gameSession, ResourceType.PickupCurrency1, gameSession.SessionResources.Get(ResourceType.PickupCurrency1));

        // and pickups collected during race
        TrackRaceCollect(gameSession, StatType.PickupTransformation.ToString(), gameSession.Player.Stats.Get(StatType.PickupTransformation, StatScopeType.Race));
        TrackRaceCollect(gameSession, StatType.PickupScoreMultiplier.ToString(), gameSession.Player.Stats.Get(StatType.PickupScoreMultiplier, StatScopeType.Race));
        TrackRaceCollect(gameSession, StatType.PickupSpeedBoost.ToString(), gameSession.Player.Stats.Get(StatType.PickupSpeedBoost, StatScopeType.Race));
    }

    /// <summary>
    /// The string/long overload tags every item as group "Pickup"; the item name is whatever string
    /// the caller passes, such as a StatType name.
    /// </summary>
    public static void TrackRaceCollect(GameSessionModel gameSession, string item, long amount)
    {
        const string eventName = "race.collect";
        var parameters = new Dictionary<string, object>();
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        parameters["attributes:race_id"] = gameSession.RaceID.ToString();
        parameters["attributes:ig_item"] = item;
        parameters["attributes:ig_item_group"] = "Pickup";
        parameters["attributes:ig_item_quantity"] = amount.ToString();
        Analytics.TrackEvent(eventName, parameters);
    }

    /// <summary>
    /// The item name is the enum name of the resource type, and the group is fixed to "Resource".
    /// </summary>
    public static void TrackRaceCollect(GameSessionModel gameSession, ResourceType type, int amount)
    {
        const string eventName = "race.collect";
        var parameters = new Dictionary<string, object>();
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        parameters["attributes:race_id"] = gameSession.RaceID.ToString();
        parameters["attributes:ig_item"] = type.ToString();
        parameters["attributes:ig_item_group"] = "Resource";
        parameters["attributes:ig_item_quantity"] = amount.ToString();
        Analytics.TrackEvent(eventName, parameters);
    }

    /// <summary>
    /// Uses the same common race data as race.end plus Analytics session parameters and the damage
    /// source, but no vehicle parameters.
    /// </summary>
    public static void TrackRaceDeath(GameSessionModel gameSession, string damageSource)
    {
        const string eventName = "race.death";
        var parameters = new Dictionary<string, object>();

        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        Analytics.AddSessionParameters(parameters);
        AddCommonRaceParameters(gameSession, parameters);
        parameters["attributes:race_death"] = damageSource;
        Analytics.TrackEvent(eventName, parameters);
    }

    #endregion

    #region In Game Purchase

    /// <summary>
    /// Spend type and amount are added only when the shop item has a cost; the final send happens
    /// in the dictionary overload.
    /// </summary>
    public static void TrackIGPurchase(ShopItemTemplate item)
    {
        var parameters = new Dictionary<string, object>();
        parameters["attributes:ig_item"] = item.Id;
        parameters["attributes:ig_item_group"] = "ShopItem";
        parameters["attributes:ig_item_quantity"] = "1";
        if (item.Cost != null)
        {
            parameters["attributes:ig_currency_type_spend"] = item.Cost.type.ToString();
            parameters["attributes:ig_currency_quantity_spend"] = item.Cost.amount.ToString();
        }
        TrackIGPurchase(parameters);
    }

    /// <summary>
    /// Encodes an upgrade as pipe-joined strings: id "car7", upgrade Armor, level 3 and category
    /// "Vehicle" give ig_item "car7|Armor|3" and group "Vehicle|Upgrade".
    /// </summary>
    public static void TrackIGPurchase(string id, string category, UpgradeType upgrade, int level, Resource cost = null)
    {
        var parameters = new Dictionary<string, object>();
        parameters["attributes:ig_item"] = string.Format("{0}|{1}|{2}", id, upgrade, level);
        parameters["attributes:ig_item_group"] = string.Format("{0}|Upgrade", category);
        parameters["attributes:ig_item_quantity"] = "1";
        if (cost != null)
        {
            parameters["attributes:ig_currency_type_spend"] = cost.type.ToString();
            parameters["attributes:ig_currency_quantity_spend"] = cost.amount.ToString();
        }
        TrackIGPurchase(parameters);
    }

    /// <summary>
    /// Plain purchase: the item is just the id, and the group gets a "|Purchase" suffix.
    /// </summary>
    public static void TrackIGPurchase(string id, string category, Resource cost = null)
    {
        var parameters = new Dictionary<string, object>();
        parameters["attributes:ig_item"] = string.Format("{0}", id);
        parameters["attributes:ig_item_group"] = string.Format("{0}|Purchase", category);
        parameters["attributes:ig_item_quantity"] = "1";
        if (cost != null)
        {
            parameters["attributes:ig_currency_type_spend"] = cost.type.ToString();
            parameters["attributes:ig_currency_quantity_spend"] = cost.amount.ToString();
        }
        TrackIGPurchase(parameters);
    }

    /// <summary>
    /// Unlock: like the upgrade form but without a level, e.g. "car7|Armor" with group
    /// "Vehicle|Unlock"; the overload is chosen by whether an UpgradeType argument is passed.
    /// </summary>
    public static void TrackIGPurchase(string id, string category, UpgradeType upgrade, Resource cost = null)
    {
        var parameters = new Dictionary<string, object>();
        parameters["attributes:ig_item"] = string.Format("{0}|{1}", id, upgrade);
        parameters["attributes:ig_item_group"] = string.Format("{0}|Unlock", category);
        parameters["attributes:ig_item_quantity"] = "1";
        if (cost != null)
        {
            parameters["attributes:ig_currency_type_spend"] = cost.type.ToString();
            parameters["attributes:ig_currency_quantity_spend"] = cost.amount.ToString();
        }
        TrackIGPurchase(parameters);
    }

    /// <summary>
    /// Final step for every ig.purchase event. It modifies the caller's dictionary in place, adds
    /// context, and records the four currency balances as they stand at the moment of the call.
    /// </summary>
    public static void TrackIGPurchase(Dictionary<string, object> parameters)
    {
        const string eventName = "ig.purchase";
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        parameters["attributes:ig_gem_balance"] = App.Instance.Profile.Resources.Get(ResourceType.PremiumCurrency).ToString();
        parameters["attributes:ig_cash_balance"] = App.Instance.Profile.Resources.Get(ResourceType.SoftCurrency1).ToString();
        parameters["attributes:ig_fuel_balance"] = App.Instance.Profile.Resources.Get(ResourceType.SoftCurrency2).ToString();
        parameters["attributes:ig_xp_balance"] = App.Instance.Profile.Resources.Get(ResourceType.Xp).ToString();
        Analytics.TrackEvent(eventName, parameters);
    }

    /// <summary>
    /// The missing amount is stored as an int rather than a string, and no item-group key is
    /// written; cost is dereferenced, so it must be non-null.
    /// </summary>
    public static void TrackInGameInsufficientPurchase(string itemId, Resource cost, int missingAmount)
    {
        const string eventName = "ig.insufficient";
        var parameters = new Dictionary<string, object>();
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        parameters["attributes:ig_currency_quantity_spend"] = missingAmount;
        parameters["attributes:ig_currency_type_spend"] = cost.type.ToString();
        parameters["attributes:ig_item"] = itemId;
        parameters["attributes:ig_item_quantity"] = "1";
        Analytics.TrackEvent(eventName, parameters);
    }

    #endregion

    #region Mission tracking

    /// <summary>
    /// The live event id is added only when non-empty, and the active mission count falls back to 0
    /// if App, Profile or Missions is unavailable.
    /// </summary>
    public static void TrackMissionStart(string missionId, string liveEventId)
    {
        const string eventName = "mission.start";
        var parameters = new Dictionary<string, object>();

        parameters["attributes:mission_id"] = missionId;
        if (!string.IsNullOrEmpty(liveEventId))
            parameters["attributes:live_event_id"] = liveEventId;
        parameters["attributes:mission_active_num"] = App.Instance != null && App.Instance.Profile != null && App.Instance.Profile.Missions != null ? App.Instance.Profile.Missions.ActiveMissionCount : 0;
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);
    }

    /// <summary>
    /// Same payload as mission.start; only the event name differs.
    /// </summary>
    public static void TrackMissionComplete(string missionId, string liveEventId)
    {
        const string eventName = "mission.complete";
        var parameters = new Dictionary<string, object>();

        parameters["attributes:mission_id"] = missionId;
        if (!string.IsNullOrEmpty(liveEventId))
            parameters["attributes:live_event_id"] = liveEventId;
        parameters["attributes:mission_active_num"] = App.Instance != null && App.Instance.Profile != null && App.Instance.Profile.Missions != null ? App.Instance.Profile.Missions.ActiveMissionCount : 0;
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);
    }

    /// <summary>
    /// Same payload again, under the claimed event name.
    /// </summary>
    public static void TrackMissionClaimed(string missionId, string liveEventId)
    {
        const string eventName = "mission.claimed";
        var parameters = new Dictionary<string, object>();
        parameters["attributes:mission_id"] = missionId;
        if (!string.IsNullOrEmpty(liveEventId))
            parameters["attributes:live_event_id"] = liveEventId;
        parameters["attributes:mission_active_num"] = App.Instance != null && App.Instance.Profile != null && App.Instance.Profile.Missions != null ? App.Instance.Profile.Missions.ActiveMissionCount : 0;
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);
    }

    /// <summary>
    /// The phase number is sent as a string next to the flow and phase names.
    /// </summary>
    public static void TrackTutorial(string onboarding_flow_name, int tutorial_phase, string tutorial_name)
    {
        const string eventName = "tutorial.progress";
        var parameters = new Dictionary<string, object>();

        parameters["attributes:tutorial_flow"] = onboarding_flow_name;
        parameters["attributes:tutorial_phase_id"] = tutorial_phase.ToString();
        parameters["attributes:tutorial_phase_name"] = tutorial_name;
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);
    }

    /// <summary>
    /// Includes testing parameters, so the event carries the A/B assignments parsed from the config
    /// version at the moment of the call, plus Analytics session parameters.
    /// </summary>
    public static void TrackConfigChange()
    {
        const string eventName = "config.change";
        var parameters = new Dictionary<string, object>();
        AddTestingParameters(parameters);
        Analytics.AddSessionParameters(parameters);
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);
    }

    public static void TrackAppleMusicSync()
    {

        // Sends the same context set as config.change, with no event-specific attributes.
        const string eventName = "applemusicsync.success";
        var parameters = new Dictionary<string, object>();
        AddTestingParameters(parameters);
        Analytics.AddSessionParameters(parameters);
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);
    }

    public static void TrackDeeplinkRedeem(string linkref)
    {
        const string eventName = "deeplinkredeem.success";
        var parameters = new Dictionary<string, object>();
        // The link reference is passed through unchanged, next to the same context set that
        // config.change uses.
        parameters["attributes:linkref"] = linkref;
        AddTestingParameters(parameters);
        Analytics.AddSessionParameters(parameters);
        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);
    }

    public static void TrackMusicInterrupted(string currentTrackArtist, string currentTrackName, string skipAction, double secondsPlayedFor)
    {
        const string eventName = "music.interrupt";

        // The elapsed seconds use the "0.00" format, so 7.5 becomes "7.50", with the current
        // culture's decimal separator.
        var parameters = new Dictionary<string, object>
        {
            { "attributes:artist_name", currentTrackArtist },
            { "attributes:track_name", currentTrackName },
            { "attributes:interrupt_action", skipAction},
            { "attributes:track_started_seconds_ago", secondsPlayedFor.ToString("0.00")}
        };

        AddApplicationParameters(parameters);
        AddClientParameters(parameters);
        Analytics.AddSessionParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);
    }
    #endregion
}
