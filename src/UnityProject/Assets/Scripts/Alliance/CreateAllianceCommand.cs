/*
 * Sends an RPC that creates an alliance from a local alliance object and its founding member. On
 * reply it loads the server's alliance into that object, adds the member, runs the optional
 * success callback and then fires AllianceCreated on the shared bus. Server errors reach the
 * optional error callback after the base class has handled them.
 */
using System;
using com.torvinex.alliances;
using com.torvinex.alliances.rpc;
using com.torvinex.pangolin.alliances.events;
using com.torvinex.pangolin.commands;
using com.torvinex.pangolin.model;
using com.torvinex.rpc;

namespace com.torvinex.pangolin.alliances {
	public class CreateAllianceCommand : AbstractRpcCommand<CreateAllianceRequest, CreateAllianceResponse> {
		private readonly IAlliance alliance;
		private readonly IAllianceMember allianceMember;
		private readonly System.Action onSuccess;
		private readonly AllianceCommandError onError;
		
		public CreateAllianceCommand(IAlliance alliance, IAllianceMember member, Action onSuccess, AllianceCommandError onError) {
			this.alliance = alliance;
			this.allianceMember = member;
			this.onSuccess = onSuccess;
			this.onError = onError;
		}

		public override int RpcTypeCode {
			get { return 14; }
		}

		/// <summary>
		/// The base result is kept and returned unchanged, so the callback only observes the error.
		/// </summary>
		public override bool ReceivedError(RpcError error) {
			var ret = base.ReceivedError(error);
			if(onError != null) {
				onError(error.code, error.message);
			}
			return ret;
		}

		protected override void PopulateRequest(CreateAllianceRequest request) {
			request.info = alliance.Info;
			request.type = alliance.Type;
			request.player = new PangolinAlliancePlayerTO { clide = allianceMember.Clide, name = allianceMember.Name };
		}

		protected override void HandleResponse(CreateAllianceResponse response) {
			alliance.Load(response.alliance);
			alliance.AddMember(allianceMember);

			// Bus listeners are notified only after the direct callback has returned.
			if (onSuccess != null) onSuccess();

			AllianceEventBus.EventBus.Fire(new AllianceCreated { alliance = alliance });
		}
	}
}
