/*
 * Holds fixed string keys for analytics events and their attributes, nested by topic inside one
 * static class. Each topic class defines a GROUP_ID prefix, one constant per attribute key that
 * starts with that prefix, and an All array naming those keys. Event holds the event names
 * themselves, which are dot-separated strings such as "race.end". Most All arrays are written out
 * literally; the client group instead builds its array by appending one key to a list taken from
 * CommonAnalyticEvents, using the LINQ Concat and ToArray imported here.
 */
using System.Linq;

/// <summary>
/// Nests every group as a static class, so keys are reached as PangolinAnalyticEvents.Group.key and
/// two groups may reuse a member name, with its string, without clashing.
/// </summary>
public static class PangolinAnalyticEvents
{
	/// <summary>
	/// Attribute keys for a finished race, covering loadout levels, currencies collected or spent,
	/// score parts, pickups and kills.
	/// </summary>
	public static class RaceParameters
	{
		/// <summary>
		/// GROUP_ID is the bare prefix shared by every key in this group; it is not itself a key
		/// and is left out of All.
		/// </summary>
		public const string GROUP_ID = "attributes:";
		public const string race_id = "attributes:race_id";
		public const string drone_1_id = "attributes:drone_1_id";
		public const string drone_1_level = "attributes:drone_1_level";
		public const string drone_2_id = "attributes:drone_2_id";
		public const string drone_2_level = "attributes:drone_2_level";
		public const string main_weapon_1_level = "attributes:main_weapon_1_level";
		public const string main_weapon_2_level = "attributes:main_weapon_2_level";
		public const string player_level = "attributes:player_level";
		public const string player_name = "attributes:player_name";
		public const string race_league = "attributes:race_league";
		public const string race_position_start = "attributes:race_position_start";

		public const string nitro_level = "attributes:nitro_level";
		public const string magnet_level = "attributes:magnet_level";
		public const string repair_level = "attributes:repair_level";
		public const string score_multiplier_level = "attributes:score_multiplier_level";
		public const string double_fire_level = "attributes:double_fire_level";
		public const string talon_level = "attributes:talon_level";
		public const string vulcan_level = "attributes:vulcan_level";
		public const string tempest_level = "attributes:tempest_level";

		public const string armor_level = "attributes:armor_level";
		public const string race_soft_collected = "attributes:race_soft_collected";
		public const string race_premium_collected = "attributes:race_premium_collected";
		public const string race_xp_collected = "attributes:race_xp_collected";
		public const string race_continues_used = "attributes:race_continues_used";

		public const string race_premium_spent = "attributes:race_premium_spent";

		public const string race_bonus_score = "attributes:race_bonus_score";
		public const string race_distance_score = "attributes:race_distance_score";
		public const string race_kill_score = "attributes:race_kill_score";
		public const string race_last_obstacle = "attributes:race_last_obstacle";
		public const string race_last_obstacle_time = "attributes:race_last_obstacle_time";
		public const string race_league_boss_defeated = "attributes:race_league_boss_defeated";
		public const string race_league_multiplier = "attributes:race_league_multiplier";
		public const string race_pickup_score_multiplier = "attributes:race_pickup_score_multiplier";

		public const string race_pickup_speed_boost = "attributes:race_pickup_speed_boost";
		public const string race_pickup_transformations = "attributes:race_pickup_transformations";
		/// <summary>
		/// The string here lacks the race_ prefix that the constant name carries, so code matching
		/// on the sent text must use "attributes:vehicles_destroyed" rather than the member name.
		/// </summary>
		public const string race_vehicles_destroyed = "attributes:vehicles_destroyed";
		/// <summary>
		/// As with the line above, the sent key is "attributes:rivals_destroyed", without race_.
		/// </summary>
		public const string race_rivals_destroyed = "attributes:rivals_destroyed";
		public const string race_time = "attributes:race_time";
		public const string race_total_score = "attributes:race_total_score";

		public const string side_weapon_1_level = "attributes:side_weapon_1_level";
		public const string side_weapon_2_level = "attributes:side_weapon_2_level";
		public const string side_weapon_3_level = "attributes:side_weapon_3_level";
		public const string vehicle_id = "attributes:vehicle_id";

        public const string race_death = "attributes:race_death";

        /// <summary>
        /// Lists all 44 key constants in this class, GROUP_ID aside, each once; the order differs
        /// from declaration order, since race_league and race_position_start come after armor_level
        /// here. A key added above stays out of this list until it is also added here.
        /// </summary>
        public static readonly string[] All = new string[]
        {
            race_id,
            drone_1_id,
            drone_1_level,
            drone_2_id,
            drone_2_level,
            main_weapon_1_level,
            main_weapon_2_level,
            player_level,
            player_name,
            nitro_level,
            magnet_level,
            repair_level,
            score_multiplier_level,
            double_fire_level,
            talon_level,
            vulcan_level,
            tempest_level,
            armor_level,
            race_league,
            race_position_start,
            race_soft_collected,
            race_premium_collected,
            race_xp_collected,
            race_continues_used,
            race_premium_spent,
            race_bonus_score,
            race_distance_score,
            race_kill_score,
            race_last_obstacle,
            race_last_obstacle_time,
            race_league_boss_defeated,
            race_league_multiplier,
            race_pickup_score_multiplier,
            race_pickup_speed_boost,
            race_pickup_transformations,
            race_vehicles_destroyed,
            race_rivals_destroyed,
            race_time,
            race_total_score,
            side_weapon_1_level,
            side_weapon_2_level,
            side_weapon_3_level,
            vehicle_id,
            race_death
        };
	}

