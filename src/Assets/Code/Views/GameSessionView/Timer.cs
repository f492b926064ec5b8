/*
 * Measures progress toward a duration using Unity's Time.time, and supports pause and resume.
 * While the timer is paused, the start time it reports moves forward with the clock, so elapsed
 * time stays frozen. Resume then stores that shifted start.
 */
using UnityEngine;

public class Timer
{
    private float startTime;
    private float Duration;
    private float PauseTime;

    public Timer()
    {

    }

    private float StartTime
    {
        get
        {
            if (Paused)
            {
                // Example: started at 10 and paused at 14, a read at 20 reports a start of 16, so
                // the elapsed time stays at 4.
                return Time.time - (PauseTime - startTime);
            }
            else
            {
                return startTime;
            }
        }
    }

    public bool Paused { get; private set; }

    public void Start( float duration)
    {
        startTime = Time.time;
        Duration = duration;
        Paused = false;
    }

    public void Pause()
    {
        if (Paused)
            return;

        Paused = true;
        PauseTime = Time.time;
    }

    public void Resume()
    {
        if (!Paused)
            return;

        startTime = StartTime;
        Paused = false;
    }

    public float GetCompletionPercentage()
    {
        // A zero or unset duration reports 0 here, while Finished would already be true.
        if (Duration <= 0f)
        {
            return 0f;
        }
        float t = Time.time - StartTime;
        float pct = t / Duration;
        if (pct >= 1f)
        {
            return 1f;
        }

        return pct;
    }

    public bool Finished
    {
        get
        {
            return (Time.time - StartTime) >= Duration;
        }
    }

    public void Reset()
    {
        startTime = 0;
        Duration = 0;
        PauseTime = 0;
        Paused = false;
    }
}
