namespace com.torvinex.rpc
{
    /// <summary>
    /// A service on the game server, registered with RpcServices, which updates it each frame and tells it when the
    /// game pauses and resumes.
    /// </summary>
    public interface IRpcService
    {
        RpcServices Parent { get; set; }

        void Update();

        void OnPause();

        void OnResume();
    }
}
