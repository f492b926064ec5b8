/*
 * Adds enter and exit transitions, UI-state reporting and escape-key closing on top of
 * SABaseDialog. A transition is one of three kinds: none, a CanvasGroup fade run by a DOTween
 * tween, or a pair of UIAnimSequence animations run from a coroutine on RootUI.
 * InitialiseTransitions checks the chosen kind once and falls back to None when its parts are
 * missing. IsTransitioning is set when a fade or animation starts and cleared in the completion
 * callbacks, and exit calls the base TransitionDialogOut only after that work finishes. Whenever
 * the dialog is enabled or moved to the top, it pushes its UIState to RootUI and fires an event
 * saying whether the event-currency display should show.
 */
using System;
using System.Collections;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.unityui;
using com.torvinex.utils;
using DG.Tweening;
using UnityEngine;
using Debug = UnityEngine.Debug;

public abstract class BaseDialog : SABaseDialog
{
	public enum TransitionTypes
	{
		None,
		Fade,
		UIAnim
	}

	private const string LogCH = "Dialog";

	/// <summary>
	/// SetUIState pushes this value to RootUI.ActiveUIState, except that Undefined leaves the
	/// active state unchanged. Missions, Drones and Shop make the dialog ask for the event-currency
	/// display.
	/// </summary>
	public UIStates UIState = UIStates.BasicDialog;

	public TransitionTypes TransitionType;

	public CanvasGroup CanvasGroup;

	/// <summary>
	/// ValueContextAttribute ties each of these fields to one TransitionType value. The fade
	/// durations are the seconds passed to DOFade.
	/// </summary>
	[ValueContextAttribute("TransitionType", typeof(TransitionTypes), TransitionTypes.Fade)]
	public float FadeInDuration = 1f;

	[ValueContextAttribute("TransitionType", typeof(TransitionTypes), TransitionTypes.Fade)]
	public float FadeOutDuration = 1f;

	[ValueContextAttribute("TransitionType", typeof(TransitionTypes), TransitionTypes.UIAnim)]
	public UIAnimSequence TransitionIn;

	[ValueContextAttribute("TransitionType", typeof(TransitionTypes), TransitionTypes.UIAnim)]
	public UIAnimSequence TransitionOut;

	/// <summary>
	/// Guards InitialiseTransitions so the CanvasGroup lookup and the fallback to None happen only
	/// once, whether Awake or a transition call reaches it first.
	/// </summary>
	private bool TransitionInitialised;

	public RootUI RootUI { get; private set; }
	public GameObjectPool Pool { get { return RootUI.Pool; } }
	public bool IsTransitioning { get; private set; }
	/// <summary>
	/// Subclasses override this to allow escape-key closing; the base dialog refuses it.
	/// </summary>
	protected virtual bool CanCloseFromEscKey { get { return false; } }

	public override void CloseFromEscKey ()
	{
		// Escape closes only the topmost dialog. It also requires that the tutorial sequence
		// runner has nothing to do and that the subclass allows it.
		if (App.Instance.RootUI.Dialogs.CurrentDialog == this && !App.Instance.TutorialSequenceRunner.HasAnythingToDo () && CanCloseFromEscKey) {
			Close ();
		}
	}

	/// <summary>
	/// Stores the RootUI that Pool reads through, so Pool throws until this has been called.
	/// </summary>
	public virtual void Init(RootUI rootUI)
	{
		RootUI = rootUI;
	}

	protected override void Awake ()
	{
		base.Awake ();
		InitialiseTransitions();
	}


	protected virtual void OnEnable() {
		SetUIState ();
	}


	public override bool IsTransitionActive()
	{
		return IsTransitioning;
	}

	/// <summary>
	/// Matches dialogs of this class whose UIState wants the event currency. SetUIState uses it to
	/// check whether any dialog RootUI holds still needs the display.
	/// </summary>
	private static Predicate<SABaseDialog> ANY_EVENT_CURRENCY_DIALOG = delegate (SABaseDialog dialog) {
		var basicDialog = dialog as BaseDialog;
		return basicDialog != null && basicDialog.ShouldHaveEventCurrency ();
	};

	public override void MovedDialogToTop (bool playTransition = true) {
		base.MovedDialogToTop (playTransition);

		SetUIState ();
	}

	public override void MovedToDialogQueue (bool playTransition = true) {
		base.MovedToDialogQueue (playTransition);
	}

	private bool ShouldHaveEventCurrency () {
		return UIState == UIStates.Missions || UIState == UIStates.Drones || UIState == UIStates.Shop;
	}

