/*
 * Coordinates login. It holds the saved quick logins, read from a JSON file in persistent data at
 * construction, written back after every change, sorted newest first and capped at MAX_LOGINS.
 * Login dispatches on the start mode held by the IEnvLogins delegate. AutoLogin connects with the
 * default config, switched to the environment of any quick login whose cinta matches the stored
 * one. UsernameLogin connects as a chosen saved login and records the cinta the connection
 * returns. Credential exchange goes through the Authenticator it owns.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;
using System;
using System.Collections.Generic;
using com.torvinex.logger;
using com.torvinex.rpc.userservice;


public class LoginManager : IEnvLogins
{
    /// <summary>
    /// Save removes entries at index 100 and above.
    /// </summary>
    private const int MAX_LOGINS = 100;

    public QuickLogin[] QuickLogins = new QuickLogin[0];

    private IConnectionProvider ConnectionProvider;
    private IEnvLogins EnvLoginDelegate;

    private Authenticator _authenticator;
    // Location of quick login cache.
    private string QuickLoginInfos = Application.persistentDataPath + "/l.info";

  public LoginManager(IConnectionProvider connectionProvider, IEnvLogins envLogins, UserService userService)
  {
    ConnectionProvider = connectionProvider;
    EnvLoginDelegate = envLogins;
    _authenticator = new Authenticator(userService);

    // Cinta is on from the start and username is off. UsernameLogin turns username on, and
    // AutoLogin turns it off again.
    _authenticator.CintaProvider.Enabled = true;
    _authenticator.UsernameProvider.Enabled = false;

    if (System.IO.File.Exists(QuickLoginInfos))
    {
            // A stored file replaces the empty array and is sorted newest first.
            QuickLogins = JsonReader.Deserialize<QuickLogin[]>(System.IO.File.ReadAllText(QuickLoginInfos));
            SortByLastUsed();
    }

  }

  public Authenticator Authenticator
  {
    get { return _authenticator; }
  }

    public void Save()
    {
        // Walks down from the last index to MAX_LOGINS. Example: 103 entries removes indexes 102,
        // 101 and 100, leaving 100. After AddLogin's sort, those are the oldest entries.
        for (int i = QuickLogins.Length-1; i >= MAX_LOGINS; i--)
        {
            if (QuickLogins.Length > MAX_LOGINS)
            {
                ArrayUtils.RemoveIndexFromArray(ref QuickLogins, i);
            }
        }
        System.IO.File.WriteAllText(QuickLoginInfos, JsonWriter.Serialize(QuickLogins));
    }

    private void SortByLastUsed()
    {
        // Comparing login2 against login1 gives descending order, so the most recent entry comes
        // first.
        Array.Sort(QuickLogins, (login1, login2) => login2.lastUsed.CompareTo(login1.lastUsed));
    }

    public void AddLogin(QuickLogin login)
    {
        // Matching ignores lastUsed and cinta. An existing entry keeps its own cinta and only gets
        // a new timestamp, and the passed-in object is dropped.
        QuickLogin existing = ArrayUtils.Find(QuickLogins, quickLogin => quickLogin.Equals(login));

        if (existing == null)
        {
            existing = login; // we need to update the timestamp
            ArrayUtils.AddToArray(ref QuickLogins, existing);
        }

        // DateTime.Now is local time. The timestamps are used only for ordering and trimming.
        existing.lastUsed = DateTime.Now;
        SortByLastUsed();
        Save();
    }

    public void DeleteLogin(QuickLogin login)
    {
        ArrayUtils.RemoveFromArray(ref QuickLogins, login);
        Save();
    }

    public void DeleteAllLogins()
    {
        QuickLogins = new QuickLogin[0];
        Save();
    }

    public void Login(System.Action<LoginResult> loginCallBack)
    {
        switch (StartMode)
        {
            case LoginStartMode.Offline:
                OfflineMode(loginCallBack);
                break;
            // The Mock start mode follows the same path as Offline.
            case LoginStartMode.Mock:
                OfflineMode(loginCallBack);
                break;
            case LoginStartMode.DevLogin:
                loginCallBack(LoginResult.ShowDevLogin);
                break;
            default:
                AutoLogin(loginCallBack);
                break;
        }

    }

    public void OfflineMode(System.Action<LoginResult> loginCallBack)
    {
        loginCallBack(LoginResult.OfflineMode);
    }

    public void Mock(System.Action<LoginResult> loginCallBack)
    {
        loginCallBack(LoginResult.Mock);
    }

    public void AutoLogin(System.Action<LoginResult> loginCallBack)
    {

        // Through the delegate, the start mode becomes Online, so later Login calls go to
        // AutoLogin.
        StartMode = LoginStartMode.Online;
        _authenticator.UsernameProvider.Enabled = false;
        // Fields are written directly into the object DefaultLogin returns. No Copy is taken.
        LoginConfig cfgToUse = EnvLoginDelegate.DefaultLogin;

        if (_authenticator.CintaProvider != null && _authenticator.CintaProvider.Enabled && !String.IsNullOrEmpty(_authenticator.CintaProvider.Cinta))
        {//They have logged in as this user before based on cinta so we should log them in to the last environment they logged in on.

            // A saved entry with the stored cinta means this device has logged in with it before.
            // That entry's environment is reused.
            QuickLogin login= ArrayUtils.Find(QuickLogins, l => l.cinta == _authenticator.CintaProvider.Cinta);
            if (login != null)
            {
                //copy environment settings to config
                cfgToUse.environment = login.environment;
                cfgToUse.loginBy = LoginBy.UNKNOWN;

                // The dictionary indexer throws KeyNotFoundException if the saved environment is
                // no longer configured.
                LoginConfig cfg = EnvironmentLogins[cfgToUse.environment];
                cfgToUse.host = cfg.host;
                cfgToUse.port = cfg.port;
                cfgToUse.useSsl = cfg.useSsl;

                // A custom endpoint overrides the environment's host, port and SSL.
                if (login.isCustom)
                {
                    cfgToUse.host = login.customLogin.host;
                    cfgToUse.port = login.customLogin.port;
                    cfgToUse.useSsl = login.customLogin.useSsl;
                }

            }
        }

        try
        {
            // Only a SocketException is turned into a NoConnection result. Any other exception
            // propagates to the caller.
            ConnectionProvider.Connect(cfgToUse, loginCallBack);
        }
        catch (System.Net.Sockets.SocketException se)
        {
            Logger.InfoCh("comms", "Exception trying to connect: ", se.SocketErrorCode, se.Message);
            loginCallBack(LoginResult.NoConnection);
        }

    }

    public void NewInstall(System.Action<LoginResult> loginCallBack)
    {
        // The cinta provider is enabled from construction, so this clears the stored cinta and the
        // next login starts without one.
        _authenticator.CintaProvider.Cinta = null;
        _authenticator.UsernameProvider.Username = null;
        AutoLogin(loginCallBack);
    }


    public void UsernameLogin(QuickLogin login, System.Action<LoginResult> loginCallBack)
    {
        // Set before connecting, so the cinta provider sends this login's cinta.
        _authenticator.CintaProvider.Cinta = login.cinta;
        _authenticator.UsernameProvider.Enabled = true;
        _authenticator.UsernameProvider.Username = login.username;

        login.lastUsed = DateTime.Now;
        // lastUsed is saved without re-sorting, so the order on disk may not match the timestamps.
        Save();

        LoginConfig cfg = new LoginConfig();

        cfg.environment = login.environment;
        cfg.loginBy = LoginBy.UNKNOWN;

        LoginConfig envCfg = EnvironmentLogins[login.environment];
        cfg.host = envCfg.host;
        cfg.port = envCfg.port;
        cfg.useSsl = envCfg.useSsl;

        if (login.isCustom)
        {
            cfg.host = login.customLogin.host;
            cfg.port = login.customLogin.port;
            cfg.useSsl = login.customLogin.useSsl;
        }

        ConnectionProvider.Connect(cfg, result =>
        {
            // A changed cinta from the connection is written back to this entry and saved, so
            // later AutoLogin calls can match it.
            if (login.cinta != result.cinta)
            {
                login.cinta = result.cinta;
                Save();
            }
            loginCallBack(result);
        });
    }

    public IEnumerator Authenticate(LoginBy loginBy, System.Action<AuthResult> authResult)
    {
        // Returns the coroutine without running it. The caller must run it.
        return Authenticator.Login(loginBy, authResult);
    }

    #region IEnvLogins implementation

    /// <summary>
    /// Every IEnvLogins member forwards to the delegate passed to the constructor.
    /// </summary>
    public LoginStartMode StartMode
    {
        get
        {
            return EnvLoginDelegate.StartMode;
        }
        set
        {
            EnvLoginDelegate.StartMode = value;
        }
    }

    public LoginConfig DefaultLogin
    {
        get
        {
            return EnvLoginDelegate.DefaultLogin;
        }
    }

    public Dictionary<string, LoginConfig> EnvironmentLogins
    {
        get
        {
            return EnvLoginDelegate.EnvironmentLogins;
        }
    }




    #endregion

    /// <summary>
    /// With every cinta cleared, AutoLogin can no longer match a saved entry, and it falls back to
    /// the default config.
    /// </summary>
    public void ResetQuickLoginCintas()
    {
        foreach (QuickLogin l in QuickLogins)
        {
            l.cinta = null;
        }
        Save();
    }

    public void TearDown()
    {
        // Cancels any in-flight authentication call.
        _authenticator.Cancel();
    }

   
}
