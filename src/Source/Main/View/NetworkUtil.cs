/*
 * Extension that treats a network command as ended once its call status is either Finished or
 * Error.
 */
using com.torvinex.rpc;
using com.torvinex.network;

public static class NetworkUtil
{
    public static bool IsFinished(this INetworkCommand call)
    {
        return call != null && call.CallStatus != null &&
            (call.CallStatus.Status == NetworkCallStatus.Finished ||
                call.CallStatus.Status == NetworkCallStatus.Error);
    }
}
