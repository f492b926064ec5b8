using DG.Tweening;
using com.torvinex.pangolin;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The class containing all logic connecting and controlling the view and model layers
/// This is attached to a view GameObject
/// </summary>
public class GameRunner : MonoBehaviour
{
    /// <summary>
    /// This is populated with the all entities that should be Tick() each frame during gameplay
    /// </summary>
    private List<ITickable> TickableEntities = new List<ITickable>();

    private List<ILateTickable> LateTickableEntities = new List<ILateTickable>();

    private ViewManager ViewManager;
    private ICameraController CameraController;

    /// <summary>
    /// This is the entry point to the data the game will be running off - a read-only model
    /// </summary>
    public GameSessionModel GameSession { get; private set; }

    /// <summary>
    /// Create a new game session, given a specified profile
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public IEnumerator CreateGame(PlayerProfile player, IPangolinCoroutineRunner coroutineRunner, PlayerBuffTemplate[] playerBuffTemplates, App.RaceSettingOverrides raceSettingOverride = null)
    {
        // if it's crashed then reset the timescale
        Time.timeScale = 1f;

        // Create the session model, this is the main data source for gameplay data - entry point
        GameSession = new GameSessionModel(player, playerBuffTemplates, raceSettingOverride);

        // Every listener is registered before any system is created, because world building,
        // spawning and SpawnPlayer raise these events during setup.
        GameSession.OnRoadChunkCreated.AddListener(OnRoadChunkCreated);
        GameSession.OnRoadChunkDestroyed.AddListener(OnRoadChunkDestroyed);
        GameSession.OnRoadOverlayCreated.AddListener(OnRoadOverlayCreated);
        GameSession.OnRoadOverlayDestroyed.AddListener(OnRoadOverlayDestroyed);
        GameSession.OnVehicleCreated.AddListener(OnVehicleCreated);
        GameSession.OnVehicleDestroyed.AddListener(OnVehicleDestroyed);
        GameSession.OnDroneCreated.AddListener(OnDroneCreated);
        GameSession.OnDroneDestroyed.AddListener(OnDroneDestroyed);
        GameSession.OnProjectileCreated.AddListener(OnProjectileCreated);
        GameSession.OnProjectileDestroyed.AddListener(OnProjectileDestroyed);
        GameSession.OnPickupCreated.AddListener(OnPickupCreated);
        GameSession.OnPickupDestroyed.AddListener(OnPickupDestroyed);
        GameSession.OnObstacleCreated.AddListener(OnObstacleCreated);
        GameSession.OnObstacleDestroyed.AddListener(OnObstacleDestroyed);
        GameSession.OnStateChanged.AddListener(OnStateChanged);
        GameSession.OnPlayerSpawned.AddListener(OnPlayerSpawned);

        // create the view manager, which will manage all views for the gameplay
        // this will respond to generic events from the model, such as Vehicle createdm and spawn corresponding views for those objects
        var ViewManagerGO = new GameObject("ViewManager", new Type[] { typeof(ViewManager) });
        ViewManager = ViewManagerGO.GetComponent<ViewManager>();

        // the manager needs to know the model it should be managing views for
        ViewManager.Init(GameSession);

        CameraController = new FixedCameraController(GameSession, Camera.main);

        // Create the controller and the connected input and start the  track
        GameSession.InputController = new PlayerInputController();
        GameSession.InputController.Init(GameSession);

        // ...and add the controller to the update loop (it doesn't output a view, which is why it's lonely up here)
        TickableEntities.Add(GameSession.InputController);

        // Each yield hands back to the caller for a frame, so session setup is spread over several
        // frames instead of one.
        yield return null;

        // Create the world builder and add it to the update list
        GameSession.WorldBuilderStrategy = new WorldBuilderStrategy();
        GameSession.RivalTracking = new RivalTracker();
        GameSession.AIVehicleSpawnStrategy = new AIVehicleSpawnStrategy();
        GameSession.PickupSpawnStrategy = new PickupSpawnerStrategy();

        GameSession.WorldBuilderStrategy.Init(GameSession, coroutineRunner);
        // Tick order follows insertion: input, world builder, rival tracking, AI spawning, pickup
        // spawning, score tracking, then controllers appended as entities are created.
        TickableEntities.Add(GameSession.WorldBuilderStrategy);

        yield return null;

        GameSession.RivalTracking.Init(GameSession, App.Instance.Network.LeagueRoom);
        TickableEntities.Add(GameSession.RivalTracking);

        yield return null;

        GameSession.AIVehicleSpawnStrategy.Init(GameSession, coroutineRunner);
        TickableEntities.Add(GameSession.AIVehicleSpawnStrategy);

        yield return null;

        GameSession.PickupSpawnStrategy.Init(GameSession, coroutineRunner);
        TickableEntities.Add(GameSession.PickupSpawnStrategy);

        yield return null;

        GameSession.ScoreTracking = new ScoreTracker();
        GameSession.ScoreTracking.Init(GameSession);
        TickableEntities.Add(GameSession.ScoreTracking);

        yield return null;

        // ...and create the player Vehicle - wil create the model and any effects and references required
        GameSession.SpawnPlayer();

        yield return null;

        // start the perf reporting session!
        App.Instance.Performance.StartSession();

        yield return null;

        // load the HUDs into the hud layer
        this.LoadHUDs();
        // Overlays load after the HUDs, and both come before the state moves to Starting, so each
        // is initialised with the session before that state change.
        this.LoadOverlays();

        // set the game session ready to start playing!
        GameSession.State = GameSessionModel.GameState.Starting;

        yield return null;
    }

