using System;
using System.Linq;
using com.torvinex.logger;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;

/// <summary>
/// Holds the player's resource totals and key-charge state. Level and XP are stored as resources,
/// and SoftCurrency2 is the key count that recharges over time.
/// </summary>
public class PlayerResources : ResourcesCollection, IDisposable, IProfileComponent
{
    private KeyCharger keyCharger;

    public readonly PlayerProfile Profile;

    public PlayerResources(PlayerProfile profile) : base(profile.EventBus)
    {
        Profile = profile;
        // Level starts at 1 so NextLevel and LevelConfig resolve before any profile data is
        // loaded.
        Set(ResourceType.Level, 1);
        keyCharger = new KeyCharger();
    }

    public int LastKnowPlayerLevel = 1;

    public float GetCurrentKeyChargeProgress()
    {
        var now = ServerTime.Instance.GetCurrentTime();
        float keyRechargeRateModifier = Profile.Buffs.GetKeyRechargeRateMultiplier(now);
        return keyCharger.GetKeyChargeProgress(now, keyRechargeRateModifier);
    }

    public void Dispose()
    {
    }

    internal void AddInternalChangedListener()
    {
        Changed.Add(OnChanged);
    }

    public void PopulateFromTO(UserProfileTO userProfile)
    {
        // Clearing first means a type missing from the TO does not keep an older value. If a type
        // appears twice in the array, the last entry wins.
        ResourcesByType.Clear();
        for (int i = 0; i < userProfile.Resources.Length; i++)
        {
            var resource = userProfile.Resources[i];
            ResourcesByType[resource.type] = resource.amount;
        }

        // A missing or zero level is forced to 1, because level lookups assume a level of at least
        // 1.
        if (Level < 1) ResourcesByType[ResourceType.Level] = 1;

        // Make sure this is initialized:
        LastKnowPlayerLevel = Get(ResourceType.Level);

        keyCharger.Set(userProfile.KeyChargeTsMs, userProfile.KeyChargeProgress);

        float keyChargeProgress = GetCurrentKeyChargeProgress();
        if (keyChargeProgress < 0) // Bad time last time or else had it get more than 100%.  Can't be
        {
            keyCharger.Reset();
        }
    }

    public void PopulateToTO(UserProfileTO userProfile)
    {
        userProfile.Resources = CreateTos().ToArray();
        userProfile.KeyChargeTsMs = DateUtils.DateTimeToUnixMs(keyCharger.KeyChargeTime);
        userProfile.KeyChargeProgress = keyCharger.KeyChargeProgress;
    }

    private void OnChanged(ResourceType type, int total, int delta)
    {
        if (type == ResourceType.Xp)
        {
            // One XP gain can cross several levels, so this loops. Each pass raises Level, which
            // moves NextLevel on, and the loop stops when XP is short or the config has no next
            // level.
            while (NextLevel != null && Xp >= NextLevel.XpRequired)
            {
                foreach (Resource resource in NextLevel.Rewards)
                {
                    Add(resource, false, false, true);
                    PangolinAnalytics.TrackReward(null, "LevelUp", resource.type.ToString(), resource.amount);
                }

                // Tops SoftCurrency2 up to its cap. For example, with a cap of 5 and 2 held, 3 are
                // added.
                if (NextLevel.RefreshFuel && Get(ResourceType.SoftCurrency2) < GetCap(ResourceType.SoftCurrency2))
                {
                    int refreshAmount = GetCap(ResourceType.SoftCurrency2) - Get(ResourceType.SoftCurrency2);
                    Add(ResourceType.SoftCurrency2, refreshAmount, true, true);
                    PangolinAnalytics.TrackReward(null, "LevelUp", "NextLevel.RefreshFuel", refreshAmount);
                }

                // Both levels are read around the Add so the event carries the values actually
                // stored.
                var oldLevel = Get(ResourceType.Level);
                Add(ResourceType.Level, 1, true, true);
                var newLevel = Get(ResourceType.Level);
                var levelUpEvent = new LevelUpEvent { OldLevel = oldLevel, NewLevel = newLevel };
                Profile.EventBus.Fire(levelUpEvent);
                AppsFlyerUtils.TrackLevelUp(Get(ResourceType.Level));
            }
        }
        Profile.MarkDirty();
    }

    /// <summary>
    /// Sends the event that the resource was removed
    /// </summary>
    /// <param name="resource">Resource being removed. Expects a positive amount and will invert the sign.</param>
    public void Spend(Resource resource)
    {
        if (resource != null)
            Spend(resource.type, resource.amount);
    }

    /// <summary>
    /// Spending is a negative Add with no balance check here. Permanent bonuses never apply because
    /// they need a positive delta.
    /// </summary>
    public void Spend(ResourceType resourceType, int value)
    {
        Add(resourceType, -value, true, false);
    }

