using com.torvinex.pangolin.config;
using MelvaRa;
using UnityEngine;

/// <summary>
/// iVehicleController with support for the requirements for player-input controlled behaviours.
/// </summary>
public interface IInputController : ITickable
{
	/// <summary>
	/// The vehicle's road runner.
	/// </summary>
	RoadRunner Runner{get;}

	/// <summary>
	/// Takes only the session. The vehicle's RoadRunner is reached through Runner instead.
	/// </summary>
	void Init(GameSessionModel gameSession);
    void CleanTimescale();
}
