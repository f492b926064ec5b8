namespace com.torvinex.network
{
    public interface INetworkCall
    {
        NetworkCallStatus Status { get; }

        /// <summary>Gives up on the call: its response, if one still comes, is dropped.</summary>
        void Cancel();
    }
}
