/*
 * Holds the shared vehicle behaviour: duration countdown, collision damage, explosion on death and
 * pickup collection. Init stores the session and model and subscribes to buff and death events, so
 * Init must run before Tick or the collision handlers. The buff hooks are empty virtuals that
 * subclasses override. Collisions from the view are forwarded to the session. CollectPickup turns
 * a pickup template's level entry into transformations, buffs, resources, drones and stats applied
 * to the session's active vehicle.
 */
using DG.Tweening;
using UnityEngine;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;

public class BaseVehicleController : IController, ITickable, IVehicleController
{
    /// <summary>
    /// Both accessors return null until Init has set Model.
    /// </summary>
    public Buffable Buffs { get { return Model != null ? Model.Buffs : null; } }

    public Health Health { get { return Model != null ? Model.Health : null; } }

    public float FinalMoveSpeed { get { return Model.FinalMoveSpeed; } }

    public GameSessionModel GameSession;
    public VehicleModel Model;

    /// <summary>
    /// Cooldown between collision push-backs; a new push starts only once it has finished.
    /// </summary>
    private Timer CollisonTimer = new Timer();

    public BaseVehicleController()
    {
    }

    public virtual void Init(GameSessionModel gameSession, VehicleModel vehicle)
    {
        GameSession = gameSession;
        Model = vehicle;

        // Model is set first because Buffs and Health read it.
        Buffs.OnBuffActivatedEvent.AddListener(OnBuffActivated);
        Buffs.OnBuffDeactivatedEvent.AddListener(OnBuffDeactivated);

        Health.OnDeath.AddListener(OnDeath);
    }

    public virtual void CleanUp()
    {
        Buffs.OnBuffActivatedEvent.RemoveListener(OnBuffActivated);
        Buffs.OnBuffDeactivatedEvent.RemoveListener(OnBuffDeactivated);
    }

    public virtual void Tick(float deltaTime)
    {
        if (!Model.IsActive)
            return;

        Model.TickComponents(deltaTime);

        // Non-permanent vehicles with a positive duration count down and are destroyed at zero.
        if (!Model.Template.permanent && Model.Template.duration > 0 && Model.Duration > 0)
        {
            Model.Duration -= deltaTime;
            if (Model.Duration <= 0)
            {
                GameSession.DestroyVehicleModel(Model);
            }
        }
    }

    public virtual void CollisionEventFromView(VehicleModel otherVehicle, Vector3 point)
    {
        GameSession.CollisionVehicleHitsVehicle(Model, otherVehicle, point);
    }

    public virtual void HandleDodge(IDodgeable other, Vector3 position)
    {
    }

