/*
 * Binds the accept-join-alliance request and response to an RPC command identified by a fixed type
 * code.
 */
using com.torvinex.alliances.rpc;
using com.torvinex.rpc;

namespace com.torvinex.pangolin.alliances
{
    public class AcceptJoinAllianceCommand : AbstractRpcCommand<AcceptJoinAllianceRequest, AcceptJoinAllianceResponse>
    {
        public override int RpcTypeCode
        {
            get { return 22; }
        }
    }
}
