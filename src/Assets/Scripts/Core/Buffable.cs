/*
 * Tracks timed, permanent and single-use buffs on one entity and folds them into combined combat
 * stats. AddBuff either applies a single-use template's damage, heal and shields to the linked
 * Health at once, or records a BuffModel in ActiveBuffs and raises that template's count in
 * ActiveStacks. The stat properties recompute over ActiveBuffs on every read. Tick advances a
 * private clock in fixed half-second steps, expiring buffs and applying periodic damage, heal and
 * shields at each step. Init must run before any buff that touches Health is added, and each add
 * or removal fires the events that start or stop the template's sound.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using com.torvinex.pangolin.config;

public class Buffable : ITickable, IModelComponent
{
    /// <summary>
    /// Receives invulnerability counts, periodic damage, heals and shields; it is set only by Init.
    /// </summary>
    private Health Health;
	public readonly Command<BuffTemplate> OnBuffActivatedEvent = new Command<BuffTemplate>();
    public readonly Command<BuffTemplate> OnBuffDeactivatedEvent = new Command<BuffTemplate>();

    /// <summary>
    /// Number of live BuffModel entries per template, kept beside ActiveBuffs so stack caps can be
    /// checked without scanning; each removal path decrements it.
    /// </summary>
    private Dictionary<BuffTemplate, int> ActiveStacks = new Dictionary<BuffTemplate, int>();
    /// <summary>
    /// One entry per active stack, in the order added; single-use buffs never enter it.
    /// </summary>
    private List<BuffModel> ActiveBuffs = new List<BuffModel>();

    /// <summary>
    /// Time of the next half-second effect step on the buff clock; it starts at zero, so the first
    /// Tick applies effects immediately.
    /// </summary>
    private float NextTick;
    /// <summary>
    /// Buff clock in seconds, advanced only by Tick; new buffs are stamped with it, so their start
    /// and end times are relative to this clock.
    /// </summary>
    private float CurrentTime;

    public void Init(Health health)
    {
        Health = health;
        // Registering these handlers here means every Fire on the events, including from the
        // removal paths, starts or stops the template's sound.
        OnBuffActivatedEvent.AddListener(BuffActivated);
        OnBuffDeactivatedEvent.AddListener(BuffDeactivated);
    }


    /// <summary>
    /// Stops the template's sound once per removed stack; templates with an empty sfxEvent do
    /// nothing.
    /// </summary>
    private void BuffDeactivated(BuffTemplate buff)
    {
        if (!string.IsNullOrEmpty(buff.sfxEvent))
        {
            App.Instance.Sound.Stop(buff.sfxEvent);
        }
    }

    private void BuffActivated(BuffTemplate buff)
    {
        if (!string.IsNullOrEmpty(buff.sfxEvent))
        {
            App.Instance.Sound.Play(buff.sfxEvent);
        }
    }

    /// <summary>
    /// Summed across all active stacks, so three stacks of a 5-damage buff give 15; Tick deals this
    /// amount at every half-second step.
    /// </summary>
    public int Damage
    {
        get
        {
            int damage = 0;
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                damage += ActiveBuffs[i].Template.damage;
            }
            return damage;
        }
    }

    public int Heal
    {
        get
        {
            int heal = 0;
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                heal += ActiveBuffs[i].Template.heal;
            }
            return heal;
        }
    }

    public int Shields
    {
        get
        {
            int shields = 0;
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                shields += ActiveBuffs[i].Template.shields;
            }
            return shields;
        }
    }

    public int DamageBonus
    {
        get
        {
            int bonus = 0;
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                bonus += ActiveBuffs[i].Template.damageBonus;
            }
            return bonus;
        }
    }

    /// <summary>
    /// Multiplicative fold that starts at 1 and multiplies each stack's factor, so two stacks of
    /// 1.5 give 2.25 and no buffs give 1; the XP, cash, speed, fire rate, difficulty and collision
    /// scale modifiers work the same way.
    /// </summary>
    public float DamageModifier
    {
        get
        {
            var modifier = 1f;
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                modifier *= ActiveBuffs[i].Template.damageModifier;
            }
            return modifier;
        }
    }

    public float XPModifier
    {
        get
        {
            var modifier = 1f;
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                modifier *= ActiveBuffs[i].Template.xpModifier;
            }
            return modifier;
        }
    }

    public float CashModifier
    {
        get
        {
            var modifier = 1f;
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                modifier *= ActiveBuffs[i].Template.cashModifier;
            }
            return modifier;
        }
    }

    /// <summary>
    /// Additive bonuses such as this one and DifficultyBonus start at 0 and sum each stack's value.
    /// </summary>
    public float SpeedBonus
    {
        get
        {
            float bonus = 0;
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                bonus += ActiveBuffs[i].Template.speedBonus;
            }
            return bonus;
        }
    }

    public float SpeedModifier
    {
        get
        {
            var modifier = 1f;
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                modifier *= ActiveBuffs[i].Template.speedModifer;
            }
            return modifier;
        }

    }

    public float FireRateModifier
    {
        get
        {
            var modifier = 1f;
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                modifier *= ActiveBuffs[i].Template.fireRateModifier;
            }
            return modifier;
        }

    }

    public float ShotCountModifier
    {
        get
        {
            var modifier = 1;
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                modifier *= ActiveBuffs[i].Template.shotCountModifier;
            }
            return modifier;
        }
    }

    public int ExtraShots
    {
        get
        {
            var extra = 0;
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                extra += ActiveBuffs[i].Template.extraShots;
            }
            return extra;
        }
    }

    public float DifficultyModifier
    {
        get
        {
            var modifier = 1f;
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                modifier *= ActiveBuffs[i].Template.difficultyModifier;
            }
            return modifier;
        }
    }

    public float DifficultyBonus
    {
        get
        {
            float bonus = 0;
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                bonus += ActiveBuffs[i].Template.difficultyBonus;
            }
            return bonus;
        }
    }
    public float CollisionScaleModifier
    {
        get
        {
            var modifier = 1f;
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                modifier *= ActiveBuffs[i].Template.collisionScaleModifier;
            }
            return modifier;
        }
    }

    /// <summary>
    /// This modifier is additive from 0, so with no buffs it returns 0, and stacks of 0.1 and 0.2
    /// give 0.3.
    /// </summary>
    public float ScoreModifier
    {
        get
        {
            float modifier = 0;
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                modifier += ActiveBuffs[i].Template.scoreModifier;
            }
            return modifier;
        }
    }

    /// <summary>
    /// The flag properties are true as soon as any active stack has the flag set; the loop stops at
    /// the first match.
    /// </summary>
    public bool Piercing
    {
        get
        {
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                if (ActiveBuffs[i].Template.piercing)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool Magnet
    {
        get
        {
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                if (ActiveBuffs[i].Template.magnet)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool Zoom
    {
        get
        {
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                if (ActiveBuffs[i].Template.zoom)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool Critical
    {
        get
        {
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                if (ActiveBuffs[i].Template.critical)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Matches by template id, so a different template object with the same id also counts as
    /// active.
    /// </summary>
    public bool IsBuffActive(BuffTemplate template)
    {
        return (ActiveBuffs.Find(s => s.Template.id == template.id) != null);
    }

    /// <summary>
    /// Ignoring null lets the template overload pass a failed lookup straight through; the removal,
    /// the invulnerability release, the stack decrement and the event all apply to this one stack
    /// only.
    /// </summary>
    public void RemoveBuff(BuffModel model)
    {
        if (model == null)
            return;

        ActiveBuffs.Remove(model);
        BuffRemoved(model);
        ActiveStacks[model.Template]--;
        OnBuffDeactivatedEvent.Fire(model.Template);
    }

    /// <summary>
    /// Removes the buff identified by the template. In case of stackable buffs, removes the last activated one
    /// </summary>
    /// <param name="buffTemplate">Template of the buff to remove</param>
    public void RemoveBuff(BuffTemplate buffTemplate)
    {
        // Matches by template reference, whereas IsBuffActive compares ids.
        BuffModel model = ActiveBuffs.Find(s => s.Template == buffTemplate);
        RemoveBuff(model);
    }

    public void RemoveAllBuffs()
    {
        // Iterates a copy so entries can be removed from ActiveBuffs inside the loop; each stack
        // fires its own deactivation event.
        var buffs = new List<BuffModel>(ActiveBuffs);
        if (buffs != null)
        {
            foreach (BuffModel model in buffs)
            {
                if(ActiveBuffs.Remove(model))
                {
                    BuffRemoved(model);
                }
                ActiveStacks[model.Template]--;
                OnBuffDeactivatedEvent.Fire(model.Template);
            }
        }
    }

    /// <summary>
    /// Removes all buffs of the same type
    /// </summary>
    /// <param name="buffTemplate">Type of buff to remove</param>
    private void RemoveAllBuffs(BuffTemplate buffTemplate)
    {
        // Every stack of the template is removed, and each one fires its own deactivation event.
        List<BuffModel> models = ActiveBuffs.FindAll(s => s.Template == buffTemplate);
        if (models != null)
        {
            foreach(BuffModel model in models)
            {
                if(ActiveBuffs.Remove(model))
                {
                    BuffRemoved(model);
                }
                ActiveStacks[model.Template]--;
                OnBuffDeactivatedEvent.Fire(model.Template);
            }
        }
    }

    /// <summary>
    /// Releases one invulnerability count per invulnerable stack removed, matching the one added
    /// per stack in AddBuff, so Health stays invulnerable until the last such stack is gone.
    /// </summary>
    private void BuffRemoved(BuffModel model)
    {
        if (model.Template.invulnerable)
        {
            Health.RemoveInvulnerable();
        }
    }

    /// <summary>
    /// Returns 0 for templates never added; once all stacks are removed, the entry stays at 0
    /// rather than being deleted.
    /// </summary>
    public int GetStackCount(BuffTemplate buffTemplate)
    {
        int count;
        if (ActiveStacks.TryGetValue(buffTemplate, out count))
            return count;

        return 0;
    }

    public void AddBuff(BuffTemplate buffTemplate)
    {
        if (buffTemplate == null)
            return;

        //check stack count against max and early out if necessary
        int stackCount = GetStackCount(buffTemplate);
        // Re-adding a time-based template that opts in resets every existing stack to a full
        // duration from now, even when the cap below then rejects the new stack. Example: duration
        // 5, cap 2, two stacks active at time 8: both now end at 13, and the call returns without
        // adding a stack or firing the activation event.
        if(stackCount > 0)
        {
            if (buffTemplate.refreshDurationOnStack && buffTemplate.lifeTimeType == BuffLifetimeType.TimeBased)
            {
                List<BuffModel> models = ActiveBuffs.FindAll(s => s.Template == buffTemplate);
                for(int i = 0; i < models.Count; i++)
                {
                    models[i].StartTime = CurrentTime;
                    models[i].EndTime = CurrentTime + buffTemplate.duration;
                }
            }
        }
        // A stacks value of 0 or less means there is no cap.
        if(buffTemplate.stacks > 0)
        {
            if (stackCount >= buffTemplate.stacks)
                return;
        }
        // Add new buff
        if (buffTemplate.lifeTimeType != BuffLifetimeType.SingleUse)
        {
            BuffModel buffModel = new BuffModel();
            buffModel.Template = buffTemplate;
            buffModel.StartTime = CurrentTime;
            if (buffModel.Template.lifeTimeType == BuffLifetimeType.TimeBased)
            {
                buffModel.EndTime = buffModel.StartTime + buffModel.Template.duration;
            }

            if (buffTemplate.invulnerable)
            {
                Health.AddInvulnerable();
            }

            // Written from the count read above, so the dictionary and the list grow together.
            ActiveStacks[buffTemplate] = stackCount + 1;
            ActiveBuffs.Add(buffModel);
        }
        else
        {
            // Single-use templates apply their amounts once and are never tracked, so they never
            // count toward stacks; the heal goes through TakeDamage as a negative amount with
            // piercing set, so invulnerability does not block it.
            if (buffTemplate.damage > 0)
            {
                Health.TakeDamage(buffTemplate.damage, DamageSources.GetBuff(buffTemplate), false);
            }

            if (buffTemplate.heal > 0)
            {
                Health.TakeDamage(-buffTemplate.heal, null, true);
            }

            if (buffTemplate.shields > 0)
            {
                Health.AddShields(buffTemplate.shields);
            }
        }

        // Fires for both tracked and single-use buffs, but not when the stack cap rejected the
        // call.
        OnBuffActivatedEvent.Fire(buffTemplate);
    }

    /// <summary>
    /// Returns the live list itself, so callers see later adds and removals.
    /// </summary>
    public List<BuffModel> GetActiveBuffs()
    {
        return ActiveBuffs;
    }


    public void Tick(float deltaTime)
    {
        // Effects are applied in fixed half-second steps regardless of frame rate. Example:
        // CurrentTime 0, NextTick 0 and deltaTime 1.2 give steps at 0, 0.5 and 1.0, leaving
        // NextTick at 1.5; a following deltaTime of 0.2 reaches 1.4 and runs no step.
        float stepTime = CurrentTime + deltaTime;

        while (NextTick < stepTime)
        {
            // Expiring first at each step time means a buff ending exactly at that time has no
            // effect on that step.
            RemoveExpiredBuffs(NextTick);

            if (Damage > 0)
            {
                // Damage is summed again on each read; the source string lists every active buff,
                // not only the damaging ones.
                Health.TakeDamage(Damage, DamageSources.GetBuff(ActiveBuffs), false);
            }

            if (Heal > 0)
            {
                Health.TakeDamage(-Heal, null, true);

            }

            if (Shields > 0)
            {
                Health.AddShields(Shields);

            }

            NextTick += .5f;
        }

        // Removes buffs that end between the last step and the frame time, so their expiry does
        // not wait for the next half-second step.
        RemoveExpiredBuffs(stepTime);

        CurrentTime = stepTime;
    }

    /// <summary>
    /// Walks forward and moves the index back after RemoveAt so the next element is not skipped.
    /// The deactivation event fires before the buff leaves the list, so listeners still see it in
    /// GetActiveBuffs and in the stack count.
    /// </summary>
    private void RemoveExpiredBuffs(float targetTime)
    {
        for (int i = 0; i < ActiveBuffs.Count; i++)
        {
            BuffModel buff = ActiveBuffs[i];

            bool expired = false;
            switch (buff.Template.lifeTimeType)
            {
                case BuffLifetimeType.TimeBased:
                    {
                        if (buff.EndTime <= targetTime)
                        {
                            expired = true;
                        }
                    }
                    break;

                case BuffLifetimeType.Permanent:
                    {
                        // Do nothing here, so as not to nest another if
                    }
                    break;
            }

            if (expired)
            {
                OnBuffDeactivatedEvent.Fire(buff.Template);
                BuffRemoved(buff);
                ActiveBuffs.RemoveAt(i--);
                ActiveStacks[buff.Template]--;
            }
        }
    }
}
