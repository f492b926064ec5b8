/*
 * Requests a given number of alliances over RPC and hands them to the success callback as freshly
 * loaded Alliance objects. Server errors reach the optional error callback after base handling. No
 * event is fired on the alliance bus.
 */
using System;
using com.torvinex.alliances;
using com.torvinex.alliances.model;
using com.torvinex.alliances.rpc;
using com.torvinex.pangolin.config;
using com.torvinex.rpc;
using com.torvinex.pangolin.alliances.events;

namespace com.torvinex.pangolin.alliances {
	public class GetABunchOfAlliancesCommand : AbstractRpcCommand<GetABunchOfAlliancesRequest, GetABunchOfAlliancesResponse> {
		protected int count;
		protected Action<Alliance[]> onSuccess;
		private AllianceCommandError onError;

		public GetABunchOfAlliancesCommand(int count, Action<Alliance[]> onSuccess, AllianceCommandError onError) {
			this.count = count;
			this.onSuccess = onSuccess;
			this.onError = onError;
		}

		public override int RpcTypeCode {
			get { return 15; }
		}

		public override bool ReceivedError(RpcError error) {
			var ret = base.ReceivedError(error);
			if(onError != null) {
				onError(error.code, error.message);
			}
			return ret;
		}

		protected override void PopulateRequest(GetABunchOfAlliancesRequest request) {
			request.count = count;
		}

		protected override void HandleResponse(GetABunchOfAlliancesResponse response) {
			// onSuccess is called without a null check, so this command needs a non-null success
			// callback. One Alliance is built for each returned transfer object, in the same
			// order.
			onSuccess(Array.ConvertAll(response.alliance, to => {
					var alliance = new Alliance();
					alliance.Load(to);
					return alliance;
				}));
		}
	}
}
