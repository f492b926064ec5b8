/// <summary>
/// Receives a late per-frame update, with the elapsed time passed as deltaTime.
/// </summary>
public interface ILateTickable
{
	void LateTick(float deltaTime);
}
