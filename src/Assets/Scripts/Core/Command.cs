/*
 * Wraps a multicast delegate as an event that refuses duplicate listeners, in no-argument,
 * one-argument and two-argument forms that behave the same way. AddListener and RemoveListener
 * check membership through HasTrigger. When a call would add a duplicate or remove an absent
 * listener, they log a warning and leave the delegate unchanged. Fire invokes the listeners in the
 * order added and does nothing when there are none.
 */
using UnityEngine;
using System;

public class Command<T1, T2>
{
    Action<T1, T2> Trigger;

    public void Fire(T1 obj1, T2 obj2)
    {
        if (Trigger != null)
        {
            Trigger(obj1, obj2);
        }
    }

    public bool HasTrigger(Action<T1, T2> trigger)
    {
        return HasTrigger((Delegate)trigger);
    }

    /// <summary>
    /// Compares each invocation-list entry using delegate equality, which matches the same method
    /// on the same target, so a new delegate built from the same method still counts as present.
    /// </summary>
    public bool HasTrigger(Delegate trigger)
    {
        if (Trigger == null)
        {
            return false;
        }

        foreach (Delegate del in Trigger.GetInvocationList())
        {
            if (del == trigger)
            {
                return true;
            }
        }

        return false;
    }

    public void AddListener(Action<T1, T2> trigger)
    {
        // Because duplicates are refused, each listener runs at most once per Fire, and a single
        // RemoveListener call detaches it completely.
        if (HasTrigger(trigger))
        {
            Debug.LogWarning("CommandError: Listener added twice.");
            return;
        }
        Trigger += trigger;
    }

    public void RemoveListener(Action<T1, T2> trigger)
    {
        if (!HasTrigger(trigger))
        {
            Debug.LogWarning("CommandError: Listener not added.");
            return;
        }
        Trigger -= trigger;
    }
}

public class Command<T>
{
    /// <summary>
    /// Null until the first listener is added and again after the last one is removed, which is why
    /// Fire and HasTrigger check for null.
    /// </summary>
    Action<T> Trigger;

    public void Fire(T obj)
    {
        if (Trigger != null)
        {
            Trigger(obj);
        }
    }

    public bool HasTrigger(Action<T> trigger)
    {
        return HasTrigger((Delegate)trigger);
    }

    public bool HasTrigger(Delegate trigger)
    {
        if (Trigger == null)
        {
            return false;
        }

        foreach (Delegate del in Trigger.GetInvocationList())
        {
            if (del == trigger)
            {
                return true;
            }
        }

        return false;
    }

    public void AddListener(Action<T> trigger)
    {
        if (HasTrigger(trigger))
        {
            Debug.LogWarning("CommandError: Listener added twice.");
            return;
        }
        Trigger += trigger;
    }

    public void RemoveListener(Action<T> trigger)
    {
        if (!HasTrigger(trigger))
        {
            Debug.LogWarning("CommandError: Listener not added.");
            return;
        }
        Trigger -= trigger;
    }
}

public class Command
{
    Action Trigger;

    public void Fire()
    {
        if (Trigger != null)
        {
            Trigger();
        }
    }

    public bool HasTrigger(Action trigger)
    {
        return HasTrigger((Delegate)trigger);
    }

    public bool HasTrigger(Delegate trigger)
    {
        if (Trigger == null)
        {
            return false;
        }

        foreach (Delegate del in Trigger.GetInvocationList())
        {
            if (del == trigger)
            {
                return true;
            }
        }

        return false;
    }

    public void AddListener(Action trigger)
    {
        if (HasTrigger(trigger))
        {
            Debug.LogWarning("CommandError: Listener added twice.");
            return;
        }
        Trigger += trigger;
    }

    public void RemoveListener(Action trigger)
    {
        if (!HasTrigger(trigger))
        {
            Debug.LogWarning("CommandError: Listener not added.");
            return;
        }
        Trigger -= trigger;
    }
}
