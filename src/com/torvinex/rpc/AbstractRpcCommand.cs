using com.torvinex.network;
using raksha;

namespace com.torvinex.rpc
{
    /// <summary>
    /// A command of a batched service: fills in its request, and handles its response or its error.
    /// A response type that cannot be made (ProtoItem itself) means the response has no body: it is handed on as null.
    /// </summary>
    public abstract class AbstractRpcCommand<ReqType, RespType> : IRpcCommand
        where ReqType : ProtoItem, new()
        where RespType : ProtoItem
    {
        public INetworkCall CallStatus { get; set; }

        public abstract int RpcTypeCode { get; }

        protected virtual void PopulateRequest(ReqType request)
        {
        }

        protected virtual void HandleResponse(RespType response)
        {
        }

        /// <summary>True when the error has been handled; else it goes to the services' handler.</summary>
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

        public void ReceivedResponse(byte[] body)
        {
            HandleResponse(typeof(RespType).IsAbstract ? null : ProtoInput.FromBytes<RespType>(body));
        }
    }
}
