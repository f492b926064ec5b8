// Stands in for the Unity engine: the frame loop that the host and the tests drive. Each step advances the clock
// by a fixed 1/60 s, then runs Start, Update, the coroutines, LateUpdate, the trigger contacts, the coroutines
// waiting for the end of the frame, and the destruction asked for during the frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    public static class EngineLoop
    {
        public const float StepSeconds = 1f / 60f;

        private static bool quitAsked;
        private static string sceneAsked;
        private static bool sceneReplaces;

        // True once Application.Quit has been asked for and the loop has shut the game down.
        public static bool HasQuit { get; private set; }

        // Raised with a scene's name once SceneManager.LoadScene has loaded it: the host makes what that scene holds.
        public static event Action<string> SceneLoaded;

        // Every exception that a script threw to the engine; Unity logs them and goes on, and so does the loop.
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static void Step()
        {
            if (HasQuit) return;
            Time.frameCount++;
            Time.unscaledDeltaTime = StepSeconds;
            Time.deltaTime = StepSeconds * Time.timeScale;
            Time.unscaledTime += StepSeconds;
            Time.time += Time.deltaTime;

            List<MonoBehaviour> behaviours = Scene.behaviours;
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour mb = behaviours[i];
                if (mb.started || !Runs(mb)) continue;
                mb.started = true;
                Messages.Send(mb, "Start");
            }
            Send(behaviours, "Update");
            Coroutines.Tick();
            Send(behaviours, "LateUpdate");
            Triggers.Check();
            Send(behaviours, "OnGUI");
            Coroutines.EndOfFrame();
            Scene.DestroyDue();
            if (sceneAsked != null)
            {
                string loaded = sceneAsked;
                sceneAsked = null;
                if (sceneReplaces) Scene.DestroyAll(true);
                UnityEngine.SceneManagement.SceneManager.Loaded(loaded, sceneReplaces ? UnityEngine.SceneManagement.LoadSceneMode.Single : UnityEngine.SceneManagement.LoadSceneMode.Additive);
                SceneLoaded?.Invoke(loaded);
            }
            if (quitAsked) Quit();
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !HasQuit; i++) Step();
        }

        public static void RunSeconds(float seconds)
        {
            Run(Mathf.CeilToInt(seconds / StepSeconds));
        }

        // Destroys every object at once and starts the clock again, with PlayerPrefs read afresh: for tests.
        public static void Reset()
        {
            Scene.Clear();
            Coroutines.Clear();
            Triggers.Clear();
            Resources.Clear();
            Time.frameCount = 0;
            Time.deltaTime = 0f;
            Time.unscaledDeltaTime = 0f;
            Time.time = 0f;
            Time.unscaledTime = 0f;
            Time.timeScale = 1f;
            quitAsked = false;
            sceneAsked = null;
            HasQuit = false;
            PlayerPrefs.Reload();
            Exceptions.Clear();
        }

        internal static void AskQuit()
        {
            quitAsked = true;
        }

        internal static void AskSceneLoad(string name, bool replace)
        {
            sceneAsked = name;
            sceneReplaces = replace;
        }

        private static void Quit()
        {
            foreach (MonoBehaviour mb in Scene.behaviours.ToArray())
            {
                if (Runs(mb)) Messages.Send(mb, "OnApplicationPause", true, true);
            }
            foreach (MonoBehaviour mb in Scene.behaviours.ToArray())
            {
                if (Runs(mb)) Messages.Send(mb, "OnApplicationQuit");
            }
            PlayerPrefs.Save();
            Scene.DestroyAll(false);
            HasQuit = true;
        }

        private static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabledFlag && mb.gameObject.activeInHierarchy;
        }

        private static void Send(List<MonoBehaviour> behaviours, string message)
        {
            int count = behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour mb = behaviours[i];
                if (mb.started && Runs(mb)) Messages.Send(mb, message);
            }
        }
    }
}