    /// <summary>
    /// Only Finished has work, and PushEndGameStats runs each time this handler receives it.
    /// </summary>
    private void OnStateChanged(GameSessionModel.GameState state)
    {
        switch (state)
        {
            case GameSessionModel.GameState.Invalid:
                break;
            case GameSessionModel.GameState.Starting:
                break;
            case GameSessionModel.GameState.Playing:
                break;
            case GameSessionModel.GameState.Continue:
                break;
            case GameSessionModel.GameState.Missions:
                break;
            case GameSessionModel.GameState.Finished:
                PushEndGameStats();
                break;
        }
    }


    #region HUDs

    private void LoadHUDs()
    {
        // load the relevant HUD for each state we want one for
        LoadHUD<StartingHUD>("UIPrefabs/HUD/StartingHUD");
        LoadHUD<PlayingHUD>("UIPrefabs/HUD/PlayingHUD");
        LoadHUD<StageClearedHUD>("UIPrefabs/HUD/StageClearedHUD");
        LoadHUD<ContinueHUD>("UIPrefabs/HUD/ContinueHUD");
        LoadHUD<MissionHUD>("UIPrefabs/HUD/MissionHUD");
        LoadHUD<FinishedHUD>("UIPrefabs/HUD/FinishedHUD");
    }

    private void LoadOverlays()
    {
        // Legacy: Used by Old boss only
        LoadOverlay<OverlayWidget>("UIPrefabs/HUD/ScreenFlashOverlay");
        LoadOverlay<MissionCompleteOverlay>("UIPrefabs/HUD/MissionCompleteOverlay");
        // Boss, rival and transformation overlays load only when their feature flag is set, and
        // the rest always load.
        if (FeatureFlags.Bosses)
            LoadOverlay<BossOverlay>("UIPrefabs/HUD/BossOverlay");

        LoadOverlay<LeagueBossOverlay>("UIPrefabs/HUD/LeagueBossOverlay");
        if (FeatureFlags.Rivals)
            LoadOverlay<RivalAppearsOverlay>("UIPrefabs/HUD/RivalAppearsOverlay");
        LoadOverlay<NextZoneOverlay>("UIPrefabs/HUD/NextZoneOverlay");

        if (FeatureFlags.Transformations)
        {
            LoadOverlay<TransformationOverlay>("UIPrefabs/HUD/TransformationOverlay");
            LoadOverlay<TransformationEndOverlay>("UIPrefabs/HUD/TransformationEndOverlay");
        }
    }