	/// <summary>
	/// Keys for spending in-game currency on an item, along with the balances of the four
	/// currencies.
	/// </summary>
	public static class InGamePurchaseParameters
	{
		public const string GROUP_ID = "attributes:";
		/// <summary>
		/// Same string as RaceParameters.race_id, so both groups use one attribute name for the
		/// race identifier.
		/// </summary>
		public const string race_id = "attributes:race_id";
		public const string ig_item = "attributes:ig_item";
		public const string ig_item_group = "attributes:ig_item_group";
		public const string ig_item_quantity = "attributes:ig_item_quantity";
		public const string ig_currency_type_spend = "attributes:ig_currency_type_spend";
		public const string ig_currency_quantity_spend = "attributes:ig_currency_quantity_spend";
		public const string ig_cash_balance = "attributes:ig_cash_balance";
		public const string ig_gem_balance = "attributes:ig_gem_balance";
		public const string ig_fuel_balance = "attributes:ig_fuel_balance";
		public const string ig_xp_balance = "attributes:ig_xp_balance";
        /// <summary>
        /// Holds the ten key constants above in declaration order, GROUP_ID excluded.
        /// </summary>
        public static readonly string[] All = new string[]
        {
            race_id,
            ig_item,
            ig_item_group,
            ig_item_quantity,
            ig_currency_type_spend,
            ig_currency_quantity_spend,
            ig_cash_balance,
            ig_gem_balance,
            ig_fuel_balance,
            ig_xp_balance
        };
	}

	/// <summary>
	/// Keys for a real-money purchase: local price and currency, a cents amount in USD, SKU, order
	/// id and token.
	/// </summary>
	public static class InAppPurchaseParameters
	{
		public const string GROUP_ID = "attributes:";
		public const string iap_local_currency = "attributes:iap_local_currency";
		public const string iap_local_paid = "attributes:iap_local_paid";
        public const string iap_order_id = "attributes:iap_order_id";
		public const string iap_sku = "attributes:iap_sku";
		public const string iap_usd_cents = "attributes:iap_usd_cents";
		public const string iap_traffic_source = "attributes:iap_traffic_source";
        public const string iap_crate_id = "attributes:iap_crate_id";
        /// <summary>
        /// The member is iap_token but the sent key is "attributes:iap_purchase_token"; the string,
        /// not the name, is what appears in event data.
        /// </summary>
        public const string iap_token = "attributes:iap_purchase_token";

        /// <summary>
        /// All eight IAP keys, in declaration order.
        /// </summary>
        public static readonly string[] All = new string[]
        {
            iap_local_currency,
            iap_local_paid,
            iap_order_id,
            iap_sku,
            iap_usd_cents,
            iap_traffic_source,
            iap_crate_id,
            iap_token
        };
	}

	/// <summary>
	/// A single-key group, so All has exactly one element.
	/// </summary>
	public static class RewardsParameters
	{
		public const string GROUP_ID = "attributes:";
		public const string reward_source = "attributes:reward_source";
        public static readonly string[] All = new string[]
        {
            reward_source
        };
	}

	/// <summary>
	/// Keys for missions, including an optional live event id and a count of active missions.
	/// </summary>
	public static class MissionsParameters
	{
		public const string GROUP_ID = "attributes:";
		public const string mission_id = "attributes:mission_id";
		public const string live_event_id = "attributes:live_event_id";
		public const string mission_active_num = "attributes:mission_active_num";
        /// <summary>
        /// The order here puts mission_active_num ahead of live_event_id, unlike the declarations
        /// above.
        /// </summary>
        public static readonly string[] All = new string[]
        {
            mission_id,
            mission_active_num,
            live_event_id
        };
	}

	/// <summary>
	/// Keys for tutorial steps; phase id and phase name are kept as separate attributes.
	/// </summary>
	public static class TutorialParameters
	{
		public const string GROUP_ID = "attributes:";
		public const string tutorial_flow = "attributes:tutorial_flow";
		public const string tutorial_phase_id = "attributes:tutorial_phase_id";
		public const string tutorial_phase_name = "attributes:tutorial_phase_name";
        public static readonly string[] All = new string[]
        {
            tutorial_flow,
            tutorial_phase_id,
            tutorial_phase_name
        };
	}

