using System;
using System.Globalization;
using com.torvinex.logger;
using com.torvinex.servertime;
using JsonFx.Json;
using UnityEngine;

using System.Text;


using Math = System.Math;

namespace com.torvinex.pangolin.time
{
    /// <summary>
    /// Get most accurate server time possible on the device to avoid cheating
    /// </summary>
    public class MonotonicServerTime : IServerTime
    { 
    
    private const string LogCh = "ServerTime";

    /// <summary>
    /// Allowed gap in ms between the computed and saved boot time. A boot time up to 60 s earlier
    /// or 10 s later still counts as the same boot.
    /// </summary>
    private const long NEGATIVE_BOOT_TOLERANCE = -60000;
    private const long POSITIVE_BOOT_TOLERANCE = 10000;

    /// <summary>
    /// Key to retrieve device boot time
    /// </summary>
    private const string PrefLastBootTime = "monotonic.0";

    /// <summary>
    /// Key to retrieve offset between server time and monotonic clock
    /// </summary>
    private const string PrefServerMonotonicOffset = "monotonic.1";

    /// <summary>
    /// Key to retrieve accuracy-loss offset between server time and roughly synchronized clock time
    /// </summary>
    private const string PrefServerClockOffset = "monotonic.2";

    /// <summary>
    /// Server Unix ms minus the monotonic clock reading; it holds only while the device has not
    /// rebooted.
    /// </summary>
    private long serverTimeMonotonicOffset;

    /// <summary>
    /// Returns server time: the current time sync'd with the server without worrying about clock skew.
    /// </summary>
    public long serverTimeMsOffset
    {
        // Server time minus the device UTC clock in ms, including any debug offset.
        get
        {
            return GetCurrentTimeLongMs() - DateUtils.DateTimeToUnixMs(DateTime.UtcNow);
        }
    }

    /// <summary>
    /// Millisecond offset in time
    /// </summary>
    private int debugOffsetMs;


    private static MonotonicServerTime instance;

    private AndroidJavaClass systemClockClass;

    private AndroidJavaClass systemClass;

    private ISystemTimeProvider systemTimeProvider;

    /// <summary>
    /// Constructor
    /// </summary>
    public MonotonicServerTime()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                systemTimeProvider = new AndroidSystemTimeProvider();
                break;
            case RuntimePlatform.IPhonePlayer:
                systemTimeProvider = new IosSystemTimeProvider();
                break;
            default:
                systemTimeProvider = new DefaultTimeProvider();
                break;
        }

        // Derived from the wall clock, so it shifts if the user changes the clock.
        long lastActualBootTime = systemTimeProvider.GetBootTime();
        long lastBootTime = Load(PrefLastBootTime, -1);

        // -1 means no boot time was ever saved.
        if (lastBootTime == -1)
        {
            // no values for us to use
            SetupFromSavedClockOffset();
        }
        else
        {
            long bootTimeDiff = lastActualBootTime - lastBootTime;
            // The boot time moved back by more than a minute. This is logged, and the code falls
            // back to the wall clock plus the saved clock offset.
            if (bootTimeDiff < NEGATIVE_BOOT_TOLERANCE)
            {
                Logger.ErrorCh(LogCh, Logger.LogFollowup.GrabAsap, "Last boot time", DateUtils.UnixMsToDateTime(lastBootTime),
                    "new boot time", DateUtils.UnixMsToDateTime(lastActualBootTime),
                    "difference", bootTimeDiff);
                SetupFromSavedClockOffset();
            }
            else if (bootTimeDiff > POSITIVE_BOOT_TOLERANCE)
            {
                // we are getting a different time from last time we booted (give or take a tolerance of a few seconds)
                // we did (probably) reboot since last time we used this device
                // use the last clock time as a base
                SetupFromSavedClockOffset();
            }
            else
            {
                // Same boot session, so the monotonic clock kept counting and the saved offset
                // still maps it to server time.
                long offset = Load(PrefServerMonotonicOffset, long.MinValue);
                // long.MinValue marks a missing or unparsable saved offset.
                if (offset != long.MinValue)
                {
                    serverTimeMonotonicOffset = offset;
                }
                else
                {
                    SetupFromSavedClockOffset();
                }
            }
        }

