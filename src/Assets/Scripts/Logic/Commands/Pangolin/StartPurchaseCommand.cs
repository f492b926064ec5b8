/*
 * Sends a start-purchase request for a store type and an in-app purchase chest id, then passes the
 * server's reply to a callback the caller supplies. The constructor captures all three values,
 * PopulateRequest copies the two ids into the request, and HandleResponse forwards the response.
 */
using com.torvinex.pangolin.commands;
using System;
using com.torvinex.pangolin.model;

public class StartPurchaseCommand : AbstractGameServiceRpc<StartPurchaseReq, StartPurchaseResp>
{
    StoreType storeType;
    string iapChestId;

    Action<StartPurchaseResp> responseHandler;

    public StartPurchaseCommand(StoreType storeType, string iapChestId, Action<StartPurchaseResp> responseHandler) {
        this.storeType = storeType;
        this.iapChestId = iapChestId;
        this.responseHandler = responseHandler;
    }

    public override RpcType RpcEnumType { get { return RpcType.StartPurchase; } }

    protected override void PopulateRequest(StartPurchaseReq request)
    {
        request.storeType = this.storeType;
        request.inAppPurchaseChestId = this.iapChestId;
    }

    protected override void HandleResponse(StartPurchaseResp response)
    {
        // The callback gets the response unchanged, and this command keeps nothing from it.
        responseHandler(response);
    }
}
