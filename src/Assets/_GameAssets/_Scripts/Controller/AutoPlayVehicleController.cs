/*
 * Runs a vehicle with no player: it copies lateral motion from an AutoPlayInputController's
 * runner, fires weapon hardpoints and drones each tick, and applies pickups and obstacle hits.
 * Activation follows the world. Init makes vehicles inactive, road-chunk and zone events from
 * WorldBuilderStrategy set the home zone and switch the vehicle on when a chunk of that zone
 * passes, and a spawned transformation switches ordinary vehicles off. Init must run before Tick,
 * and CleanUp removes the three listeners Init added. Each active tick also adds to the session's
 * travelled distance and destroys the vehicle once its health is gone.
 */
using DG.Tweening;
using UnityEngine;
using com.torvinex.pangolin.config;

public class AutoPlayVehicleController : BaseVehicleController
{
    public AutoPlayInputController PlayerInput { get; private set; }

    /// <summary>
    /// SmoothDamp velocity carried between ticks for the fixed-handling axis, which is Position for
    /// horizontal templates and Distance for vertical ones.
    /// </summary>
    private float handlingVelocity;
    /// <summary>
    /// SmoothDamp velocity carried between ticks for easing Runner.Distance toward the input
    /// runner's distance in horizontal handling.
    /// </summary>
    private float handlingDistance;

    /// <summary>
    /// The cast gives null for any other IInputController, and Tick reads PlayerInput.Runner, so
    /// the controller passed in must be an AutoPlayInputController.
    /// </summary>
    public AutoPlayVehicleController(IInputController playerInput)
    {
        PlayerInput = playerInput as AutoPlayInputController;
    }

    public override void Init(GameSessionModel gameSession, VehicleModel vehicle)
    {
        // The base Init stores GameSession and Model, which the listener hookups and Model checks
        // below depend on.
        base.Init(gameSession, vehicle);

        GameSession.WorldBuilderStrategy.OnRoadChunkPassed.AddListener(OnRoadChunkPassed);
        GameSession.WorldBuilderStrategy.OnZoneChanged.AddListener(OnZoneChanged);
        GameSession.OnTransformationSpawned.AddListener(OnTransformationSpawned);

        if (!Model.IsTransformation)
        {
            // Start all non-Transformation vehicles as inactive;
            Model.IsActive = false;
            // Clear their associated zone, so they don't need to be placed back on the right road type
            Model.HomeZoneTemplate = null;
        }
        else if (Model.IsTransformation && Model.Template.forcedZoneChange != null)
        {
            // Start all transformations as inactive (even if we have a forcedZoneChange, iether it is spawning on current roadtype, or in the void
            Model.IsActive = false;
            // Activation then happens in OnRoadChunkPassed when a chunk of this zone passes.
            Model.HomeZoneTemplate = Model.Template.forcedZoneChange;
        }
    }

    public override void CleanUp()
    {
        base.CleanUp();

        GameSession.WorldBuilderStrategy.OnRoadChunkPassed.RemoveListener(OnRoadChunkPassed);
        GameSession.WorldBuilderStrategy.OnZoneChanged.RemoveListener(OnZoneChanged);
        GameSession.OnTransformationSpawned.RemoveListener(OnTransformationSpawned);
    }

    private void OnZoneChanged(ZoneTemplate zone, WorldBuilderStrategy.ZoneNotifyTypes notify)
    {
        // Only Vehicle-type notifications move a transformation's home zone. The portal hit in
        // HandleCollision fires with the Obstacle type and is ignored here.
        if (Model.IsTransformation && notify == WorldBuilderStrategy.ZoneNotifyTypes.Vehicle)
        {
            Model.HomeZoneTemplate = zone;
        }
    }

    private void OnTransformationSpawned(VehicleModel model)
    {
        if (!Model.IsTransformation)
        {
            // Make all vehicles inactive when a transformation is spawned
            Model.IsActive = false;
        }
    }