	/// <summary>
	/// One key naming the page a view event refers to.
	/// </summary>
	public static class AppViewParameters
	{
		public const string GROUP_ID = "attributes:";
		public const string app_funnel_page = "attributes:app_funnel_page";
        public static readonly string[] All = new string[]
        {
            app_funnel_page
        };
	}

	/// <summary>
	/// Keys for player profile properties.
	/// </summary>
	public static class UserPropParameters
	{
		public const string GROUP_ID = "attributes:";
		/// <summary>
		/// Same string as RaceParameters.player_name, so a race event and a user-properties event
		/// report the name under one attribute.
		/// </summary>
		public const string player_name = "attributes:player_name";
		public const string player_language = "attributes:player_language";
		public const string player_profile_image = "attributes:player_profile_image";
        public static readonly string[] All = new string[]
        {
            player_name,
            player_language,
            player_profile_image
        };
	}

	/// <summary>
	/// Keys attached to ad events such as AdOffer, AdStart and AdComplete in Event below.
	/// </summary>
	public static class AdParameters
	{
		public const string GROUP_ID = "attributes:";
		public const string ad_time_remaining = "attributes:ad_time_remaining";
		public const string ad_format = "attributes:ad_format";
		public const string ad_reward = "attributes:ad_reward";
        public static readonly string[] All = new string[]
        {
            ad_time_remaining,
            ad_format,
            ad_reward
        };
	}

    /// <summary>
    /// One key carrying the link reference of a redeemed deeplink.
    /// </summary>
    public static class DeeplinkRedeemSuccessParameters
    {
        public const string GROUP_ID = "attributes:";
        public const string linkref = "attributes:linkref";
        public static readonly string[] All = new string[]
        {
            linkref
        };
    }

    /// <summary>
    /// Keys describing a music track that was interrupted, and what interrupted it.
    /// </summary>
    public static class MusicParameters
    {
        public const string GROUP_ID = "attributes:";
        public const string artist_name = "attributes:artist_name";
        public const string track_name = "attributes:track_name";
        public const string interrupt_action = "attributes:interrupt_action";
        /// <summary>
        /// The key name gives the unit as seconds; nothing in this file converts or checks the
        /// value.
        /// </summary>
        public const string track_started_seconds_ago = "attributes:track_started_seconds_ago";
        public static readonly string[] All = new string[]
       {
           artist_name,
           track_name,
           interrupt_action,
           track_started_seconds_ago
       };
    }

    /// <summary>
    /// Unlike the groups above, this one uses the "client:" prefix and reuses a shared list of
    /// client keys rather than declaring them all here.
    /// </summary>
    public static class PangolinClientParameters
    {
        public const string GROUP_ID = "client:";
        /// <summary>
        /// The sent key is "client:connection", which is shorter than the member name
        /// network_connection.
        /// </summary>
        public const string network_connection = "client:connection";
        /// <summary>
        /// Runs once, when this class is first initialized: it takes the All list of the
        /// ClientParameters config instance in CommonAnalyticEvents and appends network_connection,
        /// so the result holds every shared client key followed by this one. If the shared list
        /// changes, this array follows it without any edit here.
        /// </summary>
        public static readonly string[] All = CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.ClientParameters>.Instance.All.Concat(new string[] { network_connection }).ToArray();
    }

	/// <summary>
	/// Event names, not attribute keys, so they carry no "attributes:" prefix and there is no All
	/// list; most names read as a category, a dot, then an action.
	/// </summary>
	public static class Event
	{
		/// <summary>
		/// Attributes for this event are the keys listed in RaceParameters.All.
		/// </summary>
		public const string RaceEnd = "race.end";
        public const string RaceCollect = "race.collect";
        public const string RaceDeath = "race.death";
		public const string InGamePurchase = "ig.purchase";
        public const string MissionStart = "mission.start";
        public const string MissionComplete = "mission.complete";
        public const string MissionClaimed = "mission.claimed";
		public const string TutorialProgress = "tutorial.progress";
		public const string UserProperties = "user.properties";
        public const string RewardReceived = "reward.receive";
		public const string AdOffer = "ad.offer";
		public const string AdStart = "ad.start";
		public const string AdComplete = "ad.complete";
        public const string AppView = "app.view";
        public const string AppCrash = "app.crash";
		public const string IAPAttempt = "iap.attempt";
		public const string IAPSuccess = "iap.success";
        public const string IAPDeferred = "iap.deferred";
		public const string ConfigChange = "config.change";
        public const string AppleMusicSync = "applemusicsync.success";
        public const string DeeplinkRedeemSuccess = "deeplinkredeem.success";
        /// <summary>
        /// The member name and the string differ: the event is sent as "bundle.start", so anything
        /// that filters on event names sees bundle.start.
        /// </summary>
        public const string ShopItemActivated = "bundle.start";
        public const string InGameInsufficientPurchase = "ig.insufficient";
        /// <summary>
        /// The attributes for this event are the keys in MusicParameters.
        /// </summary>
        public const string MusicInterrupted = "music.interrupt";
	}
}
