/*
 * Persisted RPC that tells the server an event mission has started. It carries only the event and
 * mission ids, which are saved to and restored from PersistedStartEventMission. It sends no
 * profile, never supersedes other requests and ignores the response.
 */
using com.torvinex.rpc;
using com.torvinex.pangolin.commands;
using com.torvinex.pangolin.model;

public class StartEventMissionRpcCommand : AbstractPersistedGameServiceRpc<StartEventMissionReq, StartEventMissionResp, PersistedStartEventMission>
{
    string eventId;
    string missionId;

    /// <summary>
    /// Needed by NetworkTransactionLog, which creates commands through Activator during its type
    /// scan and on reload.
    /// </summary>
    public StartEventMissionRpcCommand()
    {
    }

    public StartEventMissionRpcCommand(string eventId, string missionId)
    {
        this.eventId = eventId;
        this.missionId = missionId;
    }

    public override RpcType RpcEnumType
    {
        get
        {
            return RpcType.StartEventMission;
        }
    }

    protected override void PopulateRequest(StartEventMissionReq request)
    {
        request.eventId = eventId;
        request.missionId = missionId;
    }

    protected override void HandleResponse(StartEventMissionResp response)
    {
    }

    public override NetworkRequestSupercedability IsSupercededBy(IPersistedNetworkRequest subsequent)
    {
        // we don't supercede anything, nor do we know any other player profile data.  Anything needing
        // to know would be subsequent 
        return NetworkRequestSupercedability.DoesNotSupercede;
    }

    protected override void Load(PersistedStartEventMission item)
    {
        eventId = item.eventId;
        missionId = item.missionId;
    }

    public override PersistedStartEventMission SaveImpl()
    {
        return new PersistedStartEventMission()
            {
                eventId = this.eventId,
                missionId = this.missionId,
            };
    }

    public override bool DoesSendProfile()
    {
        // Because this returns false, MarkDispatched leaves the last profile send time unchanged.
        return false;
    }

    public override string ToString()
    {
        return this.GetType().Name + " eventId: " + eventId + " missionId: " + missionId;
    }
}
