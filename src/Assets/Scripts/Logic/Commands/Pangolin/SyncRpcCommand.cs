/*
 * Runs the sync call. The request carries the device cinta from the authentication service, a
 * fixed client version string and the device language. On reply, the network layer gets the ban
 * state, the profile with its restore and debug flags, and the league room, then marks the sync
 * complete and checks the league room request. An alliance and any server rewards in the reply are
 * then published as events.
 */
using com.torvinex.alliances;
using com.torvinex.pangolin.alliances.events;
using com.torvinex.rpc;
using com.torvinex.pangolin.commands;
using com.torvinex.pangolin.events;

public class SyncRpcCommand : AbstractRpcCommand<SyncReq, SyncResp>
{
    private const string CINTA_KEY = "CINTA";
    public override int RpcTypeCode
    {
        get { return (int)RpcType.Sync; }
    }

    protected override void PopulateRequest(SyncReq request)
    {
        request.deviceCinta = App.Instance.Network.ConnectionProvider.Services.Authentication.Cinta;
        request.clientVersion = "1.20.1.4082";
        request.language = DeviceSettings.Language;
    }

    protected override void HandleResponse(SyncResp response)
  {
        // Once a sync reply has arrived, the ban state is reported as false before the profile is
        // handed on.
        App.Instance.Network.OnBanInfo(false);
        App.Instance.Network.RecievedPlayerProfile(response.userProfile, response.restorePending, response.isDebug);
        App.Instance.Network.RecievedLeagueRoom(response.leagueRoom);
        // Completion is signalled only after the profile and league room have both been passed to
        // the network layer, and the league room check runs after that.
        App.Instance.Network.SyncCommandCompleted();
        App.Instance.Network.CheckRequestLeagueRoom();

        // No alliance event fires when the reply has no alliance.
        if (response.alliance != null)
        {
            Alliance alliance = new Alliance();
            alliance.Load(response.alliance);
            AllianceEventBus.EventBus.Fire(new GotMyAlliance() { alliance = alliance });
        }
        // Rewards that arrive with a sync are claimed with UserInitiated false. A null or empty
        // rewards array fires nothing.
        if(response.rewards != null && response.rewards.Length > 0)
        {
            App.Instance.Profile.EventBus.Fire(new ServerRewardClaimStartEvent{Rewards = response.rewards, UserInitiated = false});
        }
    }
}