    public void Add(ResourcesCollection resources, bool autoUpdateUI, bool applyPermanentBuffModifiers)
    {
        foreach (var resourceCurrency in resources.ResourcesByType)
        {
            Add(resourceCurrency.Key, resourceCurrency.Value, autoUpdateUI, applyPermanentBuffModifiers);
        }
    }

    /// <summary>
    /// Add the resource to this player's resources and modify by the player's level if so desired.
    /// Return the number of resources that were added before cap limits.
    /// </summary>
    public int Add(Resource resource, bool modifiedByLevel, bool autoUpdateUI, bool applyPermanentBuffModifiers)
    {
        return resource != null ?
          Add(resource.type, modifiedByLevel ? RewardUtil.GetModifiedCurrencyAmountAtCurrentLevel(resource, Profile) : resource.amount, autoUpdateUI, applyPermanentBuffModifiers) : 0;
    }

    /// <summary>
    /// Add an amount to the resource specified.  Resource is not affected by player level.
    /// Will apply permanent buffs if you specify that too.
    /// </summary>
    /// <param name="resourceType"></param>
    /// <param name="requestedDelta"></param>
    /// <param name="autoUpdateUI"></param>
    /// <param name="applyPermanentBuffModifiers"></param>
    /// <returns></returns>
    public int Add(ResourceType resourceType, int requestedDelta, bool autoUpdateUI, bool applyPermanentBuffModifiers)
    {
        // Figure out the permanent buff on this resource:
        int permanentBonus = 0;
        // Only gains get the permanent bonus, so spending is never scaled.
        if (applyPermanentBuffModifiers && requestedDelta > 0)
        {
            permanentBonus = Profile.Buffs.GetPermanentBonusResourceAmount(resourceType, requestedDelta);
        }

        int initialValue = Get(resourceType);
        int value = initialValue + requestedDelta + permanentBonus;
        Set(resourceType, value);

        // This event reports the requested amount plus the bonus, even when the stored value ends
        // up changing by less.
        EventBus.Fire(new ResourceAddedEvent { type = resourceType, delta = requestedDelta + permanentBonus }); // This event is separate to handle achievements correctly.

        // The change is measured after Set, so actualDelta reflects whatever value Set actually
        // stored.
        int finalValue = Get(resourceType);
        int actualDelta = finalValue - initialValue;

        if (autoUpdateUI)
        {
            var ev = new UpdateUICurrencyEvent
            {
                resourceType = resourceType,
                delta = requestedDelta,
                bonusDelta = permanentBonus
            };

            // This splits the UI change between base and bonus. Example: request 10 with bonus 2
            // and room for 11 gives delta 10, bonus 1. With room for 8 it gives delta 8, bonus 0.
            // With room for 12 nothing changes.
            if (requestedDelta > 0)
            {
                if (actualDelta <= requestedDelta)
                {
                    ev.bonusDelta = 0;
                    ev.delta = actualDelta;
                }
                else if (actualDelta < requestedDelta + permanentBonus)
                {
                    ev.bonusDelta = actualDelta - requestedDelta;
                }
            }
            else
            {
                // For zero or negative requests the UI shows the actual change.
                ev.delta = actualDelta;
            }

            Profile.EventBus.Fire(ev);
        }

        return actualDelta;
    }

    public PlayerLevelTemplate GetLevel(int level)
    {
        return GameConfigHandler.Instance.GetPlayerLevel(level);
    }

    public PlayerLevelTemplate NextLevel { get { return GameConfigHandler.Instance.GetPlayerLevel(Level + 1); } }
    public PlayerLevelTemplate LevelConfig { get { return GameConfigHandler.Instance.GetPlayerLevel(Level); } }

    public int Level { get { return Get(ResourceType.Level); } }
    public int Xp { get { return Get(ResourceType.Xp); } }

    // Special override:
    public override int GetCap(ResourceType type)
    {
        // The SoftCurrency2 cap is read from the MaxSoftCurrency2 resource rather than from the
        // base cap.
        if (type == ResourceType.SoftCurrency2) // Remarkable that SC2 doesn't have a fixed cap, it has a bottomless one which is also shared by all other players.
            return Get(ResourceType.MaxSoftCurrency2);

        return base.GetCap(type);
    }

    public bool SpendKey()
    {
        // Reset the key-charge time if we were at the charging cap.
        bool atCap = Get(ResourceType.SoftCurrency2) >= GetCap(ResourceType.SoftCurrency2);

        // With no key, nothing is reset, registered or spent.
        if (Get(ResourceType.SoftCurrency2) == 0)
        {
            return false;
        }

        // While full, the charger's stored time falls behind. Resetting it makes charging count
        // from this spend instead.
        if (atCap)
        {
            keyCharger.Reset();

            // Do any key resets interaction with cap needed.
            Profile.Buffs.PruneBuffsByTime();
        }

        Profile.Buffs.RegisterRaceStart();

        Spend(ResourceType.SoftCurrency2, 1);
        Profile.MarkDirty();
        return true;
    }

