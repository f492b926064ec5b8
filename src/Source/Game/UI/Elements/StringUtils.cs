/*
 * Each method formats with the N pattern in the invariant culture, so the separators are always
 * commas and the decimal point is a dot on any device.
 */
using System.Globalization;

/// <summary>
/// Writes numbers for the UI with commas between the thousands: 1,234,567.
/// </summary>
public static class StringUtils
{
    public static string AddCommasToInt(int number)
    {
        return AddCommasToNumber(number);
    }

    public static string AddCommasToLong(long number)
    {
        return AddCommasToNumber(number);
    }

    public static string AddCommasToNumber(long number)
    {
        return number.ToString("N0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// decimals fixes the digits after the point: 1234.5f with 2 gives "1,234.50".
    /// </summary>
    public static string AddCommasToFloat(float number, int decimals)
    {
        return number.ToString("N" + decimals, CultureInfo.InvariantCulture);
    }
}
