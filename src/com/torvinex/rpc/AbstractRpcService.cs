/*
 * Gathers the commands queued during a frame and sends them to the gateway as one serialized
 * BatchRequest, then routes each entry of the BatchResponse back to its command by request id.
 * Queue gives each command a RequestCall. Update or Execute calls Flush, which drops commands no
 * longer pending, builds the headers and requests through the overridable hooks, and hands the
 * bytes to Parent.Send. ReceivedBatch and the send's failure callback both settle calls through
 * RequestCall.Finish, and FailOpen closes whatever is still open with a network error. Because
 * every path checks IsDone first, a command's outcome and error are reported at most once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.torvinex.network;
using raksha;
using UnityEngine;

namespace com.torvinex.rpc
{
    /// <summary>
    /// A batched service. The commands queued during a frame go to the server together, as one BatchRequest
    /// carrying the batch's header and, for each command, a Request with its rpc type, its header and its request;
    /// the BatchResponse is split back into each command's response (or error) by request id. A command that gets
    /// no response of its own fails with a network error.
    /// </summary>
    public abstract class AbstractRpcService<BatchRequestHeaderType, BatchResponseHeaderType, RequestHeaderType, ResponseHeaderType> : IRpcService
        where BatchRequestHeaderType : ProtoItem, new()
        where BatchResponseHeaderType : ProtoItem, new()
        where RequestHeaderType : ProtoItem, new()
        where ResponseHeaderType : ProtoItem, new()
    {
        /// <summary>The call of one request: pending while its batch is, then done by its own response.</summary>
        private class RequestCall : INetworkCall
        {
            /// <summary>
            /// The call of the batch send. It is set only after Parent.Send returns; while it is
            /// null the status stays PENDING.
            /// </summary>
            public INetworkCall batch;
            /// <summary>
            /// Null while the request still awaits its own response. Finish or Cancel sets it, and
            /// after that it decides Status alone.
            /// </summary>
            private NetworkCallStatus? outcome;

            public NetworkCallStatus Status
            {
                get
                {
                    if (outcome.HasValue)
                    {
                        return outcome.Value;
                    }
                    // Until this request's own outcome is set, a network error on the whole batch
                    // shows through as ERROR_NETWORK; every other batch state reads as PENDING.
                    return batch != null && batch.Status == NetworkCallStatus.ERROR_NETWORK ? NetworkCallStatus.ERROR_NETWORK : NetworkCallStatus.PENDING;
                }
            }

            /// <summary>
            /// Reflects only this request's own outcome, never the batch's status, so an
            /// ERROR_NETWORK request is not yet done.
            /// </summary>
            public bool IsDone
            {
                get { return outcome.HasValue; }
            }

            public void Finish(NetworkCallStatus status)
            {
                outcome = status;
            }

            /// <summary>
            /// A cancelled call that is still queued then reads ERROR_REQUEST_FAILED, so Flush
            /// drops it; an outcome that is already set is left alone.
            /// </summary>
            public void Cancel()
            {
                if (!outcome.HasValue)
                {
                    outcome = NetworkCallStatus.ERROR_REQUEST_FAILED;
                }
            }
        }

        /// <summary>
        /// Shared by every service of every type; when it is null, nothing is logged.
        /// </summary>
        public static INetworkLogger NetworkLogger;

        /// <summary>
        /// Commands waiting for the next Flush; the list is emptied on each flush.
        /// </summary>
        private readonly List<IAuditCommand> queue = new List<IAuditCommand>();
        /// <summary>
        /// Ids are counted per service instance and never reset, so the first batch is 1 and
        /// request ids keep rising across batches.
        /// </summary>
        private int lastBatchId;
        private int lastRequestId;

        public RpcServices Parent { get; set; }

        public abstract string ServiceName { get; }

        protected virtual void PopulateBatchRequestHeader(BatchRequestHeaderType header)
        {
        }

        /// <summary>
        /// Returning false fails every request of the batch that is still open.
        /// </summary>
        protected virtual bool ReceivedBatchResponseHeader(BatchResponseHeaderType header)
        {
            return true;
        }

        /// <summary>Fills in a request's header before the command fills in its request.</summary>
        protected virtual void PopulatePreRequestHeader(RequestHeaderType header, IAuditCommand cmd)
        {
        }

        /// <summary>Fills in a request's header after the command has filled in its request.</summary>
        protected virtual void PopulatePostRequestHeader(RequestHeaderType header, IAuditCommand cmd)
        {
        }

        /// <summary>
        /// Returning false fails that one request with a NETWORK_ERROR code.
        /// </summary>
        protected virtual bool ReceivedResponseHeader(ResponseHeaderType header)
        {
            return true;
        }

        /// <summary>Sends the command with the others queued this frame.</summary>
        public virtual void Queue(IAuditCommand cmd)
        {
            // Flush casts CallStatus back to RequestCall, so the command must keep this object
            // until its batch is sent.
            cmd.CallStatus = new RequestCall();
            queue.Add(cmd);
        }

        /// <summary>Sends the command now, with whatever else is queued.</summary>
        public virtual void Execute(IRpcCommand cmd)
        {
            // Execute does not wait for the next frame; anything already queued goes in the same
            // batch.
            Queue(cmd);
            Flush();
        }

        /// <summary>Sends the command now; the coroutine ends when it is done.</summary>
        public Coroutine ExecuteCoroutine(IRpcCommand cmd)
        {
            Execute(cmd);
            // Parent must already be set by RpcServices.Register. The send happens before the
            // coroutine starts, so it only waits.
            return Parent.StartProfiledCoroutine(ServiceName, WaitFor(cmd));
        }

        private static IEnumerator WaitFor(IAuditCommand cmd)
        {
            // Waits through ERROR_NETWORK as well, since a RequestCall reports that only before
            // its own outcome is set. It ends on COMPLETED or ERROR_REQUEST_FAILED, and a
            // MockedNetworkCall ends it at once.
            while (cmd.CallStatus.Status == NetworkCallStatus.PENDING || cmd.CallStatus.Status == NetworkCallStatus.ERROR_NETWORK)
            {
                yield return null;
            }
        }

        public void Update()
        {
            // Called every frame by RpcServices; a frame with nothing queued sends nothing.
            if (queue.Count > 0)
            {
                Flush();
            }
        }

        public void OnPause()
        {
        }

        public void OnResume()
        {
        }

        private void Flush()
        {
            // cancelled commands are not sent
            var commands = queue.FindAll(c => c.CallStatus.Status == NetworkCallStatus.PENDING);
            // The queue is cleared before sending, so commands queued after this point wait for
            // the next flush, and cancelled ones are dropped for good.
            queue.Clear();
            if (commands.Count == 0)
            {
                return;
            }
            // No request is built, and no response or error handler runs; MockedNetworkCall
            // reports COMPLETED.
            if (Parent.Config.Mocked)
            {
                commands.ForEach(c => c.CallStatus = new MockedNetworkCall());
                return;
            }
            // Index i ties calls[i] to commands[i] and batch.requests[i]; ReceivedBatch and
            // FailOpen rely on this shared order.
            var calls = commands.ConvertAll(c => (RequestCall)c.CallStatus);

            var batchHeader = new BatchRequestHeaderType();
            PopulateBatchRequestHeader(batchHeader);
            // Without an authentication ticket the field stays an empty string, which Write leaves
            // out.
            var batch = new BatchRequest
            {
                id = ++lastBatchId,
                authenticationTicket = Parent.Authentication != null ? Parent.Authentication.Ticket : "",
                header = batchHeader.ToBytes(),
                requests = new Request[commands.Count]
            };
            for (int i = 0; i < commands.Count; i++)
            {
                var cmd = commands[i];
                var header = new RequestHeaderType();
                // The hooks run in this order: pre-header, then the command's request, then
                // post-header. That lets the post hook see whatever CreateRequest left on the
                // command.
                PopulatePreRequestHeader(header, cmd);
                ProtoItem body = cmd.CreateRequest();
                PopulatePostRequestHeader(header, cmd);

                // If earlier batches used request ids 1 to 3, a batch of two commands gets ids 4
                // and 5.
                var request = new Request
                {
                    id = ++lastRequestId,
                    rpcType = cmd.RpcTypeCode,
                    header = header.ToBytes(),
                    body = body.ToBytes()
                };
                if (NetworkLogger != null)
                {
                    NetworkLogger.LogExecCmd(this, cmd, request, header, body);
                }
                batch.requests[i] = request;
            }

            var messageHeader = Parent.CreateClientServerHeader();
            messageHeader.service = ServiceName;
            if (NetworkLogger != null)
            {
                NetworkLogger.LogFlushingBatch(this, messageHeader, batch);
            }
            // A timeout of 0 means the configuration's timeout. When no response comes, every call
            // in the batch fails with the given message.
            var batchCall = Parent.Send(messageHeader, batch.ToBytes(),
                response => ReceivedBatch(response, batch, commands, calls), 0,
                () => FailOpen(commands, calls, "no response from the server"));
            // Links each request to the batch, so a network error on the send reads as
            // ERROR_NETWORK until an outcome is set.
            calls.ForEach(c => c.batch = batchCall);
        }

        private void ReceivedBatch(NetworkResponse response, BatchRequest batch, List<IAuditCommand> commands, List<RequestCall> calls)
        {
            // A refused gateway header or an empty payload fails every open request of this batch.
            if (!Parent.Handler.ReceiveServerClientHeader(response.header) || response.payload == null)
            {
                FailOpen(commands, calls, "the gateway did not pass the batch on");
                return;
            }
            var batchResponse = ProtoInput.FromBytes<BatchResponse>(response.payload);
            if (!ReceivedBatchResponseHeader(ProtoInput.FromBytes<BatchResponseHeaderType>(batchResponse.header)))
            {
                FailOpen(commands, calls, "the batch's response was refused");
                return;
            }

            foreach (var r in batchResponse.responses)
            {
                // Responses may come in any order. The id is looked up among this batch's
                // requests, so response id 5 in a batch of requests 4 and 5 gives i = 1.
                int i = Array.FindIndex(batch.requests, request => request.id == r.id);
                // Ids outside the batch, and repeated responses to a request already settled, are
                // ignored.
                if (i < 0 || calls[i].IsDone)
                {
                    continue;
                }
                // The call is finished before Error runs, so the handlers already see it as done.
                if (r.error != null)
                {
                    calls[i].Finish(NetworkCallStatus.ERROR_REQUEST_FAILED);
                    Error(commands[i], r.error);
                }
                else if (!ReceivedResponseHeader(ProtoInput.FromBytes<ResponseHeaderType>(r.header)))
                {
                    calls[i].Finish(NetworkCallStatus.ERROR_REQUEST_FAILED);
                    Error(commands[i], NetworkError("the response was refused"));
                }
                else
                {
                    calls[i].Finish(NetworkCallStatus.COMPLETED);
                    // An audit command is marked COMPLETED, but its body is never read.
                    var rpc = commands[i] as IRpcCommand;
                    if (rpc != null)
                    {
                        rpc.ReceivedResponse(r.body);
                    }
                }
            }
            // Any request the response left out fails here; requests that are already settled are
            // untouched.
            FailOpen(commands, calls, "no response to the request");
        }

        private void FailOpen(List<IAuditCommand> commands, List<RequestCall> calls, string why)
        {
            for (int i = 0; i < commands.Count; i++)
            {
                if (!calls[i].IsDone)
                {
                    calls[i].Finish(NetworkCallStatus.ERROR_REQUEST_FAILED);
                    Error(commands[i], NetworkError(why));
                }
            }
        }

        private static RpcError NetworkError(string why)
        {
            return new RpcError { code = (int)ErrorCode.NETWORK_ERROR, message = why };
        }

        /// <summary>
        /// The command gets the error first; only if it returns false does Parent.Handler receive
        /// it.
        /// </summary>
        private void Error(IAuditCommand cmd, RpcError error)
        {
            if (!cmd.ReceivedError(error))
            {
                Parent.Handler.ReceivedUnhandledError(error);
            }
        }
    }
}
