// Stands in for the Unity engine: runs the coroutines of scripts, each resumed when what it yielded is over.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    internal sealed class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator started;
        public Coroutine handle;
        public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        public bool done;
        public int afterFrame = -1;
        public float untilTime = -1f;
        public bool endOfFrame;
        public Routine waitingOn;
        public readonly List<Routine> waiters = new List<Routine>();
    }

    internal static class Coroutines
    {
        private static readonly List<Routine> running = new List<Routine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { owner = owner, started = routine };
            r.handle = new Coroutine { routine = r };
            r.stack.Push(routine);
            running.Add(r);
            Advance(r);
            return r.handle;
        }

        // Runs the coroutine on until it yields something to wait for, or ends.
        private static void Advance(Routine r)
        {
            while (!r.done)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(r);
                    return;
                }
                if (r.done) return;
                if (!more)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0)
                    {
                        Finish(r);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is WaitForSeconds wait)
                {
                    r.untilTime = Time.time + wait.seconds;
                    r.afterFrame = Time.frameCount;
                    return;
                }
                if (yielded is WaitForEndOfFrame)
                {
                    r.endOfFrame = true;
                    return;
                }
                if (yielded is Coroutine c)
                {
                    if (c.routine == null || c.routine.done) continue;
                    r.waitingOn = c.routine;
                    c.routine.waiters.Add(r);
                    return;
                }
                if (yielded is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                r.afterFrame = Time.frameCount;
                return;
            }
        }

        private static void Finish(Routine r)
        {
            r.done = true;
            running.Remove(r);
            foreach (Routine waiter in r.waiters.ToArray())
            {
                waiter.waitingOn = null;
                if (!waiter.done) Advance(waiter);
            }
            r.waiters.Clear();
        }

        private static void Halt(Routine r)
        {
            r.done = true;
            running.Remove(r);
            foreach (Routine waiter in r.waiters)
            {
                waiter.waitingOn = null;
                waiter.afterFrame = Time.frameCount;
            }
            r.waiters.Clear();
        }

        // Resumes the coroutines whose wait is over; run each frame after Update.
        public static void Tick()
        {
            foreach (Routine r in running.ToArray())
            {
                if (r.done || r.endOfFrame || r.waitingOn != null || Time.frameCount <= r.afterFrame) continue;
                if (r.untilTime >= 0f && Time.time < r.untilTime) continue;
                r.untilTime = -1f;
                Advance(r);
            }
        }

        // Resumes the coroutines waiting for the end of the frame.
        public static void EndOfFrame()
        {
            foreach (Routine r in running.ToArray())
            {
                if (r.done || !r.endOfFrame) continue;
                r.endOfFrame = false;
                Advance(r);
            }
        }

        public static void Stop(MonoBehaviour owner, Coroutine coroutine)
        {
            if (coroutine?.routine != null && ReferenceEquals(coroutine.routine.owner, owner) && !coroutine.routine.done) Halt(coroutine.routine);
        }

        public static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            Routine r = running.Find(x => ReferenceEquals(x.owner, owner) && x.started == routine);
            if (r != null) Halt(r);
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Routine r in running.ToArray())
            {
                if (ReferenceEquals(r.owner, owner)) Halt(r);
            }
        }

        public static void Clear()
        {
            foreach (Routine r in running.ToArray()) r.done = true;
            running.Clear();
        }
    }
}
