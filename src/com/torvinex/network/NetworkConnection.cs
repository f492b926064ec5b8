/*
 * Keeps a table of sent messages and settles each one on the thread that calls Update. A
 * background task opens the socket, and Update polls it; once it is open, a reader thread parses
 * frames into a concurrent queue and raises a volatile end flag. Update drains that queue and
 * matches each response to its call by message id. It then walks the table for time-outs and
 * retries, and finally reports a lost link or a timed-out call through onError. Send, Update and
 * Close change the table and the state without locks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using com.torvinex.network.proto;
using raksha;

namespace com.torvinex.network
{
    /// <summary>
    /// The connection to the game server's gateway: one TCP connection (TLS when configured) to the configured host
    /// and port, carrying MessageFrames each way. Connecting and reading go on in the background; everything else,
    /// and every callback, happens in Update, which the main loop calls each frame. A message that gets no response
    /// in time is sent again, as often as the configuration allows, after a wait; when its last try times out it
    /// fails and the connection reports NETWORK_TIMEOUT.
    /// </summary>
    public class NetworkConnection
    {
        /// <summary>
        /// Connecting leads to Connected or Closed, and Connected leads to Closed; nothing leaves
        /// Closed.
        /// </summary>
        private enum State
        {
            Connecting,
            Connected,
            Closed
        }

        private class Link
        {
            public TcpClient client;
            public Stream stream;
        }

        private readonly NetworkConfiguration config;
        private readonly Action onConnected;
        private readonly Action<NetworkErrorType> onError;
        /// <summary>
        /// Background connect; its result becomes link once Update sees it finish.
        /// </summary>
        private readonly Task<Link> connecting;
        /// <summary>
        /// Update stops waiting for connecting after this time, even while the task still runs.
        /// </summary>
        private readonly DateTime connectTimeoutAt;
        /// <summary>
        /// Calls sent or waiting to be sent; completed ones are removed at once, cancelled ones on
        /// Update's next walk.
        /// </summary>
        private readonly List<NetworkCall> calls = new List<NetworkCall>();
        /// <summary>
        /// Filled by the reader thread, emptied by Update.
        /// </summary>
        private readonly ConcurrentQueue<MessageFrame> received = new ConcurrentQueue<MessageFrame>();
        private State state;
        private Link link;
        /// <summary>
        /// Set by the reader thread when the stream ends or breaks, and by Write when a send fails;
        /// volatile so Update sees it without a lock.
        /// </summary>
        private volatile bool ended;
        /// <summary>
        /// Incremented before use, so the first message gets id 1.
        /// </summary>
        private int lastMessageId;

        public NetworkConnection(NetworkConfiguration config, Action onConnected, Action<NetworkErrorType> onError)
        {
            this.config = config;
            this.onConnected = onConnected;
            this.onError = onError;

            // Copied into locals so the background task never reads config after the constructor.
            string host = config.host;
            int port = config.port;
            bool useSsl = config.useSsl;
            Log("Connecting to " + host + ":" + port);
            state = State.Connecting;
            connectTimeoutAt = DateTime.UtcNow.AddMilliseconds(config.connectionTimeout);
            // Open runs on the thread pool; an exception it throws faults the task, which Update
            // then reports.
            connecting = Task.Run(() => Open(host, port, useSsl));
        }

        public bool IsConnected
        {
            get { return state == State.Connected; }
        }

        private static Link Open(string host, int port, bool useSsl)
        {
            var client = new TcpClient();
            try
            {
                client.Connect(host, port);
                client.NoDelay = true;
                Stream stream = client.GetStream();
                if (useSsl)
                {
                    var ssl = new SslStream(stream);
                    // A failed TLS handshake for host throws here and faults the connecting task.
                    ssl.AuthenticateAsClient(host);
                    stream = ssl;
                }
                return new Link { client = client, stream = stream };
            }
            catch
            {
                // Disposes the socket of a failed connect before the exception faults the task.
                client.Dispose();
                throw;
            }
        }

        public NetworkCall Send(ClientServerMessageHeader header, byte[] payload, Action<NetworkResponse> onResponse, int timeoutMs, Action onFailed)
        {
            // The frame is built once, and every try sends it with the same id, so a late response
            // to an earlier try still matches the call.
            var frame = new MessageFrame { id = ++lastMessageId, header = header.ToBytes(), payload = payload };
            var call = new NetworkCall(frame, onResponse, onFailed, timeoutMs, config.retryCount);
            // On a closed connection the call fails at once, its onFailed running before Send
            // returns, and it is never tracked.
            if (state == State.Closed)
            {
                call.Fail();
                return call;
            }
            calls.Add(call);
            // While connecting, the call only waits in calls; Update writes it once the link is
            // up.
            if (state == State.Connected)
            {
                Write(call);
            }
            return call;
        }

        public void Update()
        {
            if (state == State.Connecting)
            {
                // Still connecting and within connectionTimeout: nothing to do this frame.
                if (!connecting.IsCompleted && DateTime.UtcNow < connectTimeoutAt)
                {
                    return;
                }
                // Reached when the task faulted or the deadline passed; in the second case it is
                // still running, and Close disposes its link later.
                if (connecting.Status != TaskStatus.RanToCompletion)
                {
                    LogError(connecting.IsCompleted
                        ? "Could not connect to " + config.host + ":" + config.port + ": " + connecting.Exception.GetBaseException().Message
                        : "Timed out connecting to " + config.host + ":" + config.port);
                    // Close fails the queued calls before onError reports CONNECTION_FAILED.
                    Close();
                    onError(NetworkErrorType.CONNECTION_FAILED);
                    return;
                }
                link = connecting.Result;
                state = State.Connected;
                // A background thread, so a reader blocked on the stream does not keep the process
                // alive.
                var reader = new Thread(() => ReadAll(link.stream));
                reader.IsBackground = true;
                reader.Start();
                Log("Connected to " + config.host + ":" + config.port);
                // Sends the calls queued while connecting, each getting its first deadline in
                // Write; cancelled ones are skipped.
                foreach (var call in calls.ToArray())
                {
                    if (call.IsOpen)
                    {
                        Write(call);
                    }
                }
                // The rest of Update then runs in this same call.
                onConnected();
            }
            if (state != State.Connected)
            {
                return;
            }

            // Read before draining: the reader enqueues every frame before it sets ended, so when
            // this is true all of its frames are handed on below before the loss is reported.
            bool linkEnded = ended;
            MessageFrame frame;
            // Stops if a callback closed the connection; the frames left are never handed on.
            while (state == State.Connected && received.TryDequeue(out frame))
            {
                // none when it was cancelled, or when this answers a try that was sent again
                NetworkCall call = calls.Find(c => c.frame.id == frame.id && c.IsOpen);
                if (call != null)
                {
                    // Removed before its callback runs, so the callback sees the table without it.
                    calls.Remove(call);
                    call.Complete(new NetworkResponse
                    {
                        header = ProtoInput.FromBytes<ServerClientMessageHeader>(frame.header),
                        payload = frame.payload
                    });
                }
            }

            bool timedOut = false;
            var now = DateTime.UtcNow;
            // Walks a copy because removals and callbacks change calls during the walk.
            foreach (var call in calls.ToArray())
            {
                // A failure callback may have closed the connection.
                if (state != State.Connected)
                {
                    return;
                }
                if (!call.IsOpen)
                {
                    calls.Remove(call);
                }
                else if (now >= call.dueAt)
                {
                    // Its retry wait is over: Write sends it again with a fresh deadline.
                    if (call.Status == NetworkCallStatus.ERROR_NETWORK)
                    {
                        Log("Sending message " + call.frame.id + " again");
                        Write(call);
                    }
                    else if (call.retriesLeft > 0)
                    {
                        // With retryCount 2, a 5000 ms time-out and a retryWaitTime of 1000, a
                        // message sent at 0 times out at 5 s, is resent at 6 s, times out at 11 s,
                        // is resent at 12 s and fails at 17 s: three sends in all. Times are
                        // checked only when Update runs.
                        LogError("No response to message " + call.frame.id + " in time; " + call.retriesLeft + " tries left");
                        call.retriesLeft--;
                        call.Wait(now.AddMilliseconds(config.retryWaitTime));
                    }
                    else
                    {
                        LogError("No response to message " + call.frame.id + " in time");
                        // Removed before Fail, so its callback sees it gone.
                        calls.Remove(call);
                        timedOut = true;
                        call.Fail();
                    }
                }
            }

            if (state != State.Connected)
            {
                return;
            }
            // A lost link wins over a time-out: it closes, failing every open call, and reports
            // NETWORK_DISCONNECTED.
            if (linkEnded || ended)
            {
                LogError("Connection to " + config.host + ":" + config.port + " lost");
                Close();
                onError(NetworkErrorType.NETWORK_DISCONNECTED);
            }
            else if (timedOut)
            {
                // The connection stays open; only the calls that ran out of tries have failed.
                onError(NetworkErrorType.NETWORK_TIMEOUT);
            }
        }

        /// <summary>
        /// Closes the connection. Calls still open fail, unless failCalls is false (when nothing is left to hear of them).
        /// </summary>
        public void Close(bool failCalls = true)
        {
            if (state == State.Closed)
            {
                return;
            }
            // There is no link yet: it is disposed when the connect finishes, and nothing is
            // disposed if the connect fails.
            if (state == State.Connecting)
            {
                connecting.ContinueWith(t =>
                {
                    if (t.Status == TaskStatus.RanToCompletion)
                    {
                        Dispose(t.Result);
                    }
                });
            }
            else
            {
                // Disposing the stream ends the reader thread's read, so ReadAll sets ended, which
                // Update no longer checks once state is Closed.
                Dispose(link);
            }
            state = State.Closed;

            // The table is emptied before any onFailed runs, so a callback that sends again gets
            // an immediate failure instead of joining the calls being failed.
            var open = calls.ToArray();
            calls.Clear();
            if (failCalls)
            {
                foreach (var call in open)
                {
                    if (call.IsOpen)
                    {
                        call.Fail();
                    }
                }
            }
        }

        private void Write(NetworkCall call)
        {
            // Sets PENDING and the deadline before writing; a timeoutMs of zero or less falls back
            // to connectionTimeout.
            call.Resend(DateTime.UtcNow.AddMilliseconds(call.timeoutMs > 0 ? call.timeoutMs : config.connectionTimeout));
            try
            {
                var bytes = call.frame.ToBytes();
                link.stream.Write(bytes, 0, bytes.Length);
                link.stream.Flush();
            }
            catch (Exception e)
            {
                LogError("Could not send message " + call.frame.id + ": " + e.Message);
                // The call stays PENDING; Update sees ended and reports the link lost.
                ended = true;
            }
        }

        private void ReadAll(Stream stream)
        {
            try
            {
                MessageFrame frame;
                // Blocks on the stream; null means it ended cleanly between frames.
                while ((frame = MessageFrame.Read(stream)) != null)
                {
                    received.Enqueue(frame);
                }
            }
            catch (Exception)
            {
                // closed here, or broken: either way the link has ended
            }
            // Written after the last Enqueue, on every way out of the loop.
            ended = true;
        }

        private static void Dispose(Link link)
        {
            link.stream.Dispose();
            link.client.Dispose();
        }

        /// <summary>
        /// Both log helpers do nothing when no logger is configured.
        /// </summary>
        private void Log(string message)
        {
            if (config.logger != null)
            {
                config.logger.LogNetwork(message);
            }
        }

        private void LogError(string message)
        {
            if (config.logger != null)
            {
                config.logger.LogNetworkError(message);
            }
        }
    }
}
