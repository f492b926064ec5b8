using System;
using System.Collections;

namespace MelvaRa
{
    /// <summary>
    /// The common part of the stereo's music sources: the stereo it plays through, and what a source does unless it
    /// says otherwise (always available, has controls, stays in the input list, ignores buttons and pauses).
    /// </summary>
    public abstract class BelriBexInputBase : iBelriBexInput
    {
        public event Action<bool> OnPlaybackStateChanged;

        protected BelriBex Stereo { get; private set; }

        public virtual IEnumerator Setup(BelriBex stereo)
        {
            Stereo = stereo;
            yield break;
        }

        public virtual bool IsAvailable()
        {
            return true;
        }

        public abstract bool IsPlaying();
        public abstract string InputNameId();

        public virtual void Prepare()
        {
        }

        public virtual void Activate()
        {
        }

        public virtual void PrepareToDeactivate()
        {
        }

        public virtual void Deactivate()
        {
        }

        public virtual void PlayPauseButtonPressed()
        {
        }

        public virtual void SkipBackButtonPressed()
        {
        }

        public virtual void SkipNextButtonPressed()
        {
        }

        public virtual void Tick(float deltaTime)
        {
        }

        public virtual void DisplayButtonPressed()
        {
        }

        public virtual void ApplicationPaused()
        {
        }

        public virtual void ApplicationResumed()
        {
        }

        public virtual bool RemoveAfterChange()
        {
            return false;
        }

        public virtual bool SupportsControls()
        {
            return true;
        }

        // Shows what this source is playing on the stereo's displays.
        protected void UpdateUIDisplays(BelriBexDisplayUpdateEventBase displayUpdateEvent)
        {
            Stereo.UpdateUIDisplays(displayUpdateEvent);
        }
    }
}
