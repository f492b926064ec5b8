/*
 * Tests the fetch of content configs over the RPC stack against a loopback TCP server whose
 * replies each test scripts: a resent message, a timeout, responses in a different order, and an
 * error inside a batch. Fetch builds RpcServices with the Handler as its callback sink, registers
 * the content service, connects, and runs CMSManager.Fetch on a coroutine runner while stepping
 * the engine for up to ten seconds. The loaders list gets only the configs that came back with a
 * newer version. ScriptedServer reads frames on a background thread, records them in Read, and
 * writes back whatever the test's function returns, framed with the request's id and an OK header.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using com.torvinex.cms;
using com.torvinex.network;
using com.torvinex.network.proto;
using com.torvinex.rpc;
using raksha;
using StandIn;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests
{
    // The game's content check (CMSManager on PangolinCmsService) against a server that answers as each test says.
    public class NetworkTest : EngineTest
    {
        // Reads the game's frames and answers each (by the number of frames read before it) with what the test makes of
        // it; null leaves it unanswered.
        private sealed class ScriptedServer : IDisposable
        {
            /// <summary>
            /// Port 0 picks a free loopback port, which Port reads back.
            /// </summary>
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly Func<int, BatchRequest, BatchResponse> answer;
            /// <summary>
            /// Kept so Dispose can close the accepted connection, which ends Serve's blocking read.
            /// </summary>
            private TcpClient client;

            /// <summary>
            /// Filled on the server thread; the tests read it after Fetch has returned.
            /// </summary>
            public readonly List<MessageFrame> Read = new List<MessageFrame>();

            public ScriptedServer(Func<int, BatchRequest, BatchResponse> answer)
            {
                this.answer = answer;
                listener.Start();
                // A background thread, so a server that is still blocked does not keep the process
                // alive.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public int Port
            {
                get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
            }

            private void Serve()
            {
                // The errors caught below are what Dispose causes by closing the listener or the
                // client; they end the thread quietly.
                try
                {
                    // Only the first connection is accepted and served.
                    client = listener.AcceptTcpClient();
                    var stream = client.GetStream();
                    MessageFrame frame;
                    // A null frame ends the loop.
                    while ((frame = MessageFrame.Read(stream)) != null)
                    {
                        Read.Add(frame);
                        // The index is the number of frames read before this one: 0 for the first,
                        // 1 for a resent copy.
                        var response = answer(Read.Count - 1, ProtoInput.FromBytes<BatchRequest>(frame.payload));
                        if (response != null)
                        {
                            var header = new ServerClientMessageHeader { status = GatewayStatus.OK };
                            // The reply carries the frame's id, which is what the client uses to
                            // match it to the request waiting for it.
                            var bytes = new MessageFrame { id = frame.id, header = header.ToBytes(), payload = response.ToBytes() }.ToBytes();
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
                {
                }
            }

            public void Dispose()
            {
                // Stopping the listener and disposing the client make a blocked accept or read
                // throw, which Serve catches.
                listener.Stop();
                if (client != null)
                {
                    client.Dispose();
                }
            }
        }

        /// <summary>
        /// Records the network errors and unhandled RPC errors the client reports, and accepts only
        /// server headers whose status is OK.
        /// </summary>
        private sealed class Handler : IRpcServicesHandler
        {
            public readonly List<NetworkErrorType> Errors = new List<NetworkErrorType>();
            public readonly List<RpcError> Unhandled = new List<RpcError>();

            public string AppVersion
            {
                get { return "1.20.1.4082"; }
            }

            public void OnNetworkConnected()
            {
            }

            public void OnNetworkDisconnected()
            {
            }

            public void OnNetworkError(NetworkErrorType errorType)
            {
                Errors.Add(errorType);
            }

            public void PopulateClientServerHeader(ClientServerMessageHeader header)
            {
            }

            public bool ReceiveServerClientHeader(ServerClientMessageHeader header)
            {
                return header.status == GatewayStatus.OK;
            }

            public void ReceivedUnhandledError(RpcError err)
            {
                Unhandled.Add(err);
            }
        }

        /// <summary>
        /// Reports version 1 whatever its name, and Save and Set drop the bytes, so a test can only
        /// see which handles came back.
        /// </summary>
        private sealed class Handle : ConfigHandleBase
        {
            private readonly string name;

            public Handle(string name)
            {
                this.name = name;
            }

            public override string Name
            {
                get { return name; }
            }

            public override string Version
            {
                get { return "1"; }
            }

            public override void Save(byte[] bytes)
            {
            }

            public override void Set(byte[] bytes)
            {
            }
        }

        /// <summary>
        /// xUnit creates a new test class instance for each test, so these lists start empty in
        /// every test.
        /// </summary>
        private readonly Handler handler = new Handler();

        // The content service's answer to one config request: the server's version, with bytes when it is newer.
        private static Response Config(Request request, string version)
        {
            var asked = ProtoInput.FromBytes<GetConfigReq>(request.body);
            var config = new GetConfigResp { server = new ConfigInfo { type = asked.client.type, version = version } };
            // Bytes go back only when the server's version differs from the client's. For example,
            // version 2 against the handle's 1 returns data, and 1 against 1 returns none.
            if (version != asked.client.version)
            {
                // The handles' Save and Set ignore the content of these bytes.
                config.data = new byte[] { 1, 2, 3 };
            }
            return new Response { id = request.id, body = config.ToBytes() };
        }

        private List<ConfigLoader> Fetch(ScriptedServer server, int timeoutMs, int retries, params ConfigHandleBase[] handles)
        {
            var owner = new GameObject("Network");
            var runner = owner.AddComponent<PangolinCoroutineRunner>();
            // The timeout and retry count come from each test; the wait between retries is kept
            // short.
            var config = new RpcServicesConfig
            {
                NetConfig = new NetworkConfiguration { host = "localhost", port = server.Port, connectionTimeout = timeoutMs, retryCount = retries, retryWaitTime = 50 }
            };
            var services = RpcServices.Create(config, handler, owner);
            var cms = new PangolinCmsService();
            services.Register(cms);
            services.Connect();

            var loaders = new List<ConfigLoader>();
            bool done = false;
            // Then sets done once the fetch routine ends, whether or not any config came back.
            runner.StartCoroutine(Then(new CMSManager(cms).Fetch(runner, handles, true, loaders.Add), () => done = true));
            var clock = Stopwatch.StartNew();
            // Steps the engine so the coroutine can advance, until the fetch ends or ten seconds
            // pass. The 1 ms sleep gives the server thread time to run.
            while (!done && clock.Elapsed < TimeSpan.FromSeconds(10))
            {
                EngineLoop.Step();
                Thread.Sleep(1);
            }
            Assert.True(done, "the fetch did not end");
            return loaders;
        }

        private static IEnumerator Then(IEnumerator routine, Action after)
        {
            // Yielding the enumerator runs it to its end as a nested coroutine before after is
            // called.
            yield return routine;
            after();
        }

        [Fact]
        public void AMessageLeftUnansweredIsSentAgainAndTheAnswerToTheRetryIsUsed()
        {
            // The first frame (index 0) gets no reply, and its resent copy (index 1) is answered
            // with version 2.
            using (var server = new ScriptedServer((read, batch) => read == 0 ? null
                : new BatchResponse { id = batch.id, responses = new[] { Config(batch.requests[0], "2") } }))
            {
                // A 1000 ms timeout with one retry allows exactly one resend.
                var loaders = Fetch(server, 1000, 1, new Handle("LangConfig"));

                Assert.Equal(2, server.Read.Count);
                // The resent copy carries the same frame id as the original.
                Assert.Equal(server.Read[0].id, server.Read[1].id);
                Assert.Equal("2", Assert.Single(loaders).ServerInfo.version);
                Assert.Empty(handler.Errors);
            }
        }

        [Fact]
        public void WhenTheLastTryTimesOutTheRequestFailsAndTheConnectionReportsATimeOut()
        {
            using (var server = new ScriptedServer((read, batch) => null))
            {
                // A 500 ms timeout and no retries: the single try times out, which gives one
                // NETWORK_ERROR for the request and one NETWORK_TIMEOUT for the connection.
                var loaders = Fetch(server, 500, 0, new Handle("LangConfig"));

                Assert.Empty(loaders);
                Assert.Equal((int)ErrorCode.NETWORK_ERROR, Assert.Single(handler.Unhandled).code);
                Assert.Equal(NetworkErrorType.NETWORK_TIMEOUT, Assert.Single(handler.Errors));
            }
        }

        [Fact]
        public void ABatchIsSplitBackIntoItsRequestsByIdWhateverTheOrderOfTheResponses()
        {
            // The responses come back in reverse order: the game config at version 2 first, then
            // the language config at version 1.
            using (var server = new ScriptedServer((read, batch) => new BatchResponse
                {
                    id = batch.id,
                    responses = new[] { Config(batch.requests[1], "2"), Config(batch.requests[0], "1") }
                }))
            {
                var lang = new Handle("LangConfig");
                var game = new Handle("GameConfig");

                var loaders = Fetch(server, 5000, 0, lang, game);

                // Both handles went out in a single batch frame.
                Assert.Single(server.Read);
                // Only the game config's version 2 differs from the handle's 1, so it is the one
                // loader. The language config's response at version 1 brings no data.
                Assert.Same(game, Assert.Single(loaders).Handle);
            }
        }

        [Fact]
        public void AnErrorResponseGoesToTheErrorPathAndTheRestOfTheBatchIsStillHandled()
        {
            // The first request is answered with an error instead of a body, while the second
            // still gets a version-2 config.
            using (var server = new ScriptedServer((read, batch) => new BatchResponse
                {
                    id = batch.id,
                    responses = new[]
                    {
                        new Response { id = batch.requests[0].id, error = new RpcError { code = (int)ErrorCode.NOT_FOUND, message = "no such config" } },
                        Config(batch.requests[1], "2")
                    }
                }))
            {
                var game = new Handle("GameConfig");

                var loaders = Fetch(server, 5000, 0, new Handle("LangConfig"), game);

                // The error reaches ReceivedUnhandledError with its code, and OnNetworkError is
                // never called.
                Assert.Equal((int)ErrorCode.NOT_FOUND, Assert.Single(handler.Unhandled).code);
                Assert.Same(game, Assert.Single(loaders).Handle);
                Assert.Empty(handler.Errors);
            }
        }
    }
}
