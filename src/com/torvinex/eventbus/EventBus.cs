/*
 * Keeps a handler list per event type, keyed by the T of the generic call, so a handler for a base
 * type does not get events fired as a derived type. Fire calls the list in order and then each
 * child bus; the Removed flag keeps listeners taken out mid-dispatch from running off the copied
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.torvinex.eventbus
{
    /// <summary>
    /// Delivers each fired event to the listeners of its type, in the order they were added, then passes it on
    /// to the child buses. A listener given an owner is dropped once its owner is destroyed; a one-shot listener
    /// after its first event.
    /// </summary>
    public class EventBus
    {
        private class Listener
        {
            public Delegate Handler;
            public GameObject Owner;
            public bool HasOwner;
            public bool OneShot;
            public bool Removed;
        }

        private readonly Dictionary<Type, List<Listener>> listeners = new Dictionary<Type, List<Listener>>();
        private readonly List<EventBus> childBuses = new List<EventBus>();

        public void AddListener<T>(Action<T> handler, GameObject owner = null)
        {
            Add(typeof(T), handler, owner, false);
        }

        public void AddOneShotListener<T>(Action<T> handler, GameObject owner = null)
        {
            Add(typeof(T), handler, owner, true);
        }

        public void RemoveListener<T>(Action<T> handler)
        {
            List<Listener> list;
            if (listeners.TryGetValue(typeof(T), out list))
            {
                // Matches by delegate equality and removes only the first live match; a handler
                // added twice needs two calls.
                Listener listener = list.Find(l => !l.Removed && l.Handler.Equals(handler));
                if (listener != null)
                {
                    listener.Removed = true;
                    list.Remove(listener);
                }
            }
        }

        public void AddChildBusListener(EventBus child)
        {
            childBuses.Add(child);
        }

        public void RemoveChildBusListener(EventBus child)
        {
            childBuses.Remove(child);
        }

        public void Fire<T>(T evt)
        {
            List<Listener> list;
            if (listeners.TryGetValue(typeof(T), out list))
            {
                // Iterating a copy lets handlers add or remove listeners during this loop;
                // listeners added now are first called on the next Fire.
                foreach (Listener listener in list.ToArray())
                {
                    if (listener.Removed)
                    {
                        continue;
                    }

                    // UnityEngine.Object's == reports a destroyed GameObject as null, so such
                    // listeners are pruned here without their handler running.
                    if (listener.HasOwner && listener.Owner == null)
                    {
                        listener.Removed = true;
                        list.Remove(listener);
                        continue;
                    }

                    // A one-shot listener is removed before its handler runs, so if the handler
                    // fires the same type again it is not called twice.
                    if (listener.OneShot)
                    {
                        listener.Removed = true;
                        list.Remove(listener);
                    }

                    ((Action<T>)listener.Handler)(evt);
                }
            }

            foreach (EventBus child in childBuses.ToArray())
            {
                child.Fire(evt);
            }
        }

        private void Add(Type type, Delegate handler, GameObject owner, bool oneShot)
        {
            List<Listener> list;
            if (!listeners.TryGetValue(type, out list))
            {
                list = new List<Listener>();
                listeners[type] = list;
            }
            // ReferenceEquals avoids Unity's overloaded null check, so an owner already destroyed
            // when added still counts as an owner and the listener is dropped on the next Fire.
            list.Add(new Listener { Handler = handler, Owner = owner, HasOwner = !ReferenceEquals(owner, null), OneShot = oneShot });
        }
    }
}
