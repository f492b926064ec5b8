// Stands in for the Fyber SDK's InterstitialRequester: asks for an interstitial; the answer is always that none is available.
namespace FyberPlugin
{
    public class InterstitialRequester
    {
        public static InterstitialRequester Create()
        {
            return new InterstitialRequester();
        }

        /// <summary>
        /// Answers before Request returns; the Fyber SDK answers later, once its ad network
        /// replies.
        /// </summary>
        public void Request()
        {
            FyberCallback.OnAdNotAvailable(AdFormat.INTERSTITIAL);
        }
    }
}
