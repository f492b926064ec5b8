// Stands in for the Fyber SDK's AdFormat: the kinds of ads.
namespace FyberPlugin
{
    public enum AdFormat
    {
        REWARDED_VIDEO,
        INTERSTITIAL,
    }
}