    private void LoadHUD<T>(string name)
        where T : BaseHUD
    {
        // The path is relative to a Resources folder and has no extension. Resources.Load<T>
        // returns null when the prefab root lacks a T component.
        App.Instance.RootUI.AddPrefabToHud(Resources.Load<T>(name)).Init(GameSession);
    }

    private void LoadOverlay<T>(string name)
        where T : OverlayWidget
    {
        App.Instance.RootUI.AddPrefabToHud(Resources.Load<T>(name)).Init(GameSession);
    }

    #endregion HUDs

    /// <summary>
    /// Requires CreateGame to have run, since GameSession is null before that. Removes the road,
    /// vehicle, drone, projectile and pickup listeners added there.
    /// </summary>
    protected void OnDestroy()
    {
        GameSession.OnRoadChunkCreated.RemoveListener(OnRoadChunkCreated);
        GameSession.OnRoadChunkDestroyed.RemoveListener(OnRoadChunkDestroyed);
        GameSession.OnRoadOverlayCreated.RemoveListener(OnRoadOverlayCreated);
        GameSession.OnRoadOverlayDestroyed.RemoveListener(OnRoadOverlayDestroyed);
        GameSession.OnVehicleCreated.RemoveListener(OnVehicleCreated);
        GameSession.OnVehicleDestroyed.RemoveListener(OnVehicleDestroyed);
        GameSession.OnDroneCreated.RemoveListener(OnDroneCreated);
        GameSession.OnDroneDestroyed.RemoveListener(OnDroneDestroyed);
        GameSession.OnProjectileCreated.RemoveListener(OnProjectileCreated);
        GameSession.OnProjectileDestroyed.RemoveListener(OnProjectileDestroyed);
        GameSession.OnPickupCreated.RemoveListener(OnPickupCreated);
        GameSession.OnPickupDestroyed.RemoveListener(OnPickupDestroyed);
    }

