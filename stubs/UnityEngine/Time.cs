// Stands in for the Unity engine: the game clock, advanced by the frame loop a fixed step at a time.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }

        public static float time { get; internal set; }

        public static float unscaledTime { get; internal set; }

        // Real time as the frame loop counts it: one step per frame, whatever the time scale.
        public static float realtimeSinceStartup
        {
            get { return unscaledTime; }
        }

        public static int frameCount { get; internal set; }

        public static float timeScale { get; set; } = 1f;
    }
}
