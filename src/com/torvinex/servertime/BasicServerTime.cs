using System;

namespace com.torvinex.servertime
{
    /// <summary>
    /// Server time from the device clock and the offset seen in the last server timestamp.
    /// Unlike the monotonic clock it follows the device clock when the player changes it.
    /// </summary>
    public class BasicServerTime : IServerTime
    {
        private long serverTimeOffsetMs;

        public void SetCurrentTime(long serverUnixUtcTime)
        {
            serverTimeOffsetMs = serverUnixUtcTime - DateUtils.DateTimeToUnixMs(DateTime.UtcNow);
        }

        public long GetCurrentTimeLongMs()
        {
            return DateUtils.DateTimeToUnixMs(DateTime.UtcNow) + serverTimeOffsetMs;
        }

        public DateTime GetCurrentTime()
        {
            return DateUtils.UnixMsToDateTime(GetCurrentTimeLongMs());
        }

        public DateTime ServerToLocalTime(DateTime serverTime)
        {
            return DateTime.UtcNow + (serverTime - GetCurrentTime());
        }
    }
}
