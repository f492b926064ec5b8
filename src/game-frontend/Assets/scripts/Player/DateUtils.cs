using System;
using System.Collections.Generic;

/// <summary>
/// Converts between DateTime and the unix times (seconds, milliseconds, days since 1970 UTC) that the
/// server and the saves use, and writes time spans for the UI.
/// </summary>
public static class DateUtils
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private const long MillisPerDay = 24L * 60 * 60 * 1000;

    public static long DateTimeToUnixMs(DateTime dateTime)
    {
        return (ToUtc(dateTime) - UnixEpoch).Ticks / TimeSpan.TicksPerMillisecond;
    }

    public static int DateTimeToUnixSecs(DateTime dateTime)
    {
        return (int)((ToUtc(dateTime) - UnixEpoch).Ticks / TimeSpan.TicksPerSecond);
    }

    public static int DateTimeToUnixDays(DateTime dateTime)
    {
        return (int)Math.Floor((double)DateTimeToUnixMs(dateTime) / MillisPerDay);
    }

    public static DateTime UnixMsToDateTime(long unixMs)
    {
        return UnixEpoch.AddTicks(unixMs * TimeSpan.TicksPerMillisecond);
    }

    public static DateTime UnixSecondsToDateTime(long unixSeconds)
    {
        return UnixEpoch.AddTicks(unixSeconds * TimeSpan.TicksPerSecond);
    }

    public static long DaysToMillis(long unixDays)
    {
        return unixDays * MillisPerDay;
    }

    /// <summary>
    /// The two largest parts of a span that are not zero: "1d 4h", "12m 5s"; or, not abbreviated, "1 day 4 hours".
    /// </summary>
    public static string CreateFriendlyTimeSpanString(TimeSpan span, string prefix = "", bool abbreviated = true)
    {
        List<string> parts = GetParts(span, abbreviated);
        return prefix + string.Join(" ", parts.GetRange(0, Math.Min(2, parts.Count)).ToArray());
    }

    /// <summary>
    /// The largest part of a span only: "2h", "30m".
    /// </summary>
    public static string CreateShortTimeSpanString(TimeSpan span)
    {
        return GetParts(span, true)[0];
    }

    private static List<string> GetParts(TimeSpan span, bool abbreviated)
    {
        if (span < TimeSpan.Zero)
        {
            span = TimeSpan.Zero;
        }

        List<string> parts = new List<string>();
        AddPart(parts, span.Days, "d", "day", abbreviated);
        AddPart(parts, span.Hours, "h", "hour", abbreviated);
        AddPart(parts, span.Minutes, "m", "minute", abbreviated);
        AddPart(parts, span.Seconds, "s", "second", abbreviated);
        if (parts.Count == 0)
        {
            parts.Add(abbreviated ? "0s" : "0 seconds");
        }
        return parts;
    }

    private static void AddPart(List<string> parts, int amount, string abbreviation, string unit, bool abbreviated)
    {
        if (amount > 0)
        {
            parts.Add(abbreviated ? amount + abbreviation : amount + " " + unit + (amount == 1 ? "" : "s"));
        }
    }

    private static DateTime ToUtc(DateTime dateTime)
    {
        return dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
    }
}
