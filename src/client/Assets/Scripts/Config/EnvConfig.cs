/*
 * Exposes AppConfig's environment table to the login layer through IEnvLogins, with the start mode
 * stored in DeviceSettings.
 */
using com.torvinex.pangolin;
using System.Collections.Generic;


public class EnvLogins : IEnvLogins
{
    public LoginStartMode StartMode 
    {
        get { return DeviceSettings.StartMode; }
        set { DeviceSettings.StartMode = value; }
    }

    public bool IsStartOffline { get; set; }

    /// <summary>
    /// Resolved on each read, so it follows the current prefs.
    /// </summary>
    public LoginConfig DefaultLogin { get { return AppConfig.Selected().Login; } }

    public Dictionary<string, LoginConfig> EnvironmentLogins
    {
        get 
        {
            // A fresh copy on each call; edits to it don't affect AppConfig.
            Dictionary<string, LoginConfig> logins = new Dictionary<string, LoginConfig>();
            foreach (KeyValuePair<string, EnvConfig> entry in AppConfig.envConfigs)
            {
                logins[entry.Key] = entry.Value.Login;
            }
            return logins;
        }
    }
}
