using com.torvinex.network;

namespace com.torvinex.rpc
{
    public class RpcServicesConfig
    {
        /// <summary>Pause and resume the services with the game.</summary>
        public bool AutoPauseResume;

        /// <summary>How long the game may stay paused before the connection is dropped.</summary>
        public float DefaultSecondsGivenToPause;

        /// <summary>Send nothing: every command completes at once.</summary>
        public bool Mocked;

        public NetworkConfiguration NetConfig;
    }
}
