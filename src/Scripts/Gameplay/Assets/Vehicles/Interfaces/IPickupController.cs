/// <summary>
/// Per-pickup controller: initialised with the session and a pickup, then told of collisions the
/// view detects.
/// </summary>
public interface IPickupController : IController, ITickable
{
	void Init(GameSessionModel gameSession, PickupModel vehicle);
	void CollisionEventFromView(VehicleModel otherEntity, UnityEngine.Vector3 point);
	void HandleCollision(ICollidable other);
}
