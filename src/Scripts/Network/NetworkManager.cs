/*
 * Keeps the client connected to the game server and moves queued commands to it. Init starts one
 * long-running coroutine that steps through three states, Disconnected, Connecting and Connected.
 * Each state runs its own sub-coroutine, and each state change raises OnNetworkStateChanged.
 * Outgoing commands wait in NetworkRequests, where a newer persisted request may replace an older
 * one, and persisted requests are also written to a transaction log so they can be sent again
 * after a restart. Once the first sync is done, the connected loop moves queued commands into
 * AwaitingResponses and drops them when they finish. The class also applies server profiles, runs
 * account recovery, sends league and event requests, and fetches CMS config once per request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using com.torvinex.cms;
using com.torvinex.logger;
using com.torvinex.network;
using com.torvinex.pangolin.commands;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using com.torvinex.rpc;

public class NetworkManager
{
	/// <summary>
	/// PlayerPrefs key that holds the last profile send time as a string of Unix seconds. The
	/// constructor reads it and MarkLastProfileSendTime writes it.
	/// </summary>
	private const string LAST_PROFILE_SEND_TIME_PREF = "pangolin.LastProfileSendTime";

	private NetworkState _state = NetworkState.Disconnected;
	public Action<NetworkState> OnNetworkStateChanged = delegate { };

	public bool CheckForNewCMS = true;

	public enum NetworkState
	{
		Disconnected,
		Connecting,
		Connected
	}

	public NetworkState State
	{
		get { return _state; }
		private set
		{
			// The event fires only on a real change. Init sets Disconnected while the field
			// already holds Disconnected, so the first Init raises no event.
			if (_state != value)
			{
				_state = value;
				OnNetworkStateChanged(_state);
			}
		}

	}

	public ConnectionProvider ConnectionProvider { get; private set; }

	public bool IsAwaitingResponses
	{
		// True until ConnectedLoop sees a dispatched command reach COMPLETED or
		// ERROR_REQUEST_FAILED and removes it.
		get { return AwaitingResponses.Any(); }
	}

	/// <summary>
	/// Commands already handed to GameService that still have no final status.
	/// </summary>
	public readonly List<IAuditCommand> AwaitingResponses = new List<IAuditCommand>();
	/// <summary>
	/// Commands not yet dispatched, kept in the order they were enqueued.
	/// </summary>
	public readonly List<IAuditCommand> NetworkRequests = new List<IAuditCommand>();

	/// <summary>
	/// Set by ForceFlushAllPending. The next connected-loop pass clears it, whether or not that
	/// pass sent anything.
	/// </summary>
	public bool IsForceFlushPending { get; private set; }

	/// <summary>
	/// Used with MininumConnectionAttemptWait to space out login attempts. The default DateTime
	/// value means the first attempt is not delayed.
	/// </summary>
	public DateTime LastConnectionAttemptTime;
	public TimeSpan MininumConnectionAttemptWait;
	private IPangolinCoroutineRunner CoroutineRunner;
	private NetworkTransactionLog transactionLog;

	public LeagueRoomModel LeagueRoom = new LeagueRoomModel();

	/// <summary>
	/// While false, WaitForConnection runs a SyncRpcCommand and ConnectedLoop sends nothing from
	/// NetworkRequests.
	/// </summary>
	public bool HaveDoneInitialSync;
	private LoginStartMode StartMode;
	/// <summary>
	/// Lets ConnectToNetwork skip its waits. Only TryConnectNow sets it, and only while
	/// Disconnected; the next connection attempt clears it.
	/// </summary>
	private bool tryConnectNow;

	private DateTime lastProfileSendTime;
	public DateTime LastProfileSendTime
	{
		get { return lastProfileSendTime; }
	}

	public bool AccountRecoveryInProgress { get; set; }
    
    public Action<string> OnRecoverLogin = delegate { };
    public Action<bool> OnBanInfo = delegate { };
	
    public void MarkLastProfileSendTime()
	{
		// The time goes into memory and into PlayerPrefs as Unix seconds, so it is still known
		// after a restart.
		lastProfileSendTime = DateTime.UtcNow;
		var timeInSeconds = DateUtils.DateTimeToUnixSecs(lastProfileSendTime);
		PlayerPrefs.SetString(LAST_PROFILE_SEND_TIME_PREF, timeInSeconds.ToString());
		PlayerPrefs.Save();
	}

	public NetworkManager()
	{
		MininumConnectionAttemptWait = TimeSpan.FromSeconds(10);
		transactionLog = new NetworkTransactionLog();

	    // One logger instance is assigned to both RPC service types. Each closed generic type has
	    // its own static field, so both must be set.
	    var networkLogger = new Network.NetworkLogger();
	    AbstractRpcService<com.torvinex.cms.BatchRequestHeader, com.torvinex.cms.BatchResponseHeader, com.torvinex.cms.RequestHeader, com.torvinex.cms.ResponseHeader>.
	        NetworkLogger = networkLogger;
	    AbstractRpcService<com.torvinex.pangolin.commands.BatchRequestHeader, com.torvinex.pangolin.commands.BatchResponseHeader, com.torvinex.pangolin.commands.RequestHeader, com.torvinex.pangolin.commands.ResponseHeader>.
	        NetworkLogger = networkLogger;

		// A missing key defaults to "0", which gives the Unix epoch. A value that is not numeric
		// makes Convert.ToInt64 throw.
		string lastProfileSendTimeStr = PlayerPrefs.GetString(LAST_PROFILE_SEND_TIME_PREF, "0");
		long serverTime = Convert.ToInt64(lastProfileSendTimeStr);
		lastProfileSendTime = DateUtils.UnixSecondsToDateTime(serverTime);
	}

	public void Init(IPangolinCoroutineRunner coroutineRunner, PlayerProfileUtil profileUtil, LoginStartMode startMode)
	{
		CoroutineRunner = coroutineRunner;

		// The reward listener is added here and removed in Teardown with the same handler.
		profileUtil.CurrentProfileBus.AddListener<ServerRewardClaimStartEvent>(OnServerRewardClaimStart);
		ConnectionProvider = new ConnectionProvider();

		State = NetworkState.Disconnected;
		StartMode = startMode;

		string recoveryCinta = CintaProvider.PendingRestoreCinta;
		// A pending restore cinta left by a successful RecoverAccount before a restart marks
		// recovery as still in progress.
		AccountRecoveryInProgress = !String.IsNullOrEmpty(recoveryCinta);

		CoroutineRunner.StartProfiledCoroutine("NetworkTask", NetworkTask());

		var log = transactionLog.LoadLog();
		foreach (var networkRequest in log)
		{
			// isNew is false, so replayed commands keep their stored config version and are not
			// written to the log a second time. A replayed command rejected by superseding is also
			// removed from the log.
			if (!EnqueueRequest(networkRequest, false))
			{
				transactionLog.DiscardItem(networkRequest);
			}
		}
	}

	public void Teardown(PlayerProfileUtil profileUtil)
	{
		// ConnectionProvider stays null until Init runs.
		if (ConnectionProvider != null)
			ConnectionProvider.Services.Disconnect();

		profileUtil.CurrentProfileBus.RemoveListener<ServerRewardClaimStartEvent>(OnServerRewardClaimStart);
	}

	public void ForceFlushAllPending()
	{
		IsForceFlushPending = true;
	}

	public void MarkProfileForInstantSend()
	{
		// Only the in-memory value changes. PlayerPrefs is not written, so a restart brings back
		// the persisted time.
		lastProfileSendTime = DateTime.MinValue;
	}

	public bool EnqueueRequest(IAuditCommand cmd, bool isNew = true)
	{
		IPersistedNetworkRequest transactionRequest = cmd as IPersistedNetworkRequest;
		// The current config is stamped before the superseding check, so the GameConfigVersion
		// comparison uses the version in use now.
		if (isNew && transactionRequest != null)
		{
			transactionRequest.SetCurrentConfig();
		}

		bool wasQueued = ApplySuperceding(cmd);
		if (wasQueued)
		{
			// Only new persisted commands that are accepted go to the log. A rejected command is
			// never stored.
			if (isNew && transactionRequest != null)
			{
				transactionLog.StoreItem(transactionRequest);
			}
			NetworkRequests.Add(cmd);
		}
		return wasQueued;
	}

	private bool ApplySuperceding(IAuditCommand cmd)
	{
		// Commands that are not persisted are always accepted and never replace anything. Only
		// NetworkRequests is searched, so commands already dispatched cannot be superseded.
		IPersistedNetworkRequest newRequest = cmd as IPersistedNetworkRequest;
		if (newRequest != null)
		{
			// The search runs from newest to oldest, so RemoveAt(i) never shifts an index still to
			// be checked. For example, with queue [A, B] and a new C, B is checked first; if C
			// supersedes B, B is removed and A is checked next.
			for (int i = NetworkRequests.Count - 1; i >= 0; i--)
			{
				IAuditCommand rpcCmd = NetworkRequests[i];
				IPersistedNetworkRequest oldRequest = rpcCmd as IPersistedNetworkRequest;
				if (oldRequest != null)
				{
					// The search stops at the first request stamped with a different config
					// version, and the new request is accepted.
					if (oldRequest.GameConfigVersion != newRequest.GameConfigVersion)
					{
						return true;
					}

					switch (oldRequest.IsSupercededBy(newRequest))
					{
						case NetworkRequestSupercedability.CannotGoFurtherBack:
							return true;
						case NetworkRequestSupercedability.DoesNotSupercede:
							break;
						case NetworkRequestSupercedability.Supercedes:
							NetworkRequests.RemoveAt(i);
							transactionLog.DiscardItem(oldRequest);
							break;
						case NetworkRequestSupercedability.NewerShouldBeDiscarded:
							return false;
					}
				}
			}
		}
		return true;
	}

	private void OnServerRewardClaimStart(ServerRewardClaimStartEvent e)
	{
		// The return value is ignored, so a claim the superseding rules reject is dropped without
		// notice.
		ConsumeRewardsCommand cmd = ConsumeRewardsCommand.Create(e.Rewards, e.UserInitiated);
		EnqueueRequest(cmd);
	}

	public void RecievedPlayerProfile(UserProfileTO userProfileTo, bool applyProfile, bool isDebug)
	{
		if (isDebug)
		{
			LogSetup.EnablePasswordProtectedAccess();
		}

		// Set before the checks below. A clide mismatch on the configured host can set it back to
		// false.
		HaveDoneInitialSync = true;
		if (StartMode == LoginStartMode.DevLogin && userProfileTo == null)
		{
			// A dev login with no server profile creates a local player.
			App.Instance.ProfileUtil.CreateNewPlayerIfNeeded();
		}

		string recoverCinta = CintaProvider.PendingRestoreCinta;
		bool didAccountRecovery = !String.IsNullOrEmpty(recoverCinta);

		if (userProfileTo != null)
		{
			// The server profile replaces the local one if the caller asks for it, on dev login,
			// or when a recovery cinta is pending. ClearQueue with no predicate then drops every
			// queued and awaiting command along with its log entries.
			if (applyProfile || StartMode == LoginStartMode.DevLogin || didAccountRecovery)
			{
				App.Instance.ProfileUtil.LoadFromNetwork(userProfileTo);
				ClearQueue();
				LeagueRoom.SetSeenLeagueScores(null);

				if (!didAccountRecovery)
				{
					// This command goes straight to GameService and skips NetworkRequests and the
					// transaction log.
					CompleteRestoreAuditCommand completeRestoreCommand = new CompleteRestoreAuditCommand();
					completeRestoreCommand.SetCurrentConfig();
					ConnectionProvider.GameService.Queue(completeRestoreCommand);
				}
				else
				{
					// For a recovery, the recovered cinta is placed in the authenticator and the
					// pending value is cleared, so the next Init does not treat recovery as in
					// progress.
					ConnectionProvider.LoginManager.Authenticator.CintaProvider.Cinta = recoverCinta;
					CintaProvider.PendingRestoreCinta = null;
				}
			}

		}

		AccountRecoveryInProgress = false;

		string clide = ConnectionProvider.Services.Authentication.Clide;

		PlayerProfile profile = App.Instance.Profile;

		// Three cases follow. A server profile with a higher high score offers recovery. With no
		// server profile, a first clide is stored. A clide that differs from the stored one is
		// checked against the host.
		if (userProfileTo != null)
		{
			StatEntryTO hsEntry = ArrayUtils.Find(userProfileTo.Stats, s => s.Stat == StatType.HighScore);
			// Only a strictly greater server score prompts. For example, server 12000 against
			// local 9500 shows the dialog, and equal scores do not.
			if (hsEntry != null && hsEntry.Amount > profile.Stats.Get(StatType.HighScore, StatScopeType.Global))
			{
				string prompt = Lang.Tran("recover-via-highscore", new Dictionary<string, string> {
					{"ServerHighScore", StringUtils.AddCommasToLong(hsEntry.Amount)},
					{"LocalHighScore", StringUtils.AddCommasToLong(profile.Stats.Get(StatType.HighScore, StatScopeType.Global))}
				}, "We found an account on the server with a greater high-score ([ServerHighScore]) than on this device ([LocalHighScore]). Would you like to recover that account?");
				BasicDialog.AppendSequence(new BasicDialog.Parameters(prompt, true, new[]{new BasicDialog.Button(){
					Text = Lang.Tran("button-recover-from-server", "Recover"),
					IsClose = true,
					Action = () => {
						DoRecoverProfile(userProfileTo);
					}
				}, new BasicDialog.Button(){
					Text = Lang.Tran("button-recover-dont-recover", "Don't recover"),
					IsClose = true
				}}));
			}
		}
		else if (string.IsNullOrEmpty(profile.ServerClide))
		{
			Logger.InfoCh("Login", "We got a network clide for the first time", clide);
			profile.ServerClide = clide;
		}
		else if (clide != profile.ServerClide)
		{
			string configuredHost = AppConfig.Selected().Login.host;
			string connectedHost = ConnectionProvider.Services.Config.NetConfig.host;
			// A changed clide on the configured host is read as the account having moved to
			// another device. On a different host it is only logged as a redirect.
			if (connectedHost == configuredHost)
			{
				Logger.WarnCh("Login",
					"We got a new network clide. Assuming this account was recovered to another device. oldServerClide=", profile.ServerClide,
					"newServerClide=", clide);
				// Clearing the flag stops queued commands from being sent, and the next connection
				// runs a sync again.
				HaveDoneInitialSync = false;
				ConfirmDialog.AppendSequence(new ConfirmDialog.Parameters(
					Lang.Tran("help-recoverycodes-migrationconfirm", "You've moved this account to a new device with a recovery code. This means it is no longer available to play on this device.\n\nYou can start a New Game and begin playing from scratch on this device, or contact us if this is unexpected."),
					Lang.Tran("button-newgame", "New Game"),
					() => {
						NewPlayerUtil.DeleteProfile(true);
					},
					null,
					"UIPrefabs/RecoveryCodeMigrationConfirm",
					string.Empty));
			}
			else
			{
				Logger.InfoCh("Login", "We got a new network clide. Assuming we were redirected from ", configuredHost, " to ", connectedHost);
			}
		}

		if (profile.LeagueBossKilled)
		{
			// A killed boss asks for the next tier, for example tier 3 to tier 4.
			RequestLeaguePromotion(profile.LeagueTier + 1);
		}
	}

	private void DoRecoverProfile(UserProfileTO userProfileTo)
	{
		// The steps run in order: mark the profile as replaced, save the server profile, restart.
		// The high-score lookup in the log succeeds because this path starts only from a prompt
		// that found that entry.
		App.Instance.ProfileUtil.ReplaceProfileForRecovery();
		PlayerProfileUtil.SaveProfile(userProfileTo);
		App.Instance.Restart();
		Logger.WarnCh("save",
			"User chose to recover profile recoveryLocalClide=", userProfileTo.LocalClide,
			"recoveryServerClide=", userProfileTo.ServerClide,
			"recoveredHighScore=", ArrayUtils.Find(userProfileTo.Stats, s => s.Stat == StatType.HighScore).Amount);
	}

	// ---------------------------------------------------------
    // League

	[System.Diagnostics.Conditional("NETWORK_SPAM")]
	private void DebugPrintLeagueRoom(LeagueRoomTO room)
	{
		// Calls to this method are compiled out unless NETWORK_SPAM is defined. It reuses the
		// shared static builder, which is reset by setting Length to 0.
		var sb = leagueRoomStringBuilder;
		sb.Length = 0;
		if (room == null)
		{
			sb.Append("room == null");
		}
		else if (room.Entries == null)
		{
			sb.Append("room.Entries == null");
		}
		else
		{
			sb.Append("League Room Info\n");
			for (var i = 0; i < room.Entries.Length; i++)
			{
				var entry = room.Entries[i];
				if (entry == null)
					sb.Append(string.Format ("Entry {0} - NULL!\n", i+1));
				else
				{
					sb.Append("Entry " ).Append(i + 1 ).Append(" - name=");
					if (entry.PlayerInfo == null) sb.Append("NO PLAYER INFO");
					else sb.Append(entry.PlayerInfo.Name);
					sb.Append(" - score=").Append(entry.Score);
				}
			}
		}
	}

	private static StringBuilder leagueRoomStringBuilder = new StringBuilder();
    public void RecievedLeagueRoom(LeagueRoomTO room)
    {
        LeagueRoom.RecieveNewData(room);
    }

    public void CheckRequestLeagueRoom()
    {
        // Asks for more room data only while the room is not full. For example, with
        // MaxPlayersPerRoom 10 and 8 entries, a non-promotion update for the current tier is
        // enqueued.
        if (LeagueRoom.Entries.Count < GameConfigHandler.Instance.GlobalConfig.MaxPlayersPerRoom)
        {
            LeagueRoomTemplate template = GameConfigHandler.Instance.GetLeagueRoom(App.Instance.Profile.LeagueTier);
            UpdateLeagueRoomRpcCommand cmd = new UpdateLeagueRoomRpcCommand(template, false);
            EnqueueRequest(cmd);
        }
    }

    public void SyncCommandCompleted()
    {
		// After the first sync, a dev login becomes Online, so later StartLogin calls use Online.
		// Other modes are left as they are.
		switch (StartMode)
		{
			case LoginStartMode.DevLogin:
				StartMode = LoginStartMode.Online;
				break;
		}
    }

    public void RefreshLeaderboardData()
    {
        LeagueRoom.StartRefresh();
    }

    public void RequestLeaguePromotion(int to)
    {
		LeagueRoomTemplate room = GameConfigHandler.Instance.GetLeagueRoom(to);
		// If the target tier has no room template, nothing happens. Otherwise the request goes
		// through SaveAndSend instead of EnqueueRequest.
		if(room != null)
		{
			App.Instance.Profile.CheckCounters("RequestLeaguePromotion");

	        UpdateLeagueRoomRpcCommand cmd = new UpdateLeagueRoomRpcCommand(room, true);
	        App.Instance.ProfileUtil.SaveAndSend(cmd);
		}
    }

    // ---------------------------------------------------------
    // Event Missions

    public IEnumerator RequestEventStart(string eventId, Action<StartEventResp> responseHandler)
    {
		// When not connected, nothing is enqueued and the handler is never called. When connected,
		// the coroutine yields every frame until the command is finished.
		if (State != NetworkState.Connected)
		{
			yield break;
		}

        StartEventCommand cmd = new StartEventCommand(eventId, responseHandler);
        EnqueueRequest(cmd);
        while (!NetworkUtil.IsFinished(cmd)) yield return null;
    }

    public void NotifyEventMissionStart(string eventId, string missionId)
    {
        // Mission starts use the queue directly, while completions in the next method go through
        // SaveAndSend.
        var cmd = new StartEventMissionRpcCommand(eventId:eventId, missionId:missionId);
        EnqueueRequest(cmd);
    }

    public void NotifyEventMissionCompleted(string eventId, string missionId)
    {
        var cmd = new CompleteEventMissionRpcCommand(eventId : eventId, missionId : missionId);
        App.Instance.ProfileUtil.SaveAndSend(cmd);
    }
    
	// ---------------------------------------------------------
    // Debug

    [System.Diagnostics.Conditional("NETWORK_SPAM")]
    private void NetworkDebugLog(string msg)
    {
    }

    // ---------------------------------------------------------
    // Core Loop

    private IEnumerator NetworkTask()
	{
		// Each state is checked in turn within one pass, so Disconnected leading to Connecting
		// leads straight into WaitForConnection without waiting for another pass.
		yield return null;
		for (; ; )
		{
			yield return null;

			if (State == NetworkState.Disconnected)
			{
				yield return CoroutineRunner.StartProfiledCoroutine("ConnectToNetwork", ConnectToNetwork());
			}

			if (State == NetworkState.Connecting)
			{
				yield return CoroutineRunner.StartProfiledCoroutine("WaitForConnection", WaitForConnection());
			}

			if (State == NetworkState.Connected)
			{
				yield return CoroutineRunner.StartProfiledCoroutine("ConnectedLoop", ConnectedLoop());
			}
		}
	}

	public TryConnectYieldInstruction TryConnectNow(float timeoutSeconds)
	{
		// Returns null when already connected, and yielding null waits one frame. The second
		// argument is the larger of a third of the timeout and two unscaled frames. For example, a
		// timeout of 3 gives 1 second.
		if (State == NetworkState.Disconnected || State == NetworkState.Connecting)
		{
			if (State == NetworkState.Disconnected)
			{
				tryConnectNow = true;
			}
			return new TryConnectYieldInstruction(this,
				Mathf.Max(timeoutSeconds / 3f, 2f * Time.unscaledDeltaTime),
				timeoutSeconds);
		}
		return null;
	}

	public IEnumerator RecoverAccount(string recoveryCode)
	{
		// Stops a second recovery from starting while one runs. Every exit from here on clears the
		// flag or restarts the app.
		if (AccountRecoveryInProgress) yield break;

		AccountRecoveryInProgress = true;

		if (State == NetworkState.Disconnected)
		{
			// Gives the connection up to 3 seconds to come up before checking for a connected,
			// authenticated state.
			yield return App.Instance.Network.TryConnectNow(3);
		}

		if (State != NetworkState.Connected || !ConnectionProvider.IsAuthenticated)
		{
			Logger.WarnCh("auth", "Could not connect to start account recovery");
			BasicDialog.AppendSequence(Lang.Tran("help-recoverynoconnect", "Cannot connect to server."), true, new BasicDialog.Button[0] );
			OnRecoverLogin.Invoke(null);
			AccountRecoveryInProgress = false;
            yield break;
		}

		Logger.InfoCh("auth", "Attempting account recovery with a recovery code");

		RecoverLoginCommand cmd = new RecoverLoginCommand(recoveryCode, detachOldCintas:true);

		yield return ConnectionProvider.UserService.ExecuteCoroutine(cmd);

        // Subscribers get the recovered cinta, which is null or empty on failure. The early exit
        // above passes null.
        OnRecoverLogin(cmd.RecoveredCinta);
		if (String.IsNullOrEmpty(cmd.RecoveredCinta))
		{
			Logger.WarnCh("auth", "Account recovery failed");
		}
		else
		{
			Logger.InfoCh("auth", "Cinta recovered successfully");
			// On success the cinta is saved as pending and the app restarts. Init and
			// RecievedPlayerProfile then finish the recovery.
			CintaProvider.PendingRestoreCinta = cmd.RecoveredCinta;
			EnvironmentPrefs.Save();

			App.Instance.Restart();
		}

		AccountRecoveryInProgress = false;
	}

	private IEnumerator ConnectToNetwork()
	{
		// Waits while the game is active or starting, or while less than 10 seconds have passed
		// since the last attempt; tryConnectNow skips all three. For example, an attempt at time T
		// that fails allows the next at T+10s.
		while (!tryConnectNow && (App.Instance.IsGameActive || App.Instance.IsStartingGame ||
			DateTime.UtcNow < LastConnectionAttemptTime + MininumConnectionAttemptWait))
		{
			yield return null;
		}
		yield return null;
		// State becomes Connecting before StartLogin, so NetworkTask moves straight into
		// WaitForConnection.
		State = NetworkState.Connecting;
		tryConnectNow = false;
		LastConnectionAttemptTime = DateTime.UtcNow;

		ConnectionProvider.StartLogin(StartMode);
	}

	private IEnumerator WaitForConnection()
	{
		while (ConnectionProvider.IsConnectInProgress)
		{
			yield return null;
		}

		if (ConnectionProvider.IsAuthenticated)
		{
			if (!HaveDoneInitialSync)
			{
				SyncRpcCommand cmd = new SyncRpcCommand();
				ConnectionProvider.GameService.Queue(cmd);
				// Keeps waiting while there is no status, while the status is PENDING, or while
				// the status is ERROR_NETWORK. A COMPLETED or ERROR_REQUEST_FAILED status ends the
				// wait, and either one leads to Connected.
				while (cmd.CallStatus == null ||
					cmd.CallStatus.Status == NetworkCallStatus.PENDING ||
					cmd.CallStatus.Status == NetworkCallStatus.ERROR_NETWORK)
				{
					yield return null;
				}
			}

			State = NetworkState.Connected;
		}
		else
		{
			if (AccountRecoveryInProgress)
			{
				Logger.WarnCh("Login", "Account recovery was in progress, but net auth failed.");
			}
			// Going back to Disconnected sends NetworkTask back to ConnectToNetwork, which
			// enforces the 10-second spacing.
			State = NetworkState.Disconnected;
		}
	}

	private IEnumerator ConnectedLoop()
	{
		while (State == NetworkState.Connected)
		{
			yield return null;

			if (!ConnectionProvider.IsConnected)
			{
				State = NetworkState.Disconnected;
				break;
			}
			for (var i = 0; i < AwaitingResponses.Count; i++)
			{
				var request = AwaitingResponses[i];
				if (request.CallStatus != null)
				{
					switch (request.CallStatus.Status)
					{
						// past tense -ed means done processing
						case NetworkCallStatus.COMPLETED:
						case NetworkCallStatus.ERROR_REQUEST_FAILED:
							// RemoveAt(i--) keeps the loop index pointing at the next item.
							// Finished persisted commands also leave the log.
							AwaitingResponses.RemoveAt(i--);
							IPersistedNetworkRequest requestPersisted = request as IPersistedNetworkRequest;
							if (requestPersisted != null)
							{
								transactionLog.DiscardItem(requestPersisted);
							}
							break;
					}
				}
			}

			if (HaveDoneInitialSync && NetworkRequests.Count > 0)
			{
				// True only when every queued command is persisted and asks to wait for dispatch.
				// Such a queue is held back until a force flush.
				bool haveOnlyUserRequests = NetworkRequests.All(r =>
				{
					var reqP = r as IPersistedNetworkRequest;
					return reqP != null && reqP.ShouldWaitForDispatch();
				});
				if (IsForceFlushPending || !haveOnlyUserRequests)
				{
					// Without a force flush, everything up to the last command that does not wait
					// is sent, and order is kept. For example, [W1, N, W2] sends W1 and N and
					// keeps W2.
					int lastIndex = IsForceFlushPending ? NetworkRequests.Count - 1 :
						NetworkRequests.FindLastIndex(r =>
							{
								var reqP = r as IPersistedNetworkRequest;
								return reqP == null || reqP.ShouldWaitForDispatch() == false;
							});
					for (int i = 0; i <= lastIndex; i++)
					{
						var networkRequest = NetworkRequests[i];
						ConnectionProvider.GameService.Queue(networkRequest);

						AwaitingResponses.Add(networkRequest);
						IPersistedNetworkRequest persistedNetworkRequest = networkRequest as IPersistedNetworkRequest;
						if (persistedNetworkRequest != null)
						{
							persistedNetworkRequest.MarkDispatched();
						}
					}
					// Sent commands are removed after the loop, so the indices used while sending
					// stay valid.
					NetworkRequests.RemoveRange(0, lastIndex + 1);
				}
			}
			IsForceFlushPending = false;

			if (CheckForNewCMS)
			{
				CMSManager cmsManager = new CMSManager(ConnectionProvider.CMSService);
				cmsManager.GetPlayerRegistrationDate = () => DeviceSettings.RegistrationTimestamp;
				// The fetch iterator is stepped by hand inside this coroutine, so the connected
				// loop pauses until the fetch ends. In the editor, the server's config versions
				// are recorded, and every loader is queued on the app.
				IEnumerator fetch = cmsManager.Fetch((PangolinCoroutineRunner)CoroutineRunner,
					new ConfigHandleBase[] {GameConfigHandler.Instance, LangConfigHandler.Instance},
					ignoreDuration: false,
					onOperation: configLoader =>
					{
						if (Application.isEditor)
						{
							if (configLoader.ClientInfo.type == GameConfigHandler.Instance.Name)
							{
								App.Instance.FakeGameConfigVersionForServer = configLoader.ServerInfo.version;
							}
							else if (configLoader.ClientInfo.type == LangConfigHandler.Instance.Name)
							{
								App.Instance.FakeLangConfigVersionForServer = configLoader.ServerInfo.version;
							}
						}
						App.Instance.PendingConfigLoaders.Enqueue(configLoader);
					});
				while (fetch.MoveNext())
				{
					yield return fetch.Current;
				}
				// The flag is cleared after one fetch; setting CheckForNewCMS to true again
				// triggers another fetch.
				CheckForNewCMS = false;
			}
		}
	}

	public void ClearQueue(Predicate<IAuditCommand> predicate = null)
	{
		// A null predicate removes every command. Removed persisted commands lose their log
		// entries, in both lists.
		NetworkRequests.RemoveAll(req =>
			{
				bool remove = predicate == null || predicate(req);
				IPersistedNetworkRequest reqPersisted =
					req as IPersistedNetworkRequest;
				if (remove && reqPersisted != null)
				{
					transactionLog.DiscardItem(reqPersisted);
				}
				return remove;
			});
		AwaitingResponses.RemoveAll(req =>
			{
				bool remove = predicate == null || predicate(req);
				IPersistedNetworkRequest reqPersisted =
					req as IPersistedNetworkRequest;
				if (remove && reqPersisted != null)
				{
					transactionLog.DiscardItem(reqPersisted);
				}
				return remove;
			});
	}
}
