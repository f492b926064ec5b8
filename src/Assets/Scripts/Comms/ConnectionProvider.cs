/*
 * Manages the client's RPC connection and login flow, and answers the network layer's callbacks.
 * StartLogin resets three state flags, creates the RPC services once through StartComms, replaces
 * any earlier LoginManager and starts a login whose results go to OnLoginResult. Connect then
 * points the network config at the chosen host, connects, and runs authentication as a coroutine
 * that ends in OnAuthenticated after the frame ends. The flags IsConnectInProgress, IsConnected
 * and IsAuthenticated are shared by these steps and the network callbacks. Every server header
 * updates server time and can start maintenance mode or an upgrade prompt.
 */
using System.Collections;
using com.torvinex.network;
using com.torvinex.network.proto;
using com.torvinex.rpc;
using UnityEngine;
using Logger = SpaceApe.Logger.Logger;

public class ConnectionProvider : IRpcServicesHandler, INetworkLoggable, IConnectionProvider
{
	private IPangolinCoroutineRunner CoroutineRunner;

	public RpcServicesConfig Config;

	/// <summary>
	/// These are static, so the newest reported version and the shown-once flag are shared by all
	/// instances for the whole process.
	/// </summary>
	private static VersionInfoTO latestVersion;
	private static bool shownUpgrade;

	public LoginManager LoginManager { get; private set; }

	public bool IsConnectInProgress { get; set; }

	public bool IsConnected { get; set; }

	public bool IsAuthenticated { get; set; }

	public string AppVersion { get { return "1.20.1.4082"; } }

	public RpcServices Services { get; private set; }
	public UserService UserService { get; private set; }
	public GameService GameService { get; private set; }
	public CMSService CMSService { get; private set; }

	#region IRpcServicesHandler

	public void OnNetworkConnected()
	{
		Logger.InfoCh("comms", "OnNetworkConnected");
		IsConnected = true;
	}

	/// <summary>
	/// Clears all three flags, so any login in progress counts as ended.
	/// </summary>
	public void OnNetworkDisconnected()
	{
		Logger.WarnCh("comms", "network disconnected");
		IsConnectInProgress = false;
		IsConnected = false;
		IsAuthenticated = false;
	}

	/// <summary>
	/// Both error kinds end with a Disconnect call on the services, passing zero.
	/// </summary>
	public void OnNetworkError(NetworkErrorType errorType)
	{
		if (errorType == NetworkErrorType.NETWORK_DISCONNECTED)
			Logger.WarnCh("comms", "network disconnected");
		else
			Logger.WarnCh("comms", "Could not connect to server.");

		Services.Disconnect(0f);
	}

	public void PopulateClientServerHeader(ClientServerMessageHeader header)
	{
	}

	/// <summary>
	/// Called for each server message header. It sets server time from the timestamp and stores the
	/// version info even when that is null; the returned flag reports whether the status counts as
	/// ok.
	/// </summary>
	public bool ReceiveServerClientHeader(ServerClientMessageHeader header)
	{
		ServerTime.Instance.SetCurrentTime(header.timestamp);

		latestVersion = header.newversion;

		bool ok = false;
		// OK ends maintenance mode when a profile exists and, if newer version info was sent,
		// offers an upgrade that can be dismissed.
		if (header.status == GatewayStatus.OK)
		{
			if (App.Instance.Profile != null)
			{
				App.Instance.Profile.StopMaintenanceMode();
			}

			if (latestVersion != null)
				ShowUpgrade(false);

			ok = true;
		}
		else if (header.status == GatewayStatus.GATEWAY_VERSION_TOO_OLD)
		{
			// A client that is too old gets the forced upgrade dialog, and the header is reported
			// as not ok.
			if (latestVersion != null)
				ShowUpgrade(true);
		}
		else if (header.status == GatewayStatus.GATEWAY_MAINTENANCEMODE)
		{
			// Maintenance mode starts only when a profile exists; the result stays false.
			if (App.Instance.Profile != null)
			{
				App.Instance.Profile.StartMaintenanceMode();
			}
		}
		else if (header.status == GatewayStatus.GATEWAY_SERVICE_FAILED)
		{
			// SERVICE_FAILED is still reported as ok, with no other action taken.
			ok = true;
		}
		else {
			// Any other status is logged as a gateway error and reported as not ok.
			Logger.ErrorCh("comms", ErrorCodes.SocketGatewayError, "Unhandled status response from gateway ",
				"responseStatus=", header.status,
				"responseToken=", header.tokenid
			);
		}
		return ok;
	}

	/// <summary>
	/// Shows the upgrade dialog at most once per process. When force is true, neither closeOnClick
	/// nor the button's IsClose is set.
	/// </summary>
	private static void ShowUpgrade(bool force)
	{
		if (shownUpgrade) {
			return;
		}

		shownUpgrade = true;

		string upgradeUrl = latestVersion.appleUpgradeUrl;
	upgradeUrl = latestVersion.androidUpgradeUrl;
		BasicDialog.AppendSequence(Lang.Tran("upgradedialog-message", "Your app is out of date, please update!"),
			closeOnClick: !force,
			buttons: new BasicDialog.Button[] {
				new BasicDialog.Button {
					Action = () => {
						// An empty or null URL makes the button do nothing.
						if (!string.IsNullOrEmpty(upgradeUrl)) {
							Application.OpenURL(upgradeUrl);
						}
					},
					IsClose = !force,
					Text = Lang.Tran("upgradedialog-ok", "Update!")
				}
			}
		);
	}

