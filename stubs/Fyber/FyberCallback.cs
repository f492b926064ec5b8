// Stands in for the Fyber SDK's FyberCallback: the events that answer ad requests, and the one that says how a
// shown ad ended (never fired here, as no ad is ever available to show).
using System;

namespace FyberPlugin
{
    public class FyberCallback
    {
        public static event Action<Ad> AdAvailable;
        public static event Action<AdFormat> AdNotAvailable;
        public static event Action<AdResult> AdFinished;

        internal static void OnAdNotAvailable(AdFormat format)
        {
            if (AdNotAvailable != null)
            {
                AdNotAvailable(format);
            }
        }
    }
}
