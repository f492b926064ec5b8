namespace com.torvinex.rpc
{
    /// <summary>
    /// A request that reads its response.
    /// </summary>
    public interface IRpcCommand : IAuditCommand
    {
        void ReceivedResponse(byte[] body);
    }
}