    /// <summary>
    /// Perform the actual gameplay - this is the main loop which should run while Gameplay is active
    /// - ticks through all Tickable entities
    /// </summary>
    /// <returns></returns>
    public IEnumerator RunGame()
    {
        CalculateEstimatedScores();

        // wait for the starting sequence to play through
        while (GameSession.State == GameSessionModel.GameState.Starting)
        {
            // Before Playing, only the world builder, the active vehicle controller, views and
            // camera advance. The tick list, including input and spawners, does not run yet.
            float deltaTime = Time.deltaTime;

            if (GameSession.WorldBuilderStrategy != null)
                GameSession.WorldBuilderStrategy.Tick(deltaTime);

            if (GameSession.ActiveVehicle != null)
                GameSession.ActiveVehicle.Controller.Tick(deltaTime);

            ViewManager.Tick(deltaTime);
            CameraController.LateTick(deltaTime);
            yield return null;
        }

        // inform game analytics a level has started.
        App.Instance.Profile.EventBus.Fire(new GameStartedEvent { gameSessionModel = GameSession });

        // Resource stats are collected only while the session is in play. This listener is removed
        // once the play loop ends.
        GameSession.SessionResources.EventBus.AddListener<ResourceAddedEvent>(OnResourceAdded);
        // Both values are in scaled time, so at the 4x fast-forward DriveTime grows four seconds
        // per real second.
        GameSession.StartTime = Time.time;
        GameSession.DriveTime = 0;

        var fastForwardMode = false;
        var invulnerableMode = false;

        BuffTemplate invulnerableTemplate = MakeInvulnerableBuff();

        // main loop - will loop until gameplay completes (game over) - and will update time control for this frame
        while (GameSession.State == GameSessionModel.GameState.Playing)
        {
            // keep running the game until the player dies
            while (GameSession.State == GameSessionModel.GameState.Playing)
            {
                // Each pass of this inner loop is one frame. The outer loop re-enters it when a
                // continue or stage clear sets the state back to Playing, without resetting
                // DriveTime or the difficulty scaling.
                CheckFastForwardMode(ref fastForwardMode, ref invulnerableMode, invulnerableTemplate);

                // Kill the player if the debug cheat key has been pressed
                if (App.CheatKeyDown(KeyCode.K))
                {
                    GameSession.ActiveVehicle.Health.Kill("UNITY_K_KEY", true);
                }

                float deltaTime = Time.deltaTime;

                // timer tracking performance
                App.Instance.Performance.Tick();

                // Update Stats
                GameSession.DriveTime += deltaTime;
                // Milliseconds are truncated per frame, so a 16.7 ms frame adds 16 and the total
                // runs slightly below DriveTime.
                GameSession.Player.Stats.Add(StatType.TimeRacing, (long)(deltaTime * 1000f));

                // Ticks can raise create or destroy events that change this list mid-loop.
                // Indexing against Count avoids the exception a foreach would throw. New entries
                // tick in this same frame. A removal shifts the next entry onto the current index,
                // so that entry may miss this frame.
                for (int i = 0; i < TickableEntities.Count; ++i)
                {
                    ITickable entity = TickableEntities[i];
                    entity.Tick(deltaTime);
                }

                // The session ticks after every entity and before late ticks, views and camera.
                GameSession.Tick(deltaTime);

                for (int i = 0; i < LateTickableEntities.Count; ++i)
                {
                    LateTickableEntities[i].LateTick(deltaTime);
                }

                ViewManager.Tick(deltaTime);
                CameraController.LateTick(deltaTime);

                ZoneTemplate zoneTemplate = GameSession.ActiveZoneTemplate;

                // Update values so that they fade in/out
                float MaxSpeedDifficultyFactor = 1.0f + zoneTemplate.speedDifficultyIncreaseFactor * 50f;
                // SmoothDamp eases toward the buff values with a 0.2 s smooth time, and its
                // velocity is kept in the fields at the end of the class between frames.
                GameSession.BuffDifficultyBonus = Mathf.SmoothDamp(GameSession.BuffDifficultyBonus, GameSession.ActiveVehicle.Buffs.DifficultyBonus, ref difficultyBonusVelocity, 0.2f);
                GameSession.BuffDifficultyModifier = Mathf.SmoothDamp(GameSession.BuffDifficultyModifier, GameSession.ActiveVehicle.Buffs.DifficultyModifier, ref difficultyModifierVelocity, 0.2f);

                // The difficulty cannot increase during boss
                if (GameSession.BossVehicle == null)
                {
                    // Calculate the enemy difficulty
                    if (zoneTemplate.enemyDifficulty == DifficultyType.TimeScaling)
                    {
                        GameSession.EnemyDifficultyScaling += deltaTime;
                        // Grows exponentially with seconds spent outside boss fights. A factor of
                        // 1.01 gives 1.01^11, about 1.116, after 10 s, and a factor below 1
                        // shrinks instead.
                        GameSession.EnemyPowerMultiplier = Mathf.Pow(zoneTemplate.enemyDifficultyFactor, 1.0f + GameSession.EnemyDifficultyScaling);
                    }
                    else if (zoneTemplate.enemyDifficulty == DifficultyType.Fixed)
                    {
                        GameSession.EnemyPowerMultiplier = zoneTemplate.enemyDifficultyFixed;
                    }

                    // Calculate the speed multiplier
                    if (zoneTemplate.speedDifficulty == DifficultyType.TimeScaling)
                    {
                        GameSession.SpeedDifficultyScaling += deltaTime;
                        // The cap applies to the added term, so the multiplier tops out at 2 + 50
                        // × factor. With a factor of 0.01 the cap is 1.5, reached after 150 s,
                        // giving a multiplier of 2.5.
                        GameSession.SpeedDifficultyMultiplier = 1.0f + Mathf.Min(zoneTemplate.speedDifficultyIncreaseFactor * GameSession.SpeedDifficultyScaling, MaxSpeedDifficultyFactor);
                    }
                    else if (zoneTemplate.speedDifficulty == DifficultyType.Fixed)
                    {
                        GameSession.SpeedDifficultyMultiplier = zoneTemplate.speedDifficultyFixed;
                    }

                    // Update the vehicle weighting scale and have the zone manger calculate the traveller
                    GameSession.VehicleWeightingScale += deltaTime;
                    // 0.006666667 is 1/150, so the traveller gains 1 per 150 s of non-boss play.
                    // The N cheat adds a whole step at once.
                    GameSession.NextZoneTraveller += 0.006666667f * deltaTime;
                }

                if (App.CheatKeyDown(KeyCode.N))
                {
                    GameSession.NextZoneTraveller++;
                }

                // Get out of the loop needs death!@
                if (!GameSession.PlayerVehicle.Health.IsAlive)
                {
                    // Leaving here skips this frame's yield, so the continue handling below starts
                    // in the same frame as the death.
                    break;
                }

                yield return null;
            }

            // The inner loop also ends when the state changes while the player is alive, such as
            // on a stage clear, so deaths are counted only here.
            if (!GameSession.PlayerVehicle.Health.IsAlive)
                GameSession.Player.Stats.Add(StatType.TimesDied, 1);

            // reset the timescale
            Time.timeScale = 1f;

            // Still Playing here means the player died. The scale was reset just above, undoing
            // any 4x fast-forward, so the wait is one real second.
            if (GameSession.State == GameSessionModel.GameState.Playing)
            {
                yield return new WaitForSeconds(1.0f);

                // if the player can afford to continue, state=Continue, wait until state changes back... else quit to ending screen, state=Finished
                Resource cost = GameSession.GetCurrentContinueCost();
                // A continue is offered when the player can pay now or a purchase prompt can be
                // shown. Otherwise the session goes straight to Finished.
                if (GameSession.Player.Resources.CanAfford(cost) || InsufficentFundsDialog.CanPromptPurchase(cost))
                {
                    GameSession.State = GameSessionModel.GameState.Continue;

                    // wait until the state changes indicating the player made a choice
                    while (GameSession.State == GameSessionModel.GameState.Continue)
                    {
                        float deltaTime = Time.deltaTime;

                        ViewManager.Tick(deltaTime);
                        CameraController.LateTick(deltaTime);
                        yield return null;
                    }

                    // Counted only when the choice returns the state to Playing.
                    if (GameSession.State == GameSessionModel.GameState.Playing) GameSession.Player.Stats.Add(StatType.Continues, 1);
                }
                else
                {
                    // Finished ends the outer loop, and OnStateChanged pushes the end-game stats
                    // when it receives this state.
                    GameSession.State = GameSessionModel.GameState.Finished;
                }
            }
            else if (GameSession.State == GameSessionModel.GameState.StageComplete)
            {
                GameSession.OnScreenFlash.Fire();

                // lock camera back to original position and speed up player
                GameSession.InputController.Runner.Position = 0;
                GameSession.ActiveVehicle.Runner.Position = 0;

                // This replaces the fixed camera for the rest of the session, including any later
                // return to Playing. Its LateTick is empty, and the tweens started in its
                // constructor move the camera.
                CameraController = new ZoomCameraController(GameSession, Camera.main, 1.35f, 0.4f);

                // Set to 1 first because the From() tween below runs from 0.1 back up to the
                // current scale. A leftover fast-forward scale would otherwise become its end
                // value.
                Time.timeScale = 1f;

                DOTween.To(() => Time.timeScale, (a) => Time.timeScale = a, 0.1f, 0.35f).From().SetEase(Ease.InExpo);
                DOTween.To(() => GameSession.SpeedDifficultyMultiplier, (a) => GameSession.SpeedDifficultyMultiplier = a, 0f, 0.95f).SetEase(Ease.InOutQuad).SetDelay(0.8f);

                // GameSession.Tick and the difficulty updates do not run during the stage clear.
                while (GameSession.State == GameSessionModel.GameState.StageComplete)
                {
                    float deltaTime = Time.deltaTime;

                    if (GameSession.WorldBuilderStrategy != null)
                        GameSession.WorldBuilderStrategy.Tick(deltaTime);

                    if (GameSession.ActiveVehicle != null)
                        GameSession.ActiveVehicle.Controller.Tick(deltaTime);

                    // Only tick a couple of things, so the viewable stuff will be Projectiles and Drones
                    for (int i = 0; i < TickableEntities.Count; ++i)
                    {
                        var entity = TickableEntities[i];
                        entity.Tick(deltaTime);
                    }

                    for (int i = 0; i < LateTickableEntities.Count; ++i)
                    {
                        LateTickableEntities[i].LateTick(deltaTime);
                    }

                    ViewManager.Tick(deltaTime);
                    CameraController.LateTick(deltaTime);

                    yield return null;
                }
            }
        }

        // Stop listening for resources
        GameSession.SessionResources.EventBus.RemoveListener<ResourceAddedEvent>(OnResourceAdded);

        // track analytics session results
        PangolinAnalytics.TrackRaceEnd(GameSession);

        // finish the perf reporting session and report the results
        App.Instance.Performance.EndSessionAndReport();

        // wait until the state moves on from the game over menu
        while (GameSession.State == GameSessionModel.GameState.Missions ||
               GameSession.State == GameSessionModel.GameState.Intersitial ||
               GameSession.State == GameSessionModel.GameState.Finished)
        {
            // After play ends, only views and camera advance until the state leaves Missions,
            // Intersitial and Finished. GameEndedEvent fires after that.
            float deltaTime = Time.deltaTime;

            ViewManager.Tick(deltaTime);
            CameraController.LateTick(deltaTime);

            yield return null;
        }

        // game session complete!
        App.Instance.Profile.EventBus.Fire(new GameEndedEvent { gameSessionModel = GameSession });

        yield break;
    }

