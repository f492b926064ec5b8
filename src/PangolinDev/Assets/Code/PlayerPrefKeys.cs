/*
 * Wraps the settings kept in PlayerPrefs. Each setting has a key constant, a default, a property
 * that reads or writes the stored value, and a cached copy. Reading a property calls PlayerPrefs
 * every time, while the cached copy avoids that call. A static cached property holds its type's
 * default until its setter runs or RefreshCaches is called. Booleans are stored as int 1 or 0.
 */
using UnityEngine;

public static class PlayerPrefKeys
{
    public const string ControlSensitivity = "ControlSensitivity";
    public const float ControlSensitivityDefault = 0.5f;
    public static float ControlSensitivityValue
    {
        get { return PlayerPrefs.GetFloat(ControlSensitivity, ControlSensitivityDefault); }
        set
        {
            // The cache is set in the same step as the stored value, so the two match after any
            // assignment through the property.
            ControlSensitivityValueCached = value;
            PlayerPrefs.SetFloat(ControlSensitivity, value);
        }
    }
    public static float ControlSensitivityValueCached { get; private set; }

    public const string MusicEnabled = "MusicEnabled";
    public const int MusicEnabledDefault = 1;
    public static bool MusicEnabledValue
    {
        // Only a stored 1 reads as true; any other stored int, such as 2, reads as false.
        get { return PlayerPrefs.GetInt(MusicEnabled, MusicEnabledDefault) == 1; }
        set
        {
            MusicEnabledValueCached = value;
            PlayerPrefs.SetInt(MusicEnabled, value ? 1 : 0);
        }
    }
    public static bool MusicEnabledValueCached { get; private set; }

    public const string SoundEnabled = "SoundEnabled";
    public const int SoundEnabledDefault = 1;
    public static bool SoundEnabledValue
    {
        get { return PlayerPrefs.GetInt(SoundEnabled, SoundEnabledDefault) == 1; }
        set
        {
            SoundEnabledValueCached = value;
            PlayerPrefs.SetInt(SoundEnabled, value ? 1 : 0);
        }
    }
    public static bool SoundEnabledValueCached { get; private set; }

    public const string Translation = "TranslationEnabled";
    public const int TranslationDefault = 1;
    public static bool TranslationValue
    {
        get { return PlayerPrefs.GetInt(Translation, TranslationDefault) == 1; }
        set
        {
            TranslationValueCached = value;
            PlayerPrefs.SetInt(Translation, value ? 1 : 0);
        }
    }
    public static bool TranslationValueCached { get; private set; }

    public const string Tutorial = "TutorialEnabled";
    public const int TutorialDefault = 1;
    public static bool TutorialValue
    {
        get { return PlayerPrefs.GetInt(Tutorial, TutorialDefault) == 1; }
        set
        {
            TutorialValueCached = value;
            PlayerPrefs.SetInt(Tutorial, value ? 1 : 0);
        }
    }
    public static bool TutorialValueCached { get; private set; }

    public const string Precaching = "PrecachingEnabled";
    public const int PrecachingDefault = (int) PrecachingTypes.Enabled;

    public enum PrecachingTypes
    {
        Off = 0,
        Enabled = 1,
        CacheToDisk = 2
    }

    public static PrecachingTypes PrecachingValue
    {
        // The stored int is cast straight to the enum, so a value outside 0 to 2 becomes an
        // unnamed enum value.
        get { return (PrecachingTypes)PlayerPrefs.GetInt(Precaching, PrecachingDefault); }
        set
        {
            PrecachingValueCached = value;
            PlayerPrefs.SetInt(Precaching, (int) value);
        }
    }
    public static PrecachingTypes PrecachingValueCached { get; private set; }

    public const string AmIABlackWidow = "AmIABlackWidow";

    /// <summary>
    /// Copies each stored setting into its cached property. For example, with nothing stored,
    /// ControlSensitivityValueCached becomes 0.5, and every boolean cache and PrecachingValueCached
    /// come from their defaults, giving true and Enabled.
    /// </summary>
    public static void RefreshCaches()
    {
        ControlSensitivityValueCached = ControlSensitivityValue;
        MusicEnabledValueCached = MusicEnabledValue;
        SoundEnabledValueCached = SoundEnabledValue;
        TranslationValueCached = TranslationValue;
        TutorialValueCached = TutorialValue;
        PrecachingValueCached = PrecachingValue;
    }
}
