/*
 * Maps Unity's SystemLanguage values to the language ids used by the language config, and picks
 * the device's id with a caller-supplied fallback. Language.Get in DeviceSettings uses
 * GetSystemIso6391Key("en") when nothing is stored. GetLocaleCode tidies a raw locale string by
 * stripping a '@' suffix and quotes.
 */
using System.Collections.Generic;
using UnityEngine;
using com.torvinex.logger;

public class LocaleKeyMap
{
    /// <summary>
    /// Both Chinese and ChineseTraditional map to "zh_HK". Ids are not all two letters, and any
    /// language missing here has no key.
    /// </summary>
    public static readonly Dictionary<SystemLanguage, string> Map = new Dictionary<SystemLanguage, string>() {
        {SystemLanguage.Afrikaans, "af"},
        {SystemLanguage.Arabic, "ar"},
        {SystemLanguage.Basque, "eu"},
        {SystemLanguage.Belarusian, "be"},
        {SystemLanguage.Bulgarian, "bg"},
        {SystemLanguage.Catalan, "ca"},
        {SystemLanguage.Chinese, "zh_HK"},
        {SystemLanguage.Czech, "cs"},
        {SystemLanguage.Danish, "da"},
        {SystemLanguage.Dutch, "nl"},
        {SystemLanguage.English, "en"},
        {SystemLanguage.Estonian, "et"},
        {SystemLanguage.Faroese, "fo"},
        {SystemLanguage.Finnish, "fi"},
        {SystemLanguage.French, "fr"},
        {SystemLanguage.German, "de"},
        {SystemLanguage.Greek, "el"},
        {SystemLanguage.Hebrew, "he"},
        {SystemLanguage.Icelandic, "is"},
        {SystemLanguage.Indonesian, "id"},
        {SystemLanguage.Italian, "it"},
        {SystemLanguage.Japanese, "ja"},
        {SystemLanguage.Korean, "ko"},
        {SystemLanguage.Latvian, "lv"},
        {SystemLanguage.Lithuanian, "lt"},
        {SystemLanguage.Norwegian, "no"},
        {SystemLanguage.Polish, "pl"},
        {SystemLanguage.Portuguese, "pt"},
        {SystemLanguage.Romanian, "ro"},
        {SystemLanguage.Russian, "ru"},
        {SystemLanguage.SerboCroatian, "hr"},
        {SystemLanguage.Slovak, "sk"},
        {SystemLanguage.Slovenian, "sl"},
        {SystemLanguage.Spanish, "es"},
        {SystemLanguage.Swedish, "sv"},
        {SystemLanguage.Thai, "th"},
        {SystemLanguage.Turkish, "tr"},
        {SystemLanguage.Ukrainian, "uk"},
        {SystemLanguage.Vietnamese, "vi"},
        {SystemLanguage.Hungarian, "hu"},
        {SystemLanguage.ChineseSimplified, "zh_CN"},
        {SystemLanguage.ChineseTraditional, "zh_HK"},
    };

    public static string GetIso6391Key(SystemLanguage lang)
    {
        string key;
        // TryGetValue leaves key null for an unmapped language, so callers get null rather than an
        // exception.
        Map.TryGetValue(lang, out key);
        return key;
    }

    public static string GetSystemIso6391Key(string fallback)
    {
        SystemLanguage language = Application.systemLanguage;
        string iso6391Key = GetIso6391Key(language);
        string key = iso6391Key;

        // Unmapped languages take the caller's fallback; with the map's non-empty values, the
        // result is empty only if the fallback is.
        if (string.IsNullOrEmpty(key))
        {
            key = fallback;
        }
        Logger.InfoCh("lang", "GetSystemIso6391Key systemLanguage=", language, "iso6391Key=", iso6391Key, "key=", key, "fallback=", fallback);
        return key;
    }

    private static string ProcessKeyFromIso6391(string key)
    {
        if (key == "zh")
        {
            string locale = GetLocale();
            if (!string.IsNullOrEmpty(locale) && locale.ToLower().Contains("hk"))
            {
                key = "zh_HK";
            }
            else if (!string.IsNullOrEmpty(locale) && (locale.ToLower().Contains("cn") || locale.ToLower().Contains("hants")))
            {
                key = "zh_CN";
            }
            else
            {
                key = "zh_tw";
            }
        }
        return key;
    }

    public static string GetLocaleCode(string locale)
    {
        if (string.IsNullOrEmpty(locale))
        {
            return string.Empty;
        }
        int atIndex = locale.IndexOf('@');
        // A '@' at index 0 is not stripped because only a positive index triggers the cut.
        if (atIndex > 0)
        {
            locale = locale.Substring(0, atIndex);
        }
        locale = locale.Replace("\"", string.Empty);

        // Example: "en_US@euro" becomes "en_US"; its length is 5, so it is logged, but it is still
        // returned unchanged.
        if (locale.Length != 2)
        {
            Logger.InfoCh("config", "Unknown locale - " + locale);
        }
        return locale;
    }

    public static string GetLocale()
    {
        return "AndroidLocaleNotImplemented";
    }

}
