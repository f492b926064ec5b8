/*
 * Asks to join an alliance on behalf of a member, setting the member's AllianceId while the
 * request is built. On a successful result the member is filled from the returned membership and
 * added to the alliance. AllianceJoined is then fired, and after it the success callback runs. Any
 * other result goes to the error callback with code -1000 and the result's name.
 */
using System;
using com.torvinex.alliances;
using com.torvinex.alliances.model;
using com.torvinex.alliances.rpc;
using com.torvinex.pangolin.alliances.events;
using com.torvinex.rpc;

namespace com.torvinex.pangolin.alliances {
	public class JoinAllianceRequestCommand : AbstractRpcCommand<JoinAllianceRequest, JoinAllianceResponse> {
		protected IAlliance alliance;
		protected IAllianceMember newMember;
		private Action onSuccess;
		private AllianceCommandError onError;
		
		public JoinAllianceRequestCommand(IAlliance alliance, IAllianceMember newMember, Action onSuccess, AllianceCommandError onError) {
			this.alliance = alliance;
			this.newMember = newMember;
			this.onSuccess = onSuccess;
			this.onError = onError;
		}

		public override int RpcTypeCode {
			get { return 18; }
		}

		protected override void PopulateRequest(JoinAllianceRequest request) {
			request.allianceId = alliance.Id;
			request.player = new AlliancePlayerTO { clide = newMember.Clide, name = newMember.Name };
			// This is assigned when the request is built, before the reply is known.
			newMember.AllianceId = alliance.Id;
		}

		public override bool ReceivedError(RpcError error) {
			var ret = base.ReceivedError(error);
			if(onError != null) {
				onError(error.code, error.message);
			}
			return ret;
		}

		protected override void HandleResponse(JoinAllianceResponse response) {
			var result = response.result;
			if(result == JoinAllianceResult.JoinAllianceSuccessful) {
				newMember.PopulateFromTO(response.membership);
				
				alliance.AddMember(newMember);

				AllianceEventBus.EventBus.Fire(new AllianceJoined { alliance = alliance });

				if(onSuccess != null) {
					onSuccess();
				}
			} else {
				if(onError != null) {
					// Non-success results reuse the error callback, with code -1000 and the result
					// enum's name as the message.
					onError(-1000, response.result.ToString());
				}
			}
		}
	}
}
