/*
 * Game-service RPC that asks the server to start the event with the given id. It is not persisted,
 * so it is not kept across restarts. The server's response is handed straight to the callback
 * supplied at construction.
 */
using System;
using com.torvinex.pangolin.commands;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using com.torvinex.rpc;

public class StartEventCommand : AbstractGameServiceRpc<StartEventReq, StartEventResp
>
{
    private string eventId;
    private Action<StartEventResp> responseHandler;

    public StartEventCommand(string eventId, Action<StartEventResp> responseHandler) : base()
    {
        this.eventId = eventId;
        this.responseHandler = responseHandler;
    }
    
    public override RpcType RpcEnumType
    {
        get
        {
            return RpcType.StartEvent;
        }
    }
    
    protected override void PopulateRequest(StartEventReq request)
    {
        request.eventId = eventId;
    }

    protected override void HandleResponse(StartEventResp response)
    {
        // Invoking a null delegate throws NullReferenceException, so the constructor needs a
        // non-null handler.
        responseHandler(response);
	}
}
