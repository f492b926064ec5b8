/*
 * Handles 2D trigger overlaps between vehicle colliders and passes each hit to the vehicle model,
 * either as a dodge or as a collision. It ignores colliders marked as dodge-only on the other
 * side. Both colliders must accept each other's vehicle before anything is sent.
 */
using UnityEngine;

public class VehicleCollisionEvent : MonoBehaviour {

    [SerializeField]
    public VehicleView ParentVehicle;


    public bool OnlyCollideWithPlayer;

    public bool OnlySendDodgeEvent;

    protected void OnTriggerEnter2D(Collider2D other)
    {
        var collider = other.transform.GetComponent<VehicleCollisionEvent>();
        if (collider == null || collider.OnlySendDodgeEvent)
        {
            return;
        }

        // Should we send these collisions
        bool thisCannotCollide = !CanCollideWith(collider.ParentVehicle);
        // The check runs both ways: a collider flagged OnlyCollideWithPlayer goes on only when the
        // other vehicle's team is Friendly.
        bool otherCannotCollide = !collider.CanCollideWith(ParentVehicle);
        if (thisCannotCollide || otherCannotCollide)
        {
            return;
        }

        // The reported position is the midpoint between the two colliders.
        Vector3 dodgePosition = Vector3.Lerp(other.transform.position, transform.position, 0.5f);
        if (OnlySendDodgeEvent)
        {
            ParentVehicle.Model.OnDodge(collider.ParentVehicle.Model, dodgePosition);
        }
        else
        {
            ParentVehicle.Model.Controller.CollisionEventFromView(collider.ParentVehicle.Model, dodgePosition);
        }
    }

    public bool CanCollideWith(VehicleView other)
    {
        return !OnlyCollideWithPlayer || other.Model.Team == Teams.Friendly;
    }
}
