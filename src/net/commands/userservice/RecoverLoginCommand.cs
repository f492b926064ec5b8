/*
 * Sends a recover-login RPC carrying an uppercased recovery code and a detach flag, then exposes
 * the cinta returned in the response.
 */
using com.torvinex.pangolin;
using com.torvinex.rpc;
using com.torvinex.rpc.userservice;


public class RecoverLoginCommand : AbstractUserServiceCommand
{
    private string recoveryCode;
    private bool detachOldCintas;

    public RecoverLoginCommand(string code, bool detachOldCintas)
    {
        // ToUpper makes the code case-insensitive for callers; a null code throws
        // NullReferenceException here.
        this.recoveryCode = code.ToUpper();
        this.detachOldCintas = detachOldCintas;
    }

    public string RecoveredCinta { get; private set; }

    public override ReqRepType RpcType
    {
        get { return ReqRepType.RecoverLogin; }
    }
    
    public override void PopulateRequest(BaseReq baseRequest)
    {
        ReqRecoverLogin req = new ReqRecoverLogin();
        req.detachOldCintas = detachOldCintas;
        req.recoveryCode = recoveryCode;

        baseRequest.reqRecoverLogin = req;
    }

    public override void HandleResponse(BaseResp response)
    {
        // Left null when the response carries no recover-login payload.
        RecoveredCinta = response.respRecoverLogin != null ? response.respRecoverLogin.cinta : null;
    }
}
