/*
 * Moves one projectile each tick across a plane of lane position (x) and forward distance (y),
 * steering it by its target mode, and removes it from the game session after 2.5 seconds or once
 * its allowed hit count is reached. Init must be called before Tick, since Tick reads Model and
 * GameSession. Hits arrive from the view through CollisionEventFromView, which forwards enemy
 * contacts to the session. OnCollision records each collidable it is given, and
 * CollisionEventFromView ignores vehicles already in that record until CleanUp clears it.
 */
using com.torvinex.pangolin.config;
using eTeam = Teams;
using UnityEngine;

public class ProjectileController : ICollidable, IController, IProjectileController, ITickable
{
    public GameSessionModel GameSession;
    public ProjectileModel Model;

    public IInputController PlayerInput { get; private set; }

    public VehicleModel TargetModel { get; private set; }

    public ProjectileController(IInputController playerInput)
    {
        PlayerInput = playerInput;
    }

    /*======================================================================*/
    public void Init(GameSessionModel gameSession, ProjectileModel bullet)
    {
        GameSession = gameSession;
        Model = bullet;
    }

    public virtual void CleanUp()
    {
        registeredHitTargets.Clear();
    }

    /*======================================================================*/
    Vector3 directionVelocity;
    public void Tick(float deltaTime)
    {
        // A dead target is dropped here so the homing cases below search for a new one in this
        // same tick.
        if (TargetModel != null && !TargetModel.Health.IsAlive)
        {
            TargetModel = null;
        }
        switch (Model.TargetType)
        {
            case TargetType.Fixed:
                break;
            case TargetType.Input:
                // The forward part is half the speed, up for player projectiles and down
                // otherwise; x is then replaced by the lateral gap to the player's runner.
                // Example: speed 10 gives y 5, and a gap of 5 normalizes to about (0.71, 0.71).
                Vector3 inputDirection = Model.Definition.speed*0.5f*((Model.Team == eTeam.Player) ? Vector3.up : -Vector3.up);
                inputDirection.x = PlayerInput.Runner.Position - Model.Runner.Position;
                Model.Direction = Vector3.SmoothDamp(Model.Direction, inputDirection.normalized, ref directionVelocity, 0.15f);
                Model.Angle = Mathf.Atan2(-Model.Direction.x, Model.Direction.y)*Mathf.Rad2Deg;
                break;
            case TargetType.HomingNearest:
                if(TargetModel == null)
                    TargetModel = FindNearestTarget();
                break;
            
            case TargetType.HomingFurthest:
                if(TargetModel == null)
                    TargetModel = FindFurthestTarget();
                break;

            case TargetType.HomingRandom:
                if (TargetModel == null)
                    TargetModel = FindRandomTarget();
                break;
            
            case TargetType.Random:
                Vector3 randomDirection = Model.Definition.speed*0.5f*((Model.Team == eTeam.Player) ? Vector3.up : -Vector3.up);
                // The projectile's RandomNumber times half the road width gives a lateral aim
                // point; for example 0.5 with a road width of 8 aims 2 units off center.
                float randomPosition = Model.RandomNumber*GameConstants.RoadWidth*0.5f;
                randomDirection.x = randomPosition - Model.Runner.Position;
                Model.Direction = Vector3.SmoothDamp(Model.Direction, randomDirection.normalized, ref directionVelocity, 0.15f);
                Model.Angle = Mathf.Atan2(-Model.Direction.x, Model.Direction.y)*Mathf.Rad2Deg;
                break;

        }

        // Homing overrides any direction set in the switch; the vector points at the target's lane
        // position and distance.
        if (TargetModel != null && TargetModel.Health.IsAlive)
        {
            Vector3 directionToTarget = default(Vector3);
            directionToTarget.x = TargetModel.Runner.Position - Model.Runner.Position;
            directionToTarget.y = TargetModel.Runner.Distance - Model.Runner.Distance;

            Model.Direction = Vector3.SmoothDamp(Model.Direction, directionToTarget.normalized, ref directionVelocity, 0.15f);
            // Angle in degrees from the forward (+y) axis, positive toward -x: heading (0,1) gives
            // 0 and (-1,0) gives 90.
            Model.Angle = Mathf.Atan2(-Model.Direction.x, Model.Direction.y)*Mathf.Rad2Deg;
        }

        // Direction is not renormalized here, so while SmoothDamp is blending, its length can
        // differ from one and the step size changes with it.
        Model.Runner.Position += Model.Direction.x*Model.Definition.speed*deltaTime;
        Model.Runner.Distance += Model.Direction.y*Model.Definition.speed*deltaTime;
        Model.Duration += deltaTime;
        if (Model.Duration > 2.5f)
        {
            GameSession.DestroyProjectileModel(Model);
        }
    }

    /*======================================================================*/
    VehicleModel FindNearestTarget()
    {
        // Only vehicles on other teams are candidates. Squared distances give the same order as
        // true distances. Returns null when no enemy exists.
        var targets = GameSession.Vehicles.FindAll(s => s.Team != Model.Team);
        VehicleModel nearestTarget = null;
        var distance = float.MaxValue;

        foreach (var target in targets)
        {
            var newDistance = (target.Runner.Location - Model.Runner.Location).sqrMagnitude;
            if (newDistance < distance)
            {
                distance = newDistance;
                nearestTarget = target;
            }
        }

        return nearestTarget;
    }

    VehicleModel FindFurthestTarget()
    {
        var targets = GameSession.Vehicles.FindAll(s => s.Team != Model.Team);
        VehicleModel furthestTarget = null;
        // Starting at float.MinValue lets the first candidate always win; returns null when the
        // list is empty.
        var distance = float.MinValue;

        foreach (var target in targets)
        {
            var newDistance = (target.Runner.Location - Model.Runner.Location).sqrMagnitude;
            if (newDistance > distance)
            {
                distance = newDistance;
                furthestTarget = target;
            }
        }

        return furthestTarget;
    }

    VehicleModel FindRandomTarget()
    {
        var targets = GameSession.Vehicles.FindAll(s => s.Team != Model.Team);

        if (targets.Count == 0)
            return null;

        // The integer overload of Random.Range excludes the upper bound, so the index is always in
        // 0..Count-1.
        return targets[Random.Range(0, targets.Count)];
    }

    /*======================================================================*/
    public virtual void CollisionEventFromView(VehicleModel vehicle, Vector3 point)
    {
        // Friendly vehicles and vehicles already recorded as hit are ignored, so only the first
        // contact with each enemy reaches the session.
        if (vehicle.Team == Model.Team)
        {
            return;
        }
        if (registeredHitTargets.Contains(vehicle))
        {
            return;
        }
        GameSession.CollisionBulletHitsVehicle(Model, vehicle, point);
    }

    /*======================================================================*/
    System.Collections.Generic.List<ICollidable> registeredHitTargets = new System.Collections.Generic.List<ICollidable>();
    public void OnCollision(ICollidable other)
    {
        registeredHitTargets.Add(other);
        Model.HitsRegistered++;
        // An allowedHits of -1 means hits are counted but never destroy the projectile; otherwise,
        // for example, allowedHits 2 destroys it on the second hit.
        if (Model.Definition.allowedHits == -1)
        {
            return;
        }
        if (Model.HitsRegistered >= Model.Definition.allowedHits)
        {
            GameSession.DestroyProjectileModel(Model);
        }
    }
}
