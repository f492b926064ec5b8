/*
 * Combines the audit, persisted request and network command contracts, and adds a way to attach a
 * user profile.
 */
using com.torvinex.pangolin.model;
using com.torvinex.rpc;

namespace com.torvinex.pangolin.network
{
    public interface IProfileAttachedCommand : IAuditCommand, IPersistedNetworkRequest, INetworkCommand
	{
        void                        SetProfile(UserProfileTO to);
	}
}
