using System;

namespace Pangolin.Tests
{
    // Points the game at its "local" environment, moved to the given port, through the game's own setting
    // (EnvironmentPrefs.environment); the environment's port is put back afterwards.
    public sealed class LocalEnvironment : IDisposable
    {
        private readonly LoginConfig login = AppConfig.envConfigs["local"].Login;
        private readonly int port;

        public LocalEnvironment(int port)
        {
            // The environment's own port is kept and put back on Dispose. The environment choice
            // itself is not put back.
            this.port = login.port;
            login.port = port;
            EnvironmentPrefs.environment = "local";
        }

        public void Dispose()
        {
            login.port = port;
        }
    }
}
