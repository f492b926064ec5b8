/// <summary>
/// Possible types of ad
/// </summary>
public enum AdsType
{
	RewardedVideo,
	Interstitial
}

/// <summary>
/// Possible results from an ad
/// </summary>
public enum AdsResult
{
	Complete, // The user was shown the whole ad
	Skipped, // The user skipped, or didn't see the whole ad
	Failed // Some technical error happened
}

/// <summary>
/// Contains all logic for displaying video and interstitial ads.
/// </summary>
public interface IAds
{
	/// <summary>
	/// Takes a coroutine runner so the ad logic can run timed work without being a MonoBehaviour.
	/// </summary>
	void Init(IPangolinCoroutineRunner coroutineRunner);
	void Cleanup();

	bool HasAdAvailable(AdsType type);
	/// <summary>
	/// Returns only bool. The final outcome arrives separately through OnAdResult as an AdsType and
	/// AdsResult pair.
	/// </summary>
	bool PlayAd(AdsType type);
	bool IsPlayingAd(AdsType type);

	/// <summary>
    /// Invoked when an ad had been completed
    /// </summary>
	/// <returns>The ad result.</returns>
	Command<AdsType, AdsResult> OnAdResult { get; }
}
