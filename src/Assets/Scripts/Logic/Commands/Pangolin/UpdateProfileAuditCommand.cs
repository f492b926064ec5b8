/*
 * Queued, persistable request that uploads a deep-copied user profile snapshot along with the
 * device cinta read from environment prefs. It counts as valid only when the profile has a name
 * and a server clide. It waits for dispatch until the configured nominal interval has passed since
 * the last profile send. Any later queued request that also sends a profile supersedes it. After
 * the reply, a UserProfileSent event carries the snapshot.
 */
using System;
using System.Diagnostics;
using com.torvinex.pangolin.commands;
using Debug = UnityEngine.Debug;
using UnityEngine;
using com.torvinex.pangolin.model;
using com.torvinex.pangolin.events;
using raksha;

public class UpdateProfileAuditCommand : AbstractPersistedGameServiceRpc<UpdateProfileAudit, ProtoItem, PersistedUpdateProfileAudit>, com.torvinex.pangolin.network.IProfileAttachedCommand
{
    private const string CINTA_KEY = "CINTA";
    private UserProfileTO Profile;

    public UpdateProfileAuditCommand() {}
    public override RpcType RpcEnumType { get { return RpcType.UpdateProfileAudit; } }

    public void SetProfile(UserProfileTO to)
    {
        // A deep copy, so later profile changes don't alter the queued or persisted snapshot.
        this.Profile = (UserProfileTO) to.DeepCopy();
    }

    protected override void PopulateRequest(UpdateProfileAudit request)
    {
        // Read at send time from the same "CINTA" prefs key CintaProvider writes. It is an empty
        // string when that key is unset.
        request.deviceCinta = EnvironmentPrefs.GetString(CINTA_KEY, string.Empty);
        request.userProfile = this.Profile;
    }

    protected override void HandleResponse(ProtoItem response)
    {
        App.Instance.Profile.EventBus.Fire(new UserProfileSent() {profileTo = this.Profile});
    }

    public override NetworkRequestSupercedability IsSupercededBy(IPersistedNetworkRequest subsequent)
    {
        // Any later request that carries a profile makes this one redundant, whether it is another
        // audit or a league room update with a profile attached.
        if (subsequent.DoesSendProfile())
        {
            return NetworkRequestSupercedability.Supercedes;
        }
        return NetworkRequestSupercedability.DoesNotSupercede;
    }

    protected override void Load(PersistedUpdateProfileAudit item)
    {
        this.Profile = item.profile;
    }

    public override Boolean IsValid()
    {
        // Dereferences Profile, so SetProfile or Load must have run first.
        return !String.IsNullOrEmpty(this.Profile.Name) && !String.IsNullOrEmpty(this.Profile.ServerClide);
    }

    public override PersistedUpdateProfileAudit SaveImpl() {
        return new PersistedUpdateProfileAudit {
            profile = this.Profile
        };
    }

    public override Boolean ShouldWaitForDispatch()
    {
        // Example: the last send was at 10:00:00 and the interval is 30 seconds, so sending is
        // permitted from 10:00:30. At 10:00:10 this returns true and the command waits. The
        // comparison is against UtcNow, so LastProfileSendTime must be in UTC.
        System.DateTime nominalPermitTime = App.Instance.Network.LastProfileSendTime.AddSeconds(GameConfigHandler.Instance.Data.NetworkConfig.ProfileSendNominalInterval);
        System.DateTime now = System.DateTime.UtcNow;
        return now < nominalPermitTime;
    }

    public override Boolean DoesSendProfile() {
        // This always returns true, so every audit counts as a profile send in supersession
        // checks.
        return true;
    }
}
