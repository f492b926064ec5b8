// The start. In Unity the engine loads the startup scene, whose one object carries App, and runs the frames;
// here that object is made from its description (src/Assets/Resources/Startup.prefab.txt) and the stand-in engine's
// frame loop runs.
//
// usage: host [FRAMES | SECONDSs]
//   no argument: runs until the game quits;
//   600: runs 600 frames (1/60 s each), 10s: runs ten seconds of frames, then closes the game as a player would.
using System;
using System.Globalization;
using StandIn;
using UnityEngine;
using Object = UnityEngine.Object;

internal static class Program
{
    private const string StartupScene = "Startup";

    private static int Main(string[] args)
    {
        int frames = -1;
        if (args.Length > 0)
        {
            string arg = args[0];
            bool seconds = arg.EndsWith("s", StringComparison.Ordinal);
            float amount;
            if (!float.TryParse(seconds ? arg.Substring(0, arg.Length - 1) : arg, NumberStyles.Float, CultureInfo.InvariantCulture, out amount) || amount < 0)
            {
                Console.Error.WriteLine("usage: host [FRAMES | SECONDSs]");
                return 2;
            }
            frames = seconds ? Mathf.CeilToInt(amount / EngineLoop.StepSeconds) : (int)amount;
        }

        // The game reloads its startup scene to restart (App.Restart): the scene's object comes again with it.
        EngineLoop.SceneLoaded += scene =>
        {
            if (scene == StartupScene)
            {
                LoadStartupScene();
            }
        };
        LoadStartupScene();

        if (frames < 0)
        {
            while (!EngineLoop.HasQuit)
            {
                EngineLoop.Step();
            }
        }
        else
        {
            EngineLoop.Run(frames);
            if (!EngineLoop.HasQuit)
            {
                Application.Quit();
                EngineLoop.Step();
            }
        }
        return 0;
    }

    private static void LoadStartupScene()
    {
        Object.Instantiate(Resources.Load<GameObject>(StartupScene)).name = "App";
    }
}
