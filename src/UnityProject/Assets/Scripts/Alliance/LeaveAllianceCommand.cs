/*
 * Leaves an alliance on behalf of a member. With a local alliance object, its Id is sent and the
 * member is removed from it while the request is built. Without one, the member's own AllianceId
 * is sent. A successful reply fires AllianceLeft, whose alliance may be null, then runs the
 * optional success callback.
 */
using System;
using com.torvinex.alliances;
using com.torvinex.alliances.rpc;
using com.torvinex.pangolin.alliances.events;
using com.torvinex.rpc;

namespace com.torvinex.pangolin.alliances {
	public class LeaveAllianceCommand : AbstractRpcCommand<LeaveAllianceRequest, LeaveAllianceResponse> {
		protected IAlliance alliance;
		protected IAllianceMember allianceMember;
		private Action onSuccess;
		private AllianceCommandError onError;
		
		public LeaveAllianceCommand(IAlliance alliance, IAllianceMember allianceMember, Action onSuccess, AllianceCommandError onError) {
			this.alliance = alliance;
			this.allianceMember = allianceMember;
			this.onSuccess = onSuccess;
			this.onError = onError;
		}

		public override int RpcTypeCode {
			get { return 19; }
		}

		public override bool ReceivedError(RpcError error) {
			var ret = base.ReceivedError(error);
			if(onError != null) {
				onError(error.code, error.message);
			}
			return ret;
		}

		protected override void PopulateRequest(LeaveAllianceRequest request) {
			if(alliance != null) {
				request.allianceId = alliance.Id;
				// The local removal is made before sending, so it has already happened when the
				// error callback runs.
				alliance.RemoveMember(allianceMember.Clide);
			} else {
				request.allianceId = allianceMember.AllianceId;
			}
		}

		protected override void HandleResponse(LeaveAllianceResponse response) {
			AllianceEventBus.EventBus.Fire(new AllianceLeft { alliance = alliance, allianceMember = allianceMember });
			
			if(onSuccess != null) {
				onSuccess();
			}
		}
	}
}
