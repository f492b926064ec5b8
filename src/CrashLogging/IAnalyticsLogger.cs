/*
 * A logger receives the player's login, tracked events with their parameters, and flush requests.
 */
using System.Collections.Generic;

namespace CrashLogging
{
    /// <summary>
    /// Somewhere analytics events go.
    /// </summary>
    public interface IAnalyticsLogger
    {
        void OnLoggedIn(string playerId, string appVersion);
        void LogEvent(string eventName, Dictionary<string, object> parameters);
        void Flush();
    }
}
