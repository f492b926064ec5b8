using com.torvinex.cms;

/// <summary>
/// A newer config that the CMS fetched for one handle: what the client had, what the server has, and its bytes.
/// Applying it caches it for the next start and makes it the current config.
/// </summary>
public class ConfigLoader
{
    public readonly ConfigHandleBase Handle;
    public readonly ConfigInfo ClientInfo;
    public readonly ConfigInfo ServerInfo;
    private readonly byte[] bytes;

    public ConfigLoader(ConfigHandleBase handle, ConfigInfo clientInfo, ConfigInfo serverInfo, byte[] bytes)
    {
        Handle = handle;
        ClientInfo = clientInfo;
        ServerInfo = serverInfo;
        this.bytes = bytes;
    }

    public void Apply()
    {
        Handle.Save(bytes);
        Handle.Set(bytes);
    }
}
