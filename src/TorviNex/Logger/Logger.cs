namespace TorviNex.Logger
{
    /// <summary>
    /// The game's log under the name some of its scripts use.
    /// </summary>
    public class Logger : com.torvinex.logger.Logger
    {
    }
}
