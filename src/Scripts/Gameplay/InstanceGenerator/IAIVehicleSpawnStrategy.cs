using com.torvinex.pangolin.config;

/// <summary>
/// Handles AI vehicle spawning based on the WorldConfig
/// </summary>
public interface IAIVehicleSpawnStrategy : ITickable
{
	/// <summary>
	/// Receives a coroutine runner so the strategy can run timed work alongside Tick.
	/// </summary>
	void Init(GameSessionModel gameSession, IPangolinCoroutineRunner coroutineRunner);
}
