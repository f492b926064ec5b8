using com.torvinex.cms;

namespace com.torvinex.rpc
{
    /// <summary>
    /// The content service: tells the game which version of each config the server has, and hands out newer ones.
    /// </summary>
    public class CMSService : AbstractRpcService<BatchRequestHeader, BatchResponseHeader, RequestHeader, ResponseHeader>
    {
        public override string ServiceName
        {
            get { return "cms"; }
        }
    }
}
