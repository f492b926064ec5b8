using System.Collections.Generic;

namespace CrashLogging
{
    /// <summary>
    /// The registered analytics loggers: each tracked event, login and flush goes to all of them, in the order they
    /// were added.
    /// </summary>
    public class AnalyticsLoggerManager
    {
        public static readonly AnalyticsLoggerManager instance = new AnalyticsLoggerManager();

        private readonly List<IAnalyticsLogger> loggers = new List<IAnalyticsLogger>();

        public void AddLogger(IAnalyticsLogger logger)
        {
            loggers.Add(logger);
        }

        public void OnLoggedIn(string playerId, string appVersion)
        {
            foreach (IAnalyticsLogger logger in loggers)
            {
                logger.OnLoggedIn(playerId, appVersion);
            }
        }

        public void LogEvent(string eventName, Dictionary<string, object> parameters)
        {
            foreach (IAnalyticsLogger logger in loggers)
            {
                logger.LogEvent(eventName, parameters);
            }
        }

        public void Flush()
        {
            foreach (IAnalyticsLogger logger in loggers)
            {
                logger.Flush();
            }
        }
    }
}
