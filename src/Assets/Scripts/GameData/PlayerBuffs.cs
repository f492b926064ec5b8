using System;
using System.Collections.Generic;
using System.Linq;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;

/// <summary>
/// The player's buffs outside the race: timed or race limited boosts to cash, key and job recharge and end of race rewards.
/// The profile's event bus hears of each buff added or removed (BuffsChangedEvent).
/// </summary>
public class PlayerBuffs : IProfileComponent
{
    private readonly List<PlayerBuff> buffs = new List<PlayerBuff>();
    private readonly PlayerProfile profile;

    public PlayerBuffs(PlayerProfile profile)
    {
        this.profile = profile;
    }

    public void Dispose()
    {
    }

    public void PopulateFromTO(UserProfileTO userProfile)
    {
        buffs.Clear();
        foreach (var buffTo in userProfile.ActiveBuffs)
        {
            var buff = new PlayerBuff();
            buff.PopulateFromTO(buffTo);
            if (buff.BuffTemplate != null)
            {
                buffs.Add(buff);
            }
        }
    }

    public void PopulateToTO(UserProfileTO userProfile)
    {
        userProfile.ActiveBuffs = buffs.Select(b =>
        {
            var buffTo = new ActiveBuffTO();
            b.PopulateToTO(buffTo);
            return buffTo;
        }).ToArray();
    }

    /// <summary>
    /// Adds the buff, or lengthens the one of the same template still running
    /// </summary>
    public void AddBuff(PlayerBuffTemplate buffTemplate, int? durationSecondsOverride = null)
    {
        if (buffTemplate == null)
        {
            return;
        }

        var now = ServerTime.Instance.GetCurrentTime();
        var running = buffs.Find(b => b.BuffTemplate == buffTemplate && b.IsValidAtTime(now));
        if (running != null)
        {
            running.Add(buffTemplate, durationSecondsOverride);
        }
        else
        {
            var buff = new PlayerBuff();
            buff.Setup(buffTemplate, durationSecondsOverride);
            buffs.Add(buff);
        }
        Changed();
    }

    public void RemoveBuff(PlayerBuff buff)
    {
        if (buffs.Remove(buff))
        {
            Changed();
        }
    }

    public List<PlayerBuff> FindAll(Predicate<PlayerBuff> match)
    {
        return buffs.FindAll(match);
    }

    public IEnumerable<PlayerBuff> FindByTag(Tag tag)
    {
        return buffs.Where(b => tag != null && b.BuffTemplate.Tag == tag);
    }

    public bool HasActiveBuff(Tag tag)
    {
        var now = ServerTime.Instance.GetCurrentTime();
        return FindByTag(tag).Any(b => b.IsValidAtTime(now));
    }

    public TimeSpan GetRemainingTime(Tag tag)
    {
        var now = ServerTime.Instance.GetCurrentTime();
        var remaining = TimeSpan.Zero;
        foreach (var buff in FindByTag(tag))
        {
            if (buff.BuffType == PlayerBuff.PlayerBuffType.Timed && buff.HasEndTime && buff.EndTime - now > remaining)
            {
                remaining = buff.EndTime - now;
            }
        }
        return remaining;
    }

    public int GetRemainingRaceAmount(Tag tag)
    {
        return FindByTag(tag).Where(b => b.BuffType == PlayerBuff.PlayerBuffType.RaceLimited).Sum(b => b.RacesRemaining);
    }

    /// <summary>
    /// The templates of the buffs running now
    /// </summary>
    public PlayerBuffTemplate[] GetActiveBuffs()
    {
        var now = ServerTime.Instance.GetCurrentTime();
        return buffs.Where(b => b.IsValidAtTime(now)).Select(b => b.BuffTemplate).ToArray();
    }

    public float GetKeyRechargeRateMultiplier(DateTime time)
    {
        return 1f + buffs.Where(b => b.IsValidAtTime(time)).Sum(b => b.BuffTemplate.KeyRechargeRateBonusPercent) / 100f;
    }

    public float GetJobRechargeRateMultiplier(DateTime time)
    {
        return 1f + buffs.Where(b => b.IsValidAtTime(time)).Sum(b => b.BuffTemplate.JobRechargeRateBonusPercent) / 100f;
    }

    /// <summary>
    /// The first time after the given one at which a timed buff starts or ends, so a rate changes; DateTime.MaxValue if none does
    /// </summary>
    public DateTime GetNextBuffEvent(DateTime time)
    {
        var next = DateTime.MaxValue;
        foreach (var buff in buffs)
        {
            if (buff.BuffType != PlayerBuff.PlayerBuffType.Timed)
            {
                continue;
            }
            if (buff.StartTime > time && buff.StartTime < next)
            {
                next = buff.StartTime;
            }
            if (buff.HasEndTime && buff.EndTime > time && buff.EndTime < next)
            {
                next = buff.EndTime;
            }
        }
        return next;
    }

    /// <summary>
    /// The permanent bonus percent on a resource: the best running one, as they do not stack
    /// </summary>
    public int GetPermanentBonusForResource(ResourceType resourceType)
    {
        if (resourceType != ResourceType.SoftCurrency1)
        {
            return 0;
        }

        var now = ServerTime.Instance.GetCurrentTime();
        var running = buffs.Where(b => b.IsValidAtTime(now)).Select(b => b.BuffTemplate.PermanentCashBonusPercent);
        return running.DefaultIfEmpty(0).Max();
    }

    public int GetPermanentBonusResourceAmount(ResourceType resourceType, int amount)
    {
        return amount * GetPermanentBonusForResource(resourceType) / 100;
    }

    /// <summary>
    /// What the end of race buffs add to the resources won in a race. A race limited buff is still held at the race's
    /// end when the race counted against it, even if that was its last race.
    /// </summary>
    public ResourcesCollection GetBonusResources(ResourcesCollection sessionResources)
    {
        var now = ServerTime.Instance.GetCurrentTime();
        var bonus = new ResourcesCollection(null);
        foreach (var buff in buffs)
        {
            if (!buff.IsEndOfRaceBuff() || (buff.BuffType == PlayerBuff.PlayerBuffType.Timed && !buff.IsValidAtTime(now)))
            {
                continue;
            }
            foreach (var resource in sessionResources.ComputeBonusResources(buff.BuffTemplate))
            {
                bonus.Add(resource);
            }
        }
        return bonus;
    }

    public void RegisterRaceStart()
    {
        foreach (var buff in buffs)
        {
            buff.RegisterRaceStart();
        }
    }

    /// <summary>
    /// Drops the end of race buffs that have run out
    /// </summary>
    public void PruneRaceRewardsBuffs()
    {
        var now = ServerTime.Instance.GetCurrentTime();
        Prune(b => b.IsEndOfRaceBuff() && !b.IsValidAtTime(now));
    }

    public void PruneRaceAmountLimitedBuffs()
    {
        Prune(b => b.BuffType == PlayerBuff.PlayerBuffType.RaceLimited && b.RacesRemaining <= 0);
    }

    public void PruneBuffsByTime()
    {
        var now = ServerTime.Instance.GetCurrentTime();
        Prune(b => b.BuffType == PlayerBuff.PlayerBuffType.Timed && !b.IsValidAtTime(now));
    }

    private void Prune(Predicate<PlayerBuff> match)
    {
        if (buffs.RemoveAll(match) > 0)
        {
            Changed();
        }
    }

    private void Changed()
    {
        profile.EventBus.Fire(new BuffsChangedEvent());
    }
}
