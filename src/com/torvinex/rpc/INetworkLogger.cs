using com.torvinex.network.proto;
using raksha;

namespace com.torvinex.rpc
{
    /// <summary>
    /// Logs what the batched services send: each request as it is made, and each batch as it goes.
    /// </summary>
    public interface INetworkLogger
    {
        void LogExecCmd(IRpcService service, IAuditCommand cmd, Request req, ProtoItem header, ProtoItem body);

        void LogFlushingBatch(IRpcService service, ClientServerMessageHeader header, BatchRequest batch);
    }
}