        // update our saved values
        Save(PrefLastBootTime, lastActualBootTime);
        // The boot time is saved on every start, so the next start compares against this session.
        Flush();
    }

    /// <summary>
    /// Approximates server time as device UTC plus the last saved server-minus-clock offset (0 if
    /// none), then expresses it relative to the monotonic clock. Example: UTC 1,000,000 ms, saved
    /// offset 2,000 and monotonic 300,000 give an offset of 702,000.
    /// </summary>
    private void SetupFromSavedClockOffset()
    {
        // use the exact boot time to get an approximate server time
        // we might have rebooted several times since the last time in the app 
        long currentTime = DateUtils.DateTimeToUnixMs(DateTime.UtcNow);
        currentTime += Load(PrefServerClockOffset, 0);
        serverTimeMonotonicOffset = currentTime - systemTimeProvider.GetMonotonicTime();
    }
    /// <summary>
    /// Supply the most accurate server time to this device
    /// </summary>
    /// <param name="serverUnixUtcTime">The server unix utc time.</param>
    public void SetCurrentTime(long serverUnixUtcTime)
    {
        long clockTime = systemTimeProvider.GetMonotonicTime();

        long lastOffset = serverTimeMonotonicOffset;
        // Exact offset for this boot; it survives app restarts but not a device reboot.
        serverTimeMonotonicOffset = serverUnixUtcTime - clockTime;
        Save(PrefServerMonotonicOffset, serverTimeMonotonicOffset);

        long localTime = DateUtils.DateTimeToUnixMs(DateTime.UtcNow);
        long serverTimeClockOffset = serverUnixUtcTime - localTime;
        // Server time minus wall clock. This is the value used after a reboot, when the monotonic
        // offset no longer applies.
        Save(PrefServerClockOffset, serverTimeClockOffset);

        Flush();
        // Logs only when the offset moved by more than a second.
        if (Math.Abs(serverTimeMonotonicOffset - lastOffset) > 1000f)
        {
            Logger.InfoCh(LogCh, "Server time ", DateUtils.UnixMsToDateTime(serverUnixUtcTime),
                "serverTimeMonotonicOffset", serverTimeMonotonicOffset,
                "localClockTime", DateTime.UtcNow,
                "serverTimeClockOffset", serverTimeClockOffset,
                "calculated server time", GetCurrentTime());
        }
    }

        /// <summary>
        /// Get the current server time as a long
        /// </summary>
        /// <returns>milliseconds time</returns>
        public long GetCurrentTimeLongMs()
        {
            // Outside of this object, time is tracked in absolute milliseconds
            // In here, time is being tracked in the device boot-up relative time scale - server time offset to convert to absolute
            long time = systemTimeProvider.GetMonotonicTime();
            
            // The debug offset applies to every reading but is never saved.
            time += serverTimeMonotonicOffset + debugOffsetMs;
        
            return time;
        }

    /// <summary>
    /// Get the current server time
    /// </summary>
    /// <returns>DateTime in UTC</returns>
    public DateTime GetCurrentTime()
    {
        return DateUtils.UnixMsToDateTime(GetCurrentTimeLongMs());
    }

    /// <summary>
    /// Helper method to convert from server time to local time ...
    /// (for example, to show the correct time on a local clock)
    /// </summary>
    public DateTime ServerToLocalTime(long serverTime)
    {
        // Keeps the distance from the current server time: a server time 5 minutes ahead maps to
        // DateTime.UtcNow plus 5 minutes.
        long diff = serverTime - GetCurrentTimeLongMs();
        return DateTime.UtcNow.AddMilliseconds(diff);
    }


    public DateTime ServerToLocalTime(DateTime serverTime)
    {
        TimeSpan difference = serverTime - GetCurrentTime();
        return DateTime.UtcNow + difference;
    }

    public DateTime LocalToServerTime(DateTime localTime)
    {
        TimeSpan difference = localTime - DateTime.UtcNow;
        return GetCurrentTime() + difference;
    }


    /// <summary>
    /// Saves a debug time offset in minutes.
    /// Negative numbers make the time go slower whereas positive numbers speed it up.
    /// </summary>
    /// <param name="amount">Amount.</param>
    public void AddDebugMinutes(int amount)
    {
        // Example: 5 adds 300000 ms to every later reading; negative amounts move it back.
        debugOffsetMs += amount * 60 * 1000;
    }

    private static void Flush()
    {
        PlayerPrefs.Save();
    }

    private void Save(string key, long value)
    {
        // Stored as hex. Negative values round-trip through two's complement, so -1 is written as
        // FFFFFFFFFFFFFFFF and read back as -1.
        PlayerPrefs.SetString(key, value.ToString("X"));
    }

    private long Load(string key, long @default)
    {
        string data = PlayerPrefs.GetString(key, null);
        long res;
        if (!string.IsNullOrEmpty(data))
        {
            // Missing, empty or unparsable entries all return the default.
            if (!long.TryParse(data, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out res))
            {
                res = @default;
            }
        }
        else
        {
            res = @default;
        }

        return res;
    }
}
}