    private IEnumerator QuitAfterDelay(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        Application.Quit();
    }

    private void CheckFastForwardMode(ref bool fastForwardMode, ref bool invulnerableMode, BuffTemplate invulnerableTemplate)
    {
        // Check if key I was pressed
        if (App.CheatKeyDown(KeyCode.I))
        {
            invulnerableMode = !invulnerableMode;

            if (invulnerableMode)
            {
                GameSession.PlayerVehicle.Buffs.AddBuff(invulnerableTemplate);
            }
            else
            {
                GameSession.PlayerVehicle.Buffs.RemoveBuff(invulnerableTemplate);
            }
        }

        // Check if key Tab was held
        bool fastForward = App.CheatKeyHeld(KeyCode.Tab);
        if (fastForward && !fastForwardMode)
        {
            Time.timeScale = 4.0f;
            GameSession.PlayerVehicle.Buffs.AddBuff(invulnerableTemplate);
        }
        else if (!fastForward && fastForwardMode)
        {
            Time.timeScale = 1.0f;
            GameSession.PlayerVehicle.Buffs.RemoveBuff(invulnerableTemplate);
        }

        fastForwardMode = fastForward;
    }

    /// <summary>
    /// Built once per RunGame, so every AddBuff and RemoveBuff call gets this same instance. A
    /// Permanent lifetime keeps it until it is removed.
    /// </summary>
    private static BuffTemplate MakeInvulnerableBuff()
    {
        return new BuffTemplate
        {
            invulnerable = true,
            lifeTimeType = BuffLifetimeType.Permanent
        };
    }