    public virtual void HandleCollision(ICollidable other)
    {
        if (other is VehicleModel)
        {
            var otherVehicle = other as VehicleModel;
            // Contact damage comes from the other vehicle's template, scaled by its
            // DamageModifier, and is taken on every collision, even during the push cooldown.
            Health.TakeDamage(otherVehicle.Template.collisionDamage * otherVehicle.Buffs.DamageModifier, DamageSources.GetCollision(otherVehicle), otherVehicle.Buffs.Piercing);

            if (CollisonTimer.Finished)
            {
                var startPosition = Model.Runner.Position;
                var otherPosition = otherVehicle.Runner.Position;
                // Pushes away by half the gap over 0.15 s. A vehicle at 100 against one at 60 has
                // a diff of 40, so the tween ends at 120.
                float diff = startPosition - otherPosition;

                DOTween.To(() =>
                {
                    return Model.Runner.Position;
                }, value =>
                {
                    Model.Runner.Position = value;
                }, Model.Runner.Position + diff / 2f, 0.15f).SetEase(Ease.InOutQuad);

                // The 0.35 s cooldown stops contact over several frames from stacking tweens.
                CollisonTimer.Start(0.35f);
            }

            if (Model.IsPlayer)
                GameSession.Player.Stats.Add(StatType.VehiclesCollided);
        }
        else if (other is ProjectileModel)
        {
            // Vehicles farther along than VirtualScreenHeight ignore projectiles.
            if (Model.Runner.Distance > GameConstants.VirtualScreenHeight)
                return;

            var projectile = other as ProjectileModel;
            
            
            // A projectile without buffs adds no bonus, multiplies by 1 and does not pierce.
            int buffDamageValue = projectile.Buffs != null ? projectile.Buffs.DamageBonus : 0;
            float buffDamageModifier = projectile.Buffs != null ? projectile.Buffs.DamageModifier : 1f;
            bool damageBuffsPiercing = projectile.Buffs != null ? projectile.Buffs.Piercing : false;
            
            // Damage is (definition + weapon base + buff bonus) × modifier; for example, (10 + 5 +
            // 2) × 1.5 gives 25.5.
            float damage = (projectile.Definition.damage + projectile.Weapon.baseDamage + buffDamageValue) * buffDamageModifier;
            float damageTaken = Health.TakeDamage(damage, DamageSources.GetBullet(projectile), damageBuffsPiercing);

            Buffs.AddBuff(projectile.Definition.onHitBuff);

            // Only hits that actually removed health from an enemy count as ShotsHit.
            if (damageTaken > 0 && Model.Team == Teams.Enemy)
                GameSession.Player.Stats.Add(StatType.ShotsHit);
        }
        else if (other is WeaponSystem.LaserBeamShot)
        {
            var laserShot = other as WeaponSystem.LaserBeamShot;

            int buffDamageValue = laserShot.WeaponBuffs != null ? laserShot.WeaponBuffs.DamageBonus : 0;
            float buffDamageModifier = laserShot.WeaponBuffs != null ? laserShot.WeaponBuffs.DamageModifier : 1f;
            bool damageBuffsPiercing = laserShot.WeaponBuffs != null ? laserShot.WeaponBuffs.Piercing : false;

            // Lasers use only the weapon template's base damage plus buffs, with no projectile
            // definition term.
            float damage = (laserShot.WeaponTemplate.baseDamage + buffDamageValue) * buffDamageModifier;
            float damageTaken = Health.TakeDamage(damage, DamageSources.GetLaser(laserShot), damageBuffsPiercing);

            if (damageTaken > 0 && Model.Team == Teams.Enemy)
                GameSession.Player.Stats.Add(StatType.ShotsHit);
        }
    }

    protected virtual void OnBuffActivated(BuffTemplate buff)
    {
    }

    protected virtual void OnBuffDeactivated(BuffTemplate buff)
    {
    }

    private void OnDeath(string damageSource)
    {
        // Vehicles whose template has explodeSettings damage nearby non-player vehicles when they
        // die.
        var settings = Model.Template.explodeSettings;

        if (settings != null)
        {
            var delayOffset = 0;

            // Compares squared distances to avoid a square root, with both centres raised by half
            // the vehicle's worldSize.
            var rangeSqr = settings.Range * settings.Range;
            var location = Model.Runner.Location;
            location.y += Model.Template.worldSize * 0.5f;

            foreach (var otherVehicle in GameSession.Vehicles)
            {
                if (otherVehicle == Model)
                {
                    continue;
                }

                if (otherVehicle.IsPlayer)
                {
                    continue;
                }

                var otherLocation = otherVehicle.Runner.Location;
                otherLocation.y += otherVehicle.Template.worldSize * 0.5f;

                var diff = location - otherLocation;
                var distance = Vector2.SqrMagnitude(diff);

                if (distance <= rangeSqr)
                {
                    delayOffset = settings.MaxDelayDamage - settings.MinDelayDamage;

                    // The delay grows with the larger axis gap. With Min 0, Max 10, Range 100 and
                    // a gap of 50, the delay is 0 + round(50 × 10 / 100) = 5.
                    delayOffset = settings.MinDelayDamage + Mathf.RoundToInt(Mathf.Max(Mathf.Abs(diff.x), Mathf.Abs(diff.y)) * delayOffset / settings.Range);
                    // the piercing is our final piercing value for this vehice, *NOT* the player's one
                    otherVehicle.Health.TakeDamage(settings.Damage, null, Buffs.Piercing, delayOffset);
                }
            }
        }
    }

    public void CollectPickup(PickupModel pickup)
    {
        if (pickup == null)
            return;

        // Effects come from the template; the pickup model itself only feeds the OnPickupCollected
        // event.
        CollectPickup(pickup.Definition);

        GameSession.PickupSpawnStrategy.OnPickupCollected.Fire(pickup, Model);
    }

