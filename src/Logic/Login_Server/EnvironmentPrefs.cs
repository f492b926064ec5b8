using UnityEngine;

/// <summary>
/// Player prefs kept apart for each server environment (the login token of one environment is no good on another),
/// and the setting that chooses the environment. Unset, the environment is empty and AppConfig takes its default.
/// </summary>
public static class EnvironmentPrefs
{
    private const string ENVIRONMENT_KEY = "environment";

    public static string environment
    {
        get { return PlayerPrefs.GetString(ENVIRONMENT_KEY, string.Empty); }
        set
        {
            PlayerPrefs.SetString(ENVIRONMENT_KEY, value);
            PlayerPrefs.Save();
        }
    }

    private static string Key(string key)
    {
        return environment + "." + key;
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(Key(key));
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(Key(key));
    }

    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(Key(key), defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(Key(key), value);
    }

    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(Key(key), defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(Key(key), value);
    }

    public static long GetLong(string key)
    {
        long value;
        long.TryParse(PlayerPrefs.GetString(Key(key), "0"), out value);
        return value;
    }

    public static void SetLong(string key, long value)
    {
        PlayerPrefs.SetString(Key(key), value.ToString());
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
