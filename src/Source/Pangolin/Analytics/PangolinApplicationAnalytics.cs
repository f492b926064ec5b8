/*
 * Supplies the platform values that the shared analytics base class asks for: screen DPI, a fixed
 * app version, whether to send right now, and language and region codes. Language and region are
 * looked up once and cached in the two fields. A failed lookup is logged and falls back to
 * "Unknown".
 */
using System;
using CrashLogging;
using com.torvinex.logger;

public class PangolinApplicationAnalytics : BaseApplicationAnalytics
{
    private string regionCached;
    private string languageCached;

    public override float GetScreenDpi()
    {
        return App.DPI;
    }

    public override string GetAppVersion()
    {
        return "1.20.1.4082";
    }

    public override bool ShouldSendAnalytics()
    {
        var network = App.Instance != null ? App.Instance.Network : null;
        // Sending is held back only while the game is active and a network manager exists but is
        // not Connected; with no App instance, the first condition already returns true.
        return network == null || network.State == NetworkManager.NetworkState.Connected || !App.Instance.IsGameActive;
    }

    public override string GetLanguageID()
    {
        // Tries the precise locale first, then the system ISO 639-1 key. "Unknown" is non-empty
        // once cached, so after any result, later calls never retry the lookups.
        if (string.IsNullOrEmpty(languageCached))
        {
            try
            {
                languageCached = PreciseLocale.GetLanguageID();
            }
            catch (Exception e)
            {
                Logger.ErrorCh("PreciseLocale", "Precise locale failed to GetLanguageID: ", e);
            }

            if (string.IsNullOrEmpty(languageCached))
            {
                try
                {
                    languageCached = LocaleKeyMap.GetSystemIso6391Key(string.Empty);
                }
                catch (Exception ex)
                {
                    Logger.ErrorCh("PreciseLocale", "LocaleKeyMap.GetSystemIso6391Key failed:", ex);
                }

                if (string.IsNullOrEmpty(languageCached))
                {
                    languageCached = "Unknown";
                }
            }
        }
        return languageCached;
    }

    public override string GetRegion()
    {
        if (string.IsNullOrEmpty(regionCached))
        {
            try
            {
                regionCached = PreciseLocale.GetRegion();
            }
            catch (Exception e)
            {
                Logger.ErrorCh("PreciseLocale", "Precise locale failed to GetRegion: ", e);
            }
        }
        // Region has only one source; the "Unknown" fallback is cached like a real value, so a
        // failed lookup is not retried.
        if (string.IsNullOrEmpty(regionCached))
        {
            regionCached = "Unknown";
        }
        return regionCached;
    }
}