    private void OnRoadChunkPassed(RoadChunkModel chunk)
    {
        if (!Model.IsTransformation && GameSession.ActiveVehicle.IsTransformation)
        {
            // If the active vehicle is a transformation, dont do anything
            return;
        }

        if (!Model.IsTransformation && Model.HomeZoneTemplate != GameSession.ActiveZoneTemplate)
        {
            // If we are not on a transformation, take the active zone as home zone.
            Model.HomeZoneTemplate = GameSession.ActiveZoneTemplate;
        }

        // Activate the vehicle when we enter it's zone
        if (chunk.Zone == Model.HomeZoneTemplate && !Model.IsActive)
        {
            Model.IsActive = true;
        }
    }

    protected override void OnBuffActivated(BuffTemplate buff)
    {
        base.OnBuffActivated(buff);

        // Buff activation and deactivation keep the player's mission tags in step with each buff's
        // missionTag.
        GameSession.Player.Stats.AddTag(buff.missionTag);
    }

    protected override void OnBuffDeactivated(BuffTemplate buff)
    {
        base.OnBuffDeactivated(buff);

		// A screen-wipe buff triggers its wipe when it ends, using this vehicle's own piercing
		// value.
		if (buff.screenWipe)
		{
			GameSession.ScreenWipe(Model, Buffs.Piercing);
		}

        GameSession.Player.Stats.RemoveTag(buff.missionTag);
    }

