/*
 * Persisted RPC whose request and response bodies are both empty, so only the shared header fields
 * matter. Its persisted record carries just the base fields. IsSupercededBy always returns
 * CannotGoFurtherBack.
 */
using com.torvinex.rpc;
using com.torvinex.pangolin.commands;
using com.torvinex.pangolin.model;
using com.torvinex.rpc.audit;
using raksha;

public class CompleteRestoreAuditCommand : AbstractPersistedGameServiceRpc<CompleteRestoreAudit, ProtoItem, PersistedCompleteRestoreAudit>
{
    public CompleteRestoreAuditCommand() : base()
    {
        // Runs on every construction, including NetworkTransactionLog's type scan. On reload, Load
        // then replaces these values with the stored ones.
        SetCurrentConfig();
    }

    public override RpcType RpcEnumType
    {
        get
        {
            return RpcType.CompleteRestoreAudit;
        }
    }

    protected override void PopulateRequest(CompleteRestoreAudit request)
    {
    }

    protected override void HandleResponse(ProtoItem response)
    {
    }

    public override NetworkRequestSupercedability IsSupercededBy(IPersistedNetworkRequest subsequent)
    {
        return NetworkRequestSupercedability.CannotGoFurtherBack;
    }

    protected override void Load(PersistedCompleteRestoreAudit item)
    {
    }

    public override PersistedCompleteRestoreAudit SaveImpl()
    {
        return new PersistedCompleteRestoreAudit();
    }

    public override bool DoesSendProfile()
    {
        return false;
    }
}
