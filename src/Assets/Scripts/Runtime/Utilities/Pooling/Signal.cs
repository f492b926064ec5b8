using System;
using System.Collections.Generic;

/// <summary>
/// A list of handlers that a dispatch calls in the order they were added.
/// </summary>
public class Signal<T>
{
    private readonly List<Action<T>> handlers = new List<Action<T>>();

    public void Add(Action<T> handler)
    {
        handlers.Add(handler);
    }

    public void Dispatch(T arg)
    {
        foreach (Action<T> handler in handlers.ToArray())
        {
            handler(arg);
        }
    }
}

/// <summary>
/// A list of handlers of three arguments that a dispatch calls in the order they were added.
/// </summary>
public class Signal<T1, T2, T3>
{
    private readonly List<Action<T1, T2, T3>> handlers = new List<Action<T1, T2, T3>>();

    public void Add(Action<T1, T2, T3> handler)
    {
        handlers.Add(handler);
    }

    public void AddUnique(Action<T1, T2, T3> handler)
    {
        if (!handlers.Contains(handler))
        {
            handlers.Add(handler);
        }
    }

    /// <summary>
    /// Takes the handler off: signal -= handler.
    /// </summary>
    public static Signal<T1, T2, T3> operator -(Signal<T1, T2, T3> signal, Action<T1, T2, T3> handler)
    {
        signal.handlers.Remove(handler);
        return signal;
    }

    public void Dispatch(T1 arg1, T2 arg2, T3 arg3)
    {
        foreach (Action<T1, T2, T3> handler in handlers.ToArray())
        {
            handler(arg1, arg2, arg3);
        }
    }
}
