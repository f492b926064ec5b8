// Stands in for the AppsFlyer SDK's AppsFlyer (install attribution and event tracking). It accepts the
// settings and events and drops them: nothing is sent anywhere, and no attribution id is ever assigned.
using System.Collections.Generic;

public class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
    }

    public static void setAppID(string appleAppId)
    {
    }

    public static void setCustomerUserID(string id)
    {
    }

    public static void init(string devKey, string callbackObject)
    {
    }

    public static void trackAppLaunch()
    {
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
    }

    public static string getAppsFlyerId()
    {
        return string.Empty;
    }
}
