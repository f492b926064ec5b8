// Stands in for the AppsFlyer SDK's AppsFlyerTrackerCallbacks: where the SDK hands the app an install's
// conversion data (its attribution and deep link). There is no attribution service here: data handed in
// (as by the developer menu's test entries) is accepted and dropped.
public class AppsFlyerTrackerCallbacks
{
    public static void RespondToFirstTimeInstallDeepLink(string conversionData)
    {
    }
}
