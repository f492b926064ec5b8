using System;
using System.Collections;
using System.Collections.Generic;
using com.torvinex.network;
using com.torvinex.network.proto;
using com.torvinex.rpc.userservice;
using UnityEngine;

namespace com.torvinex.rpc
{
    /// <summary>
    /// The game's link to its server. The services registered here share one connection to the gateway, which this
    /// component pumps each frame on the object it is created on; the services' coroutines run here too.
    /// </summary>
    public class RpcServices : MonoBehaviour
    {
        private readonly List<IRpcService> services = new List<IRpcService>();
        private NetworkConnection connection;
        private DateTime pausedAt;

        public RpcServicesConfig Config { get; private set; }

        public IRpcServicesHandler Handler { get; private set; }

        /// <summary>The ticket of the last login, sent with every request.</summary>
        public AuthTicket Authentication { get; set; }

        public static RpcServices Create(RpcServicesConfig config, IRpcServicesHandler handler, GameObject owner)
        {
            var rpcServices = owner.AddComponent<RpcServices>();
            rpcServices.Config = config;
            rpcServices.Handler = handler;
            return rpcServices;
        }

        public void Register(IRpcService service)
        {
            service.Parent = this;
            services.Add(service);
        }

        /// <summary>
        /// Starts connecting to the host and port of the configuration, dropping the connection there was.
        /// </summary>
        public void Connect()
        {
            if (connection != null)
            {
                connection.Close();
            }
            connection = new NetworkConnection(Config.NetConfig, Handler.OnNetworkConnected, Handler.OnNetworkError);
        }

        /// <summary>
        /// Closes the connection, now or after the given seconds; calls still open fail.
        /// </summary>
        public void Disconnect(float delaySeconds = 0f)
        {
            if (delaySeconds > 0f)
            {
                StartCoroutine(DisconnectLater(connection, delaySeconds));
                return;
            }
            if (connection == null)
            {
                return;
            }
            var closing = connection;
            connection = null;
            closing.Close();
            Handler.OnNetworkDisconnected();
        }

        private IEnumerator DisconnectLater(NetworkConnection closing, float delaySeconds)
        {
            yield return new WaitForSecondsRealtime(delaySeconds);
            if (connection == closing)
            {
                Disconnect();
            }
        }

        public ClientServerMessageHeader CreateClientServerHeader()
        {
            var header = new ClientServerMessageHeader();
            Handler.PopulateClientServerHeader(header);
            return header;
        }

        /// <summary>
        /// Sends a message to the gateway. Its response goes to onResponse; when none comes (not connected, the connection
        /// failed, or every try timed out) onFailed is called instead. A timeout of 0 is the configuration's.
        /// </summary>
        public INetworkCall Send(ClientServerMessageHeader header, byte[] payload, Action<NetworkResponse> onResponse, int timeoutMs, Action onFailed = null)
        {
            if (connection == null)
            {
                var call = new NetworkCall(null, onResponse, onFailed, timeoutMs, 0);
                call.Fail();
                return call;
            }
            return connection.Send(header, payload, onResponse, timeoutMs, onFailed);
        }

        private void Update()
        {
            for (int i = 0; i < services.Count; i++)
            {
                services[i].Update();
            }
            if (connection != null)
            {
                connection.Update();
            }
        }

        private void OnApplicationPause(bool paused)
        {
            if (!Config.AutoPauseResume)
            {
                return;
            }
            if (paused)
            {
                pausedAt = DateTime.UtcNow;
                services.ForEach(s => s.OnPause());
            }
            else
            {
                if ((DateTime.UtcNow - pausedAt).TotalSeconds > Config.DefaultSecondsGivenToPause)
                {
                    Disconnect();
                }
                services.ForEach(s => s.OnResume());
            }
        }

        private void OnDestroy()
        {
            if (connection != null)
            {
                connection.Close(false);
                connection = null;
            }
        }
    }
}
