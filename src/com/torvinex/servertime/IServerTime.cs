using System;

namespace com.torvinex.servertime
{
    /// <summary>
    /// A clock that follows the server's time, set from the timestamps that the server sends.
    /// </summary>
    public interface IServerTime
    {
        /// <summary>
        /// Supply the server's unix UTC time in milliseconds.
        /// </summary>
        void SetCurrentTime(long serverUnixUtcTime);

        long GetCurrentTimeLongMs();

        DateTime GetCurrentTime();

        DateTime ServerToLocalTime(DateTime serverTime);
    }
}
