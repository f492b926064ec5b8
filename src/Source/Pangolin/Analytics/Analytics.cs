/*
 * One static instance holds the session id, start time and active flag, and every static method
 * reads or writes it. StartSession is ignored while a session is active, so the id and start time
 * stay fixed until EndSession clears the flag and flushes the loggers. TrackEvent adds device
 * parameters when ApplicationAnalytics is set, then hands the event to AnalyticsLoggerManager.
 */
using System;
using System.Collections.Generic;
using CrashLogging;

/// <summary>
/// The analytics session: tracks the game's events, with the device's parameters, and hands them to the registered
/// loggers.
/// </summary>
public class Analytics
{
    private static readonly Analytics instance = new Analytics();

    public static BaseApplicationAnalytics ApplicationAnalytics { get; set; }

    public Guid SessionId { get; private set; }
    private DateTime sessionStartTime;
    private bool sessionActive;

    public static Analytics GetInstance()
    {
        return instance;
    }

    public static void AddLogger<TLogger, TSettings>(TSettings settings, IObjectSchemaMapper mapper)
        where TLogger : AnalyticsLogger<TSettings>, new()
    {
        var logger = new TLogger();
        logger.Init(settings, mapper);
        AnalyticsLoggerManager.instance.AddLogger(logger);
    }

    public static void StartSession()
    {
        if (instance.sessionActive)
        {
            return;
        }
        // Each new session gets a fresh id, including one started again after EndSession.
        instance.SessionId = Guid.NewGuid();
        instance.sessionStartTime = DateTime.UtcNow;
        instance.sessionActive = true;
    }

    public static void EndSession()
    {
        if (!instance.sessionActive)
        {
            return;
        }
        instance.sessionActive = false;
        // Flushing here sends any records the loggers still hold when the session closes.
        AnalyticsLoggerManager.instance.Flush();
    }

    public static void OnLoggedIn(string playerId)
    {
        // The app version is null when no ApplicationAnalytics has been set.
        AnalyticsLoggerManager.instance.OnLoggedIn(playerId, ApplicationAnalytics != null ? ApplicationAnalytics.GetAppVersion() : null);
    }

    public static void AddSessionParameters(Dictionary<string, object> parameters)
    {
        parameters["session:id"] = instance.SessionId.ToString();
        // Before any StartSession, these are the default Guid and DateTime values.
        parameters["session:start_time"] = DateUtils.DateTimeToUnixMs(instance.sessionStartTime);
    }

    public static void AddSessionEndParameters(Dictionary<string, object> parameters)
    {
        AddSessionParameters(parameters);
        // The length is truncated to whole seconds: a session of 90.7 seconds reports 90.
        parameters["session:length"] = (long)(DateTime.UtcNow - instance.sessionStartTime).TotalSeconds;
    }

    public static void TrackEvent(string eventName, Dictionary<string, object> parameters)
    {
        if (ApplicationAnalytics != null)
        {
            // These keys are written into the caller's dictionary and overwrite any values already
            // under them.
            parameters["device:language"] = ApplicationAnalytics.GetLanguageID();
            parameters["device:region"] = ApplicationAnalytics.GetRegion();
            parameters["device:dpi"] = ApplicationAnalytics.GetScreenDpi();
        }
        AnalyticsLoggerManager.instance.LogEvent(eventName, parameters);
    }
}
