// Stands in for the Unity engine: the running application, an Android player (not the editor). Its data folder is
// the environment variable PANGOLIN_DATA, read each time it is asked, else a folder in the user's home.
using System;
using System.Globalization;
using System.IO;
using StandIn;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string unityVersion
        {
            get { return "5.5.0f3"; }
        }

        public static string bundleIdentifier
        {
            get { return "com.torvinex.pangolin"; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("PANGOLIN_DATA");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".pangolin");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string dir = persistentDataPath.TrimEnd(Path.DirectorySeparatorChar) + "-cache";
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        // Where the game's files are installed: beside the build output.
        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        // The language of the user's culture, as Unity names it.
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                if (culture.Name.StartsWith("zh")) return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                while (!culture.IsNeutralCulture && culture.Parent != CultureInfo.InvariantCulture) culture = culture.Parent;
                return Enum.TryParse(culture.EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        public static void CaptureScreenshot(string filename)
        {
        }

        // The frame loop finishes the frame, then sends OnApplicationPause(true) and OnApplicationQuit and stops.
        public static void Quit()
        {
            EngineLoop.AskQuit();
        }
    }
}
