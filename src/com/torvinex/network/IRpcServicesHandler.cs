using com.torvinex.network.proto;
using com.torvinex.rpc;

namespace com.torvinex.network
{
    /// <summary>
    /// The game's side of RpcServices: told of the connection's state, fills in and reads the gateway's message
    /// headers, and hears the errors that no command handled.
    /// </summary>
    public interface IRpcServicesHandler
    {
        string AppVersion { get; }

        void OnNetworkConnected();

        void OnNetworkDisconnected();

        void OnNetworkError(NetworkErrorType errorType);

        /// <summary>
        /// Fills in the gateway's header of each message the client sends.
        /// </summary>
        void PopulateClientServerHeader(ClientServerMessageHeader header);

        /// <summary>Reads the gateway's header of a response; false when the response is not to be used.</summary>
        bool ReceiveServerClientHeader(ServerClientMessageHeader header);

        /// <summary>
        /// Gets only the errors that no command handled.
        /// </summary>
        void ReceivedUnhandledError(RpcError err);
    }
}
