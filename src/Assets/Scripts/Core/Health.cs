/*
 * Holds an entity's health, decaying shields and stacked invulnerability, and routes incoming
 * damage through them. TakeDamage lets shields absorb damage first and applies the rest now or
 * queues it for a number of later Tick calls; negative amounts act as heals. Tick delivers queued
 * damage that has come due and drains shields at a configured rate per second. AddInvulnerable and
 * RemoveInvulnerable keep a count so overlapping sources combine, and the shield events also serve
 * as the visual cue for invulnerability.
 */
using System.Collections.Generic;
using UnityEngine;

public class Health : ITickable, IModelComponent
{
    /// <summary>
    /// A counter rather than a flag, so each buff stack that grants invulnerability can add and
    /// remove its own share.
    /// </summary>
    private int invulnerabilities;
    public bool IsInvulnerable { get { return invulnerabilities > 0; } }
    public float MaxHealth;
    private float _currentShields;
    public float MaxShields;

    private readonly List<QueuedDamage> queuedDamage = new List<QueuedDamage>();

    public readonly Command<float, float> OnHealthChanged = new Command<float, float>();
    public readonly Command OnShieldActivated = new Command();
    public readonly Command OnShieldDepleted = new Command();
    public readonly Command<string> OnDeath = new Command<string>();

    public void Init()
    {
        OnHealthChanged.AddListener(HealthChanged);
        OnDeath.AddListener(Death);
    }

    private void Death(string damageSource)
    {
    }

    private void HealthChanged(float newHealth, float change)
    {
    }

    public float CurrentShields
    {
        get
        {
            return _currentShields;
        }
        set
        {
            // Shield events fire only when shields cross between empty and non-empty, and they are
            // suppressed while invulnerable because invulnerability has already raised the
            // activated event.
            if (_currentShields <= 0 && value > 0)
            {
                if (!IsInvulnerable)
                {
                    OnShieldActivated.Fire();
                }
            }
            else if (_currentShields > 0 && value <= 0)
            {
                if (!IsInvulnerable)
                {
                    OnShieldDepleted.Fire();
                }
            }
            _currentShields = value;
        }
    }

    public float ShieldPercentage { get { return CurrentShields > 0 ? CurrentShields/MaxShields : 0; } }
    public float CurrentHealth { 
        get { return _currentHealth; }
        set
        {
            _currentHealth = value;
            if (_currentHealth < 0)
            {
                _currentHealth = 0;
            }
        }
    }
    public float HealthPercentage { get { return CurrentHealth / MaxHealth; } }
    private float _currentHealth;
    public bool IsAlive { get { return CurrentHealth > 0; } }


    /// <summary>
    /// Returns amount taken from health (i.e. shields-shielded damage)
    /// </summary>
    public float TakeDamage(float damage, string damageSource, bool piercing = false, int delay = 0)
    {
        // Piercing hits, including heals sent with piercing set, get through invulnerability.
        if (!piercing && IsInvulnerable)
        {
            return 0;
        }

        // Example: shields 10 and damage 25 leave shields at 0 and 15 damage. A negative amount
        // gives a negative minimum, so shields are untouched and the full heal passes on.
        float amountShielded = Mathf.Min(CurrentShields, damage);
        if (amountShielded > 0)
        {
            CurrentShields -= amountShielded;
            damage -= amountShielded;
        }
        // Shields are spent immediately even when the rest is delayed or the target is already
        // dead; a dead target returns 0. The returned amount includes queued damage.
        if (IsAlive && damage != 0)
        {
            if (delay <= 0)
            {
                ApplyDamage(damage, damageSource);
            }
            else
            {
                queuedDamage.Add(new QueuedDamage(delay, damage, damageSource));
            }
            return damage;
        }
        return 0;

    }

    private void ApplyDamage(float damage, string damageSource)
    {
        // The setter floors health at 0, and the clamp also caps heals at MaxHealth; listeners
        // receive the requested change, not the amount actually applied.
        CurrentHealth -= damage;

        //post-process Health value
        CurrentHealth = Mathf.Clamp(CurrentHealth, 0f, MaxHealth);

        if (OnHealthChanged != null)
        {
            OnHealthChanged.Fire(CurrentHealth, damage);
        }

        if (!IsAlive && OnDeath != null)
        {
            OnDeath.Fire(damageSource);
        }
    }

    public void Tick(float deltaTime)
    {
        //queued damage
        if (queuedDamage.Count > 0)
        {
            // Walks backwards so RemoveAt does not shift unvisited items; each QueuedDamage is a
            // struct copy, so the decremented counter has to be written back. The delay counts
            // Tick calls, not seconds: a delay of 2 lands on the second Tick.
            for (int i = queuedDamage.Count - 1; i >= 0; i--)
            {
                var d = queuedDamage[i];
                d.ticksToDamage--;
                if (d.ticksToDamage <= 0)
                {
                    // Damage that comes due after death is discarded.
                    if (IsAlive) ApplyDamage(d.damage, d.damageSource);
                    queuedDamage.RemoveAt(i);
                }
                else
                {
                    queuedDamage[i] = d;
                }
            }
        }

        //shield depletion
        if (CurrentShields > 0)
        {
            // Once drained, MaxShields resets to 0, so ShieldPercentage starts over from the next
            // AddShields, which raises the maximum to the new total.
            CurrentShields -= deltaTime * GameConfigHandler.Instance.BalanceConstants.ShieldDepleteRate;
            if (CurrentShields <= 0)
            {
                CurrentShields = MaxShields = 0;
            }
        }
    }

    public void Kill(string damageSource = null, bool piercing = false)
    {
        // Health plus shields covers the whole pool because shields absorb first; without
        // piercing, an invulnerable target survives.
        TakeDamage(CurrentHealth + CurrentShields, damageSource, piercing);
    }

    internal void AddShields(int shields)
    {
        if (shields <= 0)
        {
            return;
        }

        CurrentShields += shields;

        if (CurrentShields > MaxShields)
        {
            MaxShields = CurrentShields;
        }
    }

    internal void AddInvulnerable()
    {
        invulnerabilities++;
        if (CurrentShields <= 0)
        {
            // Raises the shield visual when invulnerability starts without real shields; when
            // shields are already up, the event has already fired.
            OnShieldActivated.Fire();
        }
    }

    internal void RemoveInvulnerable()
    {
        if (invulnerabilities > 0)
        {
            invulnerabilities--;
            // Hides the visual only when the last invulnerability ends and no real shields remain.
            if (invulnerabilities <= 0 && CurrentShields <= 0)
            {
                OnShieldDepleted.Fire();
            }
        }
    }

    private struct QueuedDamage
    {
        internal int ticksToDamage;
        internal float damage;
        internal string damageSource;
        public QueuedDamage(int ticksToDamage, float damage, string damageSource)
        {
            this.ticksToDamage = ticksToDamage;
            this.damage = damage;
            this.damageSource = damageSource;
        }
    }
}
