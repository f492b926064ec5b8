namespace com.torvinex.network
{
    /// <summary>
    /// Where the game server's gateway is and how patiently to talk to it. Times are in milliseconds.
    /// </summary>
    public class NetworkConfiguration
    {
        public string host;
        public int port;
        public bool useSsl;

        /// <summary>How long connecting may take, and how long a message waits for its response unless its sender says otherwise.</summary>
        public int connectionTimeout;

        /// <summary>How many times a message that got no response in time is sent again.</summary>
        public int retryCount;

        /// <summary>How long to wait after a time-out before sending again.</summary>
        public int retryWaitTime;

        public INetworkLoggable logger;
    }
}