    public bool AreThereKeysToRecharge()
    {
        return Get(ResourceType.SoftCurrency2) < GetCap(ResourceType.SoftCurrency2);
    }

    /// <summary>
    /// Will check the timestamp in the profile to determine on our fresh load/reload if we have any keys that have finished regenerating
    /// </summary>
    public void CheckForKeyRefresh()
    {
        if (AreThereKeysToRecharge())
        {
            var now = ServerTime.Instance.GetCurrentTime();
            // Advance the keyCharger to current time accounting for buff boundaries in the meantime.
            for (int guard = 0; guard < 5000; guard++)
            {
                var nextBuffMark = Profile.Buffs.GetNextBuffEvent(keyCharger.KeyChargeTime);

                if (now > nextBuffMark)
                {
                    AdvanceKeyChargeTime(nextBuffMark);
                }
                else
                {
                    break;
                }
            }

            float keyProgress = GetCurrentKeyChargeProgress();
            // At most one key is granted per call, even if the progress covers more.
            if (keyProgress >= 1f)
            {
                // Set the server to the current time (not the old time) and consume a key.
                AdvanceKeyChargeTime(now);
                keyCharger.ConsumeOneCharge();

                Add(ResourceType.SoftCurrency2, 1, true, true);
                Profile.Stats.Add(StatType.SoftCurrency2Generated, 1, null);
                Profile.MarkDirty();
            }
        }
    }

    private void AdvanceKeyChargeTime(DateTime targetTime)
    {
        // The rate is taken at the charger's current time, the start of the segment, not at the
        // target time.
        float keyRechargeRateModifier = Profile.Buffs.GetKeyRechargeRateMultiplier(keyCharger.KeyChargeTime);
        keyCharger.AdvanceKeyChargeTime(targetTime, keyRechargeRateModifier);
    }

    internal TimeSpan GetTimeUntilNextKey()
    {
        float baseTime = GameConfigHandler.Instance.Data.GlobalConfig.KeyRechargeSeconds;
        // Example: a base of 600 s, progress 0.25 and multiplier 2 give 0.75 * 600 / 2 = 225 s.
        float secondsUntilKey = (1.0f - GetCurrentKeyChargeProgress()) * baseTime / Profile.Buffs.GetKeyRechargeRateMultiplier(ServerTime.Instance.GetCurrentTime());
        return TimeSpan.FromSeconds(secondsUntilKey);
    }

    public DateTime CalculateTimeKeysRecharged()
    {
        // When the count is at or above cap, this is zero or less, the loop is skipped and the
        // current time is returned.
        int keysToRecharge = GetCap(ResourceType.SoftCurrency2) - Get(ResourceType.SoftCurrency2);
        var simulatedTime = ServerTime.Instance.GetCurrentTime();
        // The simulation advances its own KeyCharger, built from the current one, so the live
        // charger is not advanced.
        var simulatedCharger = new KeyCharger(keyCharger);
        int baseTimeToRechargeSec = GameConfigHandler.Instance.Data.GlobalConfig.KeyRechargeSeconds;

        int guard = 5000;
        while (keysToRecharge > 0 && guard-- > 0)
        {
            var nextBuffEventTime = Profile.Buffs.GetNextBuffEvent(simulatedTime);
            float keyRechargeRateModifier = Profile.Buffs.GetKeyRechargeRateMultiplier(simulatedTime);
            var timeToReachCurrentRates = simulatedTime.AddSeconds(
              (1 - simulatedCharger.KeyChargeProgress) * baseTimeToRechargeSec / keyRechargeRateModifier);

            // Each step stops at whichever comes first, a completed key or the next buff change,
            // so the rate is constant within a step.
            simulatedTime = timeToReachCurrentRates < nextBuffEventTime ?
              timeToReachCurrentRates : nextBuffEventTime;

            simulatedCharger.AdvanceKeyChargeTime(simulatedTime, keyRechargeRateModifier);

            // Every full charge reached in this step counts as a recharged key.
            while (simulatedCharger.KeyChargeProgress >= 1)
            {
                keysToRecharge -= 1;
                simulatedCharger.ConsumeOneCharge();
            }
        }

        // After 5000 steps the loop gives up, and the time reached so far is returned.
        if (guard <= 0)
        {
            Logger.Error(14, "Infinite loop", simulatedTime, simulatedCharger.KeyChargeProgress, simulatedCharger.KeyChargeTime);
        }

        return simulatedTime;
    }
}