    private static void CalculateEstimatedScores()
    {
    }

    /// <summary>
    /// Only the five listed resource types are recorded into the profile's stats, and any other
    /// type is ignored.
    /// </summary>
    private void OnResourceAdded(ResourceAddedEvent ev)
    {
        ResourceType resource = ev.type;
        int amount = ev.delta;
        PlayerStats stats = App.Instance.Profile.Stats;

        switch (resource)
        {
            case ResourceType.PremiumCurrency:
                stats.Add(StatType.PremiumCurrencyEarned, amount);
                break;
            case ResourceType.SoftCurrency1:
                stats.Add(StatType.SoftCurrency1Earned, amount);
                break;
            case ResourceType.SoftCurrency2:
                stats.Add(StatType.SoftCurrency2Earned, amount);
                break;
            case ResourceType.Xp:
                stats.Add(StatType.XPEarned, amount);
                break;
            case ResourceType.PickupCurrency1:
                stats.Add(StatType.PickupCurrency1Amount, amount);
                break;
        }
    }

    private void OnPlayerSpawned(VehicleModel player)
    {
        // Hook up the onDeath so we can track where the player died
        if (!player.Health.OnDeath.HasTrigger(OnPlayerDeath))
        {
            // The check keeps a repeated spawn event for the same model from adding this listener
            // twice.
            player.Health.OnDeath.AddListener(OnPlayerDeath);
        }
    }