	public void SetUIState () {
		// The display is visible if this dialog wants it or any held dialog does. For example, a
		// BasicDialog opened over a Shop dialog keeps the currency shown.
		bool wantVisible = ShouldHaveEventCurrency () || App.Instance.RootUI.Dialogs.ContainsDialog (ANY_EVENT_CURRENCY_DIALOG);

		// The event goes through the current profile's bus, so it is fired only when a profile
		// exists.
		if (App.Instance != null && App.Instance.ProfileUtil != null && App.HasProfile) {
			App.Instance.Profile.EventBus.Fire (new SetEventCurrency1VisibilityEvent () { wantVisible = wantVisible });
		}

		if (UIState != UIStates.Undefined) {
			App.Instance.RootUI.ActiveUIState = UIState;
		}
	}

	void InitialiseTransitions()
	{
		if (TransitionInitialised)
		{
			return;
		}
		TransitionInitialised = true;
		
		// Falls back to a CanvasGroup on the same object. Fade needs one, and both transition
		// directions toggle its interactable flag.
		if (CanvasGroup == null) {
			CanvasGroup = GetComponent<CanvasGroup>();
		}

		// A UIAnim transition needs both sequences, and Fade needs a CanvasGroup. A missing part
		// reverts the type to None with a warning, so later calls take the no-transition path.
		switch (TransitionType) {
			case TransitionTypes.UIAnim:
				if (TransitionIn == null || TransitionOut == null) {
					TransitionType = TransitionTypes.None;
					Debug.LogWarningFormat ("No UIAnimSequence set for {0} transition. Reverting TransitionType to None.", name);
				}
				break;

			case TransitionTypes.Fade:
				if (CanvasGroup == null) {
					TransitionType = TransitionTypes.None;
					Debug.LogWarningFormat ("No CanvasGroup set for {0} transition. Reverting TransitionType to None.", name);
				}
				break;
		}
	}


	protected override void TransitionDialogIn()
	{
		InitialiseTransitions();

		base.TransitionDialogIn();

		// Input is re-enabled as entry starts. Exit disables it first, so the dialog takes no
		// clicks while it leaves.
		if (CanvasGroup != null) {
			CanvasGroup.interactable = true;
		}

		switch (TransitionType)
		{
			case TransitionTypes.UIAnim:
				// In the None case nothing runs beyond the base call, and IsTransitioning stays
				// false.
				App.Instance.RootUI.StartProfiledCoroutine ("UIAnimTransitionIn", UIAnimTransitionIn ());
				break;

			case TransitionTypes.Fade:
				IsTransitioning = true;
				CanvasGroup.DOFade (1f, FadeInDuration)
					.OnComplete (() => {
					OnTransitionInComplete ();
				});
				break;
		}
	}

	private IEnumerator UIAnimTransitionIn () {
		// Skips a running exit animation, then waits for any other transition to clear
		// IsTransitioning. Only then does it reactivate the object and start the entry sequence.
		if (TransitionOut.IsPlaying ()) {
			TransitionOut.Skip (true);
		}

		while (IsTransitioning) {
			yield return null;
		}

		gameObject.SetActive (true);
		IsTransitioning = true;
		TransitionIn.OnTriggerSequence ()
			.OnComplete (() => {
				OnTransitionInComplete ();
			});
	}

	/// <summary>
	/// Overrides must call this base version. Otherwise IsTransitioning stays set, and a later
	/// UIAnim transition waits in its loop indefinitely.
	/// </summary>
	protected virtual void OnTransitionInComplete()
	{
		IsTransitioning = false;
	}

	/// <summary>
	/// Unlike entry, the base exit call is deferred. For Fade and UIAnim it runs in
	/// OnTransitionOutComplete after the tween or animation ends, and only None reaches it
	/// directly.
	/// </summary>
	protected override void TransitionDialogOut()
	{
		InitialiseTransitions();

		if (CanvasGroup != null) {
			CanvasGroup.interactable = false;
		}

		switch (TransitionType)
		{
			case TransitionTypes.UIAnim:
				App.Instance.RootUI.StartProfiledCoroutine ("UIAnimTransitionOut", UIAnimTransitionOut ());
				break;

			case TransitionTypes.Fade:
				IsTransitioning = true;
				CanvasGroup.DOFade (0f, FadeOutDuration)
					.OnComplete (() => {
					OnTransitionOutComplete ();
				});
				break;

			default:
				base.TransitionDialogOut();
				break;
		}
	}

	private IEnumerator UIAnimTransitionOut () {
		if (TransitionIn.IsPlaying ()) {
			TransitionIn.Skip (true);
		}

		while (IsTransitioning) {
			yield return null;
		}
		IsTransitioning = true;
		TransitionOut.OnTriggerSequence ()
			.OnComplete (() => {
				OnTransitionOutComplete ();
			});
	}

	/// <summary>
	/// Overrides must call this base version. Otherwise IsTransitioning stays true and the base
	/// exit never runs.
	/// </summary>
	protected virtual void OnTransitionOutComplete()
	{
		IsTransitioning = false;
		base.TransitionDialogOut();
	}
}
