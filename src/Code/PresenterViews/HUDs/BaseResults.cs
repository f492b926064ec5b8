/*
 * Shows one results panel and reports when it is done. Activate records whether the outro should
 * play, enables the object and triggers the intro. Complete clears IsActive and starts
 * CompleteSequence. When the outro is on, that sequence waits up to PostCompleteWait seconds,
 * fires OnResultsComplete, then plays the outro or hides the object. Subclasses read GameSession,
 * which only Init sets.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BaseResults : MonoBehaviour
{
    public UIAnimSequence IntroSequence;
    public UIAnimSequence OutroSequence;
    public float PostCompleteWait = 1.5f;

    public readonly Command OnResultsComplete = new Command();

    protected GameSessionModel GameSession;

    public bool IsActive { get; private set; }
    public bool PlayOutro { get; private set; }

    public virtual void Init(GameSessionModel gameSessionModel)
    {
        GameSession = gameSessionModel;
    }

    public virtual void Activate(bool playOut = true)
    {
        PlayOutro = playOut;
        gameObject.SetActive(true);
        IsActive = true;
        if (IntroSequence != null)
        {
            IntroSequence.OnTriggerSequence();
        }
    }

    public virtual void Complete()
    {
        IsActive = false;
        this.StartProfiledCoroutine("CompleteSequence", CompleteSequence());
    }

    protected IEnumerator CompleteSequence()
    {
        float duration = 0f;
        bool canSkip = false;
        if (PlayOutro)
        {
            while (duration < PostCompleteWait)
            {
                duration += Time.deltaTime;
                // A press only skips once the button has been seen up, so a button still held when
                // the sequence starts does not cut the wait short.
                if (!canSkip && !Input.GetMouseButton(0))
                {
                    canSkip = true;
                }
                if (canSkip && Input.GetMouseButton(0))
                {
                    break;
                }
                yield return null;
            }
        }

        // With PlayOutro false there is no wait, and the panel stays active after firing.
        OnResultsComplete.Fire();
        if (PlayOutro)
        {
            if (OutroSequence != null)
            {
                OutroSequence.OnTriggerSequence();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
