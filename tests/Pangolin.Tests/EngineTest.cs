using System;
using System.IO;
using StandIn;
using Xunit;

namespace Pangolin.Tests
{
    // Tests that touch the engine or saved data share one process-wide data folder and engine: never in parallel.
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }

    // Each test starts on a fresh, empty data folder (PANGOLIN_DATA) and a reset engine; the folder goes afterwards.
    [Collection("Engine")]
    public abstract class EngineTest : IDisposable
    {
        private readonly string root;

        protected EngineTest()
        {
            // A GUID name gives each test a folder of its own, and Dispose deletes the whole
            // folder with everything in it.
            root = Path.Combine(Path.GetTempPath(), "pangolin-test-" + Guid.NewGuid().ToString("N"));
            DataPath = Path.Combine(root, "data");
            Directory.CreateDirectory(DataPath);
            // This is set before anything boots, so the game's saved data lands in this test's
            // folder.
            Environment.SetEnvironmentVariable("PANGOLIN_DATA", DataPath);
            EngineLoop.Reset();
        }

        // Application.persistentDataPath for this test.
        protected string DataPath { get; }

        public virtual void Dispose()
        {
            // The app is shut down and the engine reset before the folder is deleted.
            AppBoot.Shutdown();
            EngineLoop.Reset();
            Directory.Delete(root, true);
        }
    }
}
