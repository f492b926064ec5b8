/*
 * Persisted RPC that claims rewards from the server. Create takes a backup copy of the current
 * profile. PopulateRequest applies the rewards to the live profile and sends the updated profile
 * along with the reward ids. HandleResponse fires ServerRewardClaimCompleteEvent with the rewards
 * that did not fail. ReceivedError restores the backup and fires the same event with null rewards.
 * The rewards and backup are persisted, but userInitiated is not, so a reloaded command reports
 * false.
 */
using System;
using System.Linq;
using com.torvinex.eventbus;
using com.torvinex.logger;
using com.torvinex.network;
using com.torvinex.pangolin.commands;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using com.torvinex.rpc;

public class ConsumeRewardsCommand : AbstractPersistedGameServiceRpc<ConsumeRewardsReq, ConsumeRewardsResp, PersistedConsumeRewards>
{
    Reward[] rewards;
    bool userInitiated;
    UserProfileTO backupProfile;

    public ConsumeRewardsCommand() : base()
    {
    }

    /// <summary>
    /// Private, so Create is the way to build a command that carries rewards.
    /// </summary>
    ConsumeRewardsCommand(Reward[] rewards, UserProfileTO backupProfile) : this()
    {
        this.rewards = rewards;
        this.backupProfile = backupProfile;
    }

    public override RpcType RpcEnumType
    {
        get
        {
            return RpcType.ConsumeRewards;
        }
    }

    public static ConsumeRewardsCommand Create(Reward[] rewards, bool userInitiated)
    {
        var profile = App.Instance.Profile.PopulateToTO();
        // Deserializing the serialized profile yields a separate object, so later changes to the
        // live profile leave the backup as it was.
        profile = raksha.ProtoItem.FromBytes<UserProfileTO>(profile.ToBytes(), null);
        return new ConsumeRewardsCommand(rewards, profile)
            {
                userInitiated = userInitiated,
            };
    }
    
    protected override void PopulateRequest(ConsumeRewardsReq request)
    {
        var profile = App.Instance.Profile;
        // The rewards are applied locally before serializing, so the sent profile already includes
        // them; the backup is what allows undoing this on error.
        profile.ApplyServerRewards(rewards);
        request.userProfile = profile.PopulateToTO();
        request.rewardIds = Array.ConvertAll(rewards, r => r.Id);
    }

    protected override void HandleResponse(ConsumeRewardsResp response)
    {
        // A reward counts as successful unless some result with its id has Failed status. For
        // example, with rewards A and B and results [A Failed], only B is reported.
        var successfulRewards = ArrayUtils.FindAll(rewards, r => !DidRewardFail(r, response.results));
        
        App.Instance.Profile.EventBus.Fire(new ServerRewardClaimCompleteEvent
            {
                Rewards = successfulRewards,
                UserInitiated = userInitiated
            });
    }

    static bool DidRewardFail(Reward reward, ConsumeRewardResult[] consumeRewardResults)
    {
        return ArrayUtils.Exists(consumeRewardResults, (rr) => rr.rewardId == reward.Id && rr.result == ConsumeRewardResultStatus.Failed);
    }

    public override bool ReceivedError(RpcError error)
    {
        // The base class's return value is passed through unchanged.
        bool fail = base.ReceivedError(error);
        // With no backup, the live profile is left as it is, including the rewards already
        // applied.
        if (backupProfile != null)
        {
            Logger.WarnCh("reward", "Restoring player from backup", backupProfile);
            App.Instance.Profile.PopulateFromTO(backupProfile);
        }

        // Null Rewards tells listeners that the claim failed.
        App.Instance.Profile.EventBus.Fire(new ServerRewardClaimCompleteEvent
            {
                Rewards = null,
                UserInitiated = userInitiated
            });
        
        return fail;
    }
    
    public override NetworkRequestSupercedability IsSupercededBy(IPersistedNetworkRequest subsequent)
    {
        return NetworkRequestSupercedability.CannotGoFurtherBack;
    }

    protected override void Load(PersistedConsumeRewards item)
    {
        rewards = item.rewards;
        // userInitiated is not restored here, so it stays false after a reload.
        backupProfile = item.backupProfile;
    }

    public override PersistedConsumeRewards SaveImpl()
    {
        return new PersistedConsumeRewards { rewards = rewards, backupProfile = backupProfile };
    }

    public override bool DoesSendProfile()
    {
        return true;
    }
}
