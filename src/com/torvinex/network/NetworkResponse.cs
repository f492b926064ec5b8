using com.torvinex.network.proto;

namespace com.torvinex.network
{
    /// <summary>
    /// What came back for a message: the gateway's header, and the service's payload (null when the gateway sent none).
    /// </summary>
    public class NetworkResponse
    {
        public ServerClientMessageHeader header;
        public byte[] payload;
    }
}
