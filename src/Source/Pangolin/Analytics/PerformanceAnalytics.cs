/*
 * All times come from Time.realtimeSinceStartup, so time scale does not affect them. Pending
 * transitions are kept by name, so several can run at once. A frame-rate session needs
 * StartSession, then Tick once per frame, then EndSessionAndReport. Subclasses decide how
 * SendEvent delivers each event.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Measures how the app performs: how long it takes to start, how long scene transitions take, and the frame
/// rate over a session (a race), each reported as an analytics event.
/// </summary>
public abstract class PerformanceAnalytics
{
    private readonly Dictionary<string, float> transitionStarts = new Dictionary<string, float>();
    private float startupSeconds;
    private float sessionStart;
    private int sessionFrames;
    private float slowestFrame;

    public void AppStartupComplete()
    {
        // SendAppStartupEvent reports this value, so it reads 0.00 if called before this.
        startupSeconds = Time.realtimeSinceStartup;
    }

    public void SendAppStartupEvent()
    {
        SendEvent("perf.startup", new Dictionary<string, object>
        {
            { "attributes:startup_seconds", startupSeconds.ToString("0.00") }
        });
    }

    public void StartSceneTransition(string name)
    {
        // Starting a name that is already pending restarts its timer.
        transitionStarts[name] = Time.realtimeSinceStartup;
    }

    public void CompleteSceneTransition(string name)
    {
        float start;
        // A name that was never started, or has already completed, sends nothing.
        if (!transitionStarts.TryGetValue(name, out start))
        {
            return;
        }
        transitionStarts.Remove(name);
        SendEvent("perf.transition", new Dictionary<string, object>
        {
            { "attributes:transition", name },
            { "attributes:transition_seconds", (Time.realtimeSinceStartup - start).ToString("0.00") }
        });
    }

    public void StartSession()
    {
        sessionStart = Time.realtimeSinceStartup;
        sessionFrames = 0;
        slowestFrame = 0f;
    }

    public void Tick()
    {
        sessionFrames++;
        // unscaledDeltaTime keeps slow motion or pause from changing the frame times measured.
        slowestFrame = Mathf.Max(slowestFrame, Time.unscaledDeltaTime);
    }

    public void EndSessionAndReport()
    {
        float seconds = Time.realtimeSinceStartup - sessionStart;
        SendEvent("perf.session", new Dictionary<string, object>
        {
            { "attributes:session_seconds", seconds.ToString("0.00") },
            { "attributes:frames", sessionFrames.ToString() },
            { "attributes:average_fps", (seconds > 0f ? sessionFrames / seconds : 0f).ToString("0.0") },
            { "attributes:slowest_frame_ms", (slowestFrame * 1000f).ToString("0") }
        });
    }

    protected abstract void SendEvent(string eventName, Dictionary<string, object> parameters);
}
