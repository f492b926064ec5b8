using com.torvinex.network;

namespace com.torvinex.rpc
{
    /// <summary>
    /// Something sent to the server, with the call that tells how it stands (null until it is queued or sent).
    /// </summary>
    public interface INetworkCommand
    {
        INetworkCall CallStatus { get; set; }
    }
}
