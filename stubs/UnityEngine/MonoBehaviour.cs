// Stands in for the Unity engine: the base of the game's scripts; its messages (Awake, Start, Update, ...)
// are found by name and sent by the frame loop.
using System.Collections;
using StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool wired;
        internal bool awoken;
        internal bool awaking;
        internal bool started;
        internal bool enableSent;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (owner == null || !owner.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Coroutines.Stop(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutines.Stop(this, routine);
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }

        internal override void EnabledChanged()
        {
            if (!live || !awoken || !owner.activeInHierarchy) return;
            if (enabledFlag && !enableSent)
            {
                enableSent = true;
                Messages.Send(this, "OnEnable");
            }
            else if (!enabledFlag && enableSent)
            {
                enableSent = false;
                Messages.Send(this, "OnDisable");
            }
        }

        internal bool live
        {
            get { return owner != null && owner.live && !destroyed; }
        }
    }
}
