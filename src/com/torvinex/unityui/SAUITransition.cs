using UnityEngine;

namespace com.torvinex.unityui
{
    /// <summary>
    /// A screen that covers the UI while it changes underneath (a scene load, a wait for the server). Subclasses draw
    /// the fade and call OnFadedIn and OnFadedOut when it is done; the object is hidden while the transition is out.
    /// </summary>
    public abstract class SAUITransition : MonoBehaviour
    {
        public SAUITranstionState State { get; private set; }

        protected virtual void Start()
        {
        }

        public void FadeIn()
        {
            gameObject.SetActive(true);
            State = SAUITranstionState.FADING_IN;
            DoFadeIn(false);
        }

        public void FadeOut()
        {
            State = SAUITranstionState.FADING_OUT;
            DoFadeOut(false);
        }

        protected abstract void DoFadeIn(bool instantly);

        protected abstract void DoFadeOut(bool instantly);

        /// <summary>
        /// Ends the fade under way at once; subclasses jump to its end and report it.
        /// </summary>
        public virtual void FastForward()
        {
        }

        protected void OnFadedIn()
        {
            State = SAUITranstionState.IN;
        }

        protected void OnFadedOut()
        {
            State = SAUITranstionState.OUT;
            gameObject.SetActive(false);
        }
    }
}
