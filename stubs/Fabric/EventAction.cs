// Stands in for Fabric's EventAction: what an audio event asks of its sound.
namespace Fabric
{
    public enum EventAction
    {
        PlaySound,
        StopSound,
        PauseSound,
        UnpauseSound,
    }
}
