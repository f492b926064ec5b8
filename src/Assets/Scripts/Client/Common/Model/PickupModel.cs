/*
 * Holds the state of one pickup. Init copies its duration from the template definition and
 * registers a new road runner as a component, and collisions are passed to the controller.
 */
using com.torvinex.pangolin.config;
using UnityEngine;

public class PickupModel : BaseModel<PickupTemplate, IPickupController>, ICollidable, IRoadRunner
{
    public RoadRunner Runner { get; private set; }

    public float Rotation;
    public float RotationSpeed;
    public Vector2 Velocity;
    public Vector2 Acceleration;
    public float Duration;
    public HandlingDirection Direction;

    public void Init ()
    {
        Duration = Definition.duration;

        Runner = new RoadRunner();
        Components.Add(Runner);
    }

    public override void CleanUp ()
    {
        base.CleanUp();
    }

    public void OnCollision (ICollidable other)
    {
        Controller.HandleCollision(other);
    }
}
