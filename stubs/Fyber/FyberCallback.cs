// Stands in for the Fyber SDK's FyberCallback: the events that answer ad requests.
using System;

namespace FyberPlugin
{
    public class FyberCallback
    {
        public static event Action<Ad> AdAvailable;
        public static event Action<AdFormat> AdNotAvailable;

        internal static void OnAdNotAvailable(AdFormat format)
        {
            if (AdNotAvailable != null)
            {
                AdNotAvailable(format);
            }
        }
    }
}
