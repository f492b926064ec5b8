using System;
using System.Collections.Generic;

/// <summary>
/// Install attribution and marketing events through AppsFlyer.
/// </summary>
public static class AppsFlyerUtils
{
    private const string DevKey = "YOUR_APPSFLYER_DEV_KEY";
    private const string CallbackObject = "AppsFlyerTrackerCallbacks";

    // Deep links attributed before the app could redeem them, oldest first.
    public static readonly List<string> DeepLinkAttributionReferences = new List<string>();
    // Redeems a deep link attributed once the app can.
    public static Action<string> OnDeepLinkAttributionRecieved;

    public static void Start()
    {
        AppsFlyer.setAppsFlyerKey(DevKey);
        AppsFlyer.init(DevKey, CallbackObject);
        AppsFlyer.trackAppLaunch();
    }

    public static void TrackLevelUp(int level)
    {
        AppsFlyer.trackRichEvent("af_level_achieved", new Dictionary<string, string> { { "af_level", level.ToString() } });
    }

    public static void TrackVideoView()
    {
        AppsFlyer.trackRichEvent("video_view", new Dictionary<string, string>());
    }

    public static void TrackInterstitialView()
    {
        AppsFlyer.trackRichEvent("interstitial_view", new Dictionary<string, string>());
    }

    public static void TrackFirstPayment(string sku)
    {
        AppsFlyer.trackRichEvent("first_purchase", new Dictionary<string, string> { { "af_content_id", sku } });
    }

    public static void TrackPayment(Dictionary<string, string> parameters)
    {
        AppsFlyer.trackRichEvent("af_purchase", parameters);
    }
}
