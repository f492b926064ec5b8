/*
 * Audit command that sends an empty ping request under the fixed RPC type code 1 rather than a
 * value from the RpcType enum.
 */
using com.torvinex.rpc;
using com.torvinex.rpc.audit;
using com.torvinex.pangolin.commands;

public class PingAuditCommand : AbstractAuditCommand<PingReq>
{
    public PingAuditCommand() : base()
    {
    }
    
    public override int RpcTypeCode
    {
        get
        {
            return 1;
        }
    }
    
    protected override void PopulateRequest(PingReq request)
    {
    }
}
