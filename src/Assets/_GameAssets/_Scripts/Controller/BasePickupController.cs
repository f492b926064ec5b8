/*
 * Moves a pickup each tick by the horizontal and vertical motion types in its definition, pulls it
 * toward the active vehicle while a magnet buff is on, spins it, and removes it when its timed
 * duration ends. Velocity is integrated from Acceleration and then applied to Runner, with
 * Direction deciding which runner axis each velocity component drives. Any vehicle contact
 * destroys the pickup, while view collisions count only for the active vehicle.
 */
using com.torvinex.pangolin.config;
using VelocityDirection = com.torvinex.pangolin.config.HandlingDirection;
using UnityEngine;

public class BasePickupController : IController, IPickupController, ITickable
{
    public GameSessionModel GameSession;
    public PickupModel Model;

    private float BounceTimer;

    public BasePickupController()
    {
    }

    public void Init(GameSessionModel gameSession, PickupModel pickup)
    {
        GameSession = gameSession;
        Model = pickup;
    }

    public virtual void CleanUp()
    {
    }

    public void CollisionEventFromView(VehicleModel otherEntity, Vector3 point)
    {
        if (otherEntity == GameSession.ActiveVehicle)
        {
            GameSession.CollisionPickupHitsVehicle(Model, otherEntity, point);
        }
    }

    public void HandleCollision(ICollidable other)
    {
        if (other is VehicleModel)
        {
            GameSession.DestroyPickupModel(Model);
        }
    }

    public void Tick(float deltaTime)
    {
        if (GameSession.ActiveVehicle.Buffs.Magnet && Model.Definition.affectedByMagnet)
        {
            var player = GameSession.ActiveVehicle;
            // Aims at the point worldSize ahead of the player's distance rather than at its base.
            var direction = new Vector2(player.Runner.Position - Model.Runner.Position, (player.Runner.Distance + player.Template.worldSize) - Model.Runner.Distance);
            var sqrDistance = direction.sqrMagnitude;

            // 640000 is 800 squared, so the pull acts within 800 units and fades linearly; at 400
            // units the acceleration is 20000 × (1 − 0.5) = 10000.
            if (sqrDistance < 640000f)
            {
                var distance = direction.magnitude;
                var acceleration = 20000f * (1 - distance / 800f);
                Model.Velocity += acceleration * direction.normalized * Time.deltaTime;
            }
        }


        // Wraps rotation into the range 0 to 360 degrees.
        Model.Rotation = Mathf.Repeat(Model.Rotation + Model.RotationSpeed * Time.deltaTime, 360);

        // Integration:
        Model.Velocity += Model.Acceleration * Time.deltaTime;

        switch (Model.Definition.horizontalMotionType)
        {
            case HorizontalPickupMotionType.Physics:
            {
                // Lateral pickups send velocity x to Position and velocity y to Distance; other
                // directions swap the two.
                if (Model.Direction == VelocityDirection.Lateral)
                    Model.Runner.Position += Model.Velocity.x * Time.deltaTime;
                else
                    Model.Runner.Distance += Model.Velocity.x * Time.deltaTime;

                if (Model.Direction == VelocityDirection.Lateral)
                {
                    var roadWidth = GameConstants.LaneWidth * GameConstants.NumLanes;
                    var roadMin = -roadWidth / 2;
                    var roadMax = roadWidth / 2;

                    if (BounceTimer > 0)
                        BounceTimer -= deltaTime;

                    // At a road edge the pickup is clamped back and its x velocity flips. A 0.15 s
                    // cooldown stops it flipping again while it is still touching the edge.
                    if (BounceTimer <= 0 && (Model.Runner.Position <= roadMin || Model.Runner.Position >= roadMax))
                    {
                        Model.Runner.Position = Mathf.Clamp(Model.Runner.Position, roadMin, roadMax);

                        Model.Velocity.x *= -1;
                        BounceTimer = 0.15f;
                    }
                }

                break;
            }
            case HorizontalPickupMotionType.Curve:
            {
                // Sweeps side to side between ±0.4 road widths on a sine of game time.
                Model.Runner.Position = Mathf.Sin(Time.time) * GameConstants.RoadWidth * 0.4f;
                break;
            }
        }

        switch (Model.Definition.verticalMotionType)
        {
            case VerticalPickupMotionType.Physics:
                if (Model.Direction == VelocityDirection.Lateral)
                    Model.Runner.Distance += Model.Velocity.y * Time.deltaTime;
                else
                    Model.Runner.Position += Model.Velocity.y * Time.deltaTime;
                break;
            case VerticalPickupMotionType.Relative:
                // Relative motion adds the active vehicle's difficulty-scaled speed to the
                // pickup's own speed, while Fixed uses the pickup's speed alone.
                Model.Runner.Distance -= (Model.Definition.speed + GameSession.ActiveVehicle.FinalMoveSpeed * GameSession.FinalDifficultyModifier) * deltaTime;
                break;
            case VerticalPickupMotionType.Fixed:
                Model.Runner.Distance -= Model.Definition.speed * deltaTime;
                break;
        }

        // Pickups without a positive duration never expire here.
        if (Model.Definition.duration > 0 && Model.Duration > 0)
        {
            Model.Duration -= deltaTime;

            if (Model.Duration <= 0)
                GameSession.DestroyPickupModel(Model);
        }
    }
}
