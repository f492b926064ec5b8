/*
 * Static facade over Unity PlayerPrefs and EnvironmentPrefs for per-device settings: login start
 * mode, language and culture, session trail, recent usernames, debug and IAP test toggles. Most
 * properties read and write storage directly on every access. Language is the exception: it is
 * cached in a static field after the first resolution. SetLanguage pushes a change on to the
 * culture, the font set and LanguageChanged listeners, in that order. Some setters call
 * PlayerPrefs.Save at once, and the others leave the write to Unity's own flush. Booleans are
 * stored as ints, 1 for true and 0 for false.
 */
using System;
using System.Linq;
using com.torvinex.logger;
using com.torvinex.pangolin.ui;
using UnityEngine;

public class DeviceSettings
{
    private const string LOGIN_MODE_KEY = "LoginMode";
    private const string USE_WIP_CMS_KEY = "WIP_CMS";
    private const string LASTLAUNCHED_APP_VERSION = "AppVersion";
    private const string DEBUG_ALLOWED_KEY = "DebugAllowed";
    /// <summary>
    /// Public, unlike the other keys, and read and written through EnvironmentPrefs rather than
    /// PlayerPrefs.
    /// </summary>
    public const string REGISTRATION_TIMESTAMP = "RegistrationTimestamp";
    private const string CHAT_NOTIFICATION_BUBBLE = "ChatNotifyBubble";
    private const string SESSION_START_TIMESTAMP = "SessionStartTimestamp";
    private const string SESSION_LAST_SCREEN = "SessionLastScreen";

    private const string RECENT_LOGINS_KEY = "RecentUsernames";
    private const int maxRecentUsernames = 10;
    private const string OVERRIDE_PROFILE = "OverrideProfile";

    /// <summary>
    /// Cache behind Language; null or empty means not yet resolved, and SetLanguage writes it
    /// directly.
    /// </summary>
    private static string _language;

    /// <summary>
    /// Ability to toggle Kinesis Firehose in debug build.  Should be removed from release build140
    /// </summary>
    public static PlayerPrefsBool KinesisFirehoseEnabled = new PlayerPrefsBool("pangolin.KinesisFirehoseEnabled", true);
    /// <summary>
    /// Ability to toggle Appsflyer in debug build.  Should be removed from release build140
    /// </summary>
    public static PlayerPrefsBool AppsFlyerEnabled = new PlayerPrefsBool("pangolin.AppsFlyerEnabled", true);
    /// <summary>
    /// Check file descriptors periodically
    /// </summary>
    public static PlayerPrefsBool WatchOpenFileDescriptors = new PlayerPrefsBool("WatchOpenFileDescriptors", false);
    /// <summary>
    /// Trigger asker to buy behavior while testing with sandbox account
    /// </summary>
    public static PlayerPrefsBool SimulateAskToBuyInSandbox = new PlayerPrefsBool("pangolin.SimulateAskToBuyInSandbox", false);
    /// <summary>
    /// the pangolin is debugging something, error out on the client before the request goes to server
    /// </summary>
    public static PlayerPrefsBool IAP_ErrorBeforeServerConsumes = new PlayerPrefsBool("pangolin.IAP_ErrorBeforeServerConsumes", false);
    /// <summary>
    /// the error will occur on the client after server consumes, always try again
    /// </summary>
    public static PlayerPrefsBool IAP_ConsumePurchaseAlwaysRetry = new PlayerPrefsBool("pangolin.IAP_ConsumePurchaseAlwaysRetry", false);
    /// <summary>
    /// the error will occur on the client after server consumes, try to consume after a delay but only once
    /// </summary>
    public static PlayerPrefsBool IAP_ConsumePurchaseRetryOnce = new PlayerPrefsBool("pangolin.IAP_ConsumePurchaseRetryOnce", false);

    /// <summary>
    /// Wraps one PlayerPrefs int key as a bool so that a flag can be declared in a single static
    /// field with its own default.
    /// </summary>
    public class PlayerPrefsBool {
        private bool defaultValue;

        public PlayerPrefsBool(string key, bool defaultValue = false)
        {
            Key = key;
            this.defaultValue = defaultValue;
        }

        public string Key { get; private set; }

