/*
 * Performance events go through the regular analytics path, after application and client
 * parameters are added to the same dictionary.
 */
using System.Collections.Generic;

public class PangolinPerformanceAnalytics : PerformanceAnalytics
{
    protected override void SendEvent(string eventName, Dictionary<string, object> parameters)
    {
        PangolinAnalytics.AddApplicationParameters(parameters);
        PangolinAnalytics.AddClientParameters(parameters);
        Analytics.TrackEvent(eventName, parameters);
    }
}
