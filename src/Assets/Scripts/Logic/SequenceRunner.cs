using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A queue of UI sequences (coroutines: a dialog to show and wait on, a reward to count up) run one after another
/// on a coroutine runner. While paused it starts none; the one under way goes on to its end.
/// </summary>
public class SequenceRunner
{
    // A loop over the queue, running on a coroutine runner; it dies with the runner's object.
    private class Loop
    {
        /// <summary>
        /// Frame of this loop's last tick; a sequence whose loop missed a frame counts as dropped.
        /// </summary>
        public int LastTick = -1;
    }

    private class Running
    {
        public Loop Loop;
        public bool Done;
    }

    private readonly List<Func<IEnumerator>> queue = new List<Func<IEnumerator>>();
    /// <summary>
    /// Count of InsertAppend entries at the queue's head, so later inserts go behind them but ahead
    /// of appended ones.
    /// </summary>
    private int insertedCount;
    private IPangolinCoroutineRunner runner;
    private Loop owner;
    private Running current;
    private bool paused;

    /// <summary>
    /// Runs the queue on the runner from now on. A loop run before goes once the sequence it has under way ends.
    /// </summary>
    public void Activate(IPangolinCoroutineRunner coroutineRunner)
    {
        runner = coroutineRunner;
        // Older loops are no longer owner and stop once their own sequence ends.
        owner = new Loop();
        runner.StartProfiledCoroutine("SequenceRunner", Run(owner));
    }

    public void Pause(bool pause)
    {
        paused = pause;
    }

    /// <summary>
    /// Drops the sequences waiting; the one under way goes on.
    /// </summary>
    public void Clear()
    {
        queue.Clear();
        insertedCount = 0;
    }

    public bool HasAnythingToDo()
    {
        // current may hold an ended sequence until the next tick, so Done is checked too.
        return (current != null && !current.Done) || queue.Count > 0;
    }

    public void QueueAppend(Func<IEnumerator> sequence)
    {
        queue.Add(sequence);
    }

    public void QueueAppend<T>(Func<T, IEnumerator> sequence, T arg)
    {
        QueueAppend(() => sequence(arg));
    }

    public void QueueAppend<T1, T2>(Func<T1, T2, IEnumerator> sequence, T1 arg1, T2 arg2)
    {
        QueueAppend(() => sequence(arg1, arg2));
    }

    public void QueueAppend<T1, T2, T3>(Func<T1, T2, T3, IEnumerator> sequence, T1 arg1, T2 arg2, T3 arg3)
    {
        QueueAppend(() => sequence(arg1, arg2, arg3));
    }

    public void QueueAppend<T1, T2, T3, T4>(Func<T1, T2, T3, T4, IEnumerator> sequence, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
    {
        QueueAppend(() => sequence(arg1, arg2, arg3, arg4));
    }

    /// <summary>
    /// Puts the sequence ahead of those queued, behind those inserted before it.
    /// </summary>
    public void InsertAppend(Func<IEnumerator> sequence)
    {
        queue.Insert(insertedCount, sequence);
        insertedCount++;
    }

    public void InsertAppend<T>(Func<T, IEnumerator> sequence, T arg)
    {
        InsertAppend(() => sequence(arg));
    }

    public void InsertAppend<T1, T2, T3>(Func<T1, T2, T3, IEnumerator> sequence, T1 arg1, T2 arg2, T3 arg3)
    {
        InsertAppend(() => sequence(arg1, arg2, arg3));
    }

    public void InsertAppend<T1, T2, T3, T4>(Func<T1, T2, T3, T4, IEnumerator> sequence, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
    {
        InsertAppend(() => sequence(arg1, arg2, arg3, arg4));
    }

    /// <summary>
    /// Queues playing the object's animation sequences of the tag, then waiting the time given, and until they
    /// have played if asked.
    /// </summary>
    public void QueueAnimSequence(GameObject target, string tag, float wait, bool waitForComplete)
    {
        QueueAppend(() => PlayAnimSequence(target, tag, wait, waitForComplete));
    }

    public void QueueAnimSequence(GameObject target, string tag, bool waitForComplete)
    {
        QueueAnimSequence(target, tag, 0f, waitForComplete);
    }

    private static IEnumerator PlayAnimSequence(GameObject target, string tag, float wait, bool waitForComplete)
    {
        if (target == null)
        {
            yield break;
        }
        List<UIAnimSequence> playing = UIAnimSequence.PlaySequence(target, tag);
        if (wait > 0f)
        {
            yield return new WaitForSeconds(wait);
        }
        // Destroyed sequences (null) count as finished.
        while (waitForComplete && playing.Exists(s => s != null && s.IsPlaying()))
        {
            yield return null;
        }
    }

    private IEnumerator Run(Loop loop)
    {
        while (true)
        {
            // Stamped first so this loop's own sequence never looks dropped. At frame 100 a stamp
            // of 99 counts as alive, as the loop may tick later in the frame; 98 does not.
            loop.LastTick = Time.frameCount;
            // A sequence is over once it has ended, or once its loop stopped ticking: its runner dropped both.
            if (current != null && (current.Done || current.Loop.LastTick < Time.frameCount - 1))
            {
                current = null;
            }

            // A superseded loop ticks only to keep its own sequence alive.
            if (loop != owner)
            {
                if (current == null || current.Loop != loop)
                {
                    yield break;
                }
            }
            else if (!paused && current == null && queue.Count > 0)
            {
                Func<IEnumerator> sequence = queue[0];
                queue.RemoveAt(0);
                // Inserted entries sit at the head, so taking the head uses one up.
                if (insertedCount > 0)
                {
                    insertedCount--;
                }
                // Set before starting so HasAnythingToDo is true this frame; the factory runs only
                // now, when its turn comes.
                current = new Running { Loop = loop };
                runner.StartProfiledCoroutine("SequenceRunner sequence", RunSequence(sequence(), current));
            }
            yield return null;
        }
    }

    private IEnumerator RunSequence(IEnumerator sequence, Running running)
    {
        // Resumes when the nested sequence ends; if the runner stops first, Done is never set and
        // the LastTick check ends it.
        yield return sequence;
        running.Done = true;
    }
}
