using com.torvinex.pangolin.config;

/// <summary>
/// Handles world updates
/// Controls obstacle/pickup generation and destruction
/// </summary>
public interface IWorldBuilderStrategy : ITickable
{
	/// <summary>
	/// Receives a coroutine runner so the strategy can run timed work alongside Tick.
	/// </summary>
	void Init(GameSessionModel gameSession, IPangolinCoroutineRunner coroutineRunner);
}
