/*
 * Unity coroutine yield instruction that holds the coroutine until NetworkManager reports
 * Connected, or until the deadline for its current state passes. The Disconnected and Connecting
 * states have separate deadlines, and both are fixed when the instruction is constructed.
 */
using System;
using UnityEngine;

public class TryConnectYieldInstruction : CustomYieldInstruction
{
    private NetworkManager networkManager;
    private DateTime disconnectedTimeoutAt;
    private DateTime connectingTimeoutAt;

    public TryConnectYieldInstruction(NetworkManager networkManager,
        float connectingTimeout, float timeoutSeconds) : base()
    {
        this.networkManager = networkManager;
        // The connectingTimeout argument sets the deadline used while Disconnected, and
        // timeoutSeconds sets the deadline used while Connecting.
        disconnectedTimeoutAt = DateTime.UtcNow.AddSeconds(connectingTimeout);
        connectingTimeoutAt = DateTime.UtcNow.AddSeconds(timeoutSeconds);
    }
        
    public override bool keepWaiting
    {
        get
        {
            switch (networkManager.State)
            {
                case NetworkManager.NetworkState.Disconnected:
                    // keepWaiting is read again on each check, so a state change between checks
                    // switches which deadline applies.
                    return DateTime.UtcNow < disconnectedTimeoutAt;
                case NetworkManager.NetworkState.Connecting:
                    return DateTime.UtcNow < connectingTimeoutAt;
                case NetworkManager.NetworkState.Connected:
                    return false;
                default:
                    // Any other state throws, which ends the waiting coroutine with this
                    // exception.
                    throw new InvalidOperationException("Unhandled state " + networkManager.State);
            }
        }
    }
}
