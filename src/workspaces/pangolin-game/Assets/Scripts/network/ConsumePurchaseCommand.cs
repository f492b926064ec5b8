/*
 * Non-persisted RPC that sends a store purchase receipt, with its store type, currency code, local
 * price and store locale, for the server to consume. The response goes to the callback given at
 * construction.
 */
using System;
using com.torvinex.eventbus;
using com.torvinex.pangolin.commands;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using com.torvinex.rpc;

public class ConsumePurchaseCommand : AbstractGameServiceRpc<ConsumePurchaseReq, ConsumePurchaseResp
>
{
    private StoreType storeType;
    private string currencyCode;
    private string localPrice;
    private string storeLocale;
    private string receiptJson;
    private string sessionId;
    private long sessionStartTime;
    private string appVersion;
    private string appId;
    private Action<ConsumePurchaseResp> onReponse;

    public ConsumePurchaseCommand(StoreType storeType, string currencyCode, string localPrice, string storeLocale,
        string receiptJson, Action<ConsumePurchaseResp> onResponse) : base()
    {
        this.storeType = storeType;
        this.currencyCode = currencyCode;
        this.localPrice = localPrice;
        this.storeLocale = storeLocale;
        this.receiptJson = receiptJson;
        this.onReponse = onResponse;
    }
    
    public override RpcType RpcEnumType
    {
        get
        {
            return RpcType.ConsumePurchase;
        }
    }
    
    protected override void PopulateRequest(ConsumePurchaseReq request)
    {
        request.storeType = storeType;
        request.currencyCode = currencyCode;
        request.localPrice = localPrice;
        // The receipt JSON is forwarded exactly as the caller supplied it.
        request.receiptJson = receiptJson;
        request.storeLocale = storeLocale;
    }

    protected override void HandleResponse(ConsumePurchaseResp response)
    {
        // Only the response reaches the callback; this class has no error override, so failures do
        // not invoke it.
        onReponse(response);
    }
}
