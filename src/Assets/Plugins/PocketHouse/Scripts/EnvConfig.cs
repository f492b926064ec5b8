/// <summary>
/// Serializable holder of environment group, log environment and login settings, with defaults.
/// </summary>
[System.Serializable]
public class EnvConfig
{
    public string group = "live";
    public string logEnv = "int";
    public LoginConfig Login = new LoginConfig();
}
