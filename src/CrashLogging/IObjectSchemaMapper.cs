using System.Collections.Generic;

namespace CrashLogging
{
    /// <summary>
    /// Turns an event and its flat "group:name" parameters into the record an analytics logger sends.
    /// </summary>
    public interface IObjectSchemaMapper
    {
        Dictionary<string, object> Map(string eventName, Dictionary<string, object> parameters);
    }
}
