using System;
using System.Collections.Generic;
using CrashLogging;

/// <summary>
/// The game's analytics records: the event's type and time, with its "group:name" parameters gathered into one
/// object per group ("attributes", "client", "application", ...); "root:" parameters stand at the top.
/// </summary>
public class PangolinObjectSchemaMapper : IObjectSchemaMapper
{
    private const string RootGroup = "root";

    public Dictionary<string, object> Map(string eventName, Dictionary<string, object> parameters)
    {
        var record = new Dictionary<string, object>
        {
            { "event_type", eventName },
            { "event_timestamp", DateUtils.DateTimeToUnixMs(DateTime.UtcNow) }
        };

        foreach (KeyValuePair<string, object> parameter in parameters)
        {
            int split = parameter.Key.IndexOf(':');
            string group = split < 0 ? RootGroup : parameter.Key.Substring(0, split);
            string name = parameter.Key.Substring(split + 1);
            if (group == RootGroup)
            {
                record[name] = parameter.Value;
                continue;
            }

            object groupRecord;
            if (!record.TryGetValue(group, out groupRecord))
            {
                groupRecord = new Dictionary<string, object>();
                record[group] = groupRecord;
            }
            ((Dictionary<string, object>)groupRecord)[name] = parameter.Value;
        }

        return record;
    }
}