        public bool Value
        {
            get
            {
                // The default applies only when the key is absent; any stored value above 0 counts
                // as true, so a stored 2 also reads as true.
                return PlayerPrefs.GetInt(Key, defaultValue ? 1 : 0) > 0;
            }
            set
            {
                PlayerPrefs.SetInt(Key, value ? 1 : 0);
                // Saved at once, so a toggle survives a crash right after it is set.
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Allows a flag to be used directly in an if condition; a null reference throws here
        /// because .Value is read on it.
        /// </summary>
        public static implicit operator bool(PlayerPrefsBool pref)
        {
            return pref.Value;
        }
    }


    public static LoginStartMode StartMode
    {
        get
        {
            int defaultValue = 0;
            // The stored int is cast without range checking, so a value outside LoginStartMode
            // still comes back as that number.
            return (LoginStartMode)PlayerPrefs.GetInt(LOGIN_MODE_KEY, defaultValue);
        }
        set
        {
            // Unlike PlayerPrefsBool, this setter does not call PlayerPrefs.Save.
            PlayerPrefs.SetInt(LOGIN_MODE_KEY, (int)value);
        }
    }

    public static string LastLaunchedAppVersion
    {
        get
        {
            return PlayerPrefs.GetString(LASTLAUNCHED_APP_VERSION);
        }
        set
        {
            PlayerPrefs.SetString(LASTLAUNCHED_APP_VERSION, value);
        }
    }

    public static long RegistrationTimestamp
    {
        get
        {
            if (EnvironmentPrefs.HasKey(REGISTRATION_TIMESTAMP))
            {
                return EnvironmentPrefs.GetLong(REGISTRATION_TIMESTAMP);
            }
            // 0 stands for "no registration recorded".
            return 0;
        }
        set
        {
            EnvironmentPrefs.SetLong(REGISTRATION_TIMESTAMP, value);
        }
    }

    public static event Action<string> LanguageChanged;
    public static string Language
    {
        get
        {
            // language_code has shall be:  2 letter code + _ + dialect | 2 letter code for a country
            if (string.IsNullOrEmpty(_language))
            {
                // An empty stored string is treated the same as a missing one and falls through to
                // detection.
                _language = PlayerPrefs.GetString("Language");
                Logger.InfoCh("lang", "DeviceSettings.Language from PlayerPrefs", _language);
                if (string.IsNullOrEmpty(_language))
                {
                    string systemLanguage = LocaleKeyMap.GetSystemIso6391Key("en");
                    if (!string.IsNullOrEmpty(systemLanguage) && LangConfigHandler.Instance != null) // sanity check, hardcoded "en" is most likely correct if one of these are null
                    {
                        var lang = LangConfigHandler.Instance.Data.GetLanguageById(systemLanguage);
                        // The system language is used only if the language config knows that id
                        // and has it enabled.
                        if (lang != null && lang.IsEnabled())
                        {
                            _language = systemLanguage;
                        }
                        else
                        {
                            Logger.InfoCh("lang", "DeviceSettings.Language ", lang, "IsEnabled=", lang != null ? lang.IsEnabled().ToString() : "NULL");
                        }
                    }

                    if (string.IsNullOrEmpty(_language))
                    {
                        // This "en" fallback is not persisted, so every later launch without a
                        // stored choice runs detection again.
                        _language = "en";
                    }
                    else
                    {
                        // Only a detected language is stored, so later launches keep it even if
                        // the device language changes.
                        PlayerPrefs.SetString("Language", _language);
                    }
                }
            }
            return _language;
        }
    }

    public static void SetLanguage(string newLanguage)
    {
        // Compared with the cached field, not the Language getter; before the first resolution the
        // field is null, so any non-null value counts as a change.
        if (newLanguage != _language)
        {
            _language = newLanguage;
            PlayerPrefs.SetString("Language", _language);
            // Order matters: the culture and font set are switched before listeners are notified,
            // so handlers already see the new formatting and fonts.
            UpdateCulture(_language);
            FontSwitcherConfig.Instance.SetSet(newLanguage);
            if (LanguageChanged != null)
            {
                LanguageChanged(_language);
            }
        }
    }

    /**
     * Update our current culture to match the current language code, if we have a compatible one
     */
    public static void UpdateCulture()
    {
        UpdateCulture(Language);
    }

    // Do our best to set our culture to a culture that matches our current language preference.
    private static void UpdateCulture(string languageCode)
    {
        // Looked up before the match test because it supplies the fallback culture below.
        var lang = LangConfigHandler.Instance.Data.GetLanguageById(languageCode);
        var cultureInfo = SALang.Culture;
        // Needs to be called from main thread
        if (languageCode != null && cultureInfo.TwoLetterISOLanguageName.ToLower() != languageCode.ToLower())
        {
            // See if we match the system's current culture by 2 letter language code
            if (System.Globalization.CultureInfo.CurrentCulture != null && System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() == languageCode.ToLower())
            {
                SALang.Culture = System.Globalization.CultureInfo.CurrentCulture;
            }
            else if (lang != null)
            {
                // No match found, default to whatever culture the current game language has specified
                SALang.Culture = System.Globalization.CultureInfo.GetCultureInfo(lang.defaultCulture);
            }
        }
    }

    public static string Country
    {
        get
        {
            return UnityEngine.PlayerPrefs.GetString("Country");
        }
        set
        {
            UnityEngine.PlayerPrefs.SetString("Country", value);
        }
    }

    public static event Action<bool> ChatNotificationBubbleChanged;
    public static bool ChatNotificationBubble
    {
        get
        {
            // Defaults to on when nothing is stored.
            return EnvironmentPrefs.GetInt(CHAT_NOTIFICATION_BUBBLE, 1) > 0;
        }
        set
        {
            EnvironmentPrefs.SetInt(CHAT_NOTIFICATION_BUBBLE, value ? 1 : 0);
            // Fires on every set, even when the value is unchanged.
            if (ChatNotificationBubbleChanged != null)
            {
                ChatNotificationBubbleChanged(value);
            }
        }
    }

    public static long SessionScreenTimestamp
    {
        get
        {
            if (PlayerPrefs.HasKey(SESSION_START_TIMESTAMP))
            {
                long sessionTimestamp;
                // Stored as a string because PlayerPrefs has no long type; text that fails to
                // parse reads as 0.
                string sessionTimestampStr = PlayerPrefs.GetString(SESSION_START_TIMESTAMP, "0");
                if (long.TryParse(sessionTimestampStr, out sessionTimestamp))
                {
                    return sessionTimestamp;
                }
            }
            return 0;
        }
        set
        {
            // Zero or a negative value deletes the key instead of storing it.
            if (value > 0)
            {
                PlayerPrefs.SetString(SESSION_START_TIMESTAMP, value.ToString());
            }
            else
            {
                PlayerPrefs.DeleteKey(SESSION_START_TIMESTAMP);
            }
        }
    }

    public static string SessionLastScreen
    {
        get
        {
            return PlayerPrefs.GetString(SESSION_LAST_SCREEN);
        }
        set
        {
            // Null or empty clears the trail.
            if (String.IsNullOrEmpty(value))
            {
                PlayerPrefs.DeleteKey(SESSION_LAST_SCREEN);
            }
            else
            {
                string last = PlayerPrefs.GetString(SESSION_LAST_SCREEN, string.Empty);
                if (last == string.Empty)
                {
                    last = value;
                }
                else
                {
                    // Example: a stored "Home" plus "Shop" becomes "Home, Shop".
                    last = last + ", " + value;
                }
                if (last.Length > 200)
                {
                    // Keeps only the last 200 characters, so the oldest entry may be cut mid-name.
                    last = last.Substring(last.Length - 200);
                }
                PlayerPrefs.SetString(SESSION_LAST_SCREEN, last);
            }
        }
    }

  
    public static bool UseWipCms
    {
        get
        {
            return false;
        }
        set
        {
            PlayerPrefs.SetInt(USE_WIP_CMS_KEY, value ? 1 : 0);
        }
    }

    public static bool ShowPerformance
    {
        get
        {
            // Only an exact 1 counts as true, unlike the > 0 test used elsewhere.
            return PlayerPrefs.GetInt("ShowPerformance", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("ShowPerformance", value ? 1 : 0);
            Logger.Info("ShowPerformance = " + ShowPerformance);
        }
    }

    public static bool DebugAllowed
    {
        get
        {
            // Defaults to allowed when the key is absent.
            return PlayerPrefs.GetInt(DEBUG_ALLOWED_KEY, 1) > 0;
        }
        set
        {
            PlayerPrefs.SetInt(DEBUG_ALLOWED_KEY, value ? 1 : 0);
        }
    }

    public static string[] GetRecentUsernames()
    {
        // When no history is stored, Split on an empty string returns one empty element, not an
        // empty array.
        return PlayerPrefs.GetString(RECENT_LOGINS_KEY, string.Empty).Split('|');
    }

    public static void AddRecentUsername(string newUsername)
    {
        var usernames = GetRecentUsernames().ToList();
        // Drops any earlier copy of the name and any empty entries, so the new name moves to the
        // end, which is the newest position.
        usernames.RemoveAll(un => un == newUsername || string.IsNullOrEmpty(un));
        usernames.Add(newUsername);
        if (usernames.Count > maxRecentUsernames)
        {
            // Example: 10 stored names plus a new one gives 11, and GetRange(1, 10) drops the
            // oldest. A name containing '|' would come back split in two.
            usernames = usernames.GetRange(usernames.Count - maxRecentUsernames, maxRecentUsernames);
        }
        PlayerPrefs.SetString(RECENT_LOGINS_KEY, string.Join("|", usernames.ToArray()));
        PlayerPrefs.Save();
    }

    /*
     * Allows overriding current profile with any profile currently logged into.  Slot range 1-3
     */
    public static string OverrideProfile
    {
        get
        {
            // Returns null when no override is stored.
            return PlayerPrefs.GetString(OVERRIDE_PROFILE, null);
        }
        set
        {
            PlayerPrefs.SetString(OVERRIDE_PROFILE, value);
            PlayerPrefs.Save();
        }
    }

}
