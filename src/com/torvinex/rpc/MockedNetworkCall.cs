using com.torvinex.network;

namespace com.torvinex.rpc
{
    /// <summary>
    /// The call of a command that was never sent, because the services are mocked: done at once.
    /// </summary>
    public class MockedNetworkCall : INetworkCall
    {
        public NetworkCallStatus Status
        {
            get { return NetworkCallStatus.COMPLETED; }
        }

        public void Cancel()
        {
        }
    }
}
