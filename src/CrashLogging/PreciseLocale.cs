using System.Globalization;

namespace CrashLogging
{
    /// <summary>
    /// The device's language and region, from its culture settings.
    /// </summary>
    public static class PreciseLocale
    {
        public static string GetLanguageID()
        {
            return CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        }

        // Throws when the device's culture names no region.
        public static string GetRegion()
        {
            return new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
        }
    }
}
