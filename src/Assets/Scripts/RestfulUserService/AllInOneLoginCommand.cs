/*
 * Builds the all-in-one login request for the user service and, on a successful reply, stores the
 * returned authentication ticket on the service's parent so later requests carry it.
 * AbstractUserService.Execute calls PopulateRequest before sending and HandleResponse once a reply
 * passes its header checks. In mocked mode HandleMocked installs an empty ticket instead.
 */
using com.torvinex.network;
using com.torvinex.network.proto;
using com.torvinex.rpc;
using com.torvinex.rpc.userservice;
using raksha;
using UnityEngine;

public class AllInOneLoginCommand : AbstractUserServiceCommand
{
    public string Username;
    public string Cinta;
    public LoginBy LoginBy;
    public AuthTicket AuthTicket;
    /// <summary>
    /// Defaults to None and is copied into every request unchanged, whichever login path is chosen.
    /// </summary>
    public ReqAllInOneLogin.MigrationType MigrationType = ReqAllInOneLogin.MigrationType.None;

    public override ReqRepType RpcType
    {
        get { return ReqRepType.AllInOneLogin; }
    }

    public override void PopulateRequest(BaseReq baseRequest)
    {
        var request = new ReqAllInOneLogin();
        baseRequest.reqAllInOneLogin = request;
        // Username takes precedence: if both Username and Cinta are set, only the username is sent
        // and LoginBy is forced to USERNAME. The LoginBy field is used only when neither string is
        // set.
        if (Username != null)
        {
            request.loginBy = LoginBy.USERNAME;
            request.username = Username;
        }
        else if (Cinta != null)
        {
            request.loginBy = LoginBy.CINTA;
            request.cinta = Cinta;
        }
        else
        {
            request.loginBy = LoginBy;
        }
        
		Debug.LogFormat("Login cinta={0} username={1}",request.cinta,request.username);
        request.migrateLogins = MigrationType;
    }

    public override void HandleResponse(BaseResp response)
    {
		// A non-OK status leaves both AuthTicket and the parent's authentication unchanged.
		if (response.status == ReqRepStatus.OK) 
		{
			var respAllInOneLogin = response.respAllInOneLogin;

			// Assigning a fresh ticket to Service.Parent.Authentication makes
			// PopulateRequestHeader attach its Ticket to every later request.
			AuthTicket = new AuthTicket();
			AuthTicket.Cinta = respAllInOneLogin.cinta;
			AuthTicket.Clide = respAllInOneLogin.clide;
			AuthTicket.Ticket = respAllInOneLogin.authenticationTicket;

			Service.Parent.Authentication = AuthTicket;
		}
    }

    public override void HandleMocked()
    {
        Service.Parent.Authentication = new AuthTicket();
	}
}
