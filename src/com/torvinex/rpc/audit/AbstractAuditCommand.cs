using com.torvinex.network;
using raksha;

namespace com.torvinex.rpc.audit
{
    /// <summary>
    /// A command that only tells the server something: it fills in its request and reads no response.
    /// </summary>
    public abstract class AbstractAuditCommand<ReqType> : IAuditCommand
        where ReqType : ProtoItem, new()
    {
        public INetworkCall CallStatus { get; set; }

        public abstract int RpcTypeCode { get; }

        protected abstract void PopulateRequest(ReqType request);

        public virtual bool ReceivedError(RpcError error)
        {
            return false;
        }

        public ProtoItem CreateRequest()
        {
            var request = new ReqType();
            PopulateRequest(request);
            return request;
        }
    }
}
