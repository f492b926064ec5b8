/*
 * Queued, persistable request that asks the server to put the player in a league room tier,
 * optionally carrying a profile snapshot. SaveImpl stores the tier id, the promotion flag and the
 * profile. Load turns the id back into a tier from game config. The queue calls IsSupercededBy to
 * weigh this request against later queued ones. On reply the league room goes to the network
 * layer, and for a promotion the profile is told to promote to the wanted tier.
 */
using System;
using System.Diagnostics;
using com.torvinex.pangolin.commands;
using com.torvinex.pangolin.config;
using Debug = UnityEngine.Debug;
using UnityEngine;
using com.torvinex.pangolin.model;

public class UpdateLeagueRoomRpcCommand : AbstractPersistedGameServiceRpc<UpdateLeagueRoomReq, UpdateLeagueRoomResp, PersistedUpdateLeagueRoom>, com.torvinex.pangolin.network.IProfileAttachedCommand
{

    /// <summary>
    /// Stays null after the parameterless constructor until Load runs. PopulateRequest,
    /// HandleResponse and SaveImpl dereference it, and only ToString checks it for null.
    /// </summary>
    private LeagueRoomTemplate WantedTier;

    private Boolean beingPromoted;
    private UserProfileTO profileTo = null;

    /// <summary>
    /// Leaves every field at its default, so Load must fill them.
    /// </summary>
    public UpdateLeagueRoomRpcCommand() { }

    public UpdateLeagueRoomRpcCommand(LeagueRoomTemplate wantedTier, Boolean beingPromoted)
    {   
        WantedTier = wantedTier;
        this.beingPromoted = beingPromoted;
    }

    public override RpcType RpcEnumType { get { return RpcType.UpdateLeagueRoom; } }

    public void SetProfile(UserProfileTO to)
    {
        // A deep copy, so later edits to the caller's profile don't change what this command sends
        // or persists.
        this.profileTo = (UserProfileTO) to.DeepCopy();
    }

    protected override void PopulateRequest(UpdateLeagueRoomReq request)
    {
        Debug.Log("UpdateLeagueRoomRpcCommand - PopulateRequest - WantedTier=" + WantedTier);
        request.tierId = WantedTier.id;    
        // This is null when SetProfile was never called. DoesSendProfile reports exactly that
        // case.
        request.profile = this.profileTo;
    }

    protected override void HandleResponse(UpdateLeagueRoomResp response)
    {
        Debug.Log("UpdateLeagueRoomRpcCommand - HandleResponse - WantedTier=" + WantedTier);
        App.Instance.Network.RecievedLeagueRoom(response.leagueRoom);
        // The promotion is applied only after the server has answered.
        if (beingPromoted)
        {
            App.Instance.Profile.LeaguePromotion(WantedTier.Tier);
        }
    }

    /// <summary>
    /// Compares against a later UpdateLeagueRoom command. A later non-promotion is discarded. A
    /// later promotion supersedes this one when this is not a promotion, and is discarded when both
    /// promote to the same tier. Two promotions to different tiers, or any other command type, give
    /// CannotGoFurtherBack. Example: this is a plain move to tier A and the later one promotes to
    /// tier B, which gives Supercedes.
    /// </summary>
    public override NetworkRequestSupercedability IsSupercededBy(IPersistedNetworkRequest subsequent)
    {
        UpdateLeagueRoomRpcCommand subsequentUpdateLeagueRoomRpcCommand = subsequent as UpdateLeagueRoomRpcCommand;
        if (subsequentUpdateLeagueRoomRpcCommand != null)
        {
            if (subsequentUpdateLeagueRoomRpcCommand.beingPromoted)
            {
                if (!this.beingPromoted)
                {
                    return NetworkRequestSupercedability.Supercedes;
                }
                else if (subsequentUpdateLeagueRoomRpcCommand.WantedTier == this.WantedTier)
                {
                    return NetworkRequestSupercedability.NewerShouldBeDiscarded;
                }
            }
            else
            {
                return NetworkRequestSupercedability.NewerShouldBeDiscarded;
            }
        }

        return NetworkRequestSupercedability.CannotGoFurtherBack;
    }

    protected override void Load(PersistedUpdateLeagueRoom item)
    {
        // Only the tier id is persisted, so the template is looked up again from config.
        this.WantedTier = GameConfigHandler.Instance.Data.GetLeagueRoomDatabaseById(item.wantedTier);
        this.beingPromoted = item.beingPromoted;
        this.profileTo = item.profile;
    }

    public override PersistedUpdateLeagueRoom SaveImpl() {
        return new PersistedUpdateLeagueRoom {
            wantedTier = this.WantedTier.id,
            beingPromoted = this.beingPromoted,
            profile = this.profileTo
        };
    }

    /// <summary>
    /// UpdateProfileAuditCommand.IsSupercededBy checks this to decide whether a queued audit has
    /// become redundant.
    /// </summary>
    public override bool DoesSendProfile() {
        return this.profileTo != null;
    }

    public override string ToString() {
        // GetType returns the runtime type, so the log text shows the actual class name.
        return base.GetType().Name + " tier=" + (this.WantedTier == null ? "NULL" : this.WantedTier.Tier.ToString()) + " beingPromoted=" + this.beingPromoted;
    }
}
