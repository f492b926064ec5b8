/*
 * Persisted RPC that reports a completed event mission together with a profile snapshot supplied
 * through SetProfile. The event id, mission id and profile are saved to and restored from
 * PersistedCompleteEventMission, so the request can be replayed after a restart. It never
 * supersedes other queued requests. Because DoesSendProfile is true, dispatching it updates the
 * last profile send time.
 */
using com.torvinex.rpc;
using com.torvinex.pangolin.commands;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using com.torvinex.pangolin.network;

public class CompleteEventMissionRpcCommand : AbstractPersistedGameServiceRpc<CompleteEventMissionReq, CompleteEventMissionResp, PersistedCompleteEventMission>, IProfileAttachedCommand
{
    string eventId;
    string missionId;

    UserProfileTO profile;

    /// <summary>
    /// Needed by NetworkTransactionLog, which creates commands through Activator during its type
    /// scan and on reload.
    /// </summary>
    public CompleteEventMissionRpcCommand()
    {
    }

    public CompleteEventMissionRpcCommand(string eventId, string missionId)
    {
        this.eventId = eventId;
        this.missionId = missionId;
    }

    public override RpcType RpcEnumType
    {
        get
        {
            return RpcType.CompleteEventMission;
        }
    }

    public void SetProfile(UserProfileTO to)
    {
        // Stores DeepCopy's result rather than the caller's object. profile stays null until this
        // is called, and PopulateRequest sends it as it stands.
        profile = (UserProfileTO)to.DeepCopy();
    }

    protected override void PopulateRequest(CompleteEventMissionReq request)
    {
        request.eventId = eventId;
        request.missionId = missionId;
        request.userProfile = profile;
    }

    protected override void HandleResponse(CompleteEventMissionResp response)
    {
    }

    public override NetworkRequestSupercedability IsSupercededBy(IPersistedNetworkRequest subsequent)
    {
        // we don't supercede anything, nor do we know any other player profile data.  Anything needing
        // to know would be subsequent 
        return NetworkRequestSupercedability.DoesNotSupercede;
    }

    protected override void Load(PersistedCompleteEventMission item)
    {
        eventId = item.eventId;
        missionId = item.missionId;
        // A reloaded command sends the profile that was saved with it, not the current one.
        profile = item.userProfile;
    }

    public override PersistedCompleteEventMission SaveImpl()
    {
        return new PersistedCompleteEventMission()
            {
                eventId = this.eventId,
                missionId = this.missionId,
                userProfile = profile
            };
    }

    public override bool DoesSendProfile()
    {
        return true;
    }

    public override string ToString()
    {
        return this.GetType().Name + " eventId: " + eventId + " missionId: " + missionId;
    }
}
