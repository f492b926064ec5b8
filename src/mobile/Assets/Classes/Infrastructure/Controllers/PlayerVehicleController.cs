/*
 * Drives the player's vehicle each tick. It gates activity on zones and transformations, fires
 * weapons while input is pressed, follows the input controller's runner, sets mission tags,
 * accumulates travelled distance, and handles dodges and collisions. Init puts non-transformation
 * vehicles, and transformations with a forced zone, into an inactive state; they become active
 * when a passed road chunk's zone matches their home zone. Spawning a transformation deactivates
 * non-transformation vehicles. Init subscribes to three events and CleanUp removes the same three,
 * so the two calls must pair. While the vehicle is inactive, Tick, HandleDodge and HandleCollision
 * stop after the base call.
 */
using UnityEngine;
using com.torvinex.pangolin.config;
using DG.Tweening;

public class PlayerVehicleController : BaseVehicleController {
    private float handlingVelocity;
    private float handlingDistance;
    private float positionVelocity;
    /// <summary>
    /// Starts at −1, which matches no drone count, so the first active playing tick writes the
    /// drone tags.
    /// </summary>
    private int lastDroneCount = -1;

    public PlayerVehicleController(IInputController playerInput) {
        // Because of the as cast, any other IInputController type leaves PlayerInput null.
        PlayerInput = playerInput as PlayerInputController;
    }

    public PlayerInputController PlayerInput { get; private set; }

    public override void Init(GameSessionModel gameSession, VehicleModel vehicle) {
        base.Init(gameSession, vehicle);

        GameSession.WorldBuilderStrategy.OnRoadChunkPassed.AddListener(OnRoadChunkPassed);
        GameSession.WorldBuilderStrategy.OnZoneChanged.AddListener(OnZoneChanged);
        GameSession.OnTransformationSpawned.AddListener(OnTransformationSpawned);

        // Transformations without a forcedZoneChange keep whatever IsActive and HomeZoneTemplate
        // they already had.
        if (!Model.IsTransformation) {
            Model.IsActive = false;
            Model.HomeZoneTemplate = null;
        } else if (Model.IsTransformation && Model.Template.forcedZoneChange != null) {
            Model.IsActive = false;
            Model.HomeZoneTemplate = Model.Template.forcedZoneChange;
        }
    }

    public override void CleanUp() {
        base.CleanUp();
        GameSession.WorldBuilderStrategy.OnRoadChunkPassed.RemoveListener(OnRoadChunkPassed);
        GameSession.WorldBuilderStrategy.OnZoneChanged.RemoveListener(OnZoneChanged);
        GameSession.OnTransformationSpawned.RemoveListener(OnTransformationSpawned);
    }

    private void OnZoneChanged(ZoneTemplate zone, WorldBuilderStrategy.ZoneNotifyTypes notify) {
        // Only Vehicle-type notifications move a transformation's home zone. Portal zone changes
        // from HandleCollision use the Obstacle type and are ignored here.
        if (Model.IsTransformation && notify == WorldBuilderStrategy.ZoneNotifyTypes.Vehicle) {
            Model.HomeZoneTemplate = zone;
        }
    }

    private void OnTransformationSpawned(VehicleModel model) {
        if (!Model.IsTransformation) {
            Model.IsActive = false;
        }
    }

    private void OnRoadChunkPassed(RoadChunkModel chunk) {
        // While a transformation is active, the normal vehicle ignores chunks, so it stays
        // inactive after OnTransformationSpawned until the transformation stops being the active
        // vehicle.
        if (!Model.IsTransformation && GameSession.ActiveVehicle.IsTransformation) {
            return;
        }

        if (!Model.IsTransformation && Model.HomeZoneTemplate != GameSession.ActiveZoneTemplate) {
            Model.HomeZoneTemplate = GameSession.ActiveZoneTemplate;
        }

        // Activation happens only on a chunk of the home zone, so a forced-zone transformation
        // waits until that zone's chunks are passed.
        if (chunk.Zone == Model.HomeZoneTemplate && !Model.IsActive) {
            Model.IsActive = true;
        }
    }

    protected override void OnBuffActivated(BuffTemplate buff) {
        base.OnBuffActivated(buff);
        // The buff's mission tag is present exactly while the buff is active; OnBuffDeactivated
        // removes it again.
        GameSession.Player.Stats.AddTag(buff.missionTag);
    }

    protected override void OnBuffDeactivated(BuffTemplate buff) {
        base.OnBuffDeactivated(buff);
        if (buff.screenWipe) {
            GameSession.ScreenWipe(Model, Buffs.Piercing);
        }
        GameSession.Player.Stats.RemoveTag(buff.missionTag);
    }