    public override void Tick(float deltaTime)
    {
        base.Tick(deltaTime);

        if (!Model.IsActive || GameSession.State != GameSessionModel.GameState.Playing)
            return;

        // Whatever its remaining health, an active vehicle is killed once the session's drive time
        // exceeds 20, and the death is handled at the end of this tick.
        if (Health.IsAlive && GameSession.DriveTime > 20)
            Health.Kill(null, true);

        if (Health.IsAlive && Model.Template.weaponSystem != null)
        {
            for (int i = 0; i < Model.Template.weaponSystem.weaponHardpoints.Length; ++i)
            {
                // Ordinary vehicles fire only hardpoints whose upgrade is unlocked, while
                // transformations fire every hardpoint.
                if (!Model.IsTransformation && !Model.IsUpgradeUnlocked(Model.Template.weaponSystem.weaponHardpoints[i].upgradeRef))
                {
                    continue;
                }

                var upgradeLevel = Model.GetUpgradeLevel(Model.Template.weaponSystem.weaponHardpoints[i].upgradeRef);
                // Passing null instead of the vehicle's buffs keeps buff effects off hardpoints
                // not marked affectedByBuffs.
                var buffable = Model.Template.weaponSystem.weaponHardpoints[i].affectedByBuffs ? Model.Buffs : null;

                Model.Weapons.TryShoot(GameSession, Model.Template.weaponSystem.weaponHardpoints[i], Model.Weapons.GetWeapon(i, upgradeLevel), buffable, Model.Runner.Distance, Model.Runner.Position);
            }

            // Drones shooting
            for (int i = 0; i < Model.Drones.Length; ++i)
            {
                var drone = Model.Drones[i];

                if (drone == null)
                    continue;

                for (int j = 0; j < drone.Template.weaponHardpoints.Length; ++j)
                {
                    var upgradeLevel = drone.GetUpgradeLevel(drone.Template.weaponHardpoints[j].upgradeRef);
                    // Drone shots use the owning vehicle's buffs, not the drone's.
                    var buffable = drone.Template.weaponHardpoints[j].affectedByBuffs ? Model.Buffs : null;

                    drone.Weapons.TryShoot(GameSession, drone.Template.weaponHardpoints[j], drone.Weapons.GetWeapon(j, upgradeLevel), buffable, drone.Runner.Distance, drone.Runner.Position);
                }
            }
        }

        switch (Model.Template.handlingDirection)
        {
            case HandlingDirection.Horizontal:
                {
                    switch (Model.Template.handlingType)
                    {
                        case HandlingType.Fixed:
                            {
                                // Eases toward the template's fixed lateral position with a
                                // smoothing time of 0.25 s.
                                Model.Runner.Position = Mathf.SmoothDamp(Model.Runner.Position, Model.Template.handlingPosition, ref handlingVelocity, 0.25f);
                                break;
                            }

                        case HandlingType.Input:
                            {
                                // Mirrors the input runner's lateral position scaled by
                                // handlingMultiplier; for example, 200 × 0.5 gives 100.
                                Model.Runner.Position = PlayerInput.Runner.Position * Model.Template.handlingMultiplier;
                                Model.Runner.LateralSpeed = PlayerInput.Runner.LateralSpeed;
                                break;
                            }
                    }

                    Model.Runner.Distance = Mathf.SmoothDamp(Model.Runner.Distance, PlayerInput.Runner.Distance, ref handlingDistance, 0.25f);
                    break;
                }
            case HandlingDirection.Vertical:
                {
                    Vector2 normalizedPosition = PlayerInput.Runner.Normalised;
                    // Scales the input's normalised x about the centre. An x of 0.75 with
                    // multiplier 2 gives (0.25 × 2) + 0.5 = 1.0, so the target sits a full
                    // VirtualScreenHeight up, lowered by half the vehicle's worldSize.
                    float finalInput = (normalizedPosition.x - 0.5f) * Model.Template.handlingMultiplier + 0.5f;
                    float target = finalInput * GameConstants.VirtualScreenHeight - Model.Template.worldSize * 0.5f;

                    switch (Model.Template.handlingType)
                    {
                        case HandlingType.Fixed:
                            {
                                Model.Runner.Distance = Mathf.SmoothDamp(Model.Runner.Distance, Model.Template.handlingPosition, ref handlingVelocity, 0.25f);
                                Model.Runner.Position = 0;
                                break;
                            }
                        case HandlingType.Input:
                            {
                                Model.Runner.Distance = target;
                                Model.Runner.LateralSpeed = PlayerInput.Runner.LateralSpeed;

                                // In vertical handling the input drives Distance, while Position
                                // holds the template's playerDriveDistance.
                                Model.Runner.Position = Model.Template.playerDriveDistance;
                                break;
                            }
                    }
                    break;
                }
        }

        // Distance per tick scales with the vehicle's final speed and the session difficulty.
        float delta = FinalMoveSpeed * GameSession.FinalDifficultyModifier * deltaTime;

        GameSession.DistanceTravelled += delta;
        GameSession.DeltaTravelledAccumulator += delta;
        // Reports distance to the profile stats in whole steps of 10 and keeps the remainder. An
        // accumulator of 9 plus a delta of 3 gives 12, which adds 10 to the stat and leaves 2.
        // Only one step is taken per tick.
        if (GameSession.DeltaTravelledAccumulator > 10)
        {
            App.Instance.Profile.Stats.Add(StatType.DistanceTravelled, 10);
            GameSession.DeltaTravelledAccumulator -= 10;
        }

        if (!Health.IsAlive)
        {
            // The input timescale is reset before the vehicle model is destroyed.
            PlayerInput.CleanTimescale();
            GameSession.DestroyVehicleModel(Model);
        }
    }

    public override void HandleCollision(ICollidable other)
    {
        // Base handling, covering damage from vehicles, projectiles and lasers, runs even for
        // inactive vehicles; pickups and obstacles below affect only active ones.
        base.HandleCollision(other);

        if (!Model.IsActive)
            return;

        if (other is PickupModel)
        {
            var pickup = other as PickupModel;
            CollectPickup(pickup);
        }
        else if (other is ObstacleModel)
        {
            var obstacle = other as ObstacleModel;
            // Obstacle damage is its definition's damage scaled by the obstacle's own
            // DamageModifier, with the obstacle's piercing.
            Health.TakeDamage(obstacle.Definition.damage * obstacle.Buffs.DamageModifier, DamageSources.GetCollision(obstacle), obstacle.Buffs.Piercing);

            Buffs.AddBuff(obstacle.Definition.onHitBuff);

            if (obstacle.Definition.portalDestination != null)
            {
                // A portal obstacle announces its destination zone to every OnZoneChanged
                // listener.
                GameSession.WorldBuilderStrategy.OnZoneChanged.Fire(obstacle.Definition.portalDestination, WorldBuilderStrategy.ZoneNotifyTypes.Obstacle);
            }
        }
    }
}
