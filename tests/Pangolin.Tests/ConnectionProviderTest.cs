using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Pangolin.Tests
{
    // The game's own login on start: App's NetworkManager logs in through ConnectionProvider to the environment that
    // EnvironmentPrefs chooses; here the "local" one, moved to a free port.
    public class ConnectionProviderTest : EngineTest
    {
        /// <summary>
        /// Port 0 lets the system pick a free port. The listener is stopped at once, so nothing
        /// listens there, which the offline tests rely on.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void TheGameLogsInToTheServerAndTheSyncReachesItsNetworkManager()
        {
            // Port 0 gives the server a free port, which is read back through server.Port.
            using (var server = new GameServer.Server(0))
            using (new LocalEnvironment(server.Port))
            {
                var app = AppBoot.Boot();

                // Network is checked for null first, because it does not exist yet on the first
                // steps after boot.
                AppBoot.RunUntil(() => app.Network != null && app.Network.HaveDoneInitialSync);

                var connection = app.Network.ConnectionProvider;
                Assert.True(connection.IsAuthenticated);
                Assert.False(string.IsNullOrEmpty(connection.Services.Authentication.Ticket));
                // a first sync with no profile on the server gives the profile the account's clide
                Assert.Equal(connection.Services.Authentication.Clide, app.Profile.ServerClide);
            }
        }

        [Fact]
        public void WithNoServerTheLoginEndsInOfflineMode()
        {
            using (new LocalEnvironment(FreePort()))
            {
                var app = AppBoot.Boot();
                // Waits until the automatic login has given up and the network is Disconnected, so
                // the Connect below starts from a settled state.
                AppBoot.RunUntil(() => app.Network != null && app.Network.ConnectionProvider != null &&
                    app.Network.ConnectionProvider.LoginManager != null && app.Network.State == NetworkManager.NetworkState.Disconnected);

                LoginResult result = null;
                // The callback only stores the result, and RunUntil polls for it.
                app.Network.ConnectionProvider.Connect(AppConfig.Selected().Login, r => result = r);
                AppBoot.RunUntil(() => result != null);

                Assert.Equal(LoginResult.Code.OfflineMode, result.code);
                Assert.False(app.Network.HaveDoneInitialSync);
            }
        }

        [Fact]
        public void WithNoServerEachAccountRecoveryTriedEndsInItsFailure()
        {
            using (new LocalEnvironment(FreePort()))
            {
                var app = AppBoot.Boot();
                AppBoot.RunUntil(() => app.Network != null && app.Network.State == NetworkManager.NetworkState.Disconnected);
                int failures = 0;
                // Only calls with a null argument are counted, each one taken as a failed
                // recovery.
                app.Network.OnRecoverLogin += cinta => failures += cinta == null ? 1 : 0;

                // Two rounds check that a recovery tried after a failed one still reports its own
                // failure. Each wait needs the count to reach exactly the attempt number.
                for (int attempt = 1; attempt <= 2; attempt++)
                {
                    app.StartCoroutine(app.Network.RecoverAccount("RECOVERY"));
                    AppBoot.RunUntil(() => failures == attempt);
                }
            }
        }
    }
}
