/*
 * Base for game-service RPC commands, where each subclass names its call with an RpcType value
 * that is sent as the integer RpcTypeCode.
 */
using com.torvinex.rpc;
using com.torvinex.pangolin.commands;
using raksha;

public abstract class AbstractGameServiceRpc<ReqType, RespType> : AbstractRpcCommand<ReqType, RespType>
    where ReqType : ProtoItem, new()
    where RespType : ProtoItem
{
    public abstract RpcType RpcEnumType { get; }

    public override int RpcTypeCode
    {
        get { return (int) RpcEnumType; }
    }
}
