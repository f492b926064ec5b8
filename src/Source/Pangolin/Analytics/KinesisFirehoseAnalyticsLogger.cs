using System;
using System.Collections.Generic;
using Amazon.KinesisFirehose;
using CrashLogging;
using JsonFx.Json;

/// <summary>
/// Sends analytics events as JSON records to a Kinesis Firehose delivery stream, in batches: when enough have
/// gathered, and when the session ends. Records wait while the application says analytics may not be sent.
/// </summary>
public class KinesisFirehoseAnalyticsLogger : AnalyticsLogger<KinesisFirehoseAnalyticsLoggerSettings>
{
    private const int BatchSize = 20;

    private readonly List<Dictionary<string, object>> records = new List<Dictionary<string, object>>();
    private AmazonKinesisFirehoseClient client;

    protected override void OnInit()
    {
        client = new AmazonKinesisFirehoseClient(Settings.IdentityPoolId, Settings.RegionEndpoint);
    }

    public override void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
        records.Add(Mapper.Map(eventName, parameters));
        if (records.Count >= BatchSize)
        {
            Flush();
        }
    }

    public override void Flush()
    {
        if (records.Count == 0 || (Analytics.ApplicationAnalytics != null && !Analytics.ApplicationAnalytics.ShouldSendAnalytics()))
        {
            return;
        }

        long dispatchTime = DateUtils.DateTimeToUnixMs(DateTime.UtcNow);
        var batch = new List<string>(records.Count);
        foreach (Dictionary<string, object> record in records)
        {
            if (Settings.SendEventDispatchTimes)
            {
                record["dispatch_timestamp"] = dispatchTime;
            }
            batch.Add(JsonWriter.Serialize(record));
        }
        client.PutRecordBatch(Settings.AppId, batch);
        records.Clear();
    }
}
