// Stands in for the Unity engine: loading a scene. No scene is written: at the end of the frame every object not
// kept by DontDestroyOnLoad is destroyed, then EngineLoop.SceneLoaded tells the host which scene was loaded.
using StandIn;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            EngineLoop.AskSceneLoad(sceneName, mode == LoadSceneMode.Single);
        }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive,
    }
}