    public void CollectPickup(com.torvinex.pangolin.config.PickupTemplate pickup)
    {
        // The profile's upgrade level selects the pickupLevels entry, so it must be a valid index
        // into that array.
        var upgradeLevel = App.Instance.Profile.GetUpgradeLevel(pickup.upgradeRef);

        if (FeatureFlags.Transformations)
        {
            if (pickup.pickupLevels[upgradeLevel].transformation != null)
            {
				var pickupLevelTransformation = pickup.pickupLevels[upgradeLevel].transformation;

				GameSession.SpawnTransformation(pickupLevelTransformation);
            }
            if (pickup.pickupLevels[upgradeLevel].randomOwnedTransformation)
            {
                var transformations = GameConfigHandler.Instance.Data.TransformationVehicleDatabase;
                // Picks a transformation by its weighting, passing a check that the player's
                // garage owns the vehicle.
                var transformation = GameSessionModel.SelectWeighted(transformations.Length, (t) => { return transformations[t].weighting; }, (t) => { return transformations[t]; }, (t) => { return GameConfigHandler.Instance.GetVehicleIfOwned(GameSession.Player.Garage, t) != null; });
                GameSession.SpawnTransformation(transformation);
            }
        }

        if (pickup.pickupLevels[upgradeLevel].buff != null)
        {
            var pickupLevelBuff = pickup.pickupLevels[upgradeLevel].buff;

            // Buffs go to the session's active vehicle, which need not be this controller's Model.
            GameSession.ActiveVehicle.Buffs.AddBuff(pickupLevelBuff);
        }

        // Xp resources are not added to session resources.
        if (pickup.pickupLevels[upgradeLevel].resource != null && pickup.pickupLevels[upgradeLevel].resource.type != com.torvinex.pangolin.config.ResourceType.Xp)
        {
            GameSession.SessionResources.Add(pickup.pickupLevels[upgradeLevel].resource);
        }

        if (pickup.pickupLevels[upgradeLevel].drone != null && GameSession.ActiveVehicle.CanAddDrone())
        {
            var droneDatabase = GameConfigHandler.Instance.Data.DroneDatabase;
            // The drone type is chosen uniformly from the whole drone database. If the garage owns
            // it, that owned profile is used; otherwise a new profile carrying only the template
            // id is made.
            var template = droneDatabase[UnityEngine.Random.Range(0, droneDatabase.Length)];

            DroneProfileTO ownedDrone = GameConfigHandler.Instance.GetDroneIfOwned(GameSession.Player.Garage, template);

            if (ownedDrone == null)
            {
                ownedDrone = new DroneProfileTO()
				{
                	Template = template.id
                };
            }
            var droneController = new BaseDroneController();
            if (droneController != null)
            {
                var index = -1;

                // Takes the first empty drone slot; with none free, no drone is created.
                for (var i = 0; i < GameSession.ActiveVehicle.Drones.Length; ++i)
                {
                    if (GameSession.ActiveVehicle.Drones[i] == null)
                    {
                        index = i;
                        break;
                    }
                }

                if (index != -1)
                {
                    GameSession.CreateDroneModel(ownedDrone, droneController, GameSession.ActiveVehicle, index);
                }
            }
        }

        if (pickup.pickupLevels[upgradeLevel].randomOwnedDrone && GameSession.ActiveVehicle.CanAddDrone())
        {
            var droneDatabase = GameSession.Player.Garage.Drones;
            // Every owned drone gets weight 1, so the choice is uniform.
            var ownedDrone = GameSessionModel.SelectWeighted(droneDatabase.Count, (i) => { return 1.0f; }, (i) => { return droneDatabase[i]; });
            var template = GameConfigHandler.Instance.GetDroneById(ownedDrone.Template);

            var droneController = new BaseDroneController();
            if (droneController != null)
            {
                var index = -1;

                for (var i = 0; i < GameSession.ActiveVehicle.Drones.Length; ++i)
                {
                    if (GameSession.ActiveVehicle.Drones[i] == null)
                    {
                        index = i;
                        break;
                    }
                }

                if (index != -1)
                {
                    GameSession.CreateDroneModel(ownedDrone, droneController, GameSession.ActiveVehicle, index);
                }
            }
        }

        if (!string.IsNullOrEmpty(pickup.collectSound))
        {
            App.Instance.Sound.Play(pickup.collectSound);
        }

        // PickupsCollected counts only pickups whose level grants no resource.
        if (pickup.pickupLevels[upgradeLevel].resource == null)
        {
            GameSession.Player.Stats.Add(StatType.PickupsCollected);
        }

        if (pickup.stat != StatType.None)
        {
            GameSession.Player.Stats.Add(pickup.stat);
        }
    }
}
