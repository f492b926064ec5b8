using com.torvinex.rpc;

namespace com.torvinex.cms
{
    /// <summary>
    /// Asks the content service for its version of one config (the variant the handle prefers); when that version is
    /// not the game's own, the response carries the config's bytes and the command holds a loader for them.
    /// </summary>
    public class GetConfigCommand : AbstractRpcCommand<GetConfigReq, GetConfigResp>
    {
        private readonly ConfigHandleBase handle;
        private readonly ConfigInfo clientInfo;
        private readonly long registrationDateMs;

        public GetConfigCommand(ConfigHandleBase handle, long registrationDateMs)
        {
            this.handle = handle;
            this.registrationDateMs = registrationDateMs;
            clientInfo = new ConfigInfo { type = handle.Name, variant = handle.PreferredVariant ?? "", version = handle.Version ?? "" };
        }

        /// <summary>The newer config, once the response has brought one.</summary>
        public ConfigLoader Loader { get; private set; }

        public override int RpcTypeCode
        {
            get { return 1; }
        }

        protected override void PopulateRequest(GetConfigReq request)
        {
            request.client = clientInfo;
            request.registrationDateMs = registrationDateMs;
        }

        protected override void HandleResponse(GetConfigResp response)
        {
            if (response.server != null && response.server.version != clientInfo.version && response.data.Length > 0)
            {
                Loader = new ConfigLoader(handle, clientInfo, response.server, response.data);
            }
        }
    }
}
