namespace com.torvinex.pangolin.events
{
    // A race is about to start (fired before the start transition).
    public struct GameStartingEvent
    {
    }

    // A subscription's period chests were awarded.
    public struct RewardClaimedEvent
    {
    }

    // A player buff was added or removed.
    public struct BuffsChangedEvent
    {
    }

    // The current vehicle's skin changed.
    public struct CurrentVehicleSkinChanged
    {
    }

    // The resources panel should show the profile's amounts again.
    public struct ResetUICurrencyEvent
    {
    }

    // The shop's special offer notification may have changed.
    public struct ShopItemNotificationUpdate
    {
    }

    public struct SubscriptionAddedEvent
    {
    }

    public struct SubscriptionRemovedEvent
    {
    }

    // The number of items left in a boxed gacha chest changed.
    public struct BoxedGachaCountUpdatedEvent
    {
    }
}
