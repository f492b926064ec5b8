/*
 * Payload structs for game events. Each one bundles the data a listener gets for ads, chest
 * awards, drone progress, live event state, game sessions, leaderboard changes, levels, saves and
 * loads, resources, purchases, rewards, shop items, skins, stats, tutorials, currency display,
 * profiles and vehicles. Because these are structs, they are copied when passed. Array fields such
 * as Rewards still refer to the same array, so a listener that changes its elements changes them
 * for everyone holding the event.
 */
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;

namespace com.torvinex.pangolin.events
{
    public struct AdEventEvent
    {
        public VideoEntryTO VideoEntry;         // the server data
        public VideoEventTemplate VideoEvent;   // the configuration data
    }

    public struct ChestAwardingEvent
    {
        public ChestTemplate ChestTemplate;
        public Reward[] Rewards;

        public bool UserInitiated;
    }

    public struct DroneRankedUpEvent
    {
        public DroneTemplate DroneTemplate;
        public int stars;
    }

    public struct DroneUnlockedEvent
    {
        public DroneTemplate DroneTemplate;
    }

    public struct EventFinishedEvent
    {
        public EventEntryTO entry;
    }

    public struct EventHiddenEvent
    {
        public EventEntryTO entry;
    }

    public struct EventShownEvent
    {
        public EventEntryTO entry;
    }

    public struct EventStartedEvent
    {
        public EventEntryTO entry;
    }

    public struct GameEndedEvent
    {
        public GameSessionModel gameSessionModel;
    }

    public struct GameStartedEvent
    {
        public GameSessionModel gameSessionModel;
    }

    /// <summary>
    /// Pairs the updated entry with its globalIndex, so a listener can update one row without
    /// rereading the whole board.
    /// </summary>
    public struct GlobalLeaderboardEntryUpdated
    {
        public int globalIndex;
        public LeagueRoomEntryTO entry;
    }

    /// <summary>
    /// position is nullable, so a listener must handle a change to no value as well as a change to
    /// a number.
    /// </summary>
    public struct GlobalLeaderboardMyPositionChanged
    {
        public int? position;
    }

    public struct LeaguePromotionEvent
    {
        public int League;
    }

    /// <summary>
    /// Carries both levels so a listener can see how many were gained, e.g. OldLevel 3 and NewLevel
    /// 5 is two levels.
    /// </summary>
    public struct LevelUpEvent
    {
        public int OldLevel;
        public int NewLevel;
    }

    public struct LoadEvent
    {
        public PlayerProfile profile;
    }

    public struct PlayerDetailsChangedEvent
    {
        public PlayerProfile PlayerProfile;
    }

    public struct PurchaseConsumedEvent
    {
        public string chestId;
        public string skuId;
    }

    /// <summary>
    /// delta is a change relative to the old amount, unlike ResourceSetEvent below, which carries
    /// the resulting value.
    /// </summary>
    public struct ResourceAddedEvent
    {
        public ResourceType type;
        public int delta;
    }


    public struct ResourceSetEvent
    {
        public ResourceType type;
        public int newValue;
    }

    public struct SaveEvent
    {
        public PlayerProfile profile;
    }

    /// <summary>
    /// This struct has the same fields as ServerRewardClaimStartEvent, so one handler shape fits
    /// both the start and the end of a claim.
    /// </summary>
    public struct ServerRewardClaimCompleteEvent
    {
        public Reward[] Rewards;
        public bool UserInitiated;
    }

    public struct ServerRewardClaimStartEvent
    {
        public Reward[] Rewards;
        public bool UserInitiated;
    }

    public struct SetEventCurrency1VisibilityEvent
    {
        public bool wantVisible;
    }

    public struct ShopItemActivatedEvent
    {
        public string shopItemId;
    }

    public struct ShopItemRemovedEvent
    {
        public string shopItemId;
    }

    public struct SkinUnlockedEvent
    {
        public SkinConfig skinConfig;
    }

    /// <summary>
    /// The amounts are long, wider than the int used by the resource events. The change is
    /// NewAmount minus OldAmount, e.g. old 5 and new 8 give 3.
    /// </summary>
    public struct StatUpdate
    {
        public StatType StatType;
        public StatScopeType TrackingScope;
        public long NewAmount;
        public long OldAmount;
    }

    public struct TutorialPhaseEvent
    {
        public OnboardingFlowTemplate OnboardingFlowTemplate;
        public TutorialPhaseTemplate TutorialPhaseTemplate;
        public bool Save;
    }

    public struct TutorialStartedEvent
    {
        public TutorialTemplate TutorialTemplate;
    }

    /// <summary>
    /// Keeps bonusDelta apart from delta instead of summing them, so both parts of a currency
    /// change reach the UI.
    /// </summary>
    public struct UpdateUICurrencyEvent
    { 
        public ResourceType resourceType;
        public int delta;
        public int bonusDelta;
    }

    public struct UserProfileSent
    {
        public UserProfileTO profileTo;
    }

    public struct VehicleAvailableEvent
    {
        public VehicleTemplate VehicleTemplate;
    }
}