    private void OnPlayerDeath(string damageSource)
    {
        PangolinAnalytics.TrackRaceDeath(GameSession, damageSource);
    }

    /// <summary>
    /// DistanceToBoss and DistanceToTransformation each drop by the distance travelled, truncated
    /// toward zero, so 512.8 travelled lowers them by 512.
    /// </summary>
    private void PushEndGameStats()
    {
        // Increment games played
        GameSession.Player.Stats.Add(StatType.GamesPlayed, 1);

        // Update score
        GameSession.Player.UpdateScoreStats(GameSession.TotalScore);

        // Distance to boss is relative to the distance travelled, NOT distance to boss at the start
        GameSession.Player.Stats.Add(StatType.DistanceToBoss, (long)(-GameSession.DistanceTravelled));

        // Distance to Transformation is relative to the distance travelled, NOT distance to transformation at the start
        GameSession.Player.Stats.Add(StatType.DistanceToTransformation, (long)(-GameSession.DistanceTravelled));

        // Do the distance calcs
        var travelled = GameSession.Player.Stats.Get(StatType.DistanceTravelled, StatScopeType.Session);
        // The predicate allows the write only when the session value beats the stored one, so
        // these hold all-time maxima. Equal values leave them unchanged.
        GameSession.Player.Stats.Set(StatType.MaxDistanceTravelled, travelled, current => travelled > current);

        // Kills calcs
        var kills = GameSession.Player.Stats.Get(StatType.VehiclesDestroyed, StatScopeType.Session);
        GameSession.Player.Stats.Set(StatType.MaxVehiclesDestroyed, kills, current => kills > current);
    }

    private void OnRoadChunkCreated(RoadChunkModel roadChunk)
    {

    }

    private void OnRoadChunkDestroyed(RoadChunkModel roadChunk)
    {

    }

    private void OnRoadOverlayCreated(RoadChunkModel roadChunk)
    {

    }

    private void OnRoadOverlayDestroyed(RoadChunkModel roadChunk)
    {

    }

    /// <summary>
    /// Controllers are appended, so they tick after the setup systems, in creation order.
    /// </summary>
    private void OnVehicleCreated(VehicleModel vehicle)
    {
        TickableEntities.Add(vehicle.Controller);
    }

    private void OnVehicleDestroyed(VehicleModel vehicle)
    {
        // List.Remove drops the first matching controller and does nothing if it is absent.
        TickableEntities.Remove(vehicle.Controller);
    }

    private void OnDroneCreated(DroneModel drone)
    {
        TickableEntities.Add(drone.Controller);
    }

    private void OnDroneDestroyed(DroneModel drone)
    {
        TickableEntities.Remove(drone.Controller);
    }

    private void OnProjectileCreated(ProjectileModel bullet)
    {
        TickableEntities.Add(bullet.Controller);
    }

    private void OnProjectileDestroyed(ProjectileModel bullet)
    {
        TickableEntities.Remove(bullet.Controller);
    }

    private void OnPickupCreated(PickupModel pickup)
    {
        TickableEntities.Add(pickup.Controller);
    }

    private void OnPickupDestroyed(PickupModel pickup)
    {
        TickableEntities.Remove(pickup.Controller);
    }

    private void OnObstacleCreated(ObstacleModel obstacle)
    {
        TickableEntities.Add(obstacle.Controller);
    }

    private void OnObstacleDestroyed(ObstacleModel obstacle)
    {
        TickableEntities.Remove(obstacle.Controller);
    }

    protected void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;


        Vector3 start = new Vector3(-20, 0f, 0f);
        Vector3 end = new Vector3(20f, 0f, 0f);

        Gizmos.DrawLine(start, end);

        start.z = 1600f;
        end.z = 1600f;
        Gizmos.DrawLine(start, end);
    }

    /// <summary>
    /// This is SmoothDamp velocity state. It is not reset between continues or stages, so easing
    /// carries over.
    /// </summary>
    private float difficultyBonusVelocity;
    private float difficultyModifierVelocity;
    
}
