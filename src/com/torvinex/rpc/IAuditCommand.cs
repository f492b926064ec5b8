using raksha;

namespace com.torvinex.rpc
{
    /// <summary>
    /// A request to a batched service (AbstractRpcService): its rpc type, the request it sends, and what it makes of an
    /// error. An audit only tells the server something; an IRpcCommand also reads the response.
    /// </summary>
    public interface IAuditCommand : INetworkCommand
    {
        int RpcTypeCode { get; }

        ProtoItem CreateRequest();

        /// <summary>Hears the server's error for this request, or a network error; true when it has handled it.</summary>
        bool ReceivedError(RpcError error);
    }
}
