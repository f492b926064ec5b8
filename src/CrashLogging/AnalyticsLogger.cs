using System.Collections.Generic;

namespace CrashLogging
{
    /// <summary>
    /// An analytics logger set up with its settings and the mapper that turns an event into the logger's records.
    /// </summary>
    public abstract class AnalyticsLogger<TSettings> : IAnalyticsLogger
    {
        protected TSettings Settings { get; private set; }
        protected IObjectSchemaMapper Mapper { get; private set; }

        public void Init(TSettings settings, IObjectSchemaMapper mapper)
        {
            Settings = settings;
            Mapper = mapper;
            OnInit();
        }

        protected virtual void OnInit()
        {
        }

        public virtual void OnLoggedIn(string playerId, string appVersion)
        {
        }

        public abstract void LogEvent(string eventName, Dictionary<string, object> parameters);

        public virtual void Flush()
        {
        }
    }
}
