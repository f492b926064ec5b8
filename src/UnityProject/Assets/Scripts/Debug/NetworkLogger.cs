/*
 * Writes an info line on the rpc channel for each executed command and each flushed batch, naming
 * the service, the request ids and the RPC type. Type codes appear as RpcType enum names when
 * defined and as plain numbers otherwise.
 */
using System;
using System.Text;

using com.torvinex.logger;
using com.torvinex.rpc;
using com.torvinex.pangolin.commands;

namespace Network {
	public class NetworkLogger : INetworkLogger {
		/// <summary>
		/// Shared by all instances, and LogFlushingBatch resets its length before each use.
		/// </summary>
		private static StringBuilder sb = new StringBuilder();

		// INTERFACE - logging for network sends

		public virtual void LogExecCmd(com.torvinex.rpc.IRpcService service, com.torvinex.rpc.IAuditCommand cmd, com.torvinex.rpc.Request req, raksha.ProtoItem header, raksha.ProtoItem body) {
			Logger.InfoCh(
				"rpc",
				"Exec",
				service.GetType().Name,
				"command",
				cmd.GetType().Name,
				"id",
				req.id,
				"type",
				GetRpcTypeString(cmd.RpcTypeCode),
				"header length",
				req.header.Length,
				"body length",
				req.body.Length
			);
		}

		public virtual void LogFlushingBatch(com.torvinex.rpc.IRpcService service, com.torvinex.network.proto.ClientServerMessageHeader header, com.torvinex.rpc.BatchRequest batch) {
			Request[] requests = batch.requests;
			sb.Length = 0;
			// Builds text such as "id 3 type 14, id 4 type 15", with enum names in place of
			// numbers where RpcType defines them.
			for(int i = 0; i < requests.Length; i++) {
				if(i > 0) {
					sb.Append(", ");
				}
				sb.Append("id ");
				sb.Append(requests[i].id);
				sb.Append(" type ");
				sb.Append(GetRpcTypeString(requests[i].rpcType));
			}

			Logger.InfoCh(
				"rpc",
				"Flushing",
				service.GetType().Name,
				"batch",
				batch.id,
				"reqs:",
				sb.ToString()
			);
		}

		/// <summary>
		/// Enum.IsDefined is checked first because casting an undefined int would print as the bare
		/// number anyway, but only after the check can ToString give a name.
		/// </summary>
		private static string GetRpcTypeString(int rpcTypeInt) {
			string rpcTypeStr;
			if(Enum.IsDefined(typeof(RpcType), rpcTypeInt)) {
				rpcTypeStr = ((RpcType)rpcTypeInt).ToString();
			} else {
				// RpcTypes from RAKSHA are not enumerated in this assembly
				rpcTypeStr = rpcTypeInt.ToString();
			}
			return rpcTypeStr;
		}
	}
}
