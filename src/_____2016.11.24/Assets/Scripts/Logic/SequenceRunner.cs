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
    private readonly List<Func<IEnumerator>> queue = new List<Func<IEnumerator>>();
    private int insertedCount;
    private IPangolinCoroutineRunner runner;
    private int generation;
    private int lastTickFrame = -1;
    private bool paused;
    private bool sequenceRunning;

    /// <summary>
    /// Runs the queue on the runner, unless it already runs there.
    /// </summary>
    public void Activate(IPangolinCoroutineRunner coroutineRunner)
    {
        // A runner whose object was disabled has dropped the loop: it no longer ticks.
        if (runner == coroutineRunner && lastTickFrame >= Time.frameCount - 1)
        {
            return;
        }
        runner = coroutineRunner;
        generation++;
        sequenceRunning = false;
        runner.StartProfiledCoroutine("SequenceRunner", Run(generation));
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
        return sequenceRunning || queue.Count > 0;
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

    private IEnumerator Run(int runGeneration)
    {
        while (runGeneration == generation)
        {
            lastTickFrame = Time.frameCount;
            if (!paused && !sequenceRunning && queue.Count > 0)
            {
                Func<IEnumerator> sequence = queue[0];
                queue.RemoveAt(0);
                if (insertedCount > 0)
                {
                    insertedCount--;
                }
                sequenceRunning = true;
                runner.StartProfiledCoroutine("SequenceRunner sequence", RunSequence(sequence(), runGeneration));
            }
            yield return null;
        }
    }

    private IEnumerator RunSequence(IEnumerator sequence, int runGeneration)
    {
        yield return sequence;
        if (runGeneration == generation)
        {
            sequenceRunning = false;
        }
    }
}
