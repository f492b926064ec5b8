// Stands in for the game server's content service: it holds no configs of its own, so each config the game has is
// the newest there is.
using com.torvinex.cms;
using com.torvinex.rpc;
using raksha;

namespace GameServer
{
    public class CmsStandIn
    {
        public BatchResponse Answer(BatchRequest batch)
        {
            return Server.AnswerBatch(batch, null, request =>
            {
                if (request.rpcType != 1)
                {
                    throw new RpcFault(ErrorCode.NOT_FOUND, "no such content request " + request.rpcType);
                }
                var get = ProtoInput.FromBytes<GetConfigReq>(request.body);
                return new GetConfigResp { server = get.client };
            });
        }
    }
}
