/*
 * Base class for user-service commands. Subclasses supply the request type, fill the request and
 * handle the response, while the service records the network call in CallStatus.
 * CoroutineExecution runs the given execute method, then yields one frame at a time until the call
 * reports Completed.
 */
using System;
using System.Collections;
using com.torvinex.network;
using com.torvinex.network.proto;
using com.torvinex.rpc.userservice;
using raksha;
using UnityEngine;

namespace com.torvinex.rpc
{

	public abstract class AbstractUserServiceCommand : INetworkCommand
	{
	    public bool HasReceived
	    {
	        get { return CallStatus != null && CallStatus.Status == NetworkCallStatus.Completed; }
	    }

	    public IRpcService Service { get; set; }
        
	    public abstract ReqRepType RpcType { get; }
        // ReSharper disable once ParameterHidesMember
	    public abstract void PopulateRequest(BaseReq baseRequest);
        // ReSharper disable once ParameterHidesMember
        public abstract void HandleResponse(BaseResp response);
	    public INetworkCall CallStatus { get; set; }

	    public float CustomTimeoutSeconds
	    {
	        get { return .0f; }
	    }

	    public virtual IEnumerator CoroutineExecution(Action<AbstractUserServiceCommand> executeMethod)
	    {
	        executeMethod.Invoke(this);
	        while (!HasReceived)
	        {
	            yield return null;
	        }
	    }

	    public virtual void HandleMocked(){
			// Subclasses that do not override this throw when the service runs in mocked mode.
			throw new NotImplementedException(GetType().FullName + ".HandleMocked()");
		}
	}
}
