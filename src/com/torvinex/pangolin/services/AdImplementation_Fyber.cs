/*
 * Implements IAds on the Fyber plugin and reports each played ad's outcome through OnAdResult.
 * Init attaches the three Fyber callbacks, starts the SDK and requests both ad types.
 * OnAdAvailable stores arriving ads, PlayAd takes one out and starts it, and OnAdFinished clears
 * the playing state, fires the result and requests a replacement. A not-available callback
 * schedules a retry on the coroutine runner, so Init must have run first.
 */
using System.Collections;
using System.Collections.Generic;
using FyberPlugin;
using UnityEngine;

namespace com.torvinex.pangolin.services
{
    /// <summary>
    /// Rewarded videos and interstitials through Fyber. One ad of each kind is requested ahead and kept until it is
    /// played; after it is played, or when none is available, another is requested.
    /// </summary>
    public class AdImplementation_Fyber : IAds
    {
        private const string AppId = "YOUR_FYBER_APP_ID";
        private const string SecurityToken = "YOUR_FYBER_SECURITY_TOKEN";
        private const float RequestRetrySeconds = 30f;

        /// <summary>
        /// Holds at most one ad per type. A later OnAdAvailable for the same type replaces the
        /// stored ad.
        /// </summary>
        private readonly Dictionary<AdsType, Ad> availableAds = new Dictionary<AdsType, Ad>();
        private readonly Command<AdsType, AdsResult> onAdResult = new Command<AdsType, AdsResult>();
        private IPangolinCoroutineRunner coroutineRunner;
        /// <summary>
        /// Non-null while an ad of either type is playing. During that time PlayAd refuses every
        /// type, and OnAdFinished sets it back to null.
        /// </summary>
        private AdsType? playingAd;

        public Command<AdsType, AdsResult> OnAdResult
        {
            get { return onAdResult; }
        }

        public void Init(IPangolinCoroutineRunner coroutineRunner)
        {
            this.coroutineRunner = coroutineRunner;
            FyberCallback.AdAvailable += OnAdAvailable;
            FyberCallback.AdNotAvailable += OnAdNotAvailable;
            FyberCallback.AdFinished += OnAdFinished;
            Fyber.With(AppId).WithSecurityToken(SecurityToken).Start();

            Request(AdsType.RewardedVideo);
            Request(AdsType.Interstitial);
        }

        public void Cleanup()
        {
            FyberCallback.AdAvailable -= OnAdAvailable;
            FyberCallback.AdNotAvailable -= OnAdNotAvailable;
            FyberCallback.AdFinished -= OnAdFinished;
            availableAds.Clear();
            playingAd = null;
        }

        public bool HasAdAvailable(AdsType type)
        {
            return availableAds.ContainsKey(type);
        }

        public bool PlayAd(AdsType type)
        {
            Ad ad;
            if (playingAd != null || !availableAds.TryGetValue(type, out ad))
            {
                return false;
            }

            // The ad is removed before Start so it cannot be played twice. HasAdAvailable reports
            // false for this type until a new one arrives.
            availableAds.Remove(type);
            playingAd = type;
            ad.Start();
            return true;
        }

        public bool IsPlayingAd(AdsType type)
        {
            return playingAd == type;
        }

        private static AdsType ToAdsType(AdFormat format)
        {
            return format == AdFormat.INTERSTITIAL ? AdsType.Interstitial : AdsType.RewardedVideo;
        }

        private void Request(AdsType type)
        {
            if (type == AdsType.Interstitial)
            {
                InterstitialRequester.Create().Request();
            }
            else
            {
                RewardedVideoRequester.Create().Request();
            }
        }

        private IEnumerator RequestLater(AdsType type)
        {
            yield return new WaitForSeconds(RequestRetrySeconds);
            Request(type);
        }

        private void OnAdAvailable(Ad ad)
        {
            availableAds[ToAdsType(ad.AdFormat)] = ad;
        }

        private void OnAdNotAvailable(AdFormat format)
        {
            coroutineRunner.StartProfiledCoroutine("RequestAd", RequestLater(ToAdsType(format)));
        }

        private void OnAdFinished(AdResult result)
        {
            AdsType type = ToAdsType(result.AdFormat);
            playingAd = null;

            AdsResult adsResult = AdsResult.Failed;
            if (result.Status == AdStatus.OK)
            {
                // Status OK with CloseFinished gives Complete, and any other OK message gives
                // Skipped. A non-OK status stays Failed.
                adsResult = result.Message == AdResult.CloseFinished ? AdsResult.Complete : AdsResult.Skipped;
            }
            onAdResult.Fire(type, adsResult);

            Request(type);
        }
    }
}
