/*
 * Plays a transition by activating one of two UIAnimSequence objects and polling them to report
 * completion. Starting a fade skips and deactivates the opposite sequence if it is still playing,
 * then activates the requested one's object. Update calls OnFadedIn or OnFadedOut once that
 * sequence's IsPlaying turns false, and FastForward skips it and reports completion at once.
 */
using com.torvinex.unityui;
using UnityEngine.UI;
public class UIAnimSequenceTransition : SAUITransition
{
    [UnityEngine.SerializeField]
    private UIAnimSequence FadeInSequence;
    [UnityEngine.SerializeField]
    private UIAnimSequence FadeOutSequence;

    private void Awake()
    {
    }

    protected override void DoFadeIn(bool instantly)
    {
        if (FadeOutSequence.IsPlaying())
        {
            FadeOutSequence.Skip();
            // Skipping first lets the interrupted sequence jump to its end before its object is
            // hidden.
            FadeOutSequence.gameObject.SetActive(false);
        }

        FadeInSequence.gameObject.SetActive(true);
    }

    protected override void DoFadeOut(bool instantly)
    {
        if (FadeInSequence.IsPlaying())
        {
            FadeInSequence.Skip();
            FadeInSequence.gameObject.SetActive(false);
        }

        FadeOutSequence.gameObject.SetActive(true);
    }

    public override void FastForward()
    {
        base.FastForward();

        if (State == SAUITranstionState.FADING_IN)
        {
            if (FadeInSequence != null)
                FadeInSequence.Skip();

            OnFadedIn();
        }
        else if (State == SAUITranstionState.FADING_OUT)
        {
            if (FadeOutSequence != null)
                FadeOutSequence.Skip();

            OnFadedOut();
        }
    }

    private void Update()
    {
        if (State == SAUITranstionState.FADING_IN && FadeInSequence != null && !FadeInSequence.IsPlaying())
        {
            OnFadedIn();
        }
        else if (State == SAUITranstionState.FADING_OUT && FadeOutSequence != null && !FadeOutSequence.IsPlaying())
        {
            OnFadedOut();
        }
    }
}
