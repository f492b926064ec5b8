/*
 * Boots and coordinates the whole app from one persistent Unity component reached through a static
 * instance. Awake builds the root UI and splash screen, and Start creates the shared coroutine
 * runner and profile utility. The StartupTask coroutine then checks cached configs, loads the
 * profile, wires audio, analytics, network and transitions, and opens the main menu. Menu and race
 * switches both go through a fade transition and a reload of the Blank scene; GotoMenuTask resumes
 * the two sequence runners that StartNewGameTask pauses. Profile bus listeners flip IsGameActive
 * around each race, and Update and LateUpdate poll refreshes and save the profile only while no
 * race is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amazon;
using Fabric;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using com.torvinex.logger;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.network;
using com.torvinex.pangolin.services;
using com.torvinex.pangolin.time;
using com.torvinex.pangolin.ui;
using com.torvinex.servertime;
using com.torvinex.unityui;
using MelvaRa;

public class App : MonoBehaviour
{
  /// <summary>
  /// Screens taller than this many pixels are scaled down to it at startup by CheckResolutionCap.
  /// </summary>
  public const int MaxResolutionHeight = 1920;

  /// <summary>
  /// Set in Awake and cleared only by Restart; a second App that wakes while it is set destroys
  /// itself.
  /// </summary>
  private static App _instance;
  /// <summary>
  /// Both runners are activated paused in StartupInit, resumed near the end of GotoMenuTask and
  /// paused again when a race starts.
  /// </summary>
  public readonly SequenceRunner SequenceRunner = new SequenceRunner();
  public readonly SequenceRunner TutorialSequenceRunner = new SequenceRunner();

  /// <summary>
  /// GotoMainMenu drains this queue, applying each loader outside the editor and discarding them
  /// unapplied in the editor.
  /// </summary>
  public readonly Queue<ConfigLoader> PendingConfigLoaders = new Queue<ConfigLoader>();

  public PerformanceAnalytics Performance = new PangolinPerformanceAnalytics();

  /// <summary>
  /// Milliseconds per resource path, written by Precache; a path loaded twice keeps only its last
  /// timing.
  /// </summary>
  private Dictionary<string, float> PrecacheDurations = new Dictionary<string, float>();

  public PlayerProfileUtil ProfileUtil;

  public BelriBex Stereo;

  public static App Instance
  {
    get { return _instance; }
  }

  public RootUI RootUI { get; private set; }
  public IPangolinCoroutineRunner CoroutineRunner { get; private set; }
  public RewardHandler RewardHandler { get; private set; }

  public PlayerProfile Profile
  {
    get { return ProfileUtil.Profile; }
  }

  /// <summary>
  /// Static check usable before startup finishes, when either the App or its profile may still be
  /// missing.
  /// </summary>
  public static bool HasProfile
  {
    get
    {
      return Instance != null && Instance.Profile != null;
    }
  }

  public Radio RadioManager { get; private set; }
  public Sound Sound { get; private set; }
  public NetworkManager Network { get; private set; }
  public IAds Ads { get; set; }
  /// <summary>
  /// Set by the GameStarted and GameEnded bus listeners; while true, Update skips profile refresh
  /// checks and LateUpdate skips saving.
  /// </summary>
  public bool IsGameActive { get; private set; }
  /// <summary>
  /// True from just after a key is spent in StartNewGameTask until the race is created and its
  /// transition cleared; StartNewGame ignores calls while it is set.
  /// </summary>
  public bool IsStartingGame { get; private set; }
  public GameObject RadioView { get; private set; }
  public GameObject ResourcesView { get; private set; }
  /// <summary>
  /// Screen DPI scaled by the same factor as any resolution cap, so it matches the reduced
  /// resolution.
  /// </summary>
  public static float DPI { get; private set; }

  // Development reflashing overrides
  public class RaceSettingOverrides
  {
    public ZoneTemplate ZoneTemplate;
  }

  /// <summary>
  /// Used by StartNewGame whenever it is called without its own overrides.
  /// </summary>
  public RaceSettingOverrides RaceOverrides { get; set; }

  public string FakeGameConfigVersionForServer;
  public string FakeLangConfigVersionForServer;
  /// <summary>
  /// Only ever grows, so StartOnboardingFlow fires a given flow's phases at most once for the life
  /// of this App.
  /// </summary>
  private readonly List<OnboardingFlowTemplate> ActiveOnboardingFlows = new List<OnboardingFlowTemplate>();

  protected void Awake()
  {
    //It is possible, in the editor, that we will get a chance to awake again while the game is running, if we've changed to a scene with App's config in it
    if (_instance != null)
    {
      Debug.LogError("You already have an App object!");
      Destroy(gameObject);
      return;
    }

    // Marker file whose presence records a ban across launches; CheckForBanned reads it and
    // OnBanInfo writes or deletes it.
    bannedFilePath = Application.persistentDataPath + "/extra.info";

    _instance = this;

    // Runs before any UI is built, so DPI already reflects the capped resolution.
    CheckResolutionCap();

    Screen.orientation = ScreenOrientation.Portrait;

    LogSetup.Init();

    if (DeviceSettings.AppsFlyerEnabled)
    {
      AppsFlyerUtils.Start();
    }

    // Awake runs before Start, so RootUI and the splash exist by the time StartupTask waits on the
    // splash's in-transition.
    GameObject RootUIPrefab = Resources.Load("RootUI") as GameObject;
    GameObject rootUIGO = Instantiate<GameObject>(RootUIPrefab);
    RootUI = rootUIGO.GetComponentInChildren<RootUI>();
    SplashScreen = RootUI.AddPrefabToLayer<SplashDialog>(Resources.Load<SplashDialog>("Transitions/Transition_Splash"), RootUI.OverlayLayer);
  }

  /// <summary>
  /// Example: a 1440x2960 screen gives ratio 0.4865 and width round(0.4865*1920)=934, so the
  /// resolution becomes 934x1920 and a DPI of 560 becomes 560*934/1440, about 363. Screens 1920
  /// pixels tall or less keep their resolution and DPI.
  /// </summary>
  private static void CheckResolutionCap()
  {
    DPI = Screen.dpi;
    if (Screen.height > MaxResolutionHeight)
    {
      var deviceWidth = Screen.width;
      var deviceHeight = Screen.height;

      float screenRatio = (float)deviceWidth / (float)deviceHeight;

      var appHeight = MaxResolutionHeight;
      var appWidth = Mathf.RoundToInt(screenRatio * (float)MaxResolutionHeight);

      var adjustRatio = (float)appWidth / (float)deviceWidth;

      Screen.SetResolution(appWidth, appHeight, true);
      DPI *= adjustRatio;
    }
  }

  public SplashDialog SplashScreen { get; private set; }

  /// <summary>
  /// Called from Start before StartupTask begins, so the coroutine runner, both sequence runners
  /// and ProfileUtil exist before the coroutine uses them.
  /// </summary>
  private void StartupInit()
  {
    QualitySettings.vSyncCount = 1;
    Application.targetFrameRate = 60;

    //should only be called once
    DontDestroyOnLoad(gameObject);

    // A separate persistent object owns long-running coroutines, so they do not depend on this
    // component; Restart stops and destroys it.
    GameObject CoroutineRunner = new GameObject("CoroutineRunner", typeof(PangolinCoroutineRunner));
    DontDestroyOnLoad(CoroutineRunner);
    this.CoroutineRunner = CoroutineRunner.GetComponent<PangolinCoroutineRunner>();
    GlobalLeaderboard = new global::com.torvinex.pangolin.model.GlobalLeaderboardModel(this.CoroutineRunner);
    SequenceRunner.Activate(this.CoroutineRunner);
    SequenceRunner.Pause(true);
    TutorialSequenceRunner.Activate(this.CoroutineRunner);
    TutorialSequenceRunner.Pause(true);

    // ProfileUtilInitialized fires before the leaderboard attaches its profile listeners; the
    // dev-login branch of StartupTask later replaces ProfileUtil without raising the event again.
    ProfileUtil = new PlayerProfileUtil();
    if (ProfileUtilInitialized != null)
    {
      ProfileUtilInitialized();
    }
    GlobalLeaderboard.SetupProfileUtilListeners();
  }

  /// <summary>
  /// Static so listeners can subscribe before an App exists; raised from StartupInit when the first
  /// ProfileUtil is created.
  /// </summary>
  public static event Action ProfileUtilInitialized;

  /// <summary>
  /// Runs across many frames, and the order matters: later steps read the profile, network and
  /// configs set up by earlier ones. The main menu is also requested before the device, ban,
  /// maintenance and onboarding checks that queue dialogs.
  /// </summary>
  private IEnumerator StartupTask()
  {
    Logger.LogCh("startup", "StartupTask starting");
    yield return null;

    //We want the splash screen up for a while
    while (SplashScreen != null && SplashScreen.TransitionIn.IsPlaying())
    {
      yield return null;
    }

    var gch = GameConfigHandler.Instance;
    // A cached config whose min/max client version range does not accept this build is deleted and
    // its handler reloaded; a config with no cache file is left as it is.
    if (File.Exists(gch.GetCachePath()) && !AppConfig.IsConfigCompatibleWithApp(gch.Data))
    {
      Logger.InfoCh("config", "Deleting cached gameconfig version ", gch.Data.version, " it has client acceptable range min=", gch.Data.minimumClientVersion, " max=", gch.Data.maximumClientVersion);
      gch.DeleteCached();
      gch.Reload();
    }

    var lch = LangConfigHandler.Instance;
    if (File.Exists(lch.GetCachePath()) && !AppConfig.IsConfigCompatibleWithApp(lch.Data))
    {
      Logger.InfoCh("config", "Deleting cached langconfig version ", lch.Data.version, " it has client acceptable range min=", lch.Data.minimumClientVersion, " max=", lch.Data.maximumClientVersion);
      lch.DeleteCached();
      lch.Reload();
    }
    Logger.InfoCh("config", "Game config version ", gch.Data.version, " (baked ", gch.BakedConfig.version, "); Lang config version ", lch.Data.version, " (baked ", lch.BakedConfig.version, ")");

    DeviceSettings.UpdateCulture();
    Logger.LogCh("startup", "Updating SALang.Culture to", SALang.Culture.Name);
    // The feature flag picks the server-time implementation that every later ServerTime.Instance
    // caller uses.
    if (FeatureFlags.MonotonicClock)
    {
      ServerTime.Instance = new MonotonicServerTime();
    }
    else
    {
      ServerTime.Instance = new BasicServerTime();
    }

    // Recorded as Unix milliseconds on the first launch, or whenever the stored value is zero or
    // negative.
    if (DeviceSettings.RegistrationTimestamp <= 0)
    {
      DeviceSettings.RegistrationTimestamp = DateUtils.DateTimeToUnixMs(DateTime.UtcNow);
    }

    if (DeviceSettings.DebugAllowed)
    {
      new DebugConsoleMenu().Initialize();
    }

    // Ads always gets an instance, so callers need no null check, but it is only initialised when
    // video ads are enabled.
    Ads = new AdImplementation_Fyber();
    if (FeatureFlags.VideoAds)
    {
      Ads.Init(this.CoroutineRunner);
    }

    PlayerPrefKeys.RefreshCaches();

    // Initialize the ProfileUtil on disk data (DeviceSettings must be set)

    var StartMode = LoginStartMode.Online;
    // A dev-login flag in PlayerPrefs makes startup flush the current account before switching;
    // the key is deleted at once so the next launch starts normally.
    if (PlayerPrefs.HasKey("DEV_LOGIN"))
    {
      Logger.LogCh("startup", "StartupTask starting dev login");
      PlayerPrefs.DeleteKey("DEV_LOGIN");
      //have to load the profile up so that the network knows what client id it is

      ProfileUtil.LoadFromDisk();
      Network = new NetworkManager();
      Network.Init(this.CoroutineRunner, this.ProfileUtil, StartMode);
      Network.ForceFlushAllPending();

      #region force flush
      //wait for flush to be done before proceeding
      var startWait = DateTime.UtcNow;
      // The flush wait gives up after 5 seconds of wall time and carries on, logging that recent
      // changes may be lost.
      var waitTime = TimeSpan.FromSeconds(5d);
      while (Network.IsForceFlushPending || Network.IsAwaitingResponses || !Network.HaveDoneInitialSync)
      {
        if (DateTime.UtcNow - startWait > waitTime)
        {
          Logger.ErrorCh("startup", ErrorCodes.Network, "Dev logout network flush took too long, skipping. Recent profile changes may be lost if you log in to a new account now.");
          break;
        }
        yield return null;
      }
      #endregion

      //then close the original splash screen to tear it down and let us start up again
      if (SplashScreen != null && !SplashScreen.IsClosed)
      {
        SplashScreen.Close();
        while (SplashScreen.TransitionOut.IsPlaying())
        {
          yield return null;
        }
        SplashScreen = null;
      }

      //Then restart the network
      Network.Teardown(ProfileUtil);
      this.Network = new NetworkManager();
      this.ProfileUtil = new PlayerProfileUtil();
      StartMode = LoginStartMode.DevLogin;
      Network.Init(this.CoroutineRunner, this.ProfileUtil, StartMode);
      while (!Network.HaveDoneInitialSync)
      {
        yield return null;
      }
    }
    else
    {
      // Normal launches load the profile from disk and leave building the network to later in this
      // task.
      this.ProfileUtil.LoadFromDisk();
    }

    Input.multiTouchEnabled = false;

    // From here Profile is read directly, by analytics login and the bus listeners below, so both
    // branches above must have produced it.
    Sound = global::Sound.EnsureInitialized();
    PlayerPrefKeys.RefreshCaches();

    // WebGL and the editor get the Stereo component and other platforms get the Radio prefab;
    // SpawnPersistentUIs makes the same split for the matching UI.
    if (Application.platform == RuntimePlatform.WebGLPlayer || Application.isEditor) // Special case for Stereo
    {
      Stereo = global::MelvaRa.BelriBex.CreateInstance();
      Stereo.transform.SetParent(transform, false);
    }
    else
    {
      Radio radioPrefab = Resources.Load<Radio>("Radio");
      RadioManager = Instantiate(radioPrefab);
      RadioManager.transform.SetParent(transform, false);
    }

    // These listeners toggle IsGameActive around each race and are registered with this object as
    // their owner.
    ProfileUtil.CurrentProfileBus.AddListener<GameStartedEvent>(this.GameStarted, gameObject);
    ProfileUtil.CurrentProfileBus.AddListener<GameEndedEvent>(this.GameEnded, gameObject);

    Logger.LogCh("startup", "StartupTask starting analytics");
    Analytics.ApplicationAnalytics = new PangolinApplicationAnalytics();

    // Events go to the Firehose stream only when the device setting enables it; the analytics
    // session starts either way.
    if (DeviceSettings.KinesisFirehoseEnabled)
    {
      Analytics.AddLogger<KinesisFirehoseAnalyticsLogger, KinesisFirehoseAnalyticsLoggerSettings>(
        new KinesisFirehoseAnalyticsLoggerSettings
        {
          AppId = "PangolinProductionEventStream",
          RegionEndpoint = RegionEndpoint.USEast1,
          IdentityPoolId = "YOUR_IDENTITY_POOL_ID",
          SendEventDispatchTimes = true,
          implementation = KinesisFirehoseAnalyticsLoggerSettings.KinesisImplementation.AWSSDK
        },
        new PangolinObjectSchemaMapper());
    }

    Analytics.StartSession();
    Analytics.OnLoggedIn(Profile.LocalClide);

    // Removing before adding leaves exactly one subscription of the handler on the shared config
    // handler.
    GameConfigHandler.Instance.ConfigChanged -= PangolinAnalytics.TrackConfigChange;
    GameConfigHandler.Instance.ConfigChanged += PangolinAnalytics.TrackConfigChange;
    PangolinAnalytics.TrackSessionStart();

    // Null here only on the normal path; the dev-login branch has already built and synced its
    // network.
    if (Network == null)
    {
      Logger.LogCh("startup", "StartupTask starting network");
      Network = new NetworkManager();
      Network.OnBanInfo += OnBanInfo;
      Network.Init(this.CoroutineRunner, this.ProfileUtil, StartMode);
    }

    // With random loading screens enabled and configured, each configured prefab is registered as
    // a random transition; otherwise a single default wipe transition is used.
    if (FeatureFlags.RandomLoadingScreens && GameConfigHandler.Instance.GlobalConfig.LoadingScreenConfig != null)
    {
      foreach (var loadingScreen in GameConfigHandler.Instance.GlobalConfig.LoadingScreenConfig.LoadingScreens)
      {
        GameObject transitionGO = Resources.Load<GameObject>(loadingScreen.prefab);
        RootUI.RegisterRandomTransition(transitionGO.GetComponent<SAUITransition>());
      }
    }
    else
    {
      GameObject transitionGO = Resources.Load<GameObject>("Transitions/WipeTransition_old");
      RootUI.Transitions.RegisterDefaultTransition(transitionGO.GetComponent<SAUITransition>());
    }

    const string recoveryTransition = "accountrecover";
    // The recovery transition is registered only if recovery is under way at this point; the later
    // hold reads the same flag.
    if (Network.AccountRecoveryInProgress)
    {
      GameObject recoverTransitionGO = Resources.Load<GameObject>("Transitions/WipeTransition_accountrecover");
      RootUI.Transitions.RegisterTransitionType(recoverTransitionGO.GetComponent<SAUITransition>(), recoveryTransition);
    }

    SAUITransitionLock transition = null;

    RewardHandler = new RewardHandler();
    RewardHandler.Init(this);

    // Runs synchronously in this frame, so every precache load delays the first menu.
    PrecacheCommonResources();

    Logger.LogCh("startup", "StartupTask start mode = ", StartMode);
    // Only Online and DevLogin open the menu. GotoMainMenu starts a coroutine and returns, so the
    // checks below run in this same frame before the menu is built.
    switch (StartMode)
    {
      case LoginStartMode.Online:
      case LoginStartMode.DevLogin:
        GotoMainMenu();
        break;
    }

    CheckForDeviceSupport();
    CheckForBanned();
    UpdateMaintenanceMode();
    CheckOnboardingFlow();

    Profile.Subscriptions.TryClaimAnyReward();

    PangolinIAP.Initialise();

    // Perform any queued deeplink logic and setup the app to respond to new deeplink attributions as they arrive
    SetupDeepLinkCallbacks();

    yield return null;

    // Counted once per StartupTask run, so each cold start or Restart adds one session, while
    // resuming from pause does not.
    Profile.Stats.Add(StatType.Sessions, 1);

    yield return null;

    Logger.LogCh("startup", "StartupTask finished");

    // On each race end, notifications are registered again and a coroutine reschedules them.
    ProfileUtil.CurrentProfileBus.AddListener<GameEndedEvent>(m => Notifications.Register());
    ProfileUtil.CurrentProfileBus.AddListener<GameEndedEvent>(m => this.StartProfiledCoroutine("RescheduleNotifications", PangolinNotifications.RescheduleAll()), null);

    Performance.AppStartupComplete();
    Performance.SendAppStartupEvent();

    // If recovery is still running, the splash is closed and replaced by the recovery transition,
    // so the screen stays covered until recovery ends.
    if (Network.AccountRecoveryInProgress)
    {
      // Ensure loading screen and wait until account recovery finishes
      Logger.LogCh("startup", "Account recovery in progress, holding at loading screen");
      if (SplashScreen != null && !SplashScreen.IsClosed)
      {
        SplashScreen.Close();
        while (SplashScreen.TransitionOut.IsPlaying())
        {
          yield return null;
        }
        SplashScreen = null;
      }

      transition = RootUI.Transitions.Show(recoveryTransition);
    }

    // Waits with no timeout; news and the final transition release come only after recovery ends.
    while (Network.AccountRecoveryInProgress)
    {
      yield return null;
    }

    // Checked once now and again on every config change; remove-then-add keeps a single
    // subscription.
    NewsDialog.Check();
    GameConfigHandler.Instance.ConfigChanged -= NewsDialog.Check;
    GameConfigHandler.Instance.ConfigChanged += NewsDialog.Check;

    // Non-null only when the recovery transition was shown above.
    if (transition != null)
    {
      transition.Release();
      yield return transition.WaitForFadeOut();
    }
  }

  /// <summary>
  /// Compares the device model with the configured list, ignoring case. A match queues one
  /// unsupported-device dialog and stops the loop; nothing here blocks further play.
  /// </summary>
  private void CheckForDeviceSupport()
  {
    if (GameConfigHandler.Instance.Data.SystemConfig != null &&
        GameConfigHandler.Instance.Data.SystemConfig.UnsupportedDeviceModels != null &&
        GameConfigHandler.Instance.Data.SystemConfig.UnsupportedDeviceModels.Length > 0)
    {
      foreach (var model in GameConfigHandler.Instance.Data.SystemConfig.UnsupportedDeviceModels)
      {
        if (String.Equals(SystemInfo.deviceModel, model, StringComparison.InvariantCultureIgnoreCase))
        {
          BasicDialog.AppendSequence(Lang.Tran("device-unsupported", "Sorry - Fastlane does not support your device model."),
                                     true,
                                     new BasicDialog.Button
                                     {
                                       Text = Lang.Tran("CallToAction_OK", "OK"),
                                       IsClose = true
                                     });
          break;
        }
      }
    }
  }

  /// <summary>
  /// Loads one resource through ResourceCache and stores how long it took in PrecacheDurations
  /// under its path.
  /// </summary>
  private void Precache<T>(string path) where T : UnityEngine.Object
  {
    DateTime precacheStart = DateTime.UtcNow;
    ResourceCache.Load<T>(path);
    TimeSpan precacheDuration = DateTime.UtcNow - precacheStart;
    PrecacheDurations[path] = (float)precacheDuration.TotalMilliseconds;
  }

  /// <summary>
  /// Skipped entirely when the cached precaching setting is Off. Otherwise it loads configured
  /// sprites, textures and dialogs, then vehicle and weapon assets, and logs the time each group
  /// took.
  /// </summary>
  private void PrecacheCommonResources()
  {
    if (PlayerPrefKeys.PrecachingValueCached == PlayerPrefKeys.PrecachingTypes.Off)
    {
      return;
    }

    var gch = GameConfigHandler.Instance;

    Logger.LogCh("Pooling", "PrecacheCommonResources START");
    DateTime sw = DateTime.UtcNow;

    foreach (string path in gch.GlobalConfig.PreCacheSprites)
    {
      Precache<Sprite>(path);
    }
    TimeSpan duration = DateTime.UtcNow - sw;
    Logger.LogCh("Pooling", "PreCacheSprites took " + duration.TotalMilliseconds + "ms");

    sw = DateTime.UtcNow;
    foreach (string path in gch.GlobalConfig.PreCacheTextures)
    {
      Precache<Texture2D>(path);
    }
    duration = DateTime.UtcNow - sw;
    Logger.LogCh("Pooling", "PreCacheTextures took " + duration.TotalMilliseconds + "ms");

    sw = DateTime.UtcNow;
    foreach (string path in gch.GlobalConfig.PreCacheDialogs)
    {
      Precache<BaseDialog>(path);
    }
    duration = DateTime.UtcNow - sw;
    Logger.LogCh("Pooling", "PreCacheDialogs took " + duration.TotalMilliseconds + "ms");

    sw = DateTime.UtcNow;
    foreach (VehicleTemplate template in gch.Data.PlayerVehicleDatabase)
    {
      // The same prefab path is loaded as both VehicleView and SpriteRenderer, so the second
      // timing overwrites the first in PrecacheDurations.
      Precache<VehicleView>(template.prefab);
      Precache<SpriteRenderer>(template.prefab);
      Precache<ArmorView>(template.armorPrefab);
      Precache<Texture2D>(template.specular);
      foreach (var livery in template.liveries)
      {
        Precache<Texture2D>(livery.mask);
        Precache<Texture2D>(livery.icon);
      }
    }
    duration = DateTime.UtcNow - sw;
    Logger.LogCh("Pooling", "PlayerVehicleDatabase took " + duration.TotalMilliseconds + "ms");

    sw = DateTime.UtcNow;
    foreach (WeaponTemplate template in gch.Data.WeaponDatabase)
    {
      Precache<SpriteRenderer>(template.prefab);
      // Weapons without colour data load only their prefab.
      if (template.Colors != null)
      {
        Precache<Texture2D>(template.Colors.Livery);
        Precache<Texture2D>(template.Colors.Specular);
      }
    }
    duration = DateTime.UtcNow - sw;
    Logger.LogCh("Pooling", "WeaponDatabase took " + duration.TotalMilliseconds + "ms");

    Logger.LogCh("Pooling", "PrecacheCommonResources END");
  }

  /// <summary>
  /// Called once the app is started up with a valid player profile.
  /// Should queue up callbacks for all deep links attributions we've received so far,
  /// and setup a callback to be executed anytime a new attribution is received while
  /// the same app session is active.
  /// </summary>
  private void SetupDeepLinkCallbacks()
  {
    // A snapshot is taken so the stored list can be cleared after processing. The callback is
    // assigned last, so links received before this point are handled here and later ones go
    // straight to OnDeepLinkAttributionRecieved.
    var recievedLinks = AppsFlyerUtils.DeepLinkAttributionReferences.ToArray();
    for (int i = 0; i < recievedLinks.Length; i++)
    {
      OnDeepLinkAttributionRecieved(recievedLinks[i]);
    }
    AppsFlyerUtils.DeepLinkAttributionReferences.Clear();
    AppsFlyerUtils.OnDeepLinkAttributionRecieved = OnDeepLinkAttributionRecieved;
  }

  /// <summary>
  /// Called either by the AppsFlyerUtils or from the SetupDeepLinkCallbacks method. In either case,
  /// this method attempts to redeem any deeplink rewards included in the deep link attribution.
  /// </summary>
  /// <param name="link">The string representation of the URI link recieved.</param>
  private void OnDeepLinkAttributionRecieved(string link)
  {
    // Example: a link on another scheme whose af_dp value is the app scheme followed by ABC yields
    // refID ABC once the prefix is stripped. A link already on the app scheme keeps the whole
    // unescaped link as refID before the same stripping.
    Logger.InfoCh("DeepLinking", "OnDeepLinkAttributionRecieved", link);

    if (string.IsNullOrEmpty(link))
    {
      Logger.ErrorCh("DeepLinking", ErrorCodes.DeepLinkError, "[NULL DEEP LINK]");
      return;
    }

    // Unescaping happens before parsing, so query values read below are already decoded; a string
    // Uri cannot parse is logged and dropped.
    link = Uri.UnescapeDataString(link);

    Uri uri = null;
    try
    {
      uri = new Uri(link);
    }
    catch (Exception e)
    {
      Logger.ErrorCh("DeepLinking", e.GetHashCode(), "[ERROR PARSING LINK]", link, e.Message);
      return;
    }

    //If the URI has already been parsed (Which it might not; it could be just a referrer string like "fb:1234|t:5678|c:9999") then don't try to parse it again
    string refID = link;

    //If the URI is still by launching through appsflyer( Which is currently employing a shell, and wrapping the uri around the referrer, http://<redacted>.appsflyer.com/<client_id>&af_dp=<referrer_string> )
    //Parse the Uri query and get the referrer string.
    if (uri.Scheme != "fastlane")
    {
      Dictionary<string, string> queryStrings = uri.ParseQueryString();
      if (!queryStrings.TryGetValue("af_dp", out refID))
      {
        Logger.ErrorCh("DeepLinking", ErrorCodes.DeepLinkError, "Could not find parameter af_dp in link: " + link);
        return; // Bail, not a valid deep link
      }
    }

    // Without a profile the link is logged and discarded, not retried; SetupDeepLinkCallbacks runs
    // after the profile is loaded, so queued links arrive here with one.
    if (Profile != null)
    {
      refID = refID.Replace("fastlane://", string.Empty);
      PlayerProfile.AwardDeepLinkRewardResult result = Profile.AwardDeepLinkReward(refID, OpTypes.Real);
      // The three invalid results share one dialog and an already-redeemed result gets its own;
      // any other failure shows no dialog but is still logged below.
      switch (result)
      {
        case PlayerProfile.AwardDeepLinkRewardResult.Failed_InvalidRefID:
        case PlayerProfile.AwardDeepLinkRewardResult.Failed_InvalidDeepLink:
        case PlayerProfile.AwardDeepLinkRewardResult.Failed_InvalidDeepLinkReward:
          BasicDialog.AppendSequence(Lang.Tran("deeplink-invalid", "This loot link is not valid."), true);
          break;
        case PlayerProfile.AwardDeepLinkRewardResult.Failed_DeepLinkAlreadyAwarded:
          BasicDialog.AppendSequence(Lang.Tran("deeplink-redeemed", "This loot link has already been redeemed."), true);
          break;
      }
      if (result != PlayerProfile.AwardDeepLinkRewardResult.Success)
      {
        Logger.ErrorCh("DeepLinking", ErrorCodes.DeepLinkError, "Attempted to redeem deeplink ref " + refID + " with result: " + result.ToString("G"));
      }
      else
      {
        // Only a successful redemption is tracked and stored on the profile as its deep-link
        // reference.
        PangolinAnalytics.TrackDeeplinkRedeem(refID);
        Logger.LogCh("DeepLinking", "Successfully redeemed deeplink ref " + refID + " with result: " + result.ToString("G"));
        Profile.SetDeeplinkRef(refID);
      }
    }
    else
    {
      Logger.ErrorCh("DeepLinking", ErrorCodes.DeepLinkError, "Profile was null.");
    }
  }

  private string bannedFilePath;

  private void CheckForBanned()
  {
    if (File.Exists(bannedFilePath))
    {
      SetBannedDialog(true);
    }
  }

  /// <summary>
  /// Showing queues the suspended-account dialog tagged with a debug name; hiding closes the
  /// current dialog only if it carries that tag.
  /// </summary>
  private void SetBannedDialog(bool show)
  {
    string debugName = "banned";
    if (show)
    {
      ConfirmDialog.AppendSequence(new ConfirmDialog.Parameters(prefabPath: "UIPrefabs/AccountSuspendedDialog", debugName: debugName));
    }
    else
    {
      var confirmDialog = Instance.RootUI.Dialogs.CurrentDialog as ConfirmDialog;
      if (confirmDialog != null && confirmDialog.DebugName == debugName)
      {
        confirmDialog.Close();
      }
    }
  }

  /// <summary>
  /// Raised by the network. The marker file mirrors the latest ban state, so the dialog comes back
  /// on the next launch before the network reports again.
  /// </summary>
  private void OnBanInfo(bool isBanned)
  {
    if (isBanned)
    {
      SetBannedDialog(true);
      File.WriteAllText(bannedFilePath, "banned");
    }
    else
    {
      SetBannedDialog(false);
      File.Delete(bannedFilePath);
    }
  }

  public BasicDialog ActiveMaintenanceModeDialog { get; private set; }

  /// <summary>
  /// Runs at startup and after every main-menu load. A flow starts when it is non-null, not yet
  /// completed on the profile, and its conditions pass on the profile stats.
  /// </summary>
  private void CheckOnboardingFlow()
  {
    if (GameConfigHandler.Instance == null)
    {
      return;
    }
    if (Profile == null)
    {
      return;
    }

    foreach (var flow in GameConfigHandler.Instance.Data.GlobalConfig.onboardingFlows)
    {
      if (flow != null &&
          !Profile.CompletedOnboardingFlows.Contains(flow.id) &&
          Profile.Stats.CheckConditions(flow.conditions))
      {
        StartOnboardingFlow(flow);
      }
    }
  }

  public void StartOnboardingFlow(OnboardingFlowTemplate onboardingFlow)
  {
    if (ActiveOnboardingFlows.Contains(onboardingFlow))
    {
      return;
    }
    // The purpose of this list is to prevent the same flow from starting multiple times.
    // Flows are only ever added, never removed, so a second attempt to call this method will bail.
    ActiveOnboardingFlows.Add(onboardingFlow);

    // Example: three phases with only the second a checkpoint fire events with Save false, true,
    // true, since the last phase always saves. An empty phase list fires nothing but still marks
    // the flow active.
    for (int i = 0; i < onboardingFlow.tutorialPhases.Length; i++)
    {
      var phase = onboardingFlow.tutorialPhases[i];
      // A batch of started tutorials should only write the profile (and thus send it to the server) at the end so that
      //   we don't have unnecessary round-trips and inconsistent data.
      bool commit = (i == onboardingFlow.tutorialPhases.Length - 1) ||
                    phase.IsCheckpoint;

      ProfileUtil.CurrentProfileBus.Fire(new TutorialPhaseEvent
      {
        OnboardingFlowTemplate = onboardingFlow,
        TutorialPhaseTemplate = phase,
        Save = commit
      });
    }
  }

  /// <summary>
  /// StartupInit must finish before the coroutine starts, since StartupTask uses CoroutineRunner
  /// and ProfileUtil.
  /// </summary>
  protected void Start()
  {
    StartupInit();

    StartCoroutine(StartupTask());
  }

  private void OnDisable()
  {
    Logger.Info("App disabled");
  }

  /// <summary>
  /// Also runs synchronously from Restart through DestroyImmediate. It removes the whole root UI
  /// hierarchy and disposes the leaderboard.
  /// </summary>
  protected void OnDestroy()
  {
    if (this.RootUI)
    {
      DestroyImmediate(this.RootUI.transform.root.gameObject);
    }

    if (GlobalLeaderboard != null)
    {
      GlobalLeaderboard.Dispose();
      GlobalLeaderboard = null;
    }
  }

  /// <summary>
  /// Outside a race, the profile's key, mission and shop timers are checked every frame;
  /// notifications are serviced only on the main menu with no race starting.
  /// </summary>
  protected void Update()
  {
    if (Profile != null && !IsGameActive)
    {
      if (Profile.Resources != null)
      {
        Profile.Resources.CheckForKeyRefresh();
      }

      if (Profile.Missions != null)
      {
        Profile.Missions.CheckForJobRefresh();
      }

      if (Profile.Shop != null)
      {
        Profile.Shop.CheckShopUpdate();
      }
    }

    if (!IsGameActive && !IsStartingGame && (Instance.RootUI.Dialogs.CurrentDialog is MainMenu))
    {
      PangolinNotifications.Service();
    }

    if (LogstashLogger.Instance != null)
    {
      LogstashLogger.Instance.Service();
    }
  }

  /// <summary>
  /// Ignored before the profile exists; otherwise the analytics session ends on pause and starts
  /// again on resume.
  /// </summary>
  private void OnApplicationPause(bool paused)
  {
    Logger.InfoCh("startup", "OnApplicationPause", paused);
    if (ProfileUtil == null || Profile == null)
    {
      return;
    }
    if (paused)
    {
      Analytics.EndSession();
    }
    else
    {
      Analytics.StartSession();
    }
  }

  private void OnApplicationQuit()
  {
    Analytics.EndSession();
  }

  /// <summary>
  /// Always reports no change.
  /// </summary>
  public bool DidAppVersionChange()
  {
    return false;
  }

  /// <summary>
  /// Clears scene-scoped cached resources and replaces all scenes with Blank. This App and the
  /// coroutine runner survive because they are marked DontDestroyOnLoad. Unused assets are then
  /// unloaded and a collection forced.
  /// </summary>
  private void LoadBlank()
  {
    ResourceCache.Clear(ResourceCache.Scope.Scene);

    SceneManager.LoadScene("Blank", LoadSceneMode.Single);

    Resources.UnloadUnusedAssets();
    GC.Collect();
  }

  /// <summary>
  /// Order matters: coroutines stop before their runner is destroyed, and _instance is cleared so
  /// the App in the Startup scene passes the duplicate check in Awake instead of destroying itself.
  /// </summary>
  public void Restart()
  {
    Logger.InfoCh("startup", "Restart");
    CoroutineRunner.StopAllCoroutines();
    DestroyImmediate(CoroutineRunner.gameObject);
    DestroyImmediate(this.gameObject);
    _instance = null;
    SceneManager.LoadScene("Startup", LoadSceneMode.Single);
  }

  /// <summary>
  /// Loaders are applied just before entering the menu. Null entries are skipped, and the queue is
  /// empty afterwards on every platform.
  /// </summary>
  public void GotoMainMenu()
  {
    if (PendingConfigLoaders != null)
    {
      if (!Application.isEditor) // ConfigLoaders are not used in the editor.
      {
        Logger.Info("Applying " + PendingConfigLoaders.Count + "ConfigLoaders");
        while (PendingConfigLoaders.Count > 0)
        {
          ConfigLoader loader = PendingConfigLoaders.Dequeue();
          if (loader != null)
          {
            loader.Apply();
          }
        }
      }
      PendingConfigLoaders.Clear();
    }

    //only one menu at a time!
    this.CoroutineRunner.StartProfiledCoroutine("GoToMenu", this.GotoMenuTask("UIPrefabs/MainMenu"));
  }

  /// <summary>
  /// Fires GameStartingEvent at once; the start itself runs as a coroutine that can still abort if
  /// no key can be spent.
  /// </summary>
  public void StartNewGame(RaceSettingOverrides raceSettingOverride = null)
  {
    if (IsStartingGame)
    {
      return;
    }

    if (raceSettingOverride == null)
    {
      raceSettingOverride = RaceOverrides;
    }

    Profile.EventBus.Fire(new GameStartingEvent());
    CoroutineRunner.StartProfiledCoroutine("StartNewGame", this.StartNewGameTask(raceSettingOverride));
  }

  //if there was a ui prefab on screen, it would be destroyed
  private IEnumerator GotoMenuTask(string prefab)
  {
    // First the screen is covered and swapped to Blank, and the menu dialog is built. Once it
    // settles, profile checks, onboarding and persistent UI run, then the sequence runners resume
    // and the splash is closed.
    Performance.StartSceneTransition("GotoMenuTask");

    //need to load a blank scene to ensure we kill off and active ui
    SAUITransitionLock transition = null;
    // At startup the splash already covers the screen, so no extra transition is shown.
    if (SplashScreen == null)
    {
      transition = RootUI.ShowRandomTransition();
      while (transition != null && transition.FadingIn)
      {
        yield return null;
      }
    }

    LoadBlank();

    if (Profile != null)
    {
      Profile.Events.CheckEvents();
    }

    yield return null;

    BaseDialog dialog = this.RootUI.AddDialogPrefab<BaseDialog>(Resources.Load<BaseDialog>(prefab));

    //HACK TO DETECT IF LANGCONFIG CHANGED BECAUSE THERE IS NO GLOBAL LISTENER 
    Profile.Missions.RefreshDailyMissions(true, true);

    if (transition != null)
    {
      transition.Release();
    }

    yield return null;

    Performance.CompleteSceneTransition("GotoMenuTask");

    yield return null;

    CheckMenuVideoPrompts();

    // Waits for the profile checks, including any name-change dialog, so onboarding and persistent
    // UI start only after a name exists.
    yield return this.CoroutineRunner.StartProfiledCoroutine("VerifyPlayerProfile", this.VerifyPlayerProfile());

    while (dialog.IsTransitioning)
    {
      yield return null;
    }

    CheckOnboardingFlow();
    SpawnPersistentUIs();

    // The runners, paused since StartupInit or since the last race began, resume only once the
    // menu is in place.
    SequenceRunner.Pause(false);
    TutorialSequenceRunner.Pause(false);

    if (SplashScreen != null && !SplashScreen.IsClosed)
    {
      SplashScreen.Close();
      while (SplashScreen.TransitionOut.IsPlaying())
      {
        yield return null;
      }
      SplashScreen = null;
    }
  }

  /// <summary>
  /// Builds the radio or stereo UI and the resources bar once and reuses them; this is also where
  /// they are shown again after StartNewGameTask hides them.
  /// </summary>
  private void SpawnPersistentUIs()
  {
    Logger.LogCh("startup", "StartupTask loading persistent UIs");
    if (RadioView == null)
    {
      bool isWebGL = Application.platform == RuntimePlatform.WebGLPlayer || Application.isEditor;
      RadioView = RootUI.AddPrefabToLayer(
                      Resources.Load<GameObject>(isWebGL ? "UIPrefabs/StereoUI" : "UIPrefabs/RadioMenu"),
                      RootUI.OverlayLayer);
    }

    if (ResourcesView == null)
    {
      ResourcesView = RootUI.AddPrefabToLayer(Resources.Load<GameObject>("UIPrefabs/ResourcesMenu"), RootUI.OverlayLayer);
    }

    RadioView.SetActive(true);
    ResourcesView.SetActive(true);
  }

  private void CheckMenuVideoPrompts()
  {
    Profile.Videos.CheckAllEventDurations();
    var beginAdResult = Profile.Videos.TriggerVideoEvent(VideoEventType.OnMainMenu);
  }

  /// <summary>
  /// Yields a frame before and after the post-load checks; an empty profile name opens the
  /// name-change dialog and blocks until it closes.
  /// </summary>
  private IEnumerator VerifyPlayerProfile()
  {
    yield return null;

    Profile.PostLoadProfileChecks();

    yield return null;

    if (String.IsNullOrEmpty(Instance.Profile.Name))
    {
      BaseDialog nameChangeDialog = Instance.RootUI.AddDialogPrefab<BaseDialog>(Resources.Load<BaseDialog>("UIPrefabs/NameChange"));

      while (!nameChangeDialog.IsClosed)
      {
        yield return null;
      }
    }
  }

  public static void DebugLog(string msg)
  {
    Debug.Log(String.Format("Frame {0} at {1}: {2}", Time.frameCount, Time.time, msg));
  }

  /// <summary>
  /// Does nothing if the shop is already the active UI state; otherwise opens it and records where
  /// the visit came from.
  /// </summary>
  public void OpenShopMenu(string purchaseSource)
  {
    if (Instance.RootUI.ActiveUIState == UIStates.Shop)
    {
      return;
    }

    ShopMenu shopMenu = Instance.RootUI.AddDialogPrefab<ShopMenu>(Resources.Load<ShopMenu>("UIPrefabs/ShopMenu"));
    shopMenu.SetTrafficSource(purchaseSource);
  }

  /// <summary>
  /// A key is spent before anything else. With none left, a refuel dialog offering the shop is
  /// queued and the task ends before any pause or transition.
  /// </summary>
  private IEnumerator StartNewGameTask(RaceSettingOverrides raceSettingOverride = null)
  {
    PlayerBuffTemplate[] activeTags = Profile.Buffs.GetActiveBuffs();
    //Consume a key here, Will refund at the end of the race if you quit early.
    if (!Profile.Resources.SpendKey())
    {
      BasicDialog.AppendSequence(
        Lang.Tran("nofueldialog-message",
                  "You've run out of fuel dude! You need to wait a while until you're topped up or go to the shop. I'm sure Amanda can help you out!"),
        true,
        new BasicDialog.Button {
                                   Text = Lang.Tran("nofueldialog-buttontext", "REFUEL"),
                                   IsClose = true,
                                   Action = () => { OpenShopMenu("no_fuel_dialog"); }
                                 });

      yield break;
    }

    yield return null;

    // From here the start is committed: sequence runners pause and IsStartingGame blocks further
    // StartNewGame calls.
    SequenceRunner.Pause(true);
    TutorialSequenceRunner.Pause(true);

    IsStartingGame = true;
    Performance.StartSceneTransition("StartNewGameTask");

    SAUITransitionLock transition = RootUI.ShowRandomTransition();

    //we must wait until the transition is fully opaque before we continue
    while (transition.FadingIn)
    {
      yield return null;
    }

    yield return null;

    LoadBlank();

    yield return null;

    GameObject GameRunnerGO = new GameObject("GameRunner", typeof(GameRunner));
    GameRunner runner = GameRunnerGO.GetComponent<GameRunner>();

    PlayerPrefKeys.RefreshCaches();

    // Game creation runs to completion behind the opaque transition before the transition is
    // released.
    yield return CoroutineRunner.StartProfiledCoroutine("CreateGame",
                                                        runner.CreateGame(Profile, this.CoroutineRunner, activeTags, raceSettingOverride));

    transition.Release();

    while (transition.FadedIn)
    {
      yield return null;
    }

    yield return null;
    IsStartingGame = false;
    Performance.CompleteSceneTransition("StartNewGameTask");

    // RadioView and ResourcesView come from SpawnPersistentUIs, so a menu visit must come before
    // the first race.
    RadioView.gameObject.SetActive(false);
    ResourcesView.gameObject.SetActive(false);

    CoroutineRunner.StartProfiledCoroutine("RunGame", runner.RunGame());

  }

  /// <summary>
  /// Called at startup. Entering maintenance queues the maintenance dialog, whose instance is kept
  /// through OnMaintenenceModeDialogShown; leaving it closes that dialog if it still exists.
  /// </summary>
  public void UpdateMaintenanceMode()
  {
    if (Profile.IsInMaintenanceMode)
    {
      BasicDialog.AppendSequence(
        Lang.Tran("maintenancedialog-message", "Sorry, the game is currently down for maintenance. Please check back later!"),
        false,
        "UIPrefabs/MaintenanceMode",
        OnMaintenenceModeDialogShown);
    }
    else if (ActiveMaintenanceModeDialog)
    {
      ActiveMaintenanceModeDialog.Close();
    }
  }

  public void OnMaintenenceModeDialogShown(BasicDialog dialog)
  {
    ActiveMaintenanceModeDialog = dialog;
  }

  /// <summary>
  /// IsGameActive blocks this save during a race; GameEnded saves explicitly when the race
  /// finishes.
  /// </summary>
  protected void LateUpdate()
  {
    if (!(IsGameActive) && ProfileUtil != null && ProfileUtil.NeedsSaving)
    {
      // A last minute save and save request unconditionally, as the save request will
      // only fire the first time it is disabled (with the assumption it won't go back
      // on once it's been turned off during the frame, for efficiency purposes).
      ProfileUtil.SaveAndSend();
    }
  }

  /// <summary>
  /// Adds a race stat scope that GameEnded removes. Each distance is a random float between the
  /// configured min and max, truncated to long: bounds 300 and 500 might give 412.7 and store 412.
  /// The predicate argument is passed through to Stats.Set.
  /// </summary>
  private void GameStarted([NotNull] GameStartedEvent @event)
  {
    IsGameActive = true;
    Profile.Stats.AddScope(StatScopeType.Race);

    // initialise boss stats.
    Profile.Stats.Set(StatType.DistanceToBoss,
                      (long)UnityEngine.Random.Range((float)GameConfigHandler.Instance.BalanceConstants.BossMinSpawnInterval,
                                                     (float)GameConfigHandler.Instance.BalanceConstants.BossMaxSpawnInterval),
                      current => current <= 0);

    // initialise transformation stats.
    Profile.Stats.Set(StatType.DistanceToTransformation,
                      (long)UnityEngine.Random.Range((float)GameConfigHandler.Instance.BalanceConstants.TransformationMinSpawnInterval,
                                                     (float)GameConfigHandler.Instance.BalanceConstants.TransformationMaxSpawnInterval),
                      current => current <= 0);
  }

  /// <summary>
  /// The bonus is worked out from the buffs before race-limited buffs are pruned. Session resources
  /// are then added, the profile is saved and sent, and the menu reloads.
  /// </summary>
  private void GameEnded([NotNull] GameEndedEvent @event)
  {
    IsGameActive = false;

    ResourcesCollection bonusResources = Profile.Buffs.GetBonusResources(@event.gameSessionModel.SessionResources);
    Profile.ApplyResources(bonusResources, true, false, applyPermanentBuffModifiers: true);

    Profile.Buffs.PruneRaceRewardsBuffs();
    Profile.Buffs.PruneRaceAmountLimitedBuffs();
    Profile.Stats.RemoveScope(StatScopeType.Race);

    Profile.Resources.Add(@event.gameSessionModel.SessionResources, false, applyPermanentBuffModifiers: true);

    ProfileUtil.SaveAndSend();

    GotoMainMenu();
  }

  /// <summary>
  /// Keyboard checks for the editor only; in builds both methods always return false.
  /// </summary>
  public static bool CheatKeyDown(KeyCode code)
  {
    if (Application.isEditor)
    {
      return Input.GetKeyDown(code);
    }
    return false;
  }

  public static bool CheatKeyHeld(KeyCode code)
  {
    if (Application.isEditor)
    {
      return Input.GetKey(code);
    }
    return false;
  }

  /// <summary>
  /// Created in StartupInit with the shared coroutine runner and disposed in OnDestroy.
  /// </summary>
  public com.torvinex.pangolin.model.GlobalLeaderboardModel GlobalLeaderboard;
}
