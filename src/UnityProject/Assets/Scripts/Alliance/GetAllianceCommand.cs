/*
 * Fetches one alliance by id and loads the reply into a caller-supplied alliance object. It then
 * runs the optional success callback and fires GetAllianceResult carrying that same object. Errors
 * reach the optional error callback after the base class handles them.
 */
using System;
using com.torvinex.alliances;
using com.torvinex.alliances.rpc;
using com.torvinex.rpc;
using com.torvinex.pangolin.alliances.events;

namespace com.torvinex.pangolin.alliances {
	public class GetAllianceCommand : AbstractRpcCommand<GetAllianceRequest, GetAllianceResponse> {
		protected string allianceId;
		/// <summary>
		/// The caller owns this object and it is filled in place, so the caller reads the result
		/// through its own reference.
		/// </summary>
		protected IAlliance resultAlliance;
		private readonly System.Action onSuccess;
		private readonly AllianceCommandError onError;
		
		public GetAllianceCommand(string allianceId, IAlliance resultAlliance, Action onSuccess, AllianceCommandError onError) {
			this.allianceId = allianceId;
			this.resultAlliance = resultAlliance;
			this.onSuccess = onSuccess;
			this.onError = onError;
		}

		public override int RpcTypeCode {
			get { return 16; }
		}

		protected override void PopulateRequest(GetAllianceRequest request) {
			request.allianceId = allianceId;
		}

		public override bool ReceivedError(RpcError error) {
			var ret = base.ReceivedError(error);
			if(onError != null) {
				onError(error.code, error.message);
			}
			return ret;
		}

		protected override void HandleResponse(GetAllianceResponse response) {
			resultAlliance.Load(response.alliance);
			
			if(onSuccess != null) {
				onSuccess();
			}

			AllianceEventBus.EventBus.Fire(new GetAllianceResult { alliance = resultAlliance });
		}
	}
}
