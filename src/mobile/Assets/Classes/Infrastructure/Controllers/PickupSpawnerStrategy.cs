/*
 * Spawns pickups from loot tables when vehicles or obstacles die, and periodically spawns
 * transformation pickups. Init subscribes to session events. Each player spawn rebuilds a cache of
 * loot items that pass the load-time restrictions. A spawn then filters that cache again by the
 * runtime restrictions, makes weighted draws from it, and fires SpawnPickup for each draw. The
 * spawnPickup listener builds the pickup model at the source runner's position and fires
 * OnPickupSpawned. Tick does nothing outside the Playing state; while playing it checks for a
 * transformation spawn, handles the debug spawn keys, then removes pickups that have passed
 * behind.
 */
using System.Collections.Generic;
using com.torvinex.pangolin.config;
using UnityEngine;

public class PickupSpawnerStrategy : IPickupSpawnerStrategy, IRoadRunner, ITickable {
    public readonly Command<PickupTemplate, IRoadRunner> SpawnPickup = new Command<PickupTemplate, IRoadRunner>();
    public readonly Command<PickupModel, IRoadRunner> OnPickupSpawned = new Command<PickupModel, IRoadRunner>();
    public readonly Command<PickupModel, IRoadRunner> OnPickupCollected = new Command<PickupModel, IRoadRunner>();

    private GameSessionModel GameSession;
    private IPangolinCoroutineRunner CoroutineRunner;
    /// <summary>
    /// Keyed by loot table; each value holds only the items that passed
    /// CheckSpawnRestrictionLoadTime. Tables missing from the cache are filled on first use in
    /// SpawnFromLootTable.
    /// </summary>
    private Dictionary<LootTableTemplate, LootItem[]> lootTableCache = new Dictionary<LootTableTemplate, LootItem[]>();
    public RoadRunner Runner { get; private set; }

    /// <summary>
    /// True only when there is no boss, nothing is spawning or pending, and the
    /// DistanceToTransformation stat is below the distance travelled. For example, a stat of 500
    /// and a distance of 520 gives true. After a spawn the stat is raised, so this turns false
    /// again.
    /// </summary>
    public bool CanSpawnTransformation {
        get {
            return GameSession.BossVehicle == null && 
                !GameSession.IsSpawningOrPending &&  
                GameSession.Player.Stats.Get(StatType.DistanceToTransformation, StatScopeType.Global) < GameSession.DistanceTravelled;
        }
    }

    /// <summary>
    /// Must run before Tick, because GameSession is dereferenced there. The Runner set here serves
    /// as the source position for transformation and debug spawns: spawnPickup copies its distance
    /// (1800) and position into those pickups.
    /// </summary>
    public void Init(GameSessionModel gameSession, IPangolinCoroutineRunner coroutineRunner) {
        GameSession = gameSession;
        CoroutineRunner = coroutineRunner;
        Runner = new RoadRunner();
        Runner.Position = 0;
        Runner.Distance = 1800;

        GameSession.OnVehicleDestroyed.AddListener(VehicleDestroyed);
        GameSession.OnObstacleDestroyed.AddListener(ObstacleDestroyed);

        SpawnPickup.AddListener(spawnPickup);

        // The cache is rebuilt on every player spawn, so the load-time restrictions are checked
        // against the session as it stands at that point.
        gameSession.OnPlayerSpawned.AddListener(v => {
            PopulateLootItemCache();
        });
    }

    private void PopulateLootItemCache() {
        foreach (var tb in GameConfigHandler.Instance.Data.LootTableDatabase) {
            PopulateLootItemsCacheTable(tb);
        }
    }

    private LootItem[] PopulateLootItemsCacheTable(LootTableTemplate lootTable) {
        // An existing entry for the table is overwritten. The result may be an empty array, which
        // SpawnFromLootTable treats as nothing to spawn.
        var items = ArrayUtils.FindAll(lootTable.lootItems, s => {
            return GameSession.CheckSpawnRestrictionLoadTime(s.spawnRestriction);
        });
        
        lootTableCache[lootTable] = items;
        return items;
    }

