/*
 * Sends user-service commands. Execute wraps a command in a BaseReq carrying a sequence ID,
 * timestamp, app version and the current authentication ticket, lets the command fill its own
 * request, and sends it through Parent with a gateway header naming the service. Replies must pass
 * two gates before reaching the command's HandleResponse: first the gateway header, then the
 * decoded response header; either gate returning false drops the reply silently. In mocked
 * configuration nothing is sent and HandleMocked runs immediately. ExecuteCoroutine runs the same
 * path inside a coroutine that waits for the call to complete.
 */
using com.torvinex.network;
using com.torvinex.network.proto;
using com.torvinex.rpc.userservice;
using raksha;
using UnityEngine;

namespace com.torvinex.rpc
{
	public abstract class AbstractUserService : IRpcService
	{

	    public RpcServices Parent { get; set; }
        /// <summary>
        /// Incremented before each request, so the first request gets ID 1. Each service instance
        /// keeps its own sequence.
        /// </summary>
        private int rpcSequenceId;

	    public void OnResume() { }

        public void OnPause() { }

        public void Update()
        {
           
        }

        protected virtual void PopulateClientServerHeader(ClientServerMessageHeader header)
        {
            header.service = "userservice";
        }

        protected virtual bool ReceiveServerClientHeader(ServerClientMessageHeader header)
        {
            return Parent.Handler.ReceiveServerClientHeader(header);
        }

	    protected virtual void PopulateRequestHeader(BaseReq header)
	    {
	        // Sequence key
	        header.id = rpcSequenceId += 1;

	        header.timestamp = ServerTime.NowMs;

			header.appVersion = Parent.Handler.AppVersion;

	        // Requests sent before login carry no ticket. AllInOneLoginCommand sets
	        // Parent.Authentication once login succeeds.
	        if (Parent != null && Parent.Authentication != null)
	        {
	            header.authenticationTicket = Parent.Authentication.Ticket;
	        }
	    }

	    protected abstract bool ReceivedResponseHeader(BaseResp header);

	   

        // ReSharper disable once ParameterHidesMember
        public virtual void Execute(AbstractUserServiceCommand cmd)
	    {
	        BaseReq request = new BaseReq();

	        // Set before PopulateRequest so the command can reach Parent through Service when
	        // handling its reply.
	        cmd.Service = this;
	 
	        request.type = cmd.RpcType;
	        PopulateRequestHeader(request);

	        cmd.PopulateRequest(request);

	        // Construct client messge header
            ClientServerMessageHeader messageHeader = Parent.CreateClientServerHeader();
            PopulateClientServerHeader(messageHeader);

	        if (Parent.Config.Mocked)
	        {
	            cmd.CallStatus = new MockedNetworkCall();
                cmd.HandleMocked();
	        }
	        else
	        {
	            // Send and incrementally parse response
	            cmd.CallStatus = Parent.Send(messageHeader, request.ToBytes(), networkResp =>
	            {
	                // A null payload also ends handling, so the command never sees a response in
	                // that case.
	                if (ReceiveServerClientHeader(networkResp.header) == false || networkResp.payload == null)
	                {
	                    return;
	                }

	                BaseResp response = ProtoInput.FromBytes<BaseResp>(networkResp.payload);

	                // Inspect response header
	                if (ReceivedResponseHeader(response))
	                {
	                    cmd.HandleResponse(response);
	                }
	            }, (int)(cmd.CustomTimeoutSeconds * 1000));
	        }

	    }
		public Coroutine ExecuteCoroutine(AbstractUserServiceCommand cmd)
		{
		    cmd.Service = this;
            return Parent.StartProfiledCoroutine("UserServiceCommand", cmd.CoroutineExecution(Execute));
        }

	}
}
