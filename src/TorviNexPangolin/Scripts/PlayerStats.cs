/*
 * Keeps numeric player stats, each held separately per scope (Global, Day, Session, Event), along
 * with a set of boolean mission tags. Every write goes through Set, which applies the value to
 * each active scope, fires a StatUpdate on the profile's event bus for each scope whose value
 * changed, and marks the profile dirty. InitListeners connects resource changes and event
 * lifecycle notifications to Set and Add, so stats only follow those events after it has been
 * called. PopulateFromTO and PopulateToTO load and save the Global values, same-day Day values and
 * per-day purchase totals. The purchase totals are summed into rolling 1, 3, 7 and 14 day count,
 * total and mean stats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.torvinex.pangolin;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using UnityEngine;
using Object = System.Object;

public class PlayerStats : IDisposable, IProfileComponent
{
    /// <summary>
    /// Compares and hashes StatType by its integer value; used as the key comparer for StatStore.
    /// </summary>
    public class StatTypeComparer : IEqualityComparer<StatType>
    {
        public static readonly StatTypeComparer Instance = new StatTypeComparer();
        public bool Equals(StatType x, StatType y)
        {
            return x == y;
        }
        public int GetHashCode(StatType obj)
        {
            return (int)obj;
        }
    }

    /// <summary>
    /// Compares and hashes StatScopeType by its integer value; used for each stat's inner scope
    /// map.
    /// </summary>
    public class StatScopeTypeComparer : IEqualityComparer<StatScopeType>
    {
        public static readonly StatScopeTypeComparer Instance = new StatScopeTypeComparer();
        public bool Equals(StatScopeType x, StatScopeType y)
        {
            return x == y;
        }
        public int GetHashCode(StatScopeType obj)
        {
            return (int)obj;
        }
    }

    /// <summary>
    /// Compares and hashes MissionTagType by its integer value; used for ActiveTags.
    /// </summary>
    public class MissionTagTypeComparer : IEqualityComparer<MissionTagType>
    {
        public static readonly MissionTagTypeComparer Instance = new MissionTagTypeComparer();
        public bool Equals(MissionTagType x, MissionTagType y)
        {
            return x == y;
        }
        public int GetHashCode(MissionTagType obj)
        {
            return (int)obj;
        }
    }

    public readonly IPlayerProfile Profile;

    /// <summary>
    /// StatStore is in the format { statType => { scope => value } }
    /// </summary>
    private Dictionary<StatType, Dictionary<StatScopeType, long>> StatStore = new Dictionary<StatType, Dictionary<StatScopeType, long>>(StatTypeComparer.Instance);

    /// <summary>
    /// Derived IAP spend stats that UpdatePurchaseDayStats recomputes from purchaseDayStats;
    /// PopulateToTO skips them, so they are never written into the profile's stat arrays.
    /// </summary>
    private static readonly StatType[] nonStoredStats = new StatType[]
        {
            StatType.IapSpend14DayCount,
            StatType.IapSpend14DayMean,
            StatType.IapSpend14DayTotal,
            StatType.IapSpend7DayCount,
            StatType.IapSpend7DayMean,
            StatType.IapSpend7DayTotal,
            StatType.IapSpend3DayCount,
            StatType.IapSpend3DayMean,
            StatType.IapSpend3DayTotal,
            StatType.IapSpend1DayCount,
            StatType.IapSpend1DayMean,
            StatType.IapSpend1DayTotal,
        };
	
    /// <summary>
    /// Scopes that Set writes into, kept in the order they were added. The constructor adds Global,
    /// Day and Session, and an event start adds Event.
    /// </summary>
    private List<StatScopeType> ActiveScopes = new List<StatScopeType>();
    /// <summary>
    /// Purchase totals keyed by Unix day number, filled from the loaded profile and by
    /// AddToPurchaseDayStat.
    /// </summary>
    private Dictionary<int, PurchaseDayStat> purchaseDayStats = new Dictionary<int, PurchaseDayStat>();
    /// <summary>
    /// A tag mapped to false and a tag with no entry both read as inactive through IsTagActive.
    /// </summary>
    private Dictionary<MissionTagType, bool> ActiveTags = new Dictionary<MissionTagType, bool>(MissionTagTypeComparer.Instance);
    
    /// <summary>
    /// AddScope fires this only when the scope was not already active, and RemoveScope fires
    /// ScopeRemoved only when it was.
    /// </summary>
    public readonly Command<StatScopeType> ScopeAdded = new Command<StatScopeType>();
    public readonly Command<StatScopeType> ScopeRemoved = new Command<StatScopeType>();
    
    /// <summary>
    /// Registers the three standing scopes but does not subscribe to the event bus; InitListeners
    /// does that separately.
    /// </summary>
    public PlayerStats(IPlayerProfile profile)
    {
        Profile = profile;
        AddScope(StatScopeType.Global);
        AddScope(StatScopeType.Day);
        AddScope(StatScopeType.Session);
    }
    
    /// <summary>
    /// Returns whether or not the condition holds true for the current state of this stat object.
    /// </summary>
    public bool CheckCondition(StatCondition condition)
    {
        // A stat or scope with no stored value reads as 0, so a GreaterThan 0 test on a stat that
        // was never set is false.
        long statVal = Get(condition.Stat, condition.Scope);

        switch (condition.Test)
        {
            case EqualityType.EqualTo:              return statVal == condition.Amount;
            case EqualityType.LessThan:             return statVal < condition.Amount;
            case EqualityType.GreaterThan:          return statVal > condition.Amount;
            case EqualityType.LessThanOrEqual:      return statVal <= condition.Amount;
            case EqualityType.GreaterThanOrEqual:   return statVal >= condition.Amount;
            case EqualityType.NotEqual:             return statVal != condition.Amount;
        }

        // Any Test value not handled above makes the condition fail.
        return false;
    }

    public enum TestTypes
    {
        And = 0,
        Or = 1,
    }

    public bool CheckConditions(StatCondition[] conditions, TestTypes testTypes = TestTypes.And)
    {
        // And starts from true and Or from false, so an empty array passes under And and fails
        // under Or. The compound & and | operators do not short-circuit, so every condition is
        // evaluated.
        bool result = testTypes == TestTypes.And ? true : false;
        for (int index = 0; index < conditions.Length; index++)
        {
            if (testTypes == TestTypes.And)
            {
                result &= CheckCondition(conditions[index]);
            }
            else
            {
                result |= CheckCondition(conditions[index]);
            }
        }

        return result;
    }

	public void Dispose()
	{

	}

	/// <summary>
	/// Routes resource changes and event lifecycle notifications into stat writes through the
	/// handlers below.
	/// </summary>
	public void InitListeners()
	{
        Profile.EventBus.AddListener<ResourceSetEvent>(onResourceSet);
        Profile.EventBus.AddListener<ResourceAddedEvent>(onResourceAdded);

        Profile.EventBus.AddListener<EventShownEvent>(onEventShown);
        Profile.EventBus.AddListener<EventStartedEvent>(onEventStarted);
        Profile.EventBus.AddListener<EventFinishedEvent>(onEventFinished);
        Profile.EventBus.AddListener<EventHiddenEvent>(onEventHidden);
	}

    private void onEventShown(EventShownEvent eventShownEvent)
    {        
        // The three Events stats work as a one-hot phase flag: shown sets starting, started sets
        // active, finished sets ending and hidden clears all three, each in every active scope.
        Set(StatType.EventsStarting, 1);
        Set(StatType.EventsActive, 0);
        Set(StatType.EventsEnding, 0);
    }
    
    private void onEventStarted(EventStartedEvent eventStartedEvent)
    {
        Set(StatType.EventsStarting, 0);
        Set(StatType.EventsActive, 1);
        Set(StatType.EventsEnding, 0);
        
        // RemoveScope clears every stat's Event value, so the new event counts from zero. Because
        // the Sets above run before the scope is re-added, the new Event scope holds no value for
        // these three stats.
        RemoveScope(StatScopeType.Event);
        AddScope(StatScopeType.Event);
    }
    
    private void onEventFinished(EventFinishedEvent eventFinishedEvent)
    {
        Set(StatType.EventsStarting, 0);
        Set(StatType.EventsActive, 0);
        Set(StatType.EventsEnding, 1);
        
        // The Event scope is cleared after the Sets, so EventsEnding = 1 stays only in the
        // remaining scopes.
        RemoveScope(StatScopeType.Event);
    }
    
    private void onEventHidden(EventHiddenEvent eventHiddenEvent)
    {
        Set(StatType.EventsStarting, 0);
        Set(StatType.EventsActive, 0);
        Set(StatType.EventsEnding, 0);
    }

    private void onResourceAdded(ResourceAddedEvent resourceAddedEvent)
    {
        int value = resourceAddedEvent.delta;
        // Only decreases count as spending: a delta of -50 on PremiumCurrency adds 50 to
        // PremiumCurrencySpent. Increases and other resource types are ignored.
        if (value < 0)
        {
            switch(resourceAddedEvent.type)
            {
                case ResourceType.PremiumCurrency:
                    Add(StatType.PremiumCurrencySpent, -value);
                    break;
                case ResourceType.SoftCurrency1:
                    Add(StatType.SoftCurrency1Spent, -value);
                    break;
                case ResourceType.SoftCurrency2:
                    Add(StatType.SoftCurrency2Spent, -value);
                    break;
            }
        }
    }

    private void onResourceSet(ResourceSetEvent resourceSetEvent)
    {
        // These are absolute values written into every active scope, not increments; unlisted
        // resource types are ignored.
        int value = resourceSetEvent.newValue;
        switch(resourceSetEvent.type)
        {
            case ResourceType.Level:
                Set(StatType.Level, value);
                break;
            case ResourceType.PremiumCurrency:
                Set(StatType.PremiumCurrencyAmount, value);
                break;
            case ResourceType.SoftCurrency1:
                Set(StatType.SoftCurrency1Amount, value);
                break;
            case ResourceType.SoftCurrency2:
                Set(StatType.SoftCurrency2Amount, value);
                break;
            case ResourceType.MaxSoftCurrency2:
                Set(StatType.SoftCurrency2MaxAmount, value);
                break;
            case ResourceType.EventCurrency1:
                Set(StatType.EventCurrency1Amount, value);
                break;
            case ResourceType.PickupCurrency1:
                Set(StatType.PickupCurrency1Amount, value);
                break;
            default:
                break;
        }
    }

	// Sets a stat's active tag
	public void SetTag(MissionTagType tag, bool value)
	{
		// None is never stored, so IsTagActive(None) always returns false.
		if (tag == MissionTagType.None)
		{
			return;
		}
		
		ActiveTags[tag] = value;
	}

	// Adds a stat's active tag
	public void AddTag(MissionTagType tag)
	{
		if (tag == MissionTagType.None)
		{
			return;
		}

		ActiveTags[tag] = true;
	}	
	
	// Removes a stat's active tag
	public void RemoveTag(MissionTagType tag)
	{
		if (tag == MissionTagType.None)
		{
			return;
		}
		
		ActiveTags[tag] = false;
	}

	// Query for a stat's active state
	public bool IsTagActive(MissionTagType tag)
	{
		bool flag;

		if (!ActiveTags.TryGetValue(tag, out flag))
		{
			return false;
		}

		return flag;
	}	
	
	// Clear out all active tags
	public void ClearTags()
	{
		ActiveTags.Clear();
	}
	
	// Add a stat scope, which allows the stat to be tracked
    public void AddScope(StatScopeType scope)
    {
        // A duplicate add does nothing and fires no ScopeAdded.
        if (ActiveScopes.Contains(scope))
        {
            return;
        }

        ActiveScopes.Add(scope);
        ScopeAdded.Fire(scope);
    }

	// Remove a stat scope, which clears its values and stops tracking it
    public void RemoveScope(StatScopeType scope)
    {
        if (!ActiveScopes.Contains(scope))
        {
            return;
        }

        // Reset(scope) deletes this scope's entry from every stat before the scope stops receiving
        // writes. Global can be removed this way too.
        Reset(scope);
        ActiveScopes.Remove(scope);
        ScopeRemoved.Fire(scope);
    }

	// Add to the value of the stat
    public void Add(StatType stat, long amount = 1, Predicate<long> predicate = null)
    {
        // An increment that reuses Set's per-scope logic; the default amount of 1 counts one
        // occurrence.
        Set(stat, amount, predicate, true);
    }

	// Modifies the value of the stat
    public void Set(StatType stat, long amount, Predicate<long> predicate = null, bool additive = false)
    {
        // The first write to a stat creates its scope map with Global seeded to 0, even when
        // Global is not an active scope.
        if (!StatStore.ContainsKey(stat))
        {
            StatStore[stat] = new Dictionary<StatScopeType, long>(StatScopeTypeComparer.Instance);
            StatStore[stat][StatScopeType.Global] = 0;
        }

        bool shouldMarkProfileDirty = false;
        for (int i = 0; i < ActiveScopes.Count; i++)
        {
            StatScopeType scope = ActiveScopes[i];
            long oldAmount = 0;
            long newAmount = amount;

            // The predicate is checked per scope against that scope's current value, so Add(stat,
            // 1, v => v < 5) increments only the scopes still below 5.
            if (predicate != null && !predicate(Get(stat, scope)))
            {
                continue;
            }

            // TryGetValue runs first, so oldAmount holds the stored value for plain Sets too, or 0
            // when the scope has none. Example: Session holds 3 and Add(stat, 2) stores 5 and
            // reports OldAmount 3 and NewAmount 5.
            if (StatStore[stat].TryGetValue(scope, out oldAmount) && additive)
            {
                newAmount += oldAmount;
            }

            StatStore[stat][scope] = newAmount;

            // An unchanged value is still written, but it fires no StatUpdate and does not dirty
            // the profile.
            if (newAmount != oldAmount)
            {
                shouldMarkProfileDirty = true;
                Profile.EventBus.Fire(new StatUpdate() {StatType = stat, TrackingScope = scope, NewAmount = newAmount, OldAmount = oldAmount});
            }
        }

        if (shouldMarkProfileDirty)
        {
            // Only save immediately for high scores
            Profile.MarkDirty(false, stat == StatType.HighScore);
        }
    }

	// Queries the stats store for the value of a stat
    public long Get(StatType stat, StatScopeType scope = StatScopeType.Global)
    {
        long result;
        Dictionary<StatScopeType, long> statInfo;

        // A missing stat and a missing scope both return 0, which cannot be told apart from a
        // stored 0.
        if (StatStore.TryGetValue(stat, out statInfo) && statInfo.TryGetValue(scope, out result))
        {
            return result;
        }

        return 0;
    }

	// Clears all stats
	public void Reset()
	{
		// Clears only the stat values; scopes, tags and purchaseDayStats are kept.
		StatStore.Clear();
	}

	// Removes a stat from the StatStore
	public void Reset(StatType stat)
	{
		StatStore.Remove(stat);
	}

	// Clears the values of the given scope for all stats
	public void Reset(StatScopeType scope)
	{
		// Only the inner maps change, so removing entries while enumerating the outer Keys is
		// allowed.
		foreach (var stat in StatStore.Keys)
		{
			StatStore[stat].Remove(scope);
		}
	}

	// Clears the value of the given scope for a stat
	public void Reset(StatType stat, StatScopeType scope)
	{
		Dictionary<StatScopeType, long> statInfo;
		if (StatStore.TryGetValue(stat, out statInfo))
		{
			statInfo.Remove(scope);
		}
	}

	// Populates the stats from the user profile
    public void PopulateFromTO(UserProfileTO profile)
    {
        // Starts from an empty store. A stat that appears twice in profile.Stats makes
        // Dictionary.Add throw.
        Reset();

        foreach (StatEntryTO entry in profile.Stats)
        {
            if (!StatStore.ContainsKey(entry.Stat))
            {
                StatStore.Add(entry.Stat, new Dictionary<StatScopeType, long>(StatScopeTypeComparer.Instance));
            }
            StatStore[entry.Stat].Add(StatScopeType.Global, entry.Amount);
        }

        // ToDictionary throws on duplicate UnixDay entries. The recompute that follows writes the
        // derived IAP stats into every active scope.
        purchaseDayStats = profile.PurchaseDayStats.ToDictionary(s => s.UnixDay);
        UpdatePurchaseDayStats();
        
        int currentDay = DateUtils.DateTimeToUnixDays(DateTime.UtcNow);
        int lastSaveDay = DateUtils.DateTimeToUnixDays(DateUtils.UnixSecondsToDateTime((long)profile.LastSaveSecs));
        // Day values are restored only when the last save fell on the current UTC day; otherwise
        // the Day scope starts empty for every stat.
        if (currentDay == lastSaveDay)
        {
            foreach (StatEntryTO entry in profile.DayStats)
            {
                if (!StatStore.ContainsKey(entry.Stat))
                {
                    StatStore.Add(entry.Stat, new Dictionary<StatScopeType, long>(StatScopeTypeComparer.Instance));
                }
                StatStore[entry.Stat].Add(StatScopeType.Day, entry.Amount);
            }
        }
    }

	// Writes the stats into the user profile
    public void PopulateToTO(UserProfileTO profile)
    {
        // `any` collects Global values and `day` collects Day values. Session and Event values are
        // never saved.
        List<StatEntryTO> any = new List<StatEntryTO>();
        List<StatEntryTO> day = new List<StatEntryTO>();
        foreach (KeyValuePair<StatType, Dictionary<StatScopeType, long>> kvp in StatStore)
        {
            if (ArrayUtils.Contains(nonStoredStats, kvp.Key))
            {
                continue;
            }
            
            long value;
            if (kvp.Value.TryGetValue(StatScopeType.Global, out value))
            {
                any.Add(new StatEntryTO()
                        {
                            Stat = kvp.Key,
                            Amount = value
                        });
            }
            if (kvp.Value.TryGetValue(StatScopeType.Day, out value))
            {
                day.Add(new StatEntryTO()
                        {
                            Stat = kvp.Key,
                            Amount = value
                        });
            }
        }

        profile.Stats = any.ToArray();
        profile.DayStats = day.ToArray();
        int currentDay = DateUtils.DateTimeToUnixDays(ServerTime.Instance.GetCurrentTime());
        // Keeps only days newer than currentDay - 14; on day 100 that keeps days 87 through 100,
        // which matches the longest window that UpdateAverage sums.
        profile.PurchaseDayStats = purchaseDayStats.Values.Where(s => s.UnixDay > currentDay - 14).ToArray();
    }

    public void AddToPurchaseDayStat(int usdCentsValue)
    {
        int currentDay = DateUtils.DateTimeToUnixDays(ServerTime.Instance.GetCurrentTime());
        AddToPurchaseDayStat(usdCentsValue, currentDay);
    }

    public void AddToPurchaseDayStat(int usdCentsValue, int currentDay)
    {
        // Records one more purchase and its cents for this day, and sets UnixDay so the entry can
        // be saved and reloaded under the same key.
        PurchaseDayStat dayStat = purchaseDayStats.Ensure(currentDay);
        dayStat.UnixDay = currentDay;
        dayStat.PurchasesCount++;
        dayStat.UsdCentsSpent += usdCentsValue;

        // Recomputes the rolling stats straight away, so conditions on the IAP stats see the new
        // purchase before the profile is saved.
        UpdatePurchaseDayStats();
        Profile.MarkDirty();
    }

    private void UpdatePurchaseDayStats()
    {
        // Each window recomputes its count, total and mean from purchaseDayStats, so the order of
        // these four calls does not matter.
        UpdateAverage(14,   StatType.IapSpend14DayMean, StatType.IapSpend14DayCount, StatType.IapSpend14DayTotal);
        UpdateAverage(7,    StatType.IapSpend7DayMean,  StatType.IapSpend7DayCount,  StatType.IapSpend7DayTotal);
        UpdateAverage(3,    StatType.IapSpend3DayMean,  StatType.IapSpend3DayCount,  StatType.IapSpend3DayTotal);
        UpdateAverage(1,    StatType.IapSpend1DayMean,  StatType.IapSpend1DayCount,  StatType.IapSpend1DayTotal);
    }

    private void UpdateAverage(int range, StatType meanStat, StatType countStat, StatType totalStat)
    {
        int currentDay = DateUtils.DateTimeToUnixDays(ServerTime.Instance.GetCurrentTime());
        long count = 0;
        long usdCentsTotal = 0;
        // Sums days currentDay - range + 1 through currentDay; with range 3 on day 100 that is
        // days 100, 99 and 98, and days without an entry add nothing.
        for (int i = 0; i < range; i++)
        {
            int day = currentDay - i;
            PurchaseDayStat dayStat;
            if (purchaseDayStats.TryGetValue(day, out dayStat))
            {
                count += dayStat.PurchasesCount;
                usdCentsTotal += dayStat.UsdCentsSpent;
            }
        }

        Set(countStat, count);
        Set(totalStat, usdCentsTotal);
        // The mean uses integer division in cents, so 3 purchases totalling 1000 cents give 333. A
        // count of zero gives a mean of 0 instead of dividing by zero.
        Set(meanStat, count > 0 ? usdCentsTotal / count : 0);
    }
}