    private void ObstacleDestroyed(ObstacleModel obstacle) {
        // Loot drops only when the health shows the obstacle dead; the event alone is not enough.
        if (!obstacle.Health.IsAlive) {
            SpawnFromObstacle(obstacle);
        }
    }

    private void VehicleDestroyed(VehicleModel vehicle) {
        if (!vehicle.Health.IsAlive) {
            SpawnFromVehicle(vehicle);
        }
    }

    private void spawnPickup(PickupTemplate template, IRoadRunner runner) {
        var pickup = GameSession.CreatePickupModel(template, new BasePickupController());
        // The pickup starts exactly where the source runner (vehicle, obstacle or this spawner)
        // is.
        pickup.Runner.Position = runner.Runner.Position;
        pickup.Runner.Distance = runner.Runner.Distance;

        // Rotating templates get a random start angle and a random spin speed, each between 0 and
        // 360; other templates get 0 for both.
        pickup.Rotation = template.rotate ? UnityEngine.Random.Range(0f, 360f) : 0f;
        pickup.RotationSpeed = template.rotate ? UnityEngine.Random.Range(0f, 360f) : 0f;
        switch (pickup.Definition.verticalMotionType) {
            case VerticalPickupMotionType.Physics:
                // Physics pickups launch with a random velocity (x in −500..500, y in 50..700).
                // Their downward acceleration is 1800 scaled by (1 + speed), so a speed of 0.5
                // gives −2700. Relative and Fixed pickups keep their defaults.
                pickup.Velocity = new Vector2(UnityEngine.Random.Range(-500, 500f), UnityEngine.Random.Range(50f, 700f));
                pickup.Acceleration = new Vector2(0, -1800 * (1f + pickup.Definition.speed));
                pickup.Direction = GameSession.ActiveVehicle.Template.handlingDirection;
                break;
            case VerticalPickupMotionType.Relative:
                break;
            case VerticalPickupMotionType.Fixed:
                break;
        }

        OnPickupSpawned.Fire(pickup, runner);
    }

    /// <summary>
    /// Static, so one list is shared by every call and every instance. It is cleared before each
    /// filtering pass, so it holds only the current table's runtime-valid items.
    /// </summary>
    private static List<LootItem> lootItemsFiltered = new List<LootItem>();
    private void SpawnFromLootTable(LootTableTemplate template, IRoadRunner runner) {
        if(template == null) {
            return;
        }

        LootItem[] loot;
        if(!lootTableCache.TryGetValue(template, out loot)) {
            loot = PopulateLootItemsCacheTable(template);
        }

        if(loot == null || loot.Length == 0) {
            return;
        }

        lootItemsFiltered.Clear();
        foreach(var l in loot) {
            if(GameSession.CheckSpawnRestrictionRuntime(l.spawnRestriction)) {
                lootItemsFiltered.Add(l);
            }
        }

        // Each of the quantity draws is independent and picks from the same list, so the same
        // pickup can come up more than once. A null draw is skipped, and each chosen pickup must
        // still pass CheckPickupRestriction.
        for(int i = 0; i < template.quantity; i++) {
            var count = lootItemsFiltered.Count;
            var selected = GameSessionModel.SelectWeighted(count, t => lootItemsFiltered[t].weighting, t => lootItemsFiltered[t].pickup, null);
            if(selected == null) {
                continue;
            }

            if(GameSession.CheckPickupRestriction(selected)) {
                // Fired through the command, so spawnPickup and any other listeners run.
                SpawnPickup.Fire(selected, runner);
            }
        }
    }

    private void SpawnFromVehicle(VehicleModel vehicle) {
        var template = vehicle.Template.lootTable;
        SpawnFromLootTable(template, vehicle);
    }

