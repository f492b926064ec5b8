namespace com.torvinex.network
{
    /// <summary>
    /// Takes the connection's log lines.
    /// </summary>
    public interface INetworkLoggable
    {
        void LogNetwork(string message);

        void LogNetworkError(string message);
    }
}
