using com.torvinex.pangolin.config;

/// <summary>
/// Handles pickup updates
/// Controls pickup generation and destruction
/// </summary>
public interface IPickupSpawnerStrategy : ITickable
{
	/// <summary>
	/// Receives a coroutine runner so the strategy can run timed work alongside Tick.
	/// </summary>
	void Init(GameSessionModel gameSession, IPangolinCoroutineRunner coroutineRunner);
}