    private void SpawnFromObstacle(ObstacleModel obstacle) {
        var template = obstacle.Definition.lootTable;
        SpawnFromLootTable(template, obstacle);
    }

    private void CleanupPickups() {
        // Destroys pickups whose Distance is below minus their world size; for example, a
        // worldSize of 100 with a Distance of −120 is removed.
        for(int i = 0; i < GameSession.Pickups.Count; i++) {
            var pickup = GameSession.Pickups[i];
            if(pickup.Runner.Distance < -pickup.Definition.worldSize) {
                GameSession.DestroyPickupModel(pickup);
            }
        }
    }

    public void Tick(float deltaTime) {
        if (GameSession.State == GameSessionModel.GameState.Playing) {
            CheckTransformationSpawn();

			// Held debug keys spawn the pickup or loot table with the given id at this spawner's
			// Runner, every tick while held. H fires ten pickups per tick.
			if (App.CheatKeyHeld(KeyCode.C)) {
				var template = ArrayUtils.Find(GameConfigHandler.Instance.Data.PickupDatabase, s => s.id == "Coinx10");
				if (template != null)
					SpawnPickup.Fire(template, this);
			}
			if (App.CheatKeyHeld(KeyCode.V)) {
				var template = ArrayUtils.Find(GameConfigHandler.Instance.Data.PickupDatabase, s => s.id == "Diamonds");
				if (template != null)
					SpawnPickup.Fire(template, this);
			}
			if (App.CheatKeyHeld(KeyCode.U)) {
				var template = ArrayUtils.Find(GameConfigHandler.Instance.Data.LootTableDatabase, s => s.id == "Standard");
				if (template != null)
					SpawnFromLootTable(template, this);
			}
			if (App.CheatKeyHeld(KeyCode.J)) {
				var template = ArrayUtils.Find(GameConfigHandler.Instance.Data.LootTableDatabase, s => s.id == "Powerup");
				if (template != null)
					SpawnFromLootTable(template, this);
			}
			if (App.CheatKeyHeld(KeyCode.X)) {
				var template = ArrayUtils.Find(GameConfigHandler.Instance.Data.PickupDatabase, s => s.id == "Xp1");
				if (template != null)
					SpawnPickup.Fire(template, this);
			}
			if (App.CheatKeyHeld(KeyCode.H)) {
				var template = ArrayUtils.Find(GameConfigHandler.Instance.Data.PickupDatabase, s => s.id == "PickupCurrency1");
				if (template != null) {
					for (int i = 0; i < 10; i++)
						SpawnPickup.Fire(template, this);
				}
			}
            CleanupPickups();
		}
    }

    private void CheckTransformationSpawn() {
        if(!FeatureFlags.Transformations) 
            return;

        // Sweeps the spawn position along a sine of time between −RoadWidth/2 and +RoadWidth/2, so
        // successive transformation pickups land at different lateral positions.
        Runner.Position = (Mathf.Sin(Time.time) * GameConstants.RoadWidth * 0.5f);

        // A forced spawn ignores CanSpawnTransformation and does not advance the stat threshold.
        var forceNextSpawn = App.CheatKeyDown(KeyCode.T);
        if (CanSpawnTransformation || forceNextSpawn) {
            Debug.LogFormat("Spawned transformation pickup at frame {0}", Time.frameCount);
            SpawnFromLootTable(GameConfigHandler.Instance.Data.GlobalConfig.TransformationLootTable, this);
            // Adds a random amount between the min and max spawn intervals to the stat compared in
            // CanSpawnTransformation, pushing the next spawn that much further along.
            if (!forceNextSpawn)
                GameSession.Player.Stats.Add(StatType.DistanceToTransformation, (long)UnityEngine.Random.Range((float)GameConfigHandler.Instance.BalanceConstants.TransformationMinSpawnInterval, (float)GameConfigHandler.Instance.BalanceConstants.TransformationMaxSpawnInterval), null);
        }    
    }
}
