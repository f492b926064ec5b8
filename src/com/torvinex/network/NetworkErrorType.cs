namespace com.torvinex.network
{
    public enum NetworkErrorType
    {
        /// <summary>The gateway could not be reached in time.</summary>
        CONNECTION_FAILED,

        /// <summary>The connection was lost.</summary>
        NETWORK_DISCONNECTED,

        /// <summary>A message got no response, however often it was sent.</summary>
        NETWORK_TIMEOUT
    }
}
