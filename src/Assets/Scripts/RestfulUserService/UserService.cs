/*
 * Interprets gateway and response headers for the user service. A gateway OK clears the profile's
 * maintenance mode, MaintenanceMode starts it, and any other gateway status is logged. Returning
 * false from either method makes AbstractUserService.Execute drop the reply without calling the
 * command's HandleResponse.
 */
using System.Diagnostics.CodeAnalysis;
using com.torvinex.logger;
using com.torvinex.network;
using com.torvinex.network.proto;
using com.torvinex.rpc;
using com.torvinex.rpc.userservice;
using raksha;
using UnityEngine;

public class UserService : AbstractUserService
{
    /// <summary>
    /// Replaces the base class's delegation to Parent.Handler entirely.
    /// </summary>
    protected override bool ReceiveServerClientHeader(ServerClientMessageHeader header)
    {

        if (header.status == GatewayStatus.Ok)
        {
            // The profile may not exist yet, so the maintenance toggle is skipped rather than
            // touching App.Instance.Profile.
            if (App.HasProfile)
            {
                App.Instance.Profile.StopMaintenanceMode();
            }

            return true;
        }
        
        if (header.status == GatewayStatus.MaintenanceMode)
        {
            if (App.HasProfile)
            {
                App.Instance.Profile.StartMaintenanceMode();
            }
			
        }
        else
		{
			Logger.Error("Gateway error: " + header.status);
		}

        return false;
    }

    protected override bool ReceivedResponseHeader(BaseResp header)
    {
        if (header.status == ReqRepStatus.OK)
        {
            return true;
            
        }

		Logger.Error("Userservice.ReceivedResponseHeader error " + header.status);

        return false;
    }
}
