/*
 * Stores integer amounts per resource type, with 0 for types not held. Every write goes through
 * Set, which applies an optional per-type cap from GetCap and clamps negatives unless allowed. Set
 * then dispatches Changed on a real change and fires ResourceSetEvent on the event bus. The class
 * also converts to transfer objects and computes end-of-race bonus amounts from a player buff.
 */
using System.Collections.Generic;
using System.Linq;
using com.torvinex.eventbus;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;

public class ResourcesCollection
{
    /// <summary>
    /// Compares enum values directly and hashes by their underlying integer.
    /// </summary>
    public class ResourceTypeComparer : IEqualityComparer<ResourceType>
    {
// ReSharper disable once EmptyConstructor
        public ResourceTypeComparer()
        {
        }   

        public static readonly ResourceTypeComparer Instance = new ResourceTypeComparer();

        public bool Equals(ResourceType x, ResourceType y)
        {
            return x == y;
        }

        public int GetHashCode(ResourceType obj)
        {
            return (int) obj;
        }
    }

    // Signals.
    // args are ResourceType, int newValue, int changeAmount
    public Signal<ResourceType, int, int> Changed = new Signal<ResourceType, int, int>();
    // end signals.

    public bool NegativeAllowed = false;

    // Resources.

    public ResourcesCollection(EventBus eventBus)
    {
        EventBus = eventBus;
    }

    public readonly Dictionary<ResourceType, int> ResourcesByType = new Dictionary<ResourceType, int>(ResourceTypeComparer.Instance);

    public EventBus EventBus { get; private set; }

    /// <summary>
    /// Clears first, so types missing from the input are dropped without a Changed signal.
    /// </summary>
    public void SetFrom(IEnumerable<Resource> resources)
    {
        ResourcesByType.Clear();
        foreach (var res in resources)
        {
            Set(res);
        }
    }

    public int Get(ResourceType resourceType)
    {
        int res;
        ResourcesByType.TryGetValue(resourceType, out res);
        return res;
    }

    /// <summary>
    /// A null resource or the None type is always affordable.
    /// </summary>
    public bool CanAfford(Resource res)
    {
        return (res == null) || CanAfford(res.type, res.amount);
    }

    public bool CanAfford(ResourceType type, int amount)
    {
        return type == ResourceType.None || Get(type) >= amount;
    }

    public int Add(Resource resource)
    {
        return resource == null ? 0 : Add(resource.type, resource.amount);
    }

    /// <summary>
    /// The event carries the requested delta, while the return value is the change actually stored:
    /// with a cap of 100, holding 90 and adding 20 stores 100, reports 20 and returns 10.
    /// </summary>
    public int Add(ResourceType resourceType, int value)
    {
        int old = Get(resourceType);
        int set = old + value;
        Set(resourceType, set);
        if (EventBus != null)
        {
            EventBus.Fire(new ResourceAddedEvent() { type = resourceType, delta = value });    
        }
        int realAdded = Get(resourceType) - old;
        return realAdded;
    }

    public virtual void Set(Resource resource)
    {
        Set(resource.type, resource.amount);
    }

    public virtual void Set(ResourceType resourceType, int value)
    {
        int old = Get(resourceType);

        // When the FuelSoftCap flag is on, SoftCurrency2 ignores the cap.
        if (!FeatureFlags.FuelSoftCap || resourceType != ResourceType.SoftCurrency2)
        {
            var cap = GetCap(resourceType);
            if (cap >= 0 && value > cap)
            {
                value = cap;
            }
        }
        if (value < 0 && !NegativeAllowed)
        {
            value = 0;
        }
        // Changed is dispatched only on a real change, but ResourceSetEvent is fired on every
        // call.
        if (value != old)
        {
            this.ResourcesByType[resourceType] = value;
            Changed.Dispatch(resourceType, value, value - old);
        }

        if (EventBus != null)
        {
            EventBus.Fire(new ResourceSetEvent() {type = resourceType, newValue = value});
        }
    }

    /// <summary>
    /// A negative cap means no cap; subclasses can override it.
    /// </summary>
    public virtual int GetCap(ResourceType type)
    {
        return -1;
    }

    /// <summary>
    /// Lazy projection: enumerating it later reflects the dictionary at that time.
    /// </summary>
    public IEnumerable<Resource> CreateTos()
    {
        return ResourcesByType.Select(resource => new Resource {type = resource.Key, amount = resource.Value});
    }

    /// <summary>
    /// Bonuses are percentages of current amounts, truncated by integer division: 250 premium at
    /// 10% gives 25, while 15 XP at 5% gives 0 and is still returned.
    /// </summary>
    public IEnumerable<Resource> ComputeBonusResources(PlayerBuffTemplate playerBuff)
    {
        if (playerBuff == null)
        {
            yield break;
        }

        if (playerBuff.EndOfRacePremiumBonusPercent > 0 && Get(ResourceType.PremiumCurrency) > 0)
        {
            yield return new Resource {type = ResourceType.PremiumCurrency, amount = (Get(ResourceType.PremiumCurrency)*playerBuff.EndOfRacePremiumBonusPercent)/100};
        }

        if (playerBuff.EndOfRaceXPBonusPercent > 0 && Get(ResourceType.Xp) > 0)
        {
            yield return new Resource {type = ResourceType.Xp, amount = (Get(ResourceType.Xp)*playerBuff.EndOfRaceXPBonusPercent)/100};
        }

        if (playerBuff.EndOfRaceSoftCurrency1BonusPercent > 0 && Get(ResourceType.SoftCurrency1) > 0)
        {
            yield return new Resource {type = ResourceType.SoftCurrency1, amount = (Get(ResourceType.SoftCurrency1)*playerBuff.EndOfRaceSoftCurrency1BonusPercent)/100};
        }
    }
}
