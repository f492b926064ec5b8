/// <summary>
/// Places the game camera after everything else has moved for the frame
/// </summary>
public interface ICameraController
{
	void LateTick(float deltaTime);
}
