// Stands in for the game server: listens on localhost, reads the game's message frames (com.torvinex.network.MessageFrame)
// and answers each with the gateway's header and the service's response. The user service answers logins; the game
// and content services answer batches, request by request. Everything it holds is in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using com.torvinex.network;
using com.torvinex.network.proto;
using com.torvinex.rpc;
using com.torvinex.rpc.userservice;
using raksha;

namespace GameServer
{
    public class Server : IDisposable
    {
        public const int DefaultPort = 8000;

        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly Accounts accounts = new Accounts();
        private readonly UserServiceStandIn userService;
        private readonly GameServiceStandIn gameService;
        private readonly CmsStandIn cms = new CmsStandIn();

        /// <summary>Listens on the given port of localhost; port 0 takes a free one.</summary>
        public Server(int port)
        {
            userService = new UserServiceStandIn(accounts);
            gameService = new GameServiceStandIn(accounts);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var acceptor = new Thread(AcceptAll);
            acceptor.IsBackground = true;
            acceptor.Start();
        }

        public int Port { get; private set; }

        /// <summary>Where a line about each message goes, if anywhere.</summary>
        public Action<string> Log { get; set; }

        public void Dispose()
        {
            listener.Stop();
            lock (clients)
            {
                clients.ForEach(c => c.Dispose());
                clients.Clear();
            }
        }

        private void AcceptAll()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    lock (clients)
                    {
                        clients.Add(client);
                    }
                    var connection = new Thread(() => Serve(client));
                    connection.IsBackground = true;
                    connection.Start();
                }
            }
            catch (SocketException)
            {
                // stopped
            }
            catch (ObjectDisposedException)
            {
                // stopped
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                MessageFrame frame;
                while ((frame = MessageFrame.Read(stream)) != null)
                {
                    var bytes = Answer(frame).ToBytes();
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (IOException)
            {
                // the game went away
            }
            catch (ObjectDisposedException)
            {
                // stopped
            }
            lock (clients)
            {
                clients.Remove(client);
            }
            client.Dispose();
        }

        private MessageFrame Answer(MessageFrame frame)
        {
            var header = ProtoInput.FromBytes<ClientServerMessageHeader>(frame.header);
            var status = GatewayStatus.OK;
            ProtoItem payload;
            lock (accounts)
            {
                switch (header.service)
                {
                    case "userservice":
                        payload = userService.Answer(ProtoInput.FromBytes<BaseReq>(frame.payload));
                        break;
                    case "gameservice":
                        payload = gameService.Answer(ProtoInput.FromBytes<BatchRequest>(frame.payload));
                        break;
                    case "cms":
                        payload = cms.Answer(ProtoInput.FromBytes<BatchRequest>(frame.payload));
                        break;
                    default:
                        status = GatewayStatus.GATEWAY_SERVICE_FAILED;
                        payload = null;
                        break;
                }
            }
            if (Log != null)
            {
                Log(header.service + " message " + frame.id + ": " + status);
            }

            var reply = new ServerClientMessageHeader
            {
                status = status,
                timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
            return new MessageFrame { id = frame.id, header = reply.ToBytes(), payload = payload != null ? payload.ToBytes() : null };
        }

        /// <summary>
        /// A batch's response: each request answered in turn, by its id; a request that cannot be answered gets an error.
        /// </summary>
        internal static BatchResponse AnswerBatch(BatchRequest batch, ProtoItem batchHeader, Func<Request, ProtoItem> answer)
        {
            var response = new BatchResponse
            {
                id = batch.id,
                header = batchHeader != null ? batchHeader.ToBytes() : new byte[0],
                responses = new Response[batch.requests.Length]
            };
            for (int i = 0; i < batch.requests.Length; i++)
            {
                var request = batch.requests[i];
                var r = new Response { id = request.id };
                try
                {
                    ProtoItem body = answer(request);
                    if (body != null)
                    {
                        r.body = body.ToBytes();
                    }
                }
                catch (RpcFault fault)
                {
                    r.error = new RpcError { code = fault.Code, message = fault.Message };
                }
                response.responses[i] = r;
            }
            return response;
        }
    }
}
