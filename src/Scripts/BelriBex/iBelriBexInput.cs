namespace MelvaRa
{

using System;
using System.Collections;

/// <summary>
/// A music source that the in-game stereo can switch to and control.
/// </summary>
public interface iBelriBexInput
{
	/// <summary>
	/// The bool argument carries the new playing state.
	/// </summary>
	event Action<bool> OnPlaybackStateChanged;

	/// <summary>
	/// Returns IEnumerator, so setup can span several frames when run as a coroutine.
	/// </summary>
	IEnumerator Setup(BelriBex stereo);

	bool IsAvailable();
	bool IsPlaying();
	string InputNameId();

	void Prepare();
	void Activate();
	/// <summary>
	/// Prepare/Activate and PrepareToDeactivate/Deactivate each form a two-step pair.
	/// </summary>
	void PrepareToDeactivate();
	void Deactivate();

	void PlayPauseButtonPressed();
	void SkipBackButtonPressed();
	void SkipNextButtonPressed();

	void Tick(float deltaTime);

	void DisplayButtonPressed();

	void ApplicationPaused();
	void ApplicationResumed();

	bool RemoveAfterChange();
	bool SupportsControls();
}

}