    public override void Tick(float deltaTime) {
        base.Tick(deltaTime);
        
        if(!Model.IsActive) {
            return;
        }

        if (GameSession.State == GameSessionModel.GameState.Playing && Model.Health.IsAlive) {
            int numDrones = Model.GetDroneCount();
            // Tags are rewritten only when the count changes. For counts 0 to 2 exactly one of the
            // three tags is true; for 3 or more all three are false.
            if (numDrones != lastDroneCount) {
                GameSession.Player.Stats.SetTag(MissionTagType.NoDroneActive, numDrones == 0);
                GameSession.Player.Stats.SetTag(MissionTagType.OneDroneActive, numDrones == 1);
                GameSession.Player.Stats.SetTag(MissionTagType.TwoDroneActive, numDrones == 2);

                lastDroneCount = numDrones;
            }

            // Weapons fire on Down or Held frames; Up and None frames do not fire.
            if (PlayerInput.InputState == PlayerInputController.InputStates.Down || PlayerInput.InputState == PlayerInputController.InputStates.Held) {
                if (Model.Template.weaponSystem != null) {
                    for (int i = 0; i < Model.Template.weaponSystem.weaponHardpoints.Length; i++) {
                        // Non-transformation vehicles skip hardpoints whose upgrade is locked;
                        // transformations fire every hardpoint. Buffs are passed only to
                        // hardpoints marked affectedByBuffs.
                        if (!Model.IsTransformation && !Model.IsUpgradeUnlocked(Model.Template.weaponSystem.weaponHardpoints[i].upgradeRef))
                            continue;

                        var hardpointLevel = Model.GetUpgradeLevel(Model.Template.weaponSystem.weaponHardpoints[i].upgradeRef);
                        var projectileBuffs = Model.Template.weaponSystem.weaponHardpoints[i].affectedByBuffs ? (Buffable)Model.Buffs : null;
                        Model.Weapons.TryShoot(GameSession, Model.Template.weaponSystem.weaponHardpoints[i], Model.Weapons.GetWeapon(i, hardpointLevel), projectileBuffs, Model.Runner.Distance, Model.Runner.Position);
                    }

                    // Drones fire only when the vehicle has a weapon system. They use the
                    // vehicle's buffs, and empty drone slots are skipped.
                    for (int i = 0; i < Model.Drones.Length; i++) {
                        var drone = Model.Drones[i];
                        if (drone == null)
                            continue;

                        for (int h = 0; h < drone.Template.weaponHardpoints.Length; h++) {
                            var hardpointLevel = drone.GetUpgradeLevel(drone.Template.weaponHardpoints[h].upgradeRef);
                            var projectileBuffs = drone.Template.weaponHardpoints[h].affectedByBuffs ? (Buffable)Model.Buffs : null;
                            drone.Weapons.TryShoot(GameSession, drone.Template.weaponHardpoints[h], drone.Weapons.GetWeapon(h, hardpointLevel), projectileBuffs, drone.Runner.Distance, drone.Runner.Position);
                        }
                    }
                }
            }
        }

        // In horizontal handling, input moves the lateral Position. Fixed eases toward
        // handlingPosition over about 0.25 s. Input multiplies the input position (100 with a
        // multiplier of 1.5 gives 150) and applies it directly when handlingDelay is 0, otherwise
        // smoothed by that delay.
        if (Model.Template.handlingDirection == HandlingDirection.Horizontal) {
            switch (Model.Template.handlingType) {
                case HandlingType.Fixed:
                    Model.Runner.Position = Mathf.SmoothDamp(Model.Runner.Position, Model.Template.handlingPosition, ref handlingVelocity, 0.25f);
                    break;
                case HandlingType.Input:
                    var position = PlayerInput.runner.Position * Model.Template.handlingMultiplier;
                    Model.Runner.Position = Model.Template.handlingDelay == 0 ? position : Mathf.SmoothDamp(Model.Runner.Position, position, ref positionVelocity, Model.Template.handlingDelay);
                    Model.Runner.LateralSpeed = PlayerInput.runner.LateralSpeed;
                    break;
            }

            // Eases toward the input runner's Distance: 0 when untouched, playerDriveDistance
            // while touched.
            Model.Runner.Distance = Mathf.SmoothDamp(Model.Runner.Distance, PlayerInput.runner.Distance, ref handlingDistance, 0.25f);

        } else if (Model.Template.handlingDirection == HandlingDirection.Vertical) {
            // In vertical handling the axes swap, with input driving Distance and Position fixed.
            // The normalised x is scaled around 0.5, so x = 0.8 with a multiplier of 2 gives 1.1.
            // That is multiplied by the screen height, then half the vehicle size is subtracted.
            var norm = PlayerInput.runner.Normalised;
            var norm2 = (norm.x - 0.5f) * Model.Template.handlingMultiplier + 0.5f;
            var pos = norm2 * GameConstants.VirtualScreenHeight - Model.Template.worldSize * 0.5f;

            switch (Model.Template.handlingType) {
                case HandlingType.Fixed:
                    Model.Runner.Distance = Mathf.SmoothDamp(Model.Runner.Distance, Model.Template.handlingPosition, ref handlingVelocity, 0.25f);
                    Model.Runner.Position = 0;

                    break;
                case HandlingType.Input:
                    Model.Runner.Distance = Model.Template.handlingDelay == 0 ? pos : Mathf.SmoothDamp(Model.Runner.Distance, pos, ref positionVelocity, Model.Template.handlingDelay);
                    Model.Runner.LateralSpeed = PlayerInput.runner.LateralSpeed;

                    Model.Runner.Position = Model.Template.playerDriveDistance;
                    break;
            }
        }

        // Lanes −2 to 2 map to InLane01 to InLane05, and the health tags split at 50%.
        // Transformations leave these tags untouched.
        if (!Model.IsTransformation) {
            var stats = GameSession.Player.Stats;
            var lane = Model.Runner.Lane;
            stats.SetTag(MissionTagType.InLane01, lane == -2);
            stats.SetTag(MissionTagType.InLane02, lane == -1);
            stats.SetTag(MissionTagType.InLane03, lane == 0);
            stats.SetTag(MissionTagType.InLane04, lane == 1);
            stats.SetTag(MissionTagType.InLane05, lane == 2);
            stats.SetTag(MissionTagType.LowHealth, Model.Health.HealthPercentage < 0.5f);
            stats.SetTag(MissionTagType.HighHealth, Model.Health.HealthPercentage >= 0.5f);
        }

        // Travel uses the final move speed scaled by difficulty and frame time.
        var travelAmount = FinalMoveSpeed * GameSession.FinalDifficultyModifier * deltaTime;
        GameSession.DistanceTravelled += travelAmount;

        GameSession.DeltaTravelledAccumulator += travelAmount;
        // The profile stat gets at most one award of 10 per tick. A remainder carries over: an
        // accumulator of 9 plus 4 gives 13, awards 10 and leaves 3.
        if(GameSession.DeltaTravelledAccumulator > 10f) {
            App.Instance.Profile.Stats.Add(StatType.DistanceTravelled, 10L, null);
            GameSession.DeltaTravelledAccumulator -= 10f;
        }

        // The time scale is restored before destruction so slow motion does not persist after
        // death.
        if (!Model.Health.IsAlive) {
            PlayerInput.CleanTimescale();
            GameSession.DestroyVehicleModel(Model);
        }
    }

