using System.Globalization;

namespace CrashLogging
{
    /// <summary>
    /// The device's language and region, from its culture settings.
    /// </summary>
    public static class PreciseLocale
    {
        // Empty when the device's culture names no language.
        public static string GetLanguageID()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            return culture.Name.Length == 0 ? string.Empty : culture.TwoLetterISOLanguageName;
        }

        // Throws when the device's culture names no region.
        public static string GetRegion()
        {
            return new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
        }
    }
}
