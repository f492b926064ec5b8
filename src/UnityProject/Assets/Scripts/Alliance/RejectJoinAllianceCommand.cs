/*
 * Sends a join-rejection RPC with an empty request and ignores the reply. It takes no arguments
 * and has no callbacks or events.
 */
using com.torvinex.alliances;
using com.torvinex.alliances.rpc;
using com.torvinex.rpc;
using com.torvinex.pangolin.alliances.events;

namespace com.torvinex.pangolin.alliances {
	public class RejectJoinAllianceCommand : AbstractRpcCommand<RejectJoinAllianceRequest, RejectJoinAllianceResponse> {
		public RejectJoinAllianceCommand() {
		}

		public override int RpcTypeCode {
			get { return 23; }
		}

		protected override void PopulateRequest(RejectJoinAllianceRequest request) {
		}

		protected override void HandleResponse(RejectJoinAllianceResponse response) {
		}
	}
}
