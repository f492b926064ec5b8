// Stands in for the Unity engine: loading a scene. No scene is written: at the end of the frame every object not
// kept by DontDestroyOnLoad is destroyed, then sceneLoaded tells the scripts and EngineLoop.SceneLoaded tells the host
// which scene was loaded.
using StandIn;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Any name loads; Unity rejects scenes outside the build.
            EngineLoop.AskSceneLoad(sceneName, mode == LoadSceneMode.Single);
        }

        internal static void Loaded(string sceneName, LoadSceneMode mode)
        {
            sceneLoaded?.Invoke(new Scene(sceneName), mode);
        }
    }

    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive,
    }
}
