/*
 * Drives real races through the engine loop. StartRace boots the app, creates a GameRunner, steps
 * frames until its session reaches Starting, then starts RunGame. Tap stands in for the player's
 * first tap by setting the state to Playing. AutoPlay optionally swaps the player's vehicle for
 * one steered by the auto-play controller. Tests observe the race through the session's events,
 * its collections and the views under the ViewManager. Every wait is bounded by a step count and
 * followed by an assertion, so a race that stalls fails instead of hanging.
 */
using System.Collections.Generic;
using System.Linq;
using com.torvinex.pangolin.config;
using StandIn;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests
{
    // A race as the game starts it: App boots (baked config, a new profile), a GameRunner makes the session from the
    // profile (CreateGame) and runs it (RunGame) while the engine steps its frames.
    public class RaceTest : EngineTest
    {
        /// <summary>
        /// Set by StartRace; Session reads through it, so both are valid only after StartRace.
        /// </summary>
        private GameRunner Runner;

        private GameSessionModel Session
        {
            get { return Runner.GameSession; }
        }

        // Boots the game as the host does, to the main menu, from which races start.
        private static void BootApp()
        {
            AppBoot.BootToMainMenu();
        }

        // What App.StartNewGameTask does once the screen is covered: a GameRunner creates the session, then runs it.
        private void StartRace()
        {
            BootApp();
            var app = App.Instance;
            // GameRunner has to be a component on a live GameObject so that its coroutines are
            // stepped by the engine loop.
            Runner = new GameObject("GameRunner", typeof(GameRunner)).GetComponent<GameRunner>();
            Runner.StartCoroutine(Runner.CreateGame(app.Profile, app.CoroutineRunner, app.Profile.Buffs.GetActiveBuffs()));
            // Session stays null until CreateGame assigns it, so it is tested before its State.
            // After 60 steps the wait ends and the assertion below fails if the session is still
            // not Starting.
            for (int i = 0; i < 60 && (Session == null || Session.State != GameSessionModel.GameState.Starting); i++)
            {
                EngineLoop.Step();
            }
            Assert.Equal(GameSessionModel.GameState.Starting, Session.State);
            // RunGame is started only once the session is Starting, as the assertion above
            // ensures.
            Runner.StartCoroutine(Runner.RunGame());
        }

        // The race starts on the player's first tap on the starting HUD; nothing taps here, so the test does.
        private void Tap()
        {
            // Without this the race stays on the starting state; the traffic test relies on the
            // player staying idle after it.
            Session.State = GameSessionModel.GameState.Playing;
        }

        // The game has no switch for auto-play: the player's vehicle is made again as SpawnPlayer makes it, driven by
        // the auto-play controller from the auto-play input, which the test ticks each frame as a device would.
        private void AutoPlay()
        {
            var input = new AutoPlayInputController();
            input.Init(Session);
            Session.InputController = input;
            // The ticker's Update runs each frame, so the input is ticked by the frame's delta, as
            // a device would tick it.
            new GameObject("AutoPlay", typeof(InputTicker)).GetComponent<InputTicker>().Input = input;

            var player = Session.PlayerVehicle;
            // The original vehicle is destroyed before its replacement is made, so the session
            // holds one player vehicle, not two.
            Session.DestroyVehicleModel(player);
            var vehicle = Session.CreateVehicleModel(true, false, player.Definition, new AutoPlayVehicleController(input));
            // Both current and max health are set to the old vehicle's maximum, so the replacement
            // starts at full health.
            vehicle.Health.MaxHealth = vehicle.Health.CurrentHealth = player.Health.MaxHealth;
            vehicle.Team = Teams.Friendly;
            // Firing OnPlayerSpawned lets listeners of the session bind to the new vehicle, as
            // they would on a normal spawn.
            Session.OnPlayerSpawned.Fire(vehicle);
        }

        private class InputTicker : MonoBehaviour
        {
            public ITickable Input;

            protected void Update()
            {
                // Time.deltaTime is the engine's frame time, so the input advances in step with
                // the race.
                Input.Tick(Time.deltaTime);
            }
        }

        private static void RunUntil(System.Func<bool> condition)
        {
            // At most 1800 steps (60 × 30). The condition is checked again after the loop so that
            // a timeout fails the test.
            for (int i = 0; i < 60 * 30 && !condition(); i++)
            {
                EngineLoop.Step();
            }
            Assert.True(condition());
        }

        // Puts the vehicle where the player's vehicle is: their views meet on the next frame.
        private void DriveInto(VehicleModel vehicle)
        {
            vehicle.Runner.Position = Session.PlayerVehicle.Runner.Position;
            vehicle.Runner.Distance = Session.PlayerVehicle.Runner.Distance;
            // One step lets the collision be detected, because the views only meet on the next
            // frame.
            EngineLoop.Step();
        }

        // The views in the race, as the view manager keeps them.
        private static T[] Views<T>() where T : Component
        {
            // Without the includeInactive argument, views on inactive objects are left out, so
            // pooled or hidden views do not count.
            return Object.FindObjectOfType<ViewManager>().GetComponentsInChildren<T>();
        }

        [Fact]
        public void AnAutoPlayedRaceBuildsTheRoadSpawnsTrafficShootsAndScores()
        {
            StartRace();
            // The first chunk is kept so the test can check later that the road moved on and
            // dropped it.
            var firstChunk = Session.RoadChunks[0];
            var chunks = new List<RoadChunkModel>();
            var enemies = new List<VehicleModel>();
            var shots = new List<BulletView>();
            Session.OnRoadChunkCreated.AddListener(chunks.Add);
            Session.OnVehicleCreated.AddListener(v => { if (!v.IsPlayer) enemies.Add(v); });
            // Only friendly projectiles whose bullet view already exists under the ViewManager are
            // recorded, so shots shows that the player's fire became visible.
            Session.OnProjectileCreated.AddListener(p => shots.AddRange(Views<BulletView>().Where(v => v.Model == p && p.Team == Teams.Friendly)));

            AutoPlay();
            Tap();
            EngineLoop.RunSeconds(3f);
            float distance = Session.DistanceTravelled;
            long score = Session.TotalScore;
            // Distance and score are read after 3 seconds and again after 2 more, so each must
            // keep growing, not just be set once.
            EngineLoop.RunSeconds(2f);

            // EngineLoop collects exceptions thrown during steps; an empty list means no frame
            // failed while the race ran.
            Assert.Empty(EngineLoop.Exceptions);
            Assert.Equal(GameSessionModel.GameState.Playing, Session.State);
            Assert.NotEmpty(chunks);
            Assert.DoesNotContain(firstChunk, Session.RoadChunks);
            Assert.NotEmpty(Views<RoadChunkView>());
            Assert.NotEmpty(enemies);
            Assert.Contains(Views<VehicleView>(), v => v.Model != null && v.Model.Team == Teams.Enemy);
            Assert.True(distance > 0f);
            Assert.True(Session.DistanceTravelled > distance);
            Assert.True(score > 0);
            Assert.True(Session.TotalScore > score);
            Assert.NotEmpty(shots);
        }
    
        [Fact]
        public void TrafficHittingTheIdlePlayerDestroysItsVehicleAndEndsTheRun()
        {
            StartRace();
            var player = Session.PlayerVehicle;
            var hits = new List<GameSessionModel.CollisionEvent>();
            var healths = new List<float>();
            string killedBy = null;
            Session.OnVehicleHitsVehicle.AddListener(hits.Add);
            player.Health.OnHealthChanged.AddListener((health, change) => healths.Add(health));
            player.Health.OnDeath.AddListener(source => killedBy = source);

            Tap();
            // The player is never steered here, so traffic eventually hits it. The loop stops at
            // death or after 1800 steps, and the following 2 seconds give the session time to
            // remove the vehicle and change state.
            for (int i = 0; i < 60 * 30 && player.Health.IsAlive; i++)
            {
                EngineLoop.Step();
            }
            EngineLoop.RunSeconds(2f);

            Assert.Empty(EngineLoop.Exceptions);
            Assert.False(player.Health.IsAlive);
            // Collision events list the player first when it is the vehicle being hit by an enemy.
            Assert.Contains(hits, h => h.First == player && ((VehicleModel)h.Second).Team == Teams.Enemy);
            Assert.True(healths.Count > 1);
            Assert.Equal(0f, healths.Last());
            // The death source is compared by prefix, so a collision source with a suffix still
            // counts.
            Assert.StartsWith(DamageSources.Collision, killedBy);
            Assert.DoesNotContain(player, Session.Vehicles);
            // Either state is accepted, since the run can end straight away or offer a continue
            // first.
            Assert.Contains(Session.State, new[] { GameSessionModel.GameState.Continue, GameSessionModel.GameState.Finished });
        }
    
        [Fact]
        public void ACashPickupThePlayerDrivesIntoGoesIntoTheRacesCash()
        {
            StartRace();
            Tap();
            var player = Session.PlayerVehicle;
            RunUntil(() => player.IsActive);
            var cash = GameConfigHandler.Instance.Data.GetPickupDatabaseById("pickup_cash");
            // The amount comes from the pickup level that matches the profile's upgrade level for
            // this pickup, so the check follows the player's upgrades.
            var amount = cash.pickupLevels[App.Instance.Profile.GetUpgradeLevel(cash.upgradeRef)].resource.amount;
            int before = Session.SessionResources.Get(ResourceType.SoftCurrency1);

            // Spawning the pickup at the player's vehicle means the next step collects it.
            Session.PickupSpawnStrategy.SpawnPickup.Fire(cash, player);
            // The new pickup is taken as the last one in the list.
            var pickup = Session.Pickups.Last();
            EngineLoop.Step();

            Assert.DoesNotContain(pickup, Session.Pickups);
            Assert.DoesNotContain(Views<PickupView>(), v => v.Model == pickup);
            Assert.Equal(before + amount, Session.SessionResources.Get(ResourceType.SoftCurrency1));
        }

        [Fact]
        public void ADestroyedEnemyLeavesTheRoadAndScoresItsPointsTimesTheLeagueMultiplier()
        {
            StartRace();
            Tap();
            RunUntil(() => Session.Vehicles.Any(v => !v.IsPlayer));
            var enemy = Session.Vehicles.First(v => !v.IsPlayer);
            long killScore = Session.ScoreTracking.KillScore;
            long destroyed = App.Instance.Profile.Stats.Get(StatType.VehiclesDestroyed, StatScopeType.Global);

            // The enemy is killed directly rather than shot, so only the scoring and removal paths
            // are tested.
            enemy.Health.Kill(DamageSources.Projectile);
            EngineLoop.Step();

            var multiplier = GameConfigHandler.Instance.GetLeagueRoomEntry(App.Instance.Profile).multiplier;
            Assert.DoesNotContain(enemy, Session.Vehicles);
            Assert.DoesNotContain(Views<VehicleView>(), v => v.Model == enemy);
            // The multiplication is done in double and the long cast truncates it: for example,
            // 100 points at multiplier 1.5 adds 150, and 75 at 1.5 adds 112.
            Assert.Equal(killScore + (long)(enemy.Template.pointsValue * (double)multiplier), Session.ScoreTracking.KillScore);
            Assert.Equal(destroyed + 1, App.Instance.Profile.Stats.Get(StatType.VehiclesDestroyed, StatScopeType.Global));
        }

        [Fact]
        public void AnInvulnerableBuffShieldsThePlayerFromCollisionsUntilItRunsOut()
        {
            StartRace();
            Tap();
            var player = Session.PlayerVehicle;
            // Two enemies are needed so the second collision is with a vehicle that was not
            // already hit.
            RunUntil(() => player.IsActive && Session.Vehicles.Count(v => !v.IsPlayer) >= 2);
            var enemies = Session.Vehicles.Where(v => !v.IsPlayer).ToArray();
            var invulnerable = GameConfigHandler.Instance.Data.GlobalConfig.InvulnerableBuff;

            player.Buffs.AddBuff(invulnerable);
            float health = player.Health.CurrentHealth;
            DriveInto(enemies[0]);
            Assert.Equal(health, player.Health.CurrentHealth);

            // Running for exactly the buff's duration must leave the buff inactive, which the next
            // assertion checks before the unshielded hit.
            EngineLoop.RunSeconds(invulnerable.duration);
            Assert.False(player.Buffs.IsBuffActive(invulnerable));
            health = player.Health.CurrentHealth;
            DriveInto(enemies[1]);
            // Without the shield, health drops by exactly the enemy's collision damage.
            Assert.Equal(health - enemies[1].Template.collisionDamage, player.Health.CurrentHealth);
        }

        [Fact]
        public void AHealingBuffHealsEveryHalfSecondNotEveryFrame()
        {
            StartRace();
            var player = Session.PlayerVehicle;
            player.Health.CurrentHealth = 1;
            // The buff's own properties are set directly, so config values cannot change the
            // expected numbers.
            player.Buffs.AddBuff(new BuffTemplate { id = "heal", lifeTimeType = BuffLifetimeType.TimeBased, duration = 10, heal = 1 });

            for (int frame = 0; frame < 60; frame++)
            {
                // The buffs are ticked with the engine's step length, without stepping the engine.
                player.Buffs.Tick(EngineLoop.StepSeconds);
            }

            // Healing every frame would bring health to 61. The range 3 to 4 accepts two or three
            // heals, allowing one heal landing on the boundary of the last tick.
            Assert.InRange(player.Health.CurrentHealth, 3, 4);
        }

        [Fact]
        public void ARaceLimitedBuffAddsItsEndOfRaceBonusForEachOfItsRacesThenGoes()
        {
            BootApp();
            // PlayerBuffs is built straight from the profile, so no race session is needed.
            var buffs = new PlayerBuffs(App.Instance.Profile);
            var xpRaces = GameConfigHandler.Instance.Data.GetPlayerBuffTemplateById("pbuff_xp_races");
            var won = new ResourcesCollection(null);
            won.Add(ResourceType.Xp, 100);
            buffs.AddBuff(xpRaces);

            // Each pass is one race: the buff must still be active, give its bonus, and survive
            // both prunes until the limit is used up.
            for (int race = 0; race < xpRaces.RaceAmountLimit; race++)
            {
                Assert.Contains(xpRaces, buffs.GetActiveBuffs());
                buffs.RegisterRaceStart();
                // Integer arithmetic: with a bonus percent of 50, 100 × 50 / 100 gives 50 XP.
                Assert.Equal(100 * xpRaces.EndOfRaceXPBonusPercent / 100, buffs.GetBonusResources(won).Get(ResourceType.Xp));
                buffs.PruneRaceRewardsBuffs();
                buffs.PruneRaceAmountLimitedBuffs();
            }

            Assert.DoesNotContain(xpRaces, buffs.GetActiveBuffs());
            buffs.RegisterRaceStart();
            // Once the buff is gone, the same winnings earn no bonus XP.
            Assert.Equal(0, buffs.GetBonusResources(won).Get(ResourceType.Xp));
        }
    }
}
