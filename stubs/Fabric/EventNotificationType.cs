// Stands in for Fabric's EventNotificationType: what an audio event reports back.
namespace Fabric
{
    public enum EventNotificationType
    {
        OnFinished,
    }
}
