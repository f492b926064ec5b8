/*
 * Binds the cancel-join-alliance request and response to an RPC command identified by a fixed type
 * code.
 */
using com.torvinex.alliances.rpc;
using com.torvinex.rpc;

namespace com.torvinex.pangolin.alliances
{
    public class CancelJoinAllianceCommand : AbstractRpcCommand<CancelJoinAllianceRequest, CancelJoinAllianceResponse>
    {
        public override int RpcTypeCode
        {
            get { return 24; }
        }
    }
}
