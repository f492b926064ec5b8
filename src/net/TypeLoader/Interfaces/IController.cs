/// <summary>
/// Adds CleanUp to ITickable, so every controller is also ticked.
/// </summary>
public interface IController : ITickable
{
    void CleanUp();
}