    public override void HandleDodge(IDodgeable other, Vector3 position) {
        base.HandleDodge(other, position);

        if(!Model.IsActive) {
            return;
        }

        // Dodges are awarded only for types whose DodgedStat is set; the award uses that type's
        // stat and delay.
        if (other is VehicleModel) {
            var model = other as VehicleModel;
            if(model.Template.DodgedStat != StatType.None) {
                GameSession.AwardDodge(model, model.Template.DodgedStat, model.Template.DodgeAwardDelay, position);
            }
        } else if (other is ObstacleModel) {
            var model = other as ObstacleModel;
            if(model.Definition.DodgedStat != StatType.None) {
                GameSession.AwardDodge(model, model.Definition.DodgedStat, model.Definition.DodgeAwardDelay, position);
            }
        }
    }

    public override void HandleCollision(ICollidable other) {
        base.HandleCollision(other);

        if(!Model.IsActive) {
            return;
        }

        // Pickups are collected. Obstacles deal damage × DamageModifier with their piercing, apply
        // their onHitBuff, fire a portal zone change if they have one, and revoke any dodge award.
        // Vehicles only revoke the dodge award here.
        if (other is PickupModel) {
            PickupModel pickup = other as PickupModel;
            CollectPickup(pickup);
        } else if (other is ObstacleModel) {
            var model = other as ObstacleModel;
            Health.TakeDamage(model.Definition.damage * model.Buffs.DamageModifier, DamageSources.GetCollision(model), model.Buffs.Piercing, 0);
            Buffs.AddBuff(model.Definition.onHitBuff);

            if(model.Definition.portalDestination != null) {
                GameSession.WorldBuilderStrategy.OnZoneChanged.Fire(model.Definition.portalDestination, WorldBuilderStrategy.ZoneNotifyTypes.Obstacle);
            } 
            
            if(model.Definition.DodgedStat != StatType.None) {
                GameSession.UnawardDodge(model);
            }
        } else if(other is VehicleModel) {
            var model = other as VehicleModel;
            if(model.Template.DodgedStat != StatType.None) {
                GameSession.UnawardDodge(model);
            }
        }
    }
}
