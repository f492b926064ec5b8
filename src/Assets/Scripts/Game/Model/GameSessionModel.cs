/*
 * Holds the live state of one race attempt: the player profile, ordered road chunks, the lists of
 * vehicles, projectiles, pickups, obstacles and drones, difficulty values, spawn state and delayed
 * dodge awards. Each Create method initialises a model, appends it to its list and fires the
 * matching Command, and each Destroy method removes it, fires the command and cleans the model up.
 * The constructor attaches the class's own handlers to the player, transformation, boss and pickup
 * commands, so firing those commands updates PlayerVehicle, TransformationVehicle, BossVehicle and
 * the count of premium currency lying on the road. Spawn rules are checked in two steps, profile
 * and mission conditions first and live vehicle caps second, and Tick drives the delayed dodge
 * awards. InputController is handed to every player and projectile controller built here, so it
 * must be assigned before the player is spawned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.torvinex.eventbus;

using raksha;

using com.torvinex.pangolin;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;

using pangolin.Utility;

/// <summary>
/// A new instance is built for each attempt, and the constructor gives it a fresh RaceID. As an
/// ITickable it uses Tick only to settle pending dodge awards.
/// </summary>
public class GameSessionModel : ITickable
{
    // Mutables
    public PlayerProfile Player;
    public LeagueRoomTemplate LeagueRoom;

    public WorldBuilderStrategy WorldBuilderStrategy;
    public AIVehicleSpawnStrategy AIVehicleSpawnStrategy;
    public PickupSpawnerStrategy PickupSpawnStrategy;
    public RivalTracker RivalTracking;
    public ScoreTracker ScoreTracking;
   

    // Runtime
    private PlayerBuffTemplate[] raceBeginActiveBuffs;
    /// <summary>
    /// Captured once in the constructor, with the tags of those buffs reduced to distinct values.
    /// Only CheckSpawnRestrictionLoadTime reads both arrays, so buffs gained during the race never
    /// satisfy a spawn restriction.
    /// </summary>
    private Tag[] raceBeginActiveBuffTags;

    // Contains ordered chunks, with the one at the front of the list being the one closest to the player.
    public List<RoadChunkModel> RoadChunks = new List<RoadChunkModel>();
    /// <summary>
    /// Overlays come from CreateRoadOverlayModel, which sets no zone, no transition flag and never
    /// calls Init, unlike the chunks in RoadChunks.
    /// </summary>
    public List<RoadChunkModel> RoadOverlays = new List<RoadChunkModel>();

    public List<VehicleModel> Vehicles = new List<VehicleModel>();
    public List<ProjectileModel> Projectiles = new List<ProjectileModel>();
    public List<PickupModel> Pickups = new List<PickupModel>();
    public List<ObstacleModel> Obstacles = new List<ObstacleModel>();
    public List<DroneModel> Drones = new List<DroneModel>();

    /// <summary>
    /// Pairs a league room entry with the XP gained from it.
    /// </summary>
    public class RivalBeaten
    {
        public LeagueRoomEntryModel EntryModel;
        public int XP;
    }

    /// <summary>
    /// A fixed entry named "XP" with the XP icon, level 0 and score 0, built once per session and
    /// held apart from RivalsBeaten.
    /// </summary>
    public readonly RivalBeaten XPRival = new RivalBeaten()
    {
        EntryModel = new LeagueRoomEntryModel(new LeagueRoomEntryTO()
        {
            Clide = "XP",
            PlayerInfo = new LeagueRoomPlayerInfoTO()
            {
                Level = 0,
                Name = "XP",
                ProfileImage = "Icons/XP",
            },
            Score = 0
        }),
        XP = 0,
    };

    public readonly List<RivalBeaten> RivalsBeaten = new List<RivalBeaten>();

    public IInputController InputController;
        
    public float EnemyPowerMultiplier;
    public float SpeedDifficultyMultiplier;
    /// <summary>
    /// Last factor in FinalDifficultyModifier; the default of 1 leaves the sum of the other two
    /// unchanged.
    /// </summary>
    public float BuffDifficultyModifier = 1.0f;
    public float NextZoneTraveller;
	public float DistanceTravelled;
    public float DeltaTravelledAccumulator;
    public float BuffDifficultyBonus;
    /// <summary>
    /// ContinueRace multiplies this by 0.8 on every continue, so 1.0 becomes 0.8 after one continue
    /// and 0.64 after two.
    /// </summary>
    public float EnemyDifficultyScaling = 0f;
    public float SpeedDifficultyScaling;
    public float VehicleWeightingScale;

    // Live race config properties
    private ZoneTemplate activeZoneTemplate;

   
    public const int LaneCount = GameConstants.NumLanes;
    public const float LaneWidth = GameConstants.LaneWidth;
    /// <summary>
    /// One flag per lane, sized by LaneCount; every entry starts false.
    /// </summary>
    public bool[] LaneVehicleDisable = new bool[LaneCount];

    /// <summary>
    /// Holds "none" until TrackSpawnedObstacleSequence stores a sequence id.
    /// </summary>
    public string LastObstacleSpawned = "none";

    /// <summary>
    /// Built on an EventBus instance of its own. TransformationDestroyed adds bonus cash to it, and
    /// EnumerateAndExpandRewards derives bonus currency from it.
    /// </summary>
    public ResourcesCollection SessionResources = new ResourcesCollection(new EventBus());
    public bool LeaguePromotionBossDefeated;
    
    /// <summary>
    /// RaceID is a unique identifier for each attempt at a race
    /// </summary>
    public Guid RaceID
    {
        get;
        private set;
    }

    /// <summary>
    /// Irrespective of the type of race this is (regular or event ) this Property keeps track of the current zone 
    /// regardless of whether it was chosen randomly or chosen specifically for the event
    /// </summary>
    public ZoneTemplate ActiveZoneTemplate
    {
        get
        {
            return activeZoneTemplate;
        }

        set
        {
            // Plain assignment; unlike State, changing the zone fires no command.
            activeZoneTemplate = value;
            
        }
    }
    /// <summary>
    /// Since we have filtering we need this to determine which enemies to use to spawn.   
    /// </summary>
    public VehicleTemplate[] ActiveZoneFaunaFilteredEnemies
    {
        get;
        private set;
    }

    /// <summary>
    /// Provides the fauna from zone template that will be used for the zone.
    /// </summary>
    public ZoneFaunaTemplate ActiveZoneFauna
    {
        // Reads through ActiveZoneTemplate, so it throws a NullReferenceException if no zone has
        // been assigned yet.
        get { return ActiveZoneTemplate.Fauna; }
    }

    /// <summary>
    /// Used for filtering of content to be spawned
    /// </summary>
    public RoadChunkTemplate LastRoadChunkTemplate
    {
        get;
        set;
    }

    public int ContinueCount
    {
        get;
        private set;
    }

    public int PremiumSpent
    {
        get;
        private set;
    }
    
    // Final modifier applied to difficulty ratio
    public float FinalDifficultyModifier
    {
        get
        {
            // Example: speed multiplier 1.2 plus buff bonus 0.3 gives 1.5, and a buff modifier of
            // 1.0 leaves the result at 1.5.
            return (SpeedDifficultyMultiplier + BuffDifficultyBonus) * BuffDifficultyModifier;
        }
    }

    public VehicleModel PlayerVehicle
    {
        get;
        private set;
    }

    public VehicleModel TransformationVehicle
    {
        get;
        private set;
    }

    public VehicleModel ActiveVehicle 
    { 
        get
        {
            // While a transformation exists it takes the place of the player vehicle.
            // TransformationDestroyed clears it as its last step, so everything that reads
            // ActiveVehicle falls back to PlayerVehicle afterwards.
            return TransformationVehicle ?? PlayerVehicle;
        }
    }

    public VehicleModel BossVehicle
    {
        get;
        private set;
    }

    public bool IsLeaguePromotionBoss
    {
        get;
        set;
    }

    /// <summary>
    /// Dictates whether investment in league boss is valid
    /// </summary>
    public bool LeagueBossKilled
    {
        get;
        private set;
    }

    /// <summary>
    /// Dictates the number of bosses that have spawned for escalation logic
    /// </summary>
    public int BossSpawnCount;

    /// <summary>
    /// Dictates whether the league boss has been beaten this session, used for investment dialog logic
    /// </summary>
    public bool LeagueBossKilledThisSession
    {
        get;
        private set;
    }

    public enum SpawnStates
    {
        None,
        ObstaclePending,
        ObstacleSpawning,
        BossPending,
        BossSpawning,
    }

    public bool IsSpawningOrPending
    {
        // True in every spawn state except None, whether obstacle or boss. This class only reads
        // SpawnState and never changes it.
        get{ return SpawnState != SpawnStates.None; }
    }

    public bool IsObstacleSpawningOrPending
    {
        get { return SpawnState == SpawnStates.ObstaclePending || SpawnState == SpawnStates.ObstacleSpawning; }
    }
    public float LastObstacleSpawnTime;

    public bool IsBossSpawningOrPending
    {
        get { return SpawnState == SpawnStates.BossPending || SpawnState == SpawnStates.BossSpawning; }
    }
    public SpawnStates SpawnState = SpawnStates.None;

    public long TotalScore
    {
        get
        {
            // Passes the call to ScoreTracking, which has to be assigned before the score is read.
            return ScoreTracking.TotalScore;
        }
    }

    public float StartTime
    {
        get;
        set;
    }

    public float DriveTime
    {
        get;
        set;
    }

    public int ActiveEnemies
    {
        get
        {
            // Subtracts one vehicle for the player and one more while a transformation exists; a
            // boss still counts. Example: 5 vehicles with a transformation active gives 5 - 1 - 1
            // = 3.
            return Vehicles.Count - 1 - (TransformationVehicle == null ? 0 : 1);
        }
    }

    // Pickup tracking

    private int PremiumCurrencyInPlay;

    // Dodge Tracking

    private float NextDodgeTime;
    /// <summary>
    /// Counts trackers that are neither claimed nor cancelled by a collision. NextDodgeTime starts
    /// at 0, so the first check scans at once and then sets it to the earliest award time still
    /// pending.
    /// </summary>
    private int PendingDodges;
    /// <summary>
    /// One scheduled dodge award. HasCollided marks it cancelled and HasClaimed marks it paid, and
    /// either one stops it from being counted again.
    /// </summary>
    public class DodgeTracker
    {
        public StatType DodgedStat;
        public bool HasCollided;
        public bool HasClaimed;
        public Vector3 Position;
        public float Time;
    }
    /// <summary>
    /// Entries are never removed, so each dodgeable object can be scheduled at most once per
    /// session, even after it has been cancelled or claimed.
    /// </summary>
    private readonly Dictionary<IDodgeable, DodgeTracker> DodgeTracking = new Dictionary<IDodgeable, DodgeTracker>();

    // End Race Conditions

    public static int GetFinalXP(int amount, int playerLevel, int rivalLevel)
    {
        // A positive difference means the rival has the higher level. The table is scanned from
        // index 1 and the last row whose levelDifferential is no more than the difference wins,
        // stopping at the first larger row, so rows must be in ascending order. Row 0 applies
        // whenever the difference is below row 1, and its own differential is never checked.
        // Example: differentials -2, 0, 2 with modifiers 0.5, 1.0, 1.5, player 10 against rival 13
        // gives a difference of 3, row 2 is chosen and 100 XP becomes 150.
        int level = rivalLevel - playerLevel;

        var entries = GameConfigHandler.Instance.BalanceConstants.XPBalanceTable;
        XPBalanceTableItem multiplier = entries[0];

        for (int i = 1; i < entries.Length; i++)
        {
            if (level >= entries[i].levelDifferential)
            {
                multiplier = entries[i];
            }
            else
            {
                break;
            }
        }

        int final = Mathf.RoundToInt(multiplier.xpModifier * amount);

        Debug.LogFormat("{0} xp received, level difference is {1} ({4} vs {5}), multiplier is {2:0.0} so final is {3} xp",amount,level, multiplier.xpModifier,final, playerLevel, rivalLevel);

        return final;
    }


    // Observable Properties

    private GameState _State;
    public GameState State
    {
        get
        {
            return _State;
        }
        set
        {
            _State = value;
            // Fires OnStateChanged on every assignment, even when the value is the same as before.
            OnStateChanged.Fire(_State);
        }
    }

    // Observable Commands

    public readonly Command<VehicleModel> OnPlayerSpawned = new Command<VehicleModel>();
    public readonly Command<VehicleModel> OnTransformationSpawned = new Command<VehicleModel>();
    public readonly Command<VehicleModel> OnTransformationDestroyed = new Command<VehicleModel>();

    public readonly Command<VehicleModel> OnBossSpawned = new Command<VehicleModel>();
    public readonly Command<VehicleModel> OnBossDefeated = new Command<VehicleModel>();

    public readonly Command<IDodgeable, DodgeTracker> OnPlayerDodged = new Command<IDodgeable, DodgeTracker>();

    public readonly Command<GameState> OnStateChanged = new Command<GameState>();

    public readonly Command OnScreenFlash = new Command();

    public readonly Command<RoadChunkModel> OnRoadChunkCreated = new Command<RoadChunkModel>();
    public readonly Command<RoadChunkModel> OnRoadChunkDestroyed = new Command<RoadChunkModel>();
    public readonly Command<RoadChunkModel> OnRoadOverlayCreated = new Command<RoadChunkModel>();
    public readonly Command<RoadChunkModel> OnRoadOverlayDestroyed = new Command<RoadChunkModel>();
    public readonly Command<VehicleModel> OnVehicleCreated = new Command<VehicleModel>();
    public readonly Command<VehicleModel> OnVehicleDestroyed = new Command<VehicleModel>();
    public readonly Command<DroneModel> OnDroneCreated = new Command<DroneModel>();
    public readonly Command<DroneModel> OnDroneDestroyed = new Command<DroneModel>();
    public readonly Command<ProjectileModel> OnProjectileCreated = new Command<ProjectileModel>();
    public readonly Command<ProjectileModel> OnProjectileDestroyed = new Command<ProjectileModel>();
    public readonly Command<PickupModel> OnPickupCreated = new Command<PickupModel>();
    public readonly Command<PickupModel> OnPickupDestroyed = new Command<PickupModel>();
    public readonly Command<ObstacleModel> OnObstacleCreated = new Command<ObstacleModel>();
    public readonly Command<ObstacleModel> OnObstacleDestroyed = new Command<ObstacleModel>();

    public readonly Command<CollisionEvent> OnBulletHitsVehicle = new Command<CollisionEvent>();
    public readonly Command<CollisionEvent> OnVehicleHitsVehicle = new Command<CollisionEvent>();
    public readonly Command<CollisionEvent> OnObstacleHitsVehicle = new Command<CollisionEvent>();
    public readonly Command<CollisionEvent> OnPickupHitsVehicle = new Command<CollisionEvent>();

    public App.RaceSettingOverrides RaceSettingOverride
    {
        get;
        private set;
    }

    /// <summary>
    /// raceBeginActiveBuffs must not be null, because Select is called on it directly. The league
    /// room is looked up from the player at construction, and LeagueBossKilled starts from the
    /// value stored on the profile.
    /// </summary>
    public GameSessionModel(PlayerProfile player, PlayerBuffTemplate[] raceBeginActiveBuffs, App.RaceSettingOverrides raceSettingOverride)
    {
        Player = player;

        this.raceBeginActiveBuffs = raceBeginActiveBuffs;

        this.raceBeginActiveBuffTags = raceBeginActiveBuffs.Select(b => b.Tag).Distinct().ToArray();

        RaceSettingOverride = raceSettingOverride;

        LeagueRoom = GameConfigHandler.Instance.GetLeagueRoom(Player);

        ContinueCount = 0;
        LeagueBossKilled = player.LeagueBossKilled;

        RaceID = Guid.NewGuid();

        // These self-subscriptions keep PlayerVehicle, TransformationVehicle, BossVehicle and
        // PremiumCurrencyInPlay in step with the commands, whoever fires them.
        OnPlayerSpawned.AddListener(PlayerSpawned);
        OnTransformationSpawned.AddListener(TransformationSpawned);
        OnTransformationDestroyed.AddListener(TransformationDestroyed);


        OnBossSpawned.AddListener(BossSpawned);
        OnBossDefeated.AddListener(BossDefeated);

        OnPickupCreated.AddListener(PickupCreated);
        OnPickupDestroyed.AddListener(PickupDestroyed);
    }

    private void PickupCreated(PickupModel pickup)
    {
        PickupDelta(pickup, 1);
    }

    private void PickupDestroyed(PickupModel pickup)
    {
        PickupDelta(pickup, -1);
    }

    /// <summary>
    /// Changes PremiumCurrencyInPlay only for pickups whose current progression level grants
    /// premium currency. Example: a pickup worth 5 adds 5 when it is created and subtracts 5 when
    /// it is destroyed.
    /// </summary>
    private void PickupDelta(PickupModel pickup, int sign)
    {
        if (pickup != null && pickup.Definition != null)
        {
            var definition = GetPickupItem(pickup.Definition);

            if (definition != null && definition.resource != null && definition.resource.type == ResourceType.PremiumCurrency)
            {
                PremiumCurrencyInPlay += definition.resource.amount * sign;
            }
        }
    }

    /// <summary>
    /// The chunk is initialised before it is added and announced, so listeners receive a ready
    /// model. It is appended at the end of RoadChunks, which is the far end of the ordering
    /// described above.
    /// </summary>
    public RoadChunkModel CreateRoadChunkModel(ZoneTemplate zone, RoadChunkTemplate chunk, float distance, bool isTransition)
    {
        var model = new RoadChunkModel();
        model.Zone = zone;
        model.Template = chunk;

        model.Runner.Distance = distance;
        model.Runner.Position = chunk.position;

        model.IsTransition = isTransition;

        model.Init(this);

        RoadChunks.Add(model);

        OnRoadChunkCreated.Fire(model);

        return model;
    }

    public void DestroyRoadChunkModel(RoadChunkModel model)
    {
        // List.Remove returns false without error for a model that is not in the list, and the
        // destroyed command still fires in that case.
        RoadChunks.Remove(model);

        OnRoadChunkDestroyed.Fire(model);
    }

    /// <summary>
    /// Sets only the template, distance and position; overlays are not initialised with the
    /// session.
    /// </summary>
    public RoadChunkModel CreateRoadOverlayModel(RoadChunkTemplate template, float distance)
    {
        var model = new RoadChunkModel();
        model.Template = template;

        model.Runner.Distance = distance;
        model.Runner.Position = template.position;

        RoadOverlays.Add(model);

        OnRoadOverlayCreated.Fire(model);

        return model;
    }

    public void DestroyRoadOverlayModel(RoadChunkModel model)
    {
        RoadOverlays.Remove(model);

        OnRoadOverlayDestroyed.Fire(model);
    }

    internal void SpawnTransformation(VehicleTemplate transformation)
    {

        // Bosses can't be transformed into, player already transformed
        if (ActiveVehicle.IsTransformation)
        {
            return;
        }

        // A null template ends the call before any buff is added.
        if (transformation == null)
        {
            return;
        }

        // A transformation the garage does not own ends the call here, before the current vehicle
        // receives the invulnerable buff.
        var transformationProfile = GameConfigHandler.Instance.GetVehicleIfOwned(Player.Garage, transformation);

        if (transformationProfile == null)
        {
            return;
        }

        // Add invulnerable buff to current player while they are transforming
        ActiveVehicle.Buffs.AddBuff(GameConfigHandler.Instance.Data.GlobalConfig.InvulnerableBuff);

        // CreateVehicleModel adds the vehicle to Vehicles and fires OnVehicleCreated before health
        // and position are set below.
        var vehicle = CreateVehicleModel(true, true, transformationProfile, new PlayerVehicleController(InputController));

        // Health comes from the template alone, with no armour upgrade bonus as in SpawnPlayer.
        var health = vehicle.Template.health;
        vehicle.Health.CurrentHealth = health;
        vehicle.Health.MaxHealth = health;
        vehicle.Runner.Distance = 0;
        vehicle.Runner.Position = 0;
        vehicle.Team = Teams.Friendly;

        // Firing runs TransformationSpawned, which makes this vehicle the active one and wipes
        // enemies, projectiles and non-currency pickups.
        OnTransformationSpawned.Fire(vehicle);
    }

    /// <summary>
    /// Schedules a dodge stat award dodgeAwardDelay seconds from now. A second call for the same
    /// object is ignored, so one object can earn one dodge at most.
    /// </summary>
    internal void AwardDodge(IDodgeable other, StatType dodgedStat, float dodgeAwardDelay, Vector3 position)
    {
        if (DodgeTracking.ContainsKey(other))
        {
            return;
        }

        float time = Time.time + dodgeAwardDelay;

        // Keeps NextDodgeTime at the earliest pending award so CheckDodgeProgress can return early
        // until then.
        if (time < NextDodgeTime)
        {
            NextDodgeTime = time;
        }

        DodgeTracking[other] = new DodgeTracker
        {
            DodgedStat = dodgedStat,
            HasCollided = false,
            HasClaimed = false,
            Position = position,
            Time = time,
        };

        PendingDodges++;
    }

    /// <summary>
    /// A collision during the delay cancels the award. PendingDodges is lowered only while the
    /// tracker is still pending, so repeated collisions or a collision after the claim do not lower
    /// it twice.
    /// </summary>
    internal void UnawardDodge(IDodgeable other)
    {
        if (!DodgeTracking.ContainsKey(other))
        {
            return;
        }

        var tracker = DodgeTracking[other];
        if (tracker.HasCollided || tracker.HasClaimed)
        {
            return;
        }

        tracker.HasCollided = true;
        PendingDodges--;
    }

    /// <summary>
    /// Pending awards wait while no player vehicle exists or it is inactive or dead. This checks
    /// PlayerVehicle, not the transformation.
    /// </summary>
    private void CheckDodgeProgress()
    {
        if (PlayerVehicle == null || !PlayerVehicle.IsActive || !PlayerVehicle.Health.IsAlive)
        {
            return;
        }

        if (PendingDodges <= 0 || Time.time < NextDodgeTime)
        {
            return;
        }

        // Reset to the maximum, then lowered to the earliest unclaimed time left in the loop.
        // Example: awards due at 10.0 and 10.5 with Time.time at 10.2 pay the first and leave
        // NextDodgeTime at 10.5.
        NextDodgeTime = Single.MaxValue;

        foreach (var kvp in DodgeTracking)
        {
            if (kvp.Value.HasCollided || kvp.Value.HasClaimed)
            {
                continue;
            }

            if (Time.time >= kvp.Value.Time)
            {
                // Award
                Player.Stats.Add(kvp.Value.DodgedStat, 1L);
                kvp.Value.HasClaimed = true;
                // Listeners run while the dictionary is being enumerated, so they must not
                // schedule a new dodge here; adding a key during the foreach throws
                // InvalidOperationException.
                OnPlayerDodged.Fire(kvp.Key, kvp.Value);
                PendingDodges--;
            }
            else if (kvp.Value.Time < NextDodgeTime)
            {
                NextDodgeTime = kvp.Value.Time;
            }
        }
    }


    /// <summary>
    /// Also used by ContinueRace, so each continue builds a new player vehicle from the garage's
    /// current vehicle and adds it to Vehicles.
    /// </summary>
    internal void SpawnPlayer()
    {
        IVehicleController controller = new PlayerVehicleController(InputController);

        var vehicle = CreateVehicleModel(true, false, Player.Garage.CurrentVehicle, controller);

        int health;
        health = vehicle.Template.health;

        if (vehicle.Template.levelSystem != null)
        {
            int level = vehicle.GetUpgradeLevel(vehicle.Template.levelSystem.armorUpgrade);

            // An upgrade level outside the armour table adds nothing. Example: template health
            // 100, armour levels 0, 20, 40 and upgrade level 1 give 120.
            int levelValue = (level >= 0 && level < vehicle.Template.levelSystem.armorLevels.Length ? vehicle.Template.levelSystem.armorLevels[level] : 0);

            health+= levelValue;
        }

        vehicle.Health.CurrentHealth = health;
        vehicle.Health.MaxHealth = health;
        vehicle.Runner.Distance = 0;
        vehicle.Runner.Position = 0;
        vehicle.Team = Teams.Friendly;

        // Firing runs PlayerSpawned, which sets PlayerVehicle and removes the in-transformation
        // mission tag.
        OnPlayerSpawned.Fire(vehicle);

        // Spawn permanent buff if applicable
        var roomEntry = GameConfigHandler.Instance.GetLeagueRoomEntry(Player);

        // The permanent score buff uses the league room entry's multiplier, or 1 when the player
        // has no entry. It is added after OnPlayerSpawned, so spawn listeners see the vehicle
        // without it.
        var permanentBuff = new BuffTemplate
        {
            lifeTimeType = BuffLifetimeType.Permanent,
            scoreModifier = roomEntry != null ? roomEntry.multiplier : 1f
        };

        vehicle.Buffs.AddBuff(permanentBuff);
    }

    /// <summary>
    /// Looks up the upgrade level on App.Instance.Profile and returns the matching progression
    /// entry. It returns null when the table is empty, the level is past its end or the entry is
    /// null.
    /// </summary>
    private PickupProgressionItem GetPickupItem(PickupTemplate template)
    {
        int level = App.Instance.Profile.GetUpgradeLevel(template.upgradeRef);

        // If within bounds of the array
        if (template.pickupLevels.Length > 0 && level < template.pickupLevels.Length)
        {
            var entry = template.pickupLevels[level];

            if (entry != null)
            {
                return entry;
            }
        }

        return null;
    }

    /// <summary>
    /// Only premium currency pickups are limited. Example: a cap of 10, with 3 in play, 5 already
    /// earned this race and a pickup worth 4, totals 12 and is refused; a total equal to the cap is
    /// allowed.
    /// </summary>
    public bool CheckPickupRestriction(PickupTemplate selectedItem)
    {
        var definition = GetPickupItem(selectedItem);

        if (definition != null && definition.resource != null && definition.resource.type == ResourceType.PremiumCurrency)
        {
            var maxPremiumPerRace = GameConfigHandler.Instance.GlobalConfig.MaxPremiumPerRace;

            long theoreticalTotalPremiumForRace = PremiumCurrencyInPlay + definition.resource.amount + Player.Stats.Get(StatType.PremiumCurrencyEarned, StatScopeType.Race);

            if (theoreticalTotalPremiumForRace > maxPremiumPerRace)
            {
                return false;
            }
        }

        return true;        

        
    }

    /// <summary>
    /// A null restriction passes. Every set condition must hold, and the first one that fails
    /// returns false.
    /// </summary>
    public bool CheckSpawnRestrictionLoadTime(SpawnRestriction restriction)
    {
        if (restriction != null)
        {

            // if ActiveMissions are set then check to make sure at least one is complete
            if (restriction.activeMissions != null && restriction.activeMissions.Length > 0)
            {
                var boolResult = false;

                // The mission list passes when at least one listed mission is among the player's
                // active missions and not yet complete. The break leaves only the inner loop,
                // which does not change the result.
                for (int i = 0; i < restriction.activeMissions.Length; i++)
                {
                    var mission = restriction.activeMissions[i];

                    if (mission != null)
                    {
                        foreach (var missionEntry in Player.Missions.AllActiveMissions())
                        {
                            if (!missionEntry.Entry.Complete && missionEntry.Template.id == mission.id)
                            {
                                boolResult = true;

                                break;
                            }
                        }
                    }
                }

                if (!boolResult)
                {
                    return false;
                }
            }

            var activeEventMission = Player.Missions.GetActiveEventMission();

            // anyEventMission requires an active event mission that is still incomplete.
            if (restriction.anyEventMission && (activeEventMission == null || activeEventMission.Entry.Complete))
            {
                return false;
            }

            if (restriction.activeEvent != null && Player != null && Player.Events != null && (Player.Events.ActiveEvent == null || Player.Events.ActiveEvent.ActiveEvent != restriction.activeEvent.id))
            {
                return false;
            }

            // This rejects players above the given level, so playerLevel works as an upper bound.
            // Example: a restriction of 5 refuses a level 7 player and admits a level 3 one.
            if (restriction.playerLevel > 0 && restriction.playerLevel < Player.Resources.Level)
            {
                return false;
            }

            if (restriction.playerVehicleLevel > 0)
            {
                // Reads PlayerVehicle, so this condition needs the player spawned first. A window
                // of half a level either side means that, with whole-number levels, only an exact
                // match passes: template level 3 accepts 3 and rejects 4.
                var VehicleLevelRange = (float)PlayerVehicle.Template.level;

                var beginPlayerVehicleLevelRange = VehicleLevelRange - 0.5f;
                var endPlayerVehicleLevelRange = VehicleLevelRange + 0.5f;

                if (restriction.playerVehicleLevel < beginPlayerVehicleLevelRange || restriction.playerVehicleLevel > endPlayerVehicleLevelRange)
                {
                    return false;
                }


            }

            if (restriction.playerUpgradeUnlocked && !Player.IsUpgradeUnlocked(restriction.playerUpgradeType))
            {
                return false;
            }

            // Requires at least the given upgrade level on the profile; the vehicle upgrade checks
            // below do the same against the current player vehicle's definition.
            if (restriction.playerUpgradeLevel > 0 && restriction.playerUpgradeType != UpgradeType.None)
            {
                var upgradeLevelFromPlayer = Player.GetUpgradeLevel(restriction.playerUpgradeType);

                if (upgradeLevelFromPlayer < restriction.playerUpgradeLevel)
                {
                    return false;
                }
            }

            if (restriction.playerVehicleUpgradeUnlocked && !Player.Garage.IsUpgradeUnlocked(PlayerVehicle.Definition, restriction.playerVehicleUpgradeType))
            {
                return false;
            }

            if (restriction.playerVehicleUpgradeLevel > 0 && restriction.playerVehicleUpgradeType != UpgradeType.None)
            {
                var playerVehicleUpgradeLevel = Player.Garage.GetUpgradeLevel(PlayerVehicle.Definition, restriction.playerVehicleUpgradeType);

                if (playerVehicleUpgradeLevel < restriction.playerVehicleUpgradeLevel)
                {
                    return false;
                }
            }

            // Drone and transformation unlocks, and the generic stat below, are compared against
            // global-scope stats as minimums.
            if (restriction.dronesUnlocked > 0)
            {
                var drones = Player.Stats.Get(StatType.DronesUnlocked, StatScopeType.Global);

                if (drones < restriction.dronesUnlocked)
                {
                    return false;
                }
            }

            if (restriction.transformationsUnlocked > 0)
            {
                var transformations = Player.Stats.Get(StatType.TransformationsUnlocked, StatScopeType.Global);

                if (transformations < restriction.transformationsUnlocked)
                {
                    return false;
                }
            }

            if (restriction.statType != StatType.None && restriction.statAmount > 0)
            {
                var playerValue = Player.Stats.Get(restriction.statType, StatScopeType.Global);

                if (playerValue < restriction.statAmount)
                {
                    return false;
                }
            }

            // Compared with the buffs captured when the session was created, not with buffs active
            // now.
            if (restriction.activePlayerBuff != null && !ArrayUtils.Contains<PlayerBuffTemplate>(raceBeginActiveBuffs, restriction.activePlayerBuff))
            {
                return false;
            }

            if (restriction.activePlayerBuffTag != null && !ArrayUtils.Contains<Tag>(raceBeginActiveBuffTags, restriction.activePlayerBuffTag))
            {
                return false;
            }
        }



        return true;
    }

    /// <summary>
    /// Caps how many live vehicles may share a template. The counter drops with each match and
    /// returns false when it reaches zero. Example: a cap of 2 passes with one matching vehicle and
    /// fails on the second. The player vehicle counts if its template matches.
    /// </summary>
    public bool CheckSpawnRestrictionRuntime(SpawnRestriction restriction)
    {
        if (restriction != null && restriction.maxActiveVehicleTemplate != null)
        {
            long maxActiveVehicles = restriction.maxActiveVehicle;

            for (int i = 0; i < Vehicles.Count; i++)
            {
                VehicleModel model = Vehicles[i];

                if (model.Template.id == restriction.maxActiveVehicleTemplate_id)
                {
                    if (--maxActiveVehicles <= 0)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    public Resource GetCurrentContinueCost()
    {
        var csts = GameConfigHandler.Instance.BalanceConstants.ContinueCosts;
        // The index is clamped to the last entry, so costs stop rising. Example: with three costs
        // and ContinueCount at 5, the third cost is charged. An empty table throws.
        return csts[Mathf.Min(ContinueCount, csts.Length - 1)];
    }

    public enum ContinueRaceResult {
        Success,
        Error_InvalidCost,
        Error_CantAfford
    }

    /// <summary>
    /// Cost and affordability are checked before anything changes. Only OpTypes.None spends and
    /// respawns; any other value returns Success after those checks without changing the session.
    /// </summary>
    public ContinueRaceResult ContinueRace(OpTypes opTypes = OpTypes.None)
    {
        var cost = GetCurrentContinueCost();

        if (cost == null)
        {
            return ContinueRaceResult.Error_InvalidCost;
        }

        if (!Player.Resources.CanAfford(cost))
        {
            return ContinueRaceResult.Error_CantAfford;
        }

        if (opTypes == OpTypes.None)
        {
            Player.Resources.Spend(cost);
            ContinueCount++;

            PremiumSpent += cost.amount;

            // Spawning happens after the spend and the count increment, so the next call to
            // GetCurrentContinueCost already returns the next cost.
            SpawnPlayer();

            var continueBuff = GameConfigHandler.Instance.Data.GlobalConfig.ContinueBuff;

            if (continueBuff != null)
            {
                ActiveVehicle.Buffs.AddBuff(continueBuff);
            }

            // Clears non-boss enemies, enemy projectiles and obstacles around the new vehicle
            // before play resumes.
            ScreenWipe(ActiveVehicle, true);

            EnemyDifficultyScaling *= 0.8f;

            // Set last, so state listeners see the new vehicle, the continue buff and the wipe
            // already in place.
            State = GameState.Playing;
        }
        
        return ContinueRaceResult.Success;
    }

    public enum GameState {
        Invalid,
        Starting,
        Playing,
        StageComplete,
        Continue,
        Missions,
        Finished,
        Intersitial,
    }

    /// <summary>
    /// Hits everything not on the given team except the boss. A vehicle or obstacle is removed only
    /// if Kill leaves it dead; projectiles are removed whatever their state. The Destroy methods
    /// remove the item from its list, so the index steps back to visit the element that shifted
    /// into its place. Example: destroying index 2 of 5 moves the old index 3 to 2, and i--
    /// followed by i++ checks it next.
    /// </summary>
    public void ScreenWipe(VehicleModel model, bool piercing)
    {
        for (int i = 0; i < Vehicles.Count; i++)
        {
            VehicleModel vehicle = Vehicles[i];

            if (vehicle.Team == model.Team)
            {
                continue;
            }

            // Can't wipe bosses
            if (vehicle == BossVehicle)
            {
                continue;
            }

            vehicle.Health.Kill(null, piercing);

            if (!vehicle.Health.IsAlive)
            {
                DestroyVehicleModel(Vehicles[i--]);
            }
        }

        for (int i = 0; i < Projectiles.Count; i++)
        {
            if (Projectiles[i].Team != model.Team)
            {
                DestroyProjectileModel(Projectiles[i--]);
            }
        }

        for (int i = 0; i < Obstacles.Count; i++)
        {
            ObstacleModel obstacle = Obstacles[i];

            if (obstacle.Team == model.Team)
            {
                continue;
            }

            obstacle.Health.Kill(null, piercing);

            if (!obstacle.Health.IsAlive)
            {
                DestroyObstacleModel(Obstacles[i--]);
            }
        }
    }

    /// <summary>
    /// Also fired by DestroyVehicleModel when a transformation ends, which makes the original
    /// vehicle current again and clears the transformation tag.
    /// </summary>
    public void PlayerSpawned(VehicleModel model)
    {
        PlayerVehicle = model;

        Player.Stats.RemoveTag(MissionTagType.InTransformation);
    }

    /// <summary>
    /// Opens the Transformation stat scope, which TransformationDestroyed later reads for cash
    /// earned during the transformation. The wipe uses ActiveVehicle, which is now the
    /// transformation.
    /// </summary>
    public void TransformationSpawned(VehicleModel model)
    {
        TransformationVehicle = model;

        Player.Stats.Add(StatType.Transformations, 1);
        Player.Stats.AddScope(StatScopeType.Transformation);
        Player.Stats.AddTag(MissionTagType.InTransformation);

        ScreenWipe(ActiveVehicle, true);

        DestroyProjectiles();
        // Passing false keeps pickups whose first level grants a positive resource amount.
        DestroyPickups(false);
    }

    public void TransformationDestroyed(VehicleModel model)
    {
        // Extra cash is the floor of (CashModifier - 1) times the soft currency earned during the
        // transformation; modifiers of 1 or less add nothing. Example: a modifier of 1.5 and 41
        // earned gives floor(20.5) = 20. ActiveVehicle is still the transformation here.
        float cashModifier = Mathf.Max(0, ActiveVehicle.Buffs.CashModifier - 1);

        int extraCash = Mathf.FloorToInt(cashModifier*Player.Stats.Get(StatType.SoftCurrency1Earned, StatScopeType.Transformation));

        if (extraCash > 0)
        {
            SessionResources.Add(ResourceType.SoftCurrency1, extraCash);
            Debug.LogFormat("Added {0} extra cash!",extraCash);
        }

        ScreenWipe(ActiveVehicle, true);

        DestroyProjectiles();
        DestroyPickups(false);

        OnScreenFlash.Fire();

        // Cleared only after the cash bonus and wipe, which both need the transformation as
        // ActiveVehicle.
        TransformationVehicle = null;
    }
    
    public void BossSpawned(VehicleModel model)
    {
        BossVehicle = model;
    }

    /// <summary>
    /// Every boss raises BossesKilled. Only a league promotion boss marks the profile, updates
    /// score stats, requests promotion to the next league tier and starts the stage end flow.
    /// </summary>
    public void BossDefeated(VehicleModel model)
    {
        BossVehicle = null;

        if(IsLeaguePromotionBoss)
        {
            Player.LeagueBossKilled = true;
            LeagueBossKilled = true;
            LeagueBossKilledThisSession = true;
            LeaguePromotionBossDefeated = true;
            

            Player.Stats.Add(StatType.LeagueBossesKilled, 1);

            Player.UpdateScoreStats(TotalScore);

            Player.MarkDirty();

            //Promote to next league tier
            App.Instance.Network.RequestLeaguePromotion(Player.LeagueTier+1);

          

            StartStageEndFlow();
        }

        Player.Stats.Add(StatType.BossesKilled, 1);
    }

    /// <summary>
    /// The buff is applied before the state change, so StageComplete listeners find the active
    /// vehicle already invulnerable.
    /// </summary>
    private void StartStageEndFlow()
    {
        ActiveVehicle.Buffs.AddBuff(GameConfigHandler.Instance.GlobalConfig.EndLevelInvulnerableBuff);
        
        State = GameState.StageComplete;
        
    }

    /// <summary>
    /// Sets only Definition and Controller; each caller runs the model's own Init afterwards.
    /// </summary>
    public M CreateModel<M, T, C>(T template, C controller)
        where M : BaseModel<T, C>, new()
        where T : ProtoItem
        where C : IController
    {
        
        var model = new M();
        model.Definition = template;
        model.Controller = controller;

        return model;
    }

    /// <summary>
    /// Order matters: the vehicle is initialised before its controller, its mission tag is added,
    /// and only then is it listed and announced. The controller must not be null.
    /// </summary>
    public VehicleModel CreateVehicleModel(bool isPlayer, bool isTransformation, VehicleProfileTO profile, IVehicleController controller)
    {
        var vehicle = CreateModel<VehicleModel, VehicleProfileTO, IVehicleController>(profile, controller);

        if (vehicle == null)
        {
            return null;
        }

        vehicle.Init(this, isPlayer, isTransformation);
        controller.Init(this, vehicle);

        // Once vehicle inited add any mission tags
        Player.Stats.AddTag(vehicle.Template.missionTag);

        Vehicles.Add(vehicle);

        OnVehicleCreated.Fire(vehicle);

        return vehicle;
    }

    public void DestroyVehicleModel(VehicleModel model)
    {
        // For a transformation, OnTransformationDestroyed runs first (bonus cash, wipe, clearing
        // the reference), then the original vehicle is announced again. The Transformation scope
        // is removed last so the cash calculation can still read it.
        if (model == TransformationVehicle)
        {
            OnTransformationDestroyed.Fire(model);
            OnPlayerSpawned.Fire(PlayerVehicle);

            Player.Stats.RemoveScope(StatScopeType.Transformation);
        }

        Player.Stats.RemoveTag(model.Template.missionTag);

        Vehicles.Remove(model);

        // Drones attached to the vehicle are destroyed with it; empty slots are skipped.
        for (int i = 0; i < model.Drones.Length; i++)
        {
            if (model.Drones[i] != null)
            {
                DestroyDroneModel(model.Drones[i]);
            }
        }

        // The vehicle's own command fires before the session-wide one, and CleanUp comes last so
        // every listener sees an intact model.
        model.OnDestroyed.Fire(model);

        OnVehicleDestroyed.Fire(model);

        model.CleanUp();
    }

    /// <summary>
    /// The index moves forward only when a pickup is kept, because DestroyPickupModel removes the
    /// current item and the next one slides into the same index. Null entries are dropped in place.
    /// </summary>
    private void DestroyPickups(bool includeCurrencyPickups = true)
    {
        int i = 0;
        while (Pickups.Count - i > 0)
        {
            if (Pickups[i] == null)
            {
                Pickups.RemoveAt(i);
                continue;
            }

            if (!includeCurrencyPickups &&
                Pickups[i].Definition.pickupLevels[0].resource != null &&
                Pickups[i].Definition.pickupLevels[0].resource.amount > 0)
            {
                i++;
                continue;
            }
            DestroyPickupModel(Pickups[i]);
        }
    }

    private void DestroyProjectiles()
    {
        // Always takes index 0, since each DestroyProjectileModel call removes that item; null
        // entries are removed directly.
        while (Projectiles.Count > 0)
        {
            if (Projectiles[0] == null)
            {
                Projectiles.RemoveAt(0);
                continue;
            }            
            DestroyProjectileModel(Projectiles[0]);
        }
    }

    public DroneModel CreateDroneModel(DroneProfileTO profile, BaseDroneController controller, VehicleModel parent, int slot)
    {
        var drone = CreateModel<DroneModel, DroneProfileTO, BaseDroneController>(profile, controller);
        // The drone is initialised with its parent vehicle and slot before its controller.
        drone.Init(this, parent, slot);

        controller.Init(this, drone);


        Drones.Add(drone);

        OnDroneCreated.Fire(drone);

        // This is setup to workaround missions that are setup to track the distinct amount of drones a player uses despite the fact we tell this stat to increment by 1 each time a drone is used.
        // This logic will need to change in case we ever have drones which can be placed more than once on the same vehicle
        Player.Stats.Add(StatType.DroneUses, 1L);

        return drone;
    }

    /// <summary>
    /// The drone's own command fires before the session-wide one, and CleanUp comes last.
    /// </summary>
    public void DestroyDroneModel(DroneModel model)
    {
        Drones.Remove(model);

        model.OnDestroyed.Fire();
        OnDroneDestroyed.Fire(model);

        model.CleanUp();
    }

    /// <summary>
    /// Unlike vehicles and obstacles, the pickup is initialised without the session. Firing
    /// OnPickupCreated runs PickupCreated, which adds any premium value to the amount in play.
    /// </summary>
    public PickupModel CreatePickupModel(PickupTemplate template, IPickupController controller)
    {
        var pickup = new PickupModel();
        pickup.Definition = template;
        pickup.Controller = controller;

        pickup.Init();
        controller.Init(this, pickup);

        Pickups.Add(pickup);

        OnPickupCreated.Fire(pickup);

        return pickup;
    }

    public void DestroyPickupModel(PickupModel model)
    {
        Pickups.Remove(model);

        OnPickupDestroyed.Fire(model);

        model.CleanUp();
    }

    /// <summary>
    /// Follows the same order as vehicles: model Init, controller Init, add to list, then announce.
    /// </summary>
    public ObstacleModel CreateObstacleModel(ObstacleTemplate template, IObstacleController controller)
    {
        var model = new ObstacleModel();
        model.Definition = template;
        model.Controller = controller;

        model.Init(this);
        controller.Init(this, model);

        Obstacles.Add(model);

        OnObstacleCreated.Fire(model);

        return model;
    }

    public void DestroyObstacleModel(ObstacleModel model)
    {
        Obstacles.Remove(model);

        OnObstacleDestroyed.Fire(model);

        model.CleanUp();
    }

    /// <summary>
    /// The angle is atan2(-x, y) in degrees, so direction (0, 1) gives 0, (1, 0) gives -90 and (-1,
    /// 0) gives 90. The created command fires before the projectile is added to Projectiles, so
    /// listeners do not find it in the list yet.
    /// </summary>
    public void CreateProjectileModel(WeaponSystem source, WeaponTemplate weapon, Buffable buffs, float position, float distance, Vector2 direction, float randomNumber, TargetType targetType)
    {
        var projectile = CreateModel<ProjectileModel, ProjectileTemplate, IProjectileController>(weapon.projectile, new ProjectileController(InputController));

        projectile.Init(source, weapon, buffs, randomNumber, targetType);
        projectile.Runner.Position = position;
        projectile.Runner.Distance = distance;
        projectile.Direction = direction;
        projectile.Angle = Mathf.Rad2Deg * (Mathf.Atan2(-direction.x, direction.y));
        projectile.Controller.Init(this, projectile);

        OnProjectileCreated.Fire(projectile);

        Projectiles.Add(projectile);
    }

    public void DestroyProjectileModel(ProjectileModel model)
    {
        Projectiles.Remove(model);

        OnProjectileDestroyed.Fire(model);

        model.CleanUp();
    }

    public float GetScaledHealth(float health, HealthType healthType)
    {
        // Scaling multiplies by the active vehicle's Power and EnemyPowerMultiplier, e.g. 100 × 2
        // × 1.5 = 300. DPSMultiplier multiplies by the active vehicle's DPS, and any other type
        // returns the value unchanged.
        switch (healthType)
        {
            case HealthType.Scaling:
                health *= ActiveVehicle.Power * EnemyPowerMultiplier;
                break;
            case HealthType.DPSMultiplier:
                health *= ActiveVehicle.DPS;
                break;
        }

        return health;
    }

    
    /// <summary>
    /// Passed to the collision commands with the two colliding parties in the order the matching
    /// method received them.
    /// </summary>
    public struct CollisionEvent
    {
        public ICollidable First;
        public ICollidable Second;
        public Vector3 Point; // World position of the collision

        public CollisionEvent(ICollidable first, ICollidable second, Vector3 point)
        {
            First = first;
            Second = second;
            Point = point;
        }
    }

    /// <summary>
    /// Both sides handle the hit before the session command fires.
    /// </summary>
    public void CollisionBulletHitsVehicle(ProjectileModel bullet, VehicleModel vehicle, Vector3 point)
    {
        bullet.OnCollision(vehicle);
        vehicle.OnCollision(bullet);

        OnBulletHitsVehicle.Fire(new CollisionEvent(bullet, vehicle, point));
    }

    public void CollisionVehicleHitsVehicle(VehicleModel firstVehicle, VehicleModel secondVehicle, Vector3 point)
    {
        firstVehicle.OnCollision(secondVehicle);
        // The player always collides first and is treated as the "active" so only fire this off
        // The AI is always the "passive" part of a collision so it fires their collision event

        OnVehicleHitsVehicle.Fire(new CollisionEvent(firstVehicle, secondVehicle, point));
    }

    public void CollisionObstacleHitsVehicle(ObstacleModel obstacle, VehicleModel vehicle, Vector3 point)
    {
        obstacle.OnCollision(vehicle);
        vehicle.OnCollision(obstacle);

        OnObstacleHitsVehicle.Fire(new CollisionEvent(obstacle, vehicle, point));
    }

    public void CollisionPickupHitsVehicle(PickupModel pickup, VehicleModel vehicle, Vector3 point)
    {
        pickup.OnCollision(vehicle);
        vehicle.OnCollision(pickup);

        OnPickupHitsVehicle.Fire(new CollisionEvent(pickup, vehicle, point));
    }

    /// <summary>
    /// Two passes: the first sums the weights, the second walks a running total until it passes a
    /// random roll in [0, total]. Example: weights 1 and 3 give a total of 4, and a roll of 2.5
    /// skips the first item at 1 and picks the second at 4. The items are enumerated twice and must
    /// come back in the same order. A total of zero returns null.
    /// </summary>
    public static T SelectWeighted<T>(IEnumerable<T> items, Func<T, float> getWeighting)
        where T : class
    {
        T selected = null;

        float totalWeight = 0;

        foreach (var item in items)
        {
            totalWeight += getWeighting(item);
        }

        var rand = UnityEngine.Random.Range(0f, totalWeight);

        totalWeight = 0;

        foreach (var item in items)
        {
            totalWeight += getWeighting(item);

            if (rand < totalWeight)
            {
                selected = item;

                break;
            }
        }

        return selected;
    }

    // This version has predicate which if it returns false will skip the item in total
    public static T SelectWeighted<T>(int length, Func<int, float> getWeighting, Func<int, T> getItem, Predicate<T> pred = null)
        where T : class
    {
        T selected = null;

        float totalWeight = 0;

        for (int i = 0; i < length; ++i)
        {
            if (pred != null && !pred(getItem(i)))
            {
                continue;
            }

            totalWeight += getWeighting(i);
        }

        var rand = UnityEngine.Random.Range(0f, totalWeight);

        totalWeight = 0;

        for (int i = 0; i < length; ++i)
        {
            if (pred != null && !pred(getItem(i)))
            {
                continue;
            }

            totalWeight += getWeighting(i);

            if (rand < totalWeight)
            {
                selected = getItem(i);

                break;
            }
        }

        return selected;
    }

    /// <summary>
    /// A lazy iterator, so SessionResources is read only when the result is enumerated. End-of-race
    /// buff rewards are replaced by one currency reward per bonus resource, each id being the buff
    /// id plus the current server time ticks. All other rewards pass through unchanged.
    /// </summary>
    public IEnumerable<Reward> EnumerateAndExpandRewards(IEnumerable<Reward> rewardsIn)
    {
        foreach (var reward in rewardsIn)
        {
            var buffReward = reward as PlayerBuffReward;

            if (buffReward != null && buffReward.PlayerBuff.IsEndOfRaceBuff())
            {
                foreach (var bonusResource in SessionResources.ComputeBonusResources(buffReward.PlayerBuff))
                {
                    var bonusResourceReward = new CurrencyReward
                    {
                        Id = buffReward.Id + "-" + ServerTime.Instance.GetCurrentTime().Ticks,
                        Currency = bonusResource
                    };

                    yield return bonusResourceReward;
                }

                continue;
            }

            yield return reward;
        }
    }
    
    public void TrackSpawnedObstacleSequence(ObstacleSequenceTemplate template)
    {
        this.LastObstacleSpawned = template.id;
        // Records DriveTime, not Time.time, so later comparisons must use the same clock.
        this.LastObstacleSpawnTime = DriveTime;
    }
    /// <summary>
    /// The only per-frame work is settling pending dodge awards, and deltaTime is not used.
    /// </summary>
    public void Tick(float deltaTime)
    {
        //Player dodge tick
        CheckDodgeProgress();  
    }
}
