using Amazon;

public class KinesisFirehoseAnalyticsLoggerSettings
{
    public enum KinesisImplementation
    {
        AWSSDK
    }

    // The delivery stream the records go to.
    public string AppId;
    public RegionEndpoint RegionEndpoint;
    public string IdentityPoolId;
    // Stamp each record with the time it was dispatched.
    public bool SendEventDispatchTimes;
    public KinesisImplementation implementation;
}
