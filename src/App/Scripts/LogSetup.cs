using UnityEngine;

/// <summary>
/// Sets up where the game's log goes when the app starts.
/// </summary>
public static class LogSetup
{
    /// <summary>
    /// Whether the log may be opened in the dev console behind its password: so for debug accounts.
    /// </summary>
    public static bool PasswordProtectedAccess { get; private set; }

    public static void Init()
    {
        LogstashLogger.Instance = new LogstashLogger(Application.persistentDataPath + "/logstash.log");
    }

    public static void EnablePasswordProtectedAccess()
    {
        PasswordProtectedAccess = true;
    }
}
