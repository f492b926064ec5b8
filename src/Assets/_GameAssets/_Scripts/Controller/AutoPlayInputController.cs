/*
 * Moves a RoadRunner on a sine of game time, between -467.5 and 467.5, while the session is
 * playing, and sets LateralSpeed to the previous position minus the new one; vehicle controllers
 * read this runner.
 */
using UnityEngine;
public class AutoPlayInputController : IInputController, ITickable
{
    public GameSessionModel GameSession { get; private set; }
    public RoadRunner Runner { get { return runner; } }

    private readonly RoadRunner runner = new RoadRunner();

    public AutoPlayInputController()
    {
    }

    public void Init(GameSessionModel gameSession)
    {
        GameSession = gameSession;
    }

    public void Tick(float deltaTime)
    {
        if (GameSession.State != GameSessionModel.GameState.Playing)
            return;

        var previousPosition = Runner.Position;

        Runner.Position = Mathf.Sin(Time.time) * 467.5f;
        Runner.LateralSpeed = previousPosition - Runner.Position;
    }

    public void CleanTimescale()
    {
    }
}
