// Stands in for the Fyber SDK's RewardedVideoRequester: asks for a rewarded video; the answer is always that none is available.
namespace FyberPlugin
{
    public class RewardedVideoRequester
    {
        public static RewardedVideoRequester Create()
        {
            return new RewardedVideoRequester();
        }

        /// <summary>
        /// Answers before Request returns; the Fyber SDK answers later, once its ad network
        /// replies.
        /// </summary>
        public void Request()
        {
            FyberCallback.OnAdNotAvailable(AdFormat.REWARDED_VIDEO);
        }
    }
}
