/*
 * Decides when and where AI traffic, obstacle sequences, rivals and bosses appear during a game
 * session, and removes AI vehicles and obstacles that have left the play area. Tick runs every
 * frame while playing. It cleans up first, then compares the session's travelled distance with
 * per-lane and obstacle thresholds and fires the public commands; the listeners registered in Init
 * do the actual spawning. Obstacle and boss spawns run as coroutines that claim the session's
 * shared SpawnState, wait until the road is clear enough, and stop if ZoneChangeCount changes.
 * Rival vehicles are tracked through the loot they drop, so collecting that loot grants scaled
 * bonus XP.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.torvinex.logger;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using UnityEngine;

public class AIVehicleSpawnStrategy : IAIVehicleSpawnStrategy, ITickable
{
	// -------------------------------------------------------------------------
	// Commands
	// -------------------------------------------------------------------------

	public readonly Command<VehicleTemplate, bool> SpawnBoss = new Command<VehicleTemplate, bool>();

	/// <summary>
	/// A null template makes SpawnObstacleSequence choose a weighted sequence from the active
	/// zone's obstacles.
	/// </summary>
	public readonly Command<ObstacleSequenceTemplate> SpawnObstacle = new Command<ObstacleSequenceTemplate>();

	/// <summary>
	/// Fired with a lane index and an optional template; a null template makes SelectVehicleToSpawn
	/// pick one for that lane.
	/// </summary>
	public readonly Command<int, VehicleTemplate> SpawnVehicle = new Command<int, VehicleTemplate>();

	/// <summary>
	/// Has a listener only when the Rivals feature flag was on during Init, so firing it otherwise
	/// does nothing here.
	/// </summary>
	public readonly Command<int, LeagueRoomEntryModel> RequestSpawnRival = new Command<int, LeagueRoomEntryModel>();

	/// <summary>
	/// Fired only after the rival vehicle was actually created.
	/// </summary>
	public readonly Command<int, LeagueRoomEntryModel> OnRivalSpawned = new Command<int, LeagueRoomEntryModel>();

	// -------------------------------------------------------------------------
	// Private Fields
	// -------------------------------------------------------------------------

	private GameSessionModel GameSession;
	/// <summary>
	/// Runs the obstacle and boss spawn coroutines.
	/// </summary>
	private IPangolinCoroutineRunner CoroutineRunner;

	/// <summary>
	/// Absolute travelled distance at which each lane may next spawn traffic, indexed by lane. A
	/// lane is due once the session distance passes its value.
	/// </summary>
	private float[] nextVehicleSpawn;
	/// <summary>
	/// Absolute travelled distance after which the next obstacle sequence may start.
	/// </summary>
	private float nextObstacleSpawn;
	/// <summary>
	/// A rival can only be queued once the travelled distance reaches this value. After each rival
	/// spawn it moves forward by RivalSpawnInterval.
	/// </summary>
	private float nextRivalSpawnMin;
	private int nextRivalLane;
	/// <summary>
	/// The rival queued by onRivalChanged and waiting for CheckRivalSpawns; null means none is
	/// queued.
	/// </summary>
	private LeagueRoomEntryModel nextRivalEntry;
	/// <summary>
	/// Increments on every zone change. Spawn coroutines copy it at their start and stop when it no
	/// longer matches, so a sequence never carries over into a new zone.
	/// </summary>
	private int ZoneChangeCount = 0;

	/// <summary>
	/// Rival vehicles that are alive, mapped to their league entries. An entry moves to
	/// activeRivalLoot when that vehicle drops a pickup.
	/// </summary>
	private Dictionary<VehicleModel, LeagueRoomEntryModel> activeRivals = new Dictionary<VehicleModel, LeagueRoomEntryModel>();
	private Dictionary<PickupModel, LeagueRoomEntryModel> activeRivalLoot = new Dictionary<PickupModel, LeagueRoomEntryModel>();

	/// <summary>
	/// Enemy templates that pass the load-time spawn restriction. Runtime restrictions are applied
	/// per spawn into vehicleCandidatesRuntime, which is reused to avoid reallocation.
	/// </summary>
	private VehicleTemplate[] vehicleCandidatesCache;
	private List<VehicleTemplate> vehicleCandidatesRuntime = new List<VehicleTemplate>();

	// -------------------------------------------------------------------------
	// Accessors
	// -------------------------------------------------------------------------

	public bool IsBossActive { get { return GameSession.BossVehicle != null; } }
	public bool IsTransformationActive { get { return GameSession.TransformationVehicle != null; } }
	/// <summary>
	/// Strictly less-than, so an obstacle is due only once the distance has moved past the
	/// threshold.
	/// </summary>
	public bool CanSpawnObstacle { get { return nextObstacleSpawn < GameSession.DistanceTravelled; } }
	/// <summary>
	/// A lane is due when an obstacle sequence has not blocked it and its threshold in
	/// nextVehicleSpawn has been passed.
	/// </summary>
	public bool CanSpawnVehicle(int lane) { return GameSession.LaneVehicleDisable[lane] == false && nextVehicleSpawn[lane] < GameSession.DistanceTravelled; }

	// -------------------------------------------------------------------------
	// Methods
	// -------------------------------------------------------------------------

	public void Init(GameSessionModel gameSession, IPangolinCoroutineRunner coroutineRunner)
	{
		GameSession = gameSession;
		CoroutineRunner = coroutineRunner;

		SpawnObstacle.AddListener(OnSpawnObstacle);
		SpawnVehicle.AddListener(OnSpawnVehicle);
		SpawnBoss.AddListener(OnSpawnBoss);

		if (FeatureFlags.Rivals)
		{
			RequestSpawnRival.AddListener(OnSpawnRival);
		}

		GameSession.RivalTracking.RivalChanged.AddListener(onRivalChanged);
		GameSession.WorldBuilderStrategy.OnZoneChanged.AddListener(onZoneChanged);
		GameSession.PickupSpawnStrategy.OnPickupSpawned.AddListener(onPickupSpawned);
		GameSession.PickupSpawnStrategy.OnPickupCollected.AddListener(onPickupCollected);
		GameSession.OnTransformationSpawned.AddListener(OnTransformationSpawned);

		// The array must exist before ResetVehicleSpawn below, which writes every lane.
		nextVehicleSpawn = new float[GameSessionModel.LaneCount];
		nextObstacleSpawn = GameSession.ActiveZoneFauna.InitialNoObstacleInterval;
		nextRivalSpawnMin = GameConfigHandler.Instance.BalanceConstants.RivalSpawnMinDistance;

		// Passing no lane flags gives an empty array, which resets every lane to the current
		// distance plus a random interval.
		ResetVehicleSpawn(0.0f);

		// The candidate cache is first built when the player spawns and is refreshed on zone
		// changes and before each random vehicle pick.
		gameSession.OnPlayerSpawned.AddListener(v => UpdateVehicleCandidatesCache());
	}

	/// <summary>
	/// A transformation vehicle restarts all lane timers and makes the next obstacle due at the
	/// current distance.
	/// </summary>
	private void OnTransformationSpawned(VehicleModel obj)
	{
		ResetVehicleSpawn(0f);
		ResetObstacleSpawn(0f);
	}

	/// <summary>
	/// When a tracked rival drops a pickup, the league entry moves from the vehicle to that pickup,
	/// so collecting it later counts as beating that rival.
	/// </summary>
	private void onPickupSpawned(PickupModel pickup, IRoadRunner runner)
	{
		var model = runner as VehicleModel;

		if (model == null)
		{
			return;
		}

		LeagueRoomEntryModel entry;

		if (activeRivals.TryGetValue(model, out entry))
		{
			activeRivalLoot[pickup] = entry;
			activeRivals.Remove(model);
		}
	}

	private void onPickupCollected(PickupModel pickup, IRoadRunner runner)
	{
		LeagueRoomEntryModel entry;

		// Rival loot XP is scaled by player and rival level and then boosted per rival already
		// beaten. For example, a base of 100, two rivals beaten, a bonus increase of 0.1 and an XP
		// modifier of 1 give 100 + 100 × 2 × 0.1 = 120. This rival is added to RivalsBeaten
		// afterwards, so it does not count towards its own bonus.
		if (activeRivalLoot.TryGetValue(pickup, out entry))
		{
			int upgradeLevel = GameSession.Player.GetUpgradeLevel(pickup.Definition.upgradeRef);
			var resource = pickup.Definition.pickupLevels[upgradeLevel].resource;

			if (resource != null && resource.type == ResourceType.Xp)
			{
				int playerLevel = GameSession.Player.Resources.Level;
				int rivalLevel = GameSession.LeagueRoom.RivalLevel;
				float finalXp = GameSessionModel.GetFinalXP(resource.amount, playerLevel, rivalLevel);
				finalXp += (finalXp * GameSession.RivalsBeaten.Count) * GameConfigHandler.Instance.BalanceConstants.RivalXPBonusIncrease * GameSession.PlayerVehicle.Buffs.XPModifier;
				GameSession.SessionResources.Add(ResourceType.Xp, Mathf.RoundToInt(finalXp));

				GameSession.RivalsBeaten.Add(new GameSessionModel.RivalBeaten { EntryModel = entry, XP = Mathf.RoundToInt(finalXp) });
			}

			// The loot is dropped from tracking whether or not it gave XP.
			activeRivalLoot.Remove(pickup);
		}
		else if (pickup != null && pickup.Definition.pickupLevels != null && pickup.Definition.pickupLevels.Length > 0)
		{
			int upgradeLevel = GameSession.Player.GetUpgradeLevel(pickup.Definition.upgradeRef);
			var resource = pickup.Definition.pickupLevels[upgradeLevel].resource;

			if (resource != null && resource.type == ResourceType.Xp)
			{
				float totalAmount = resource.amount;
				totalAmount *= GameSession.PlayerVehicle.Buffs.XPModifier;
				int finalXp = Mathf.RoundToInt(totalAmount);
				GameSession.SessionResources.Add(ResourceType.Xp, finalXp);
				GameSession.XPRival.XP += finalXp;
			}
		}
	}

	private void UpdateVehicleCandidatesCache()
	{
		UpdateVehicleCandidatesCache(GameSession.ActiveZoneFauna.Enemies);
	}

	private void UpdateVehicleCandidatesCache(VehicleTemplate[] enemies)
	{
		// Keeps only enemies allowed at load time. Per-spawn runtime checks happen later in
		// SelectVehicleToSpawn.
		vehicleCandidatesCache = ArrayUtils.FindAll(enemies, v => GameSession.CheckSpawnRestrictionLoadTime(v.spawnRestriction));
	}

	private void onZoneChanged(ZoneTemplate zone, WorldBuilderStrategy.ZoneNotifyTypes notify)
	{
		// Bumping the counter makes any running obstacle or boss coroutine stop at its next check.
		ZoneChangeCount++;
		UpdateVehicleCandidatesCache(zone.Fauna.Enemies);
	}

	private void onRivalChanged(RivalTracker tracker, bool newHighscore)
	{
		// A rival is queued only if the tracker reports someone other than the player, no rival is
		// already queued, and the minimum distance has been reached. The actual spawn waits for
		// CheckRivalSpawns on a later Tick.
		if (tracker.LastRival != null && tracker.LastRival != tracker.PlayerLeagueEntry && nextRivalEntry == null && GameSession.DistanceTravelled >= nextRivalSpawnMin)
		{
			if (tracker.LastRival.Level == 0 || tracker.LastRival.Score == 0)
			{
				// Ignore invalid rival infomation
				return;
			}

			// The rival goes into the lane whose next traffic spawn is furthest behind, which is
			// the lane that has been free the longest.
			nextRivalLane = GetMostVacantLane();
			nextRivalEntry = tracker.LastRival;
		}
	}

	/// <summary>
	/// Returns the lane with the smallest nextVehicleSpawn value. The strict comparison keeps the
	/// lowest index on ties, so thresholds {300, 90, 90, 500, 120} give lane 1.
	/// </summary>
	private int GetMostVacantLane()
	{
		int lane = 0;

		float distance = nextVehicleSpawn[0];

		for (int i = 1; i < GameSessionModel.LaneCount; ++i)
		{
			if (distance > nextVehicleSpawn[i])
			{
				lane = i;
				distance = nextVehicleSpawn[i];
			}
		}

		return lane;
	}

	/// <summary>
	/// Mirror of GetMostVacantLane that returns the lane with the largest threshold, again
	/// preferring the lowest index on ties.
	/// </summary>
	private int GetLeastVacantLane()
	{
		int lane = 0;
		float distance = nextVehicleSpawn[0];

		for (int i = 1; i < GameSessionModel.LaneCount; ++i)
		{
			if (distance < nextVehicleSpawn[i])
			{
				lane = i;
				distance = nextVehicleSpawn[i];
			}
		}

		return lane;
	}

	private void OnSpawnRival(int lane, LeagueRoomEntryModel entry)
	{
		VehicleTemplate[] templates = GameSession.ActiveZoneFauna.Rivals;

		if (templates == null || templates.Length == 0)
		{
			return;
		}

		// The rival's vehicle body is a weighted pick from the zone's rival templates. The league
		// entry only supplies identity for tracking and rewards.
		var template = GameSessionModel.SelectWeighted(templates.Length, i => templates[i].weighting, i => templates[i]);

		if (template == null)
		{
			return;
		}

		// Uses the normal lane spawn path, so the rival also advances that lane's traffic timer.
		VehicleModel vehicleModel = SpawnAIVehicle(lane, template);

		if (vehicleModel != null)
		{
			OnRivalSpawned.Fire(lane, entry);
			activeRivals.Add(vehicleModel, entry);
			vehicleModel.OnDestroyed.AddListener(OnRivalDestroyed);
		}
	}

	/// <summary>
	/// Counts the kill in player stats and unsubscribes so the handler runs once per vehicle.
	/// </summary>
	private void OnRivalDestroyed(VehicleModel model)
	{
		LeagueRoomEntryModel entry = activeRivals[model];
		model.OnDestroyed.RemoveListener(OnRivalDestroyed);
		GameSession.Player.Stats.Add(StatType.RivalsKilled, 1);
	}

	private void OnSpawnVehicle(int lane, VehicleTemplate template)
	{
		SpawnAIVehicle(lane, template);
	}

	private void OnSpawnObstacle(ObstacleSequenceTemplate template)
	{
		CoroutineRunner.StartProfiledCoroutine("SpawnObstacleSequence", SpawnObstacleSequence(template));
	}

	private void OnSpawnBoss(VehicleTemplate template, bool isLeagueBoss)
	{
		bool isEnabled = isLeagueBoss || FeatureFlags.Bosses;
		if (isEnabled)
		{
			CoroutineRunner.StartProfiledCoroutine("SpawnBossSequence", SpawnBossSequence(template, isLeagueBoss));
		}
	}

	/// <summary>
	/// Cleanup runs before the spawn checks so the checks see the current state. Once the league
	/// boss has been killed this session, nothing new spawns, but cleanup continues.
	/// </summary>
	public void Tick(float deltaTime)
	{
		if (GameSession.State == GameSessionModel.GameState.Playing)
		{
			CleanupVehicles();
			CleanupObstacles();
			CleanupBoss();

			if (!GameSession.LeagueBossKilledThisSession)
			{
				CheckRivalSpawns();
				CheckVehicleSpawns();
				CheckObstacleSpawns();
				CheckBossSpawns();
				CheckLeagueBossSpawn();
			}
		}
	}

	private void CheckBossSpawns()
	{
		if (!FeatureFlags.Bosses)
		{
			return;
		}

		// The cheat key ignores the distance requirement. SpawnBossSequence still refuses to start
		// if another spawn holds SpawnState.
		if (App.CheatKeyDown(KeyCode.B))
		{
			SpawnBoss.Fire(null, false);
		}

		if (GameSession.DistanceTravelled < GameSession.Player.Stats.Get(StatType.DistanceToBoss, StatScopeType.Global))
		{
			return;
		}

		// BossSpawnCount is raised for each non-league boss sequence that starts, so this
		// automatic trigger allows one regular boss per session.
		if (!IsBossActive && !IsTransformationActive && !GameSession.IsSpawningOrPending && GameSession.BossSpawnCount == 0)
		{
			SpawnBoss.Fire(null, false);
		}
	}

	private void CheckLeagueBossSpawn()
	{
		// The league boss becomes due once the session score reaches the room's target, and it
		// spawns only while the league boss has not been killed.
		if (GameSession.TotalScore < GameSession.LeagueRoom.BossScoreToBeat)
		{
			return;
		}

		if (!IsBossActive && !IsTransformationActive && !GameSession.IsSpawningOrPending && !GameSession.LeagueBossKilled)
		{
			SpawnBoss.Fire(GameSession.LeagueRoom.BossVehicle, true);
		}
	}

	private void CheckObstacleSpawns()
	{
		// Firing with null leaves the choice of sequence to the coroutine.
		if (!IsBossActive && !GameSession.IsSpawningOrPending)
		{
			if (CanSpawnObstacle || App.CheatKeyDown(KeyCode.O))
			{
				SpawnObstacle.Fire(null);
			}
		}
	}

	private void CheckVehicleSpawns()
	{
		for (int lane = 0; lane < GameSessionModel.LaneCount; ++lane)
		{
			// Vehicles are still allowed during an obstacle sequence. Lanes the sequence blocked
			// are filtered out by CanSpawnVehicle through LaneVehicleDisable.
			if (!GameSession.IsBossSpawningOrPending && !IsBossActive && CanSpawnVehicle(lane))
			{
				SpawnVehicle.Fire(lane, null);
			}
		}
	}

	private void CheckRivalSpawns()
	{
		if (!FeatureFlags.Rivals)
		{
			return;
		}

		if (!IsBossActive && !GameSession.IsSpawningOrPending && !IsTransformationActive)
		{
			if (nextRivalEntry != null)
			{
				// The queue is cleared and the minimum distance is pushed forward in the same
				// step, so one queued rival spawns at most once.
				RequestSpawnRival.Fire(nextRivalLane, nextRivalEntry);
				nextRivalEntry = null;
				nextRivalSpawnMin = GameSession.DistanceTravelled + GameConfigHandler.Instance.BalanceConstants.RivalSpawnInterval;
			}
		}
	}

	private void CleanupVehicles()
	{
		for (int i = 0; i < GameSession.Vehicles.Count; ++i)
		{
			VehicleModel model = GameSession.Vehicles[i];

			// Removal depends on the zone's spawn mode. With OutsideLanes a vehicle goes once it
			// has fallen a full body length behind distance 0, and with BottomLanes once it has
			// passed a body length beyond the top of the screen.
			if (GameSession.ActiveZoneFauna.SpawnMode == AISpawnMode.OutsideLanes)
			{
				if (model.Runner.Distance < -model.Template.worldSize)
				{
					GameSession.DestroyVehicleModel(model);
				}
			}
			else if (GameSession.ActiveZoneFauna.SpawnMode == AISpawnMode.RightSideLanes)
			{
				// The side-lane modes remove vehicles that have crossed past the lateral offset
				// they spawned at on the opposite side, plus their own size.
				float rightlane = GameSessionModel.LaneCount - 2.5f;

				if (model.Runner.Position < -rightlane * GameSessionModel.LaneWidth - model.Template.worldSize)
				{
					GameSession.DestroyVehicleModel(model);
				}
			}
			else if (GameSession.ActiveZoneFauna.SpawnMode == AISpawnMode.BottomLanes)
			{
				if (model.Runner.Distance > GameConstants.VirtualScreenHeight + model.Template.worldSize)
				{
					GameSession.DestroyVehicleModel(model);
				}
			}
			else if (GameSession.ActiveZoneFauna.SpawnMode == AISpawnMode.LeftSideLanes)
			{
				float leftlane = GameSessionModel.LaneCount - 2.5f;

				if (model.Runner.Position > leftlane * GameSessionModel.LaneWidth + model.Template.worldSize)
				{
					GameSession.DestroyVehicleModel(model);
				}
			}
		}
	}

	private void CleanupObstacles()
	{
		for (int i = 0; i < GameSession.Obstacles.Count; ++i)
		{
			ObstacleModel model = GameSession.Obstacles[i];

			// An obstacle is removed once it is further than its own bounding height below
			// distance 0.
			if (model.Runner.Distance < -model.Definition.boundingHeight)
			{
				GameSession.DestroyObstacleModel(model);
			}
		}
	}

	private void CleanupBoss()
	{
		// On the boss's death, every lane timer restarts and obstacles are held back by the zone's
		// normal obstacle interval.
		if (GameSession.BossVehicle != null && GameSession.BossVehicle.Health.IsAlive == false)
		{
			GameSession.OnBossDefeated.Fire(GameSession.BossVehicle);
			ResetVehicleSpawn(0.0f, new bool[0]);
			ResetObstacleSpawn(GameSession.ActiveZoneFauna.ObstacleSpawnInterval);
		}
	}

	private void ResetObstacleSpawn(float distance)
	{
		nextObstacleSpawn = GameSession.DistanceTravelled + distance;
	}

	/// <summary>
	/// A lane is skipped only when the array has an entry for it and that entry is false. A null or
	/// empty array resets all lanes. Each reset lane gets the current distance plus a random
	/// interval (maximum exclusive, as the bounds are ints) plus extraDistance.
	/// </summary>
	private void ResetVehicleSpawn(float extraDistance, params bool[] laneDisables)
	{
		for (int i = 0; i < GameSessionModel.LaneCount; ++i)
		{
			if (laneDisables != null && laneDisables.Length > i &&!laneDisables[i])
			{
				continue;
			}

			nextVehicleSpawn[i] = GameSession.DistanceTravelled
				+ UnityEngine.Random.Range(GameSession.ActiveZoneFauna.MinVehicleSpawnInterval, GameSession.ActiveZoneFauna.MaxVehicleSpawnInterval)
				+ extraDistance;
		}
	}

	private VehicleProfileTO SelectVehicleToSpawn(int lane)
	{
		// Refreshing here picks up load-time restrictions that may have changed since the last
		// zone change.
		UpdateVehicleCandidatesCache();

		vehicleCandidatesRuntime.Clear();

		for (int i = 0; i < vehicleCandidatesCache.Length; i++)
		{
			var candidate = vehicleCandidatesCache[i];
			if (GameSession.CheckSpawnRestrictionRuntime(candidate.spawnRestriction))
			{
				vehicleCandidatesRuntime.Add(candidate);
			}
		}

		var vehicleCandidates = vehicleCandidatesRuntime;
		VehicleProfileTO profile = null;

		if (vehicleCandidates.Count > 0)
		{
			// Allowed levels run from just above active level minus one up to active level plus
			// NextZoneTraveller. For example, level 5 with NextZoneTraveller 1 allows levels 5 and
			// 6.
			float minLevel = GameSession.ActiveVehicle.Template.level - 1;
			float maxLevel = GameSession.ActiveVehicle.Template.level + GameSession.NextZoneTraveller;

			// The weight is the base weighting plus a session-wide scaling term, clamped at zero.
			// The filter also requires the template's minDistance to be passed and any lane
			// restriction to match this lane.
			var template = GameSessionModel.SelectWeighted(vehicleCandidates.Count, i => Mathf.Max(0.0f, vehicleCandidates[i].weighting + GameSession.VehicleWeightingScale * vehicleCandidates[i].weightingScalingFactor), i => vehicleCandidates[i], v =>
				v.minDistance < GameSession.DistanceTravelled && v.level > minLevel && v.level <= maxLevel && (!v.hasLaneRestriction || v.laneRestriction == lane));

			if (template != null)
			{
				profile = new VehicleProfileTO { Template = template.id };
			}
		}

		return profile;
	}

	private VehicleModel SpawnAIVehicle(int lane, VehicleTemplate template)
	{
		// How far the lane's due point lies ahead of the player, used as extra spawn offset. For
		// example, a threshold of 1200 at distance 1000 gives 200, and a threshold already passed
		// gives 0.
		float spawnDistance = Mathf.Max(0.0f, nextVehicleSpawn[lane] - GameSession.DistanceTravelled);

		int interval = UnityEngine.Random.Range(GameSession.ActiveZoneFauna.MinVehicleSpawnInterval, GameSession.ActiveZoneFauna.MaxVehicleSpawnInterval);
		// The lane timer advances even when the spawn below is abandoned, so a pending boss uses
		// up that lane's turn.
		nextVehicleSpawn[lane] += interval;

		Logger.InfoCh("spawn", "SpawnAIVehicle nextVehicleSpawn[" + lane + "]=" + nextVehicleSpawn[lane] + " increment=", interval, " distance from now=", nextVehicleSpawn[lane] - GameSession.DistanceTravelled);

		if (GameSession.IsBossSpawningOrPending)
		{
			return null;
		}

		VehicleModel model = SpawnAIVehicleAtDistance(lane, template, spawnDistance);
		return model;
	}

	private VehicleModel SpawnAIVehicleAtDistance(int lane, VehicleTemplate template, float spawnDistance, bool delaySpawnInLane = true)
	{
		// A null template means a random pick, which can return null when no candidate qualifies;
		// in that case nothing spawns.
		VehicleProfileTO profile = template == null ? SelectVehicleToSpawn(lane) : new VehicleProfileTO { Template = template.id };
		VehicleModel model = null;

		if (profile != null)
		{
			model = GameSession.CreateVehicleModel(false, false, profile, new AIVehicleController());

			if (model != null)
			{
				// Obstacle sequence vehicles pass false, so they do not delay regular traffic in
				// that lane.
				if (delaySpawnInLane)
				{
					nextVehicleSpawn[lane] += model.Template.nextSpawnDelay;
				}

				float health = GameSession.GetScaledHealth(model.Template.health, model.Template.healthType);
				model.Health.MaxHealth = health;
				model.Health.CurrentHealth = health;

				if (GameSession.ActiveZoneFauna.SpawnMode == AISpawnMode.OutsideLanes)
				{
					// Outside lanes so that the center of this car matches the middle of this lane

					int laneGap = GameConstants.LaneWidth;
					// Centres lanes around zero. For example, with 5 lanes and a gap of 100, lane
					// 0 sits at -200 and lane 4 at 200. These vehicles start far ahead at 2100
					// plus the lane offset.
					float position = -(GameSessionModel.LaneCount - 3) * laneGap + lane * laneGap;

					model.Runner.Position = position;
					model.Runner.Distance = 2100.0f + spawnDistance;
				}
				else if (GameSession.ActiveZoneFauna.SpawnMode == AISpawnMode.RightSideLanes)
				{
					float mergelaneWidth = GameConstants.VerticalLaneWidth;

					// In side modes each lane is a horizontal row at its own distance, and the
					// vehicle starts beyond the right edge, pushed further out by spawnDistance.
					float distance = GameConstants.VerticalLaneStart + lane * mergelaneWidth;
					float position = (GameSessionModel.LaneCount - 2.5f) * GameSessionModel.LaneWidth + spawnDistance;

					model.Runner.Position = position;
					model.Runner.Distance = distance;
				}
				else if (GameSession.ActiveZoneFauna.SpawnMode == AISpawnMode.BottomLanes)
				{
					// Outside lanes so that the center of this car matches the middle of this lane

					int laneGap = GameConstants.LaneWidth;
					float position = -(GameSessionModel.LaneCount - 3) * laneGap + lane * laneGap;

					model.Runner.Position = position;
					// Bottom-mode vehicles start below the player, further down by spawnDistance,
					// and are removed once past the top of the screen.
					model.Runner.Distance = -500.0f - spawnDistance;
				}
				else if (GameSession.ActiveZoneFauna.SpawnMode == AISpawnMode.LeftSideLanes)
				{
					float mergelaneWidth = GameConstants.VerticalLaneWidth;

					float distance = GameConstants.VerticalLaneStart + lane * mergelaneWidth;
					float position = (GameSessionModel.LaneCount - 2.5f) * GameSessionModel.LaneWidth + spawnDistance;

					// Same layout as RightSideLanes, mirrored to the left by negating the
					// position.
					model.Runner.Position = -position;
					model.Runner.Distance = distance;
				}

				model.SpawnedLane = lane;
				model.Team = Teams.Enemy;
			}
		}

		return model;
	}

	private IEnumerator SpawnObstacleSequence(ObstacleSequenceTemplate template)
	{
		if (GameSession.IsSpawningOrPending)
		{
			yield break;
		}

		// Claiming SpawnState at once makes other spawn checks and coroutines that test
		// IsSpawningOrPending stand back while this sequence is pending.
		GameSession.SpawnState = GameSessionModel.SpawnStates.ObstaclePending;

		int zoneChangeCount = ZoneChangeCount;

		if (template == null)
		{
			ObstacleSequenceTemplate[] templates = ArrayUtils.FindAll(GameSession.ActiveZoneFauna.Obstacles, s => s.minDistance < GameSession.DistanceTravelled);

			// When no sequence qualifies yet, the attempt is postponed by the zone's obstacle
			// interval and SpawnState is released.
			if (templates.Length == 0)
			{
				ResetObstacleSpawn(GameSession.ActiveZoneFauna.ObstacleSpawnInterval);
				GameSession.SpawnState = GameSessionModel.SpawnStates.None;
				yield break;
			}

			template = GameSessionModel.SelectWeighted(templates.Length, i => templates[i].weighting, i => templates[i]);
		}

		// A flipped sequence mirrors its lanes around the centre: 1 swaps with 5 and 2 with 4,
		// while 3 stays.
		bool flipSequence = template.flippable ? UnityEngine.Random.value < 0.5f : false;

		if (template.disableVehicleSpawningDistance > 0.0f)
		{
			GameSession.LaneVehicleDisable[0] = flipSequence ? template.disableLane5 : template.disableLane1;
			GameSession.LaneVehicleDisable[1] = flipSequence ? template.disableLane4 : template.disableLane2;
			GameSession.LaneVehicleDisable[2] = template.disableLane3;
			GameSession.LaneVehicleDisable[3] = flipSequence ? template.disableLane2 : template.disableLane4;
			GameSession.LaneVehicleDisable[4] = flipSequence ? template.disableLane1 : template.disableLane5;
		}

		// Reports true while enemy vehicles still occupy blocked lanes. If every lane is blocked,
		// it instead waits for all active enemies to go. Sequences without a vehicle-free distance
		// never wait.
		Func<bool> pendingCheck = () =>
		{
			if (template.disableVehicleSpawningDistance <= 0.0f)
			{
				return false;
			}

			int countDisabled = 0;

			for (int i = 0; i < GameSessionModel.LaneCount; ++i)
			{
				if (GameSession.LaneVehicleDisable[i])
				{
					++countDisabled;
				}
			}

			if (countDisabled == GameSessionModel.LaneCount)
			{
				return GameSession.ActiveEnemies > 0;
			}

			for (int i = 0; i < GameSession.Vehicles.Count; ++i)
			{
				if (GameSession.Vehicles[i].Team != Teams.Enemy)
				{
					continue;
				}

				if (GameSession.Vehicles[i].SpawnedLane >= 0 && GameSession.LaneVehicleDisable[GameSession.Vehicles[i].SpawnedLane])
				{
					return true;
				}
			}

			return false;
		};

		GameSession.SpawnState = pendingCheck() ? GameSessionModel.SpawnStates.ObstaclePending : GameSessionModel.SpawnStates.ObstacleSpawning;

		// Rechecks every frame until the blocked lanes are clear or the zone changes.
		while (GameSession.SpawnState == GameSessionModel.SpawnStates.ObstaclePending && zoneChangeCount == ZoneChangeCount)
		{
			yield return null;

			GameSession.SpawnState = pendingCheck() ? GameSessionModel.SpawnStates.ObstaclePending : GameSessionModel.SpawnStates.ObstacleSpawning;
		}

		// Lane blocks are always lifted here, even when the zone changed, so CanSpawnVehicle works
		// again.
		for (int lane = 0; lane < GameSessionModel.LaneCount; ++lane)
		{
			GameSession.LaneVehicleDisable[lane] = false;
		}

		if (zoneChangeCount != ZoneChangeCount)
		{
			GameSession.SpawnState = GameSessionModel.SpawnStates.None;
			yield break;
		}

		ResetObstacleSpawn(UnityEngine.Random.Range(template.minSpawnCooldownDistance, template.maxSpawnCooldownDistance));

		if (template.disableVehicleSpawningDistance > 0.0f)
		{
			if (flipSequence)
			{
				// The lane flags passed are true for blocked lanes, so only those lanes get their
				// next traffic pushed back by the sequence's vehicle-free distance, mirrored when
				// flipped.
				ResetVehicleSpawn(template.disableVehicleSpawningDistance, template.disableLane5, template.disableLane4, template.disableLane3, template.disableLane2, template.disableLane1);
			}
			else
			{
				ResetVehicleSpawn(template.disableVehicleSpawningDistance, template.disableLane1, template.disableLane2, template.disableLane3, template.disableLane4, template.disableLane5);
			}
		}

		// Distance offsets add up across items. For example, delays of 0, 200 and 150 place items
		// at 0, 200 and 350 beyond the spawn line.
		float offset = 0.0f;

		for (int i = 0; i < template.obstacles.Length; ++i)
		{
			ObstacleSequenceItem obstacle = template.obstacles[i];

			if (obstacle.timeDelay > 0.0f)
			{
				yield return new WaitForSeconds(obstacle.timeDelay);
			}

			// Checked after every wait, because the zone can change during a time delay.
			if (zoneChangeCount != ZoneChangeCount)
			{
				GameSession.SpawnState = GameSessionModel.SpawnStates.None;
				yield break;
			}

			offset += obstacle.distanceDelay;

			// Spawn a vehicle at the border of this sequence
			if (obstacle.vehicle != null)
			{
				SpawnVehicleInObstacleSequence(obstacle, flipSequence, offset);
			}

			if (obstacle.template == null)
			{
				continue;
			}

			ObstacleModel model = GameSession.CreateObstacleModel(obstacle.template, new BaseObstacleController());

			float health = GameSession.GetScaledHealth(obstacle.template.health, obstacle.template.healthType);
			model.Health.MaxHealth = health;
			model.Health.CurrentHealth = health;

			switch (obstacle.spawnPositionType)
			{
			case ObstacleSpawnType.FixedPosition:
				// Fixed positions are lane offsets from the centre line, negated when the sequence
				// is flipped.
				float lane = flipSequence ? -obstacle.spawnLane : obstacle.spawnLane;
				model.Flipped = flipSequence;
				model.Runner.Position = lane * GameSessionModel.LaneWidth;
				break;

			case ObstacleSpawnType.PlayerPosition:
				float laneDelta = flipSequence ? -obstacle.spawnLane : obstacle.spawnLane;

				model.Runner.Position = GameSession.ActiveVehicle.Runner.Position + laneDelta * GameSessionModel.LaneWidth;
				break;

			case ObstacleSpawnType.RandomPosition:
				model.Runner.Position = UnityEngine.Random.Range(-(GameSessionModel.LaneCount / 2.0f), GameSessionModel.LaneCount / 2.0f) * GameSessionModel.LaneWidth;
				break;
			}

			if (obstacle.clampToLane)
			{
				model.Runner.Position = clampToLane(model.Runner.Position);
			}

			// Obstacles appear beyond the top of the virtual screen, pushed further by the
			// template start distance and the accumulated offset.
			model.Runner.Distance = GameConstants.VirtualScreenHeight + obstacle.template.startDistance + offset;
			model.FollowSpeed = obstacle.followPlayerSpeed;
			model.Buffs.AddBuff(obstacle.template.activeBuff);
		}

		GameSession.SpawnState = GameSessionModel.SpawnStates.None;
		GameSession.TrackSpawnedObstacleSequence(template);
	}

	private static float clampToLane(float position)
	{
		// Snaps to the nearest lane centre. For example, 130 with a lane width of 100 becomes 100.
		return Mathf.RoundToInt(position / GameSessionModel.LaneWidth) * GameSessionModel.LaneWidth;
	}

	private void SpawnVehicleInObstacleSequence(ObstacleSequenceItem obstacle, bool flipSequence, float spawnDistance)
	{
		if (obstacle.vehicle == null)
		{
			return;
		}

		float lane = 0.0f;

		switch (obstacle.spawnPositionType)
		{
		case ObstacleSpawnType.FixedPosition:
			lane = flipSequence ? -obstacle.spawnLane : obstacle.spawnLane;
			break;

		case ObstacleSpawnType.PlayerPosition:
			float laneDelta = flipSequence ? -obstacle.spawnLane : obstacle.spawnLane;
			lane = Mathf.RoundToInt((GameSession.ActiveVehicle.Runner.Position / GameSessionModel.LaneWidth) + laneDelta);
			break;

		case ObstacleSpawnType.RandomPosition:
			lane = UnityEngine.Random.Range(-(GameSessionModel.LaneCount / 2.0f), GameSessionModel.LaneCount / 2.0f);
			break;
		}

		// Converts a centred lane offset into an array index using integer half of LaneCount. For
		// example, with 5 lanes an offset of -2 becomes index 0.
		int laneIndex = Mathf.RoundToInt(lane + GameSessionModel.LaneCount / 2);

		SpawnAIVehicleAtDistance(laneIndex, obstacle.vehicle, spawnDistance, false);
	}

	private IEnumerator SpawnBossSequence(VehicleTemplate template, bool isLeagueBoss)
	{
		if (GameSession.IsSpawningOrPending)
		{
			yield break;
		}

		GameSession.SpawnState = GameSessionModel.SpawnStates.BossPending;
		int zoneChangeCount = ZoneChangeCount;

		if (!isLeagueBoss)
		{
			// Counted before a template is found, so a failed attempt still blocks the automatic
			// boss trigger.
			GameSession.BossSpawnCount++;
		}

		float baseLevel = GameSession.ActiveVehicle.Power + GameSession.EnemyPowerMultiplier;

		if (template == null && GameSession.ActiveZoneFauna.Bosses.Length > 0)
		{
			// Candidates are zone bosses at or below the active vehicle's power plus the enemy
			// power term. The pick among them is uniform, not weighted.
			VehicleTemplate[] templates = ArrayUtils.FindAll(GameSession.ActiveZoneFauna.Bosses, s => s.level <= baseLevel);

			if (templates != null && templates.Length > 0)
			{
				template = templates[UnityEngine.Random.Range(0, templates.Length)];
			}
		}

		if (template == null)
		{
			GameSession.SpawnState = GameSessionModel.SpawnStates.None;
			yield break;
		}

		Func<bool> pendingCheck = () =>
		{
			// The boss waits until no enemies, obstacles or pickups remain and the player is not
			// invulnerable.
			return GameSession.ActiveEnemies > 0 || GameSession.Obstacles.Count > 0 || GameSession.Pickups.Count > 0 || GameSession.ActiveVehicle.Health.IsInvulnerable;
		};

		GameSession.SpawnState = pendingCheck() ? GameSessionModel.SpawnStates.BossPending : GameSessionModel.SpawnStates.BossSpawning;

		while (GameSession.SpawnState == GameSessionModel.SpawnStates.BossPending && zoneChangeCount == ZoneChangeCount)
		{
			yield return null;

			GameSession.SpawnState = pendingCheck() ? GameSessionModel.SpawnStates.BossPending : GameSessionModel.SpawnStates.BossSpawning;
		}

		if (zoneChangeCount != ZoneChangeCount || template == null)
		{
			GameSession.SpawnState = GameSessionModel.SpawnStates.None;
			yield break;
		}

		Debug.Log("Spawning boss vehicle " + template.id);

		VehicleProfileTO profile = new VehicleProfileTO { Template = template.id };
		VehicleModel bossVehicle = GameSession.CreateVehicleModel(false, false, profile, new AIVehicleController());

		float health = GameSession.GetScaledHealth(template.health, template.healthType);
		// Spawns ahead of the screen by one and a half times the player's speed scaled by
		// difficulty. For example, a speed of 400 with modifier 1 puts it 600 beyond the screen
		// height.
		float distance = GameSession.ActiveVehicle.FinalMoveSpeed * GameSession.FinalDifficultyModifier * 1.5f;

		bossVehicle.Health.MaxHealth = health;
		bossVehicle.Health.CurrentHealth = health;
		bossVehicle.Runner.Position = 0.0f;
		bossVehicle.Runner.Distance = GameConstants.VirtualScreenHeight + distance;
		bossVehicle.Team = Teams.Enemy;

		GameSession.IsLeaguePromotionBoss = isLeagueBoss;
		GameSession.OnBossSpawned.Fire(bossVehicle);
		// SpawnState is released only after OnBossSpawned, so listeners run while spawning is
		// still blocked.
		GameSession.SpawnState = GameSessionModel.SpawnStates.None;
	}
}
