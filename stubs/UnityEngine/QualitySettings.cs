// Stands in for the Unity engine: rendering quality settings, kept and otherwise unused (nothing is drawn).
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
