using com.torvinex.servertime;

/// <summary>
/// The clock the game runs on: the server's time, as the chosen IServerTime keeps it.
/// </summary>
public static class ServerTime
{
    public static IServerTime Instance { get; set; }

    /// <summary>
    /// The server's unix UTC time in milliseconds.
    /// </summary>
    public static long NowMs
    {
        get { return Instance.GetCurrentTimeLongMs(); }
    }
}
