using com.torvinex.pangolin.config;
using UnityEngine;

/// <summary>
/// Handles all of the game logic for a VehicleModel.
/// </summary>
public interface IVehicleController : IController, ITickable
{
	/// <summary>
	/// Initialize this Controller.
	/// </summary>
	/// <param name="gameSession">The global game session.</param>
	/// <param name="vehicle">The VehicleModel that this controller should handle.</param>
	void Init(GameSessionModel gameSession, VehicleModel vehicle);

	/// <summary>
	/// Called by the vehicle view whenever a frame that the vehicle will attempt to hit is detected.
	/// </summary>
	/// <param name="otherVehicle">The other vehicle that was detected.</param>
	/// <param name="point">The point on the hitmap that was detected as an intersection.</param>
	void CollisionEventFromView(VehicleModel otherVehicle, Vector3 point);

	/// <summary>
	/// This should only be called when there is a confirmed death. Both vehicles will swap controllers atomically. 
	/// Even though this is virtual, the call to super must be the first thing.
	/// </summary>
	/// <param name="other">The other ICollidable that passed the hitmap tests.</param>
	void HandleCollision(ICollidable other);

	/// <summary>
	/// This should be called on increased dodge chance checks from Player Shop. 
	/// Even though this is virtual, the call to super must be the first thing.
	/// </summary>
	/// <param name="other">The other IDodgeable that passed the hitmap tests.</param>
	/// <param name="position">The position on which the player should respawn</param>
	void HandleDodge(IDodgeable other, Vector3 position);
}