	public void ReceivedUnhandledError(RpcError err)
	{
		// The one code checked here goes to the network's ban-info handler and is logged as a
		// warning; every other code is logged as an error.
		if (err.code == 8025) {
			App.Instance.Network.OnBanInfo(true);
			Logger.WarnCh("comms", err.code, err.message);
		}
		else {
			Logger.ErrorCh("comms", err.code, "Unhandled Error: ", err.code, err.message);
		}
	}

	#endregion


	/// <summary>
	/// The config is rebuilt on each call, but the services object and its three registered
	/// services are created only the first time.
	/// </summary>
	public void StartComms()
	{
		Config = DefaultRPCServicesConfig();

		if (this.Services == null)
		{
			Services = RpcServices.Create(Config, this, App.Instance.gameObject);

			Services.Register(UserService = new UserService());
			Services.Register(GameService = new GameService());
			Services.Register(CMSService = new PangolinCmsService());
		}
	}

	private RpcServicesConfig DefaultRPCServicesConfig()
	{
		// retryCount is 0, and the logger field routes network logging back to LogNetwork and
		// LogNetworkError on the comms channel.
		var cfg = new RpcServicesConfig()
		{
			AutoPauseResume = true,
			DefaultSecondsGivenToPause = 10000.0f,
			Mocked = false,

			NetConfig = new NetworkConfiguration
			{
				connectionTimeout = 3000,
				retryCount = 0,
				retryWaitTime = 333,
				logger = this
			}
		};

		return cfg;
	}

	#region INetworkLoggable
	public void LogNetwork(string message)
	{
		Logger.Log("comms", message);
	}

	public void LogNetworkError(string message)
	{
		Logger.Warn("comms", message);
	}
	#endregion

	public void StartLogin(LoginStartMode loginType)
	{
		// Connect uses this runner later, so StartLogin has to run before Connect.
		this.CoroutineRunner = App.Instance.CoroutineRunner;
		IsConnectInProgress = true;
		IsConnected = false;
		IsAuthenticated = false;

		// First stop maybe started login process.
		StartComms();

		if (this.LoginManager != null)
			this.LoginManager.TearDown();

		LoginManager = new LoginManager(this, AppConfig.EnvLogins, this.UserService);
		this.LoginManager.StartMode = loginType;

		this.LoginManager.Login(result => OnLoginResult(result));
	}

	/// <summary>
	/// ShowDevLogin opens the dev dialog with this same method as its callback, so the dialog's
	/// result comes back into this switch; OfflineMode and unlisted codes only produce the log
	/// line.
	/// </summary>
	private void OnLoginResult(LoginResult result)
	{
		Debug.LogFormat("Frame {0}: OnLoginResult={1}", Time.frameCount, result.ToString());

		switch (result.code)
		{
			case LoginResult.Code.OfflineMode:
				break;
			case LoginResult.Code.ShowDevLogin:
				DevLoginDialog.Show(LoginManager, OnLoginResult);
				break;
			case LoginResult.Code.Online:
				Debug.LogFormat("CLIDE {0}", result.clide);
				Debug.LogFormat("CINTA {0}", result.cinta);
				break;
		}
	}


	/// <summary>
	/// Writes the environment and the host, port and SSL flag into the config before connecting. A
	/// Failed authentication reports OfflineMode, Ok continues in OnAuthenticated, and any other
	/// code leaves loginCallback uncalled.
	/// </summary>
	public void Connect(LoginConfig loginConfig, System.Action<LoginResult> loginCallback)
	{
		EnvironmentPrefs.environment = loginConfig.environment;
		Config.NetConfig.host = loginConfig.host;
		Config.NetConfig.port = loginConfig.port;
		Config.NetConfig.useSsl = loginConfig.useSsl;

		Services.Connect();

		this.CoroutineRunner.StartProfiledCoroutine("Authenticate",
			LoginManager.Authenticate(loginConfig.loginBy, result =>
			{
				switch (result.code)
				{
					case AuthResult.Code.Failed:
						loginCallback(LoginResult.OfflineMode);
						break;
					case AuthResult.Code.Ok:
						this.CoroutineRunner.StartProfiledCoroutine("OnAuthenticated", OnAuthenticated(result.clide, result.cinta, loginCallback));
						break;
				}
			}
		));
	}


	IEnumerator OnAuthenticated(string clide, string cinta, System.Action<LoginResult> loginCallback)
	{
		// Delayed callback so users get chance to override OnAuthenticated events.
		yield return new WaitForEndOfFrame();
		loginCallback(LoginResult.Online(clide, cinta));
		// The flags change only after loginCallback returns, so the callback still sees a connect
		// in progress and a client that is not yet authenticated.
		IsConnectInProgress = false;
		IsAuthenticated = true;
	}
}
