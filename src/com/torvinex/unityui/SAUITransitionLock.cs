using System.Collections;

namespace com.torvinex.unityui
{
    /// <summary>
    /// A hold on a transition that is shown: it stays over the screen until every lock on it is released.
    /// </summary>
    public class SAUITransitionLock
    {
        private readonly SAUITransitionManager manager;
        private readonly SAUITransition transition;

        internal SAUITransitionLock(SAUITransitionManager manager, SAUITransition transition)
        {
            this.manager = manager;
            this.transition = transition;
        }

        public bool FadingIn
        {
            get { return transition.State == SAUITranstionState.FADING_IN; }
        }

        public bool FadedIn
        {
            get { return transition.State == SAUITranstionState.IN; }
        }

        public void Release()
        {
            manager.Release(this);
        }

        public IEnumerator WaitForFadeOut()
        {
            while (transition.State != SAUITranstionState.OUT)
            {
                yield return null;
            }
        }
    }
}
