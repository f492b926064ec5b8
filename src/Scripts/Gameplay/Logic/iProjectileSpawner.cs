using com.torvinex.pangolin.config;
using UnityEngine;

/// <summary>
/// Handles game-side logic for both Player and AI Config based Projectiles in a session.
/// </summary>
public interface IProjectileController : ICollidable, IController, ITickable
{
	/// <summary>
	/// The controller is itself an ICollidable, so it can be passed as the other party to
	/// OnCollision.
	/// </summary>
	void Init(GameSessionModel gameSession, ProjectileModel projectile);
	void CollisionEventFromView(VehicleModel vehicle, Vector3 point);
}
