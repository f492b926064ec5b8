using System;

namespace com.torvinex.network
{
    /// <summary>
    /// One message sent on a NetworkConnection and what became of it. It ends COMPLETED, with its response handed to
    /// its callback, or with none when the connection failed or every try timed out (then its failure callback is
    /// called instead); or ERROR_REQUEST_FAILED when cancelled.
    /// </summary>
    public class NetworkCall : INetworkCall
    {
        internal readonly MessageFrame frame;
        internal readonly int timeoutMs;
        internal int retriesLeft;
        // when a sent message times out, or when one waiting after a time-out is sent again
        internal DateTime dueAt;

        private readonly Action<NetworkResponse> onResponse;
        private readonly Action onFailed;

        internal NetworkCall(MessageFrame frame, Action<NetworkResponse> onResponse, Action onFailed, int timeoutMs, int retries)
        {
            this.frame = frame;
            this.onResponse = onResponse;
            this.onFailed = onFailed;
            this.timeoutMs = timeoutMs;
            retriesLeft = retries;
            Status = NetworkCallStatus.PENDING;
        }

        public NetworkCallStatus Status { get; private set; }

        internal bool IsOpen
        {
            get { return Status == NetworkCallStatus.PENDING || Status == NetworkCallStatus.ERROR_NETWORK; }
        }

        public void Cancel()
        {
            if (IsOpen)
            {
                Status = NetworkCallStatus.ERROR_REQUEST_FAILED;
            }
        }

        internal void Wait(DateTime until)
        {
            Status = NetworkCallStatus.ERROR_NETWORK;
            dueAt = until;
        }

        internal void Resend(DateTime timeoutAt)
        {
            Status = NetworkCallStatus.PENDING;
            dueAt = timeoutAt;
        }

        internal void Complete(NetworkResponse response)
        {
            Status = NetworkCallStatus.COMPLETED;
            if (onResponse != null)
            {
                onResponse(response);
            }
        }

        internal void Fail()
        {
            Status = NetworkCallStatus.COMPLETED;
            if (onFailed != null)
            {
                onFailed();
            }
        }
    }
}
