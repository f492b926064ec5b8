using UnityEngine;

namespace com.torvinex.unityui
{
    /// <summary>
    /// A piece of UI that follows a world object across the screen (a health bar over a vehicle).
    /// </summary>
    public class SAUIWorldTracker : MonoBehaviour
    {
        protected Transform Target;
        private Vector2 screenOffset;
        private Vector3 worldOffset;

        public void Track(Transform target, Vector2 screenOffset, Vector3 worldOffset)
        {
            Target = target;
            this.screenOffset = screenOffset;
            this.worldOffset = worldOffset;
            UpdateTracking();
        }

        /// <summary>
        /// Moves onto the target's place on the screen.
        /// </summary>
        public void UpdateTracking()
        {
            if (Target != null)
            {
                transform.localPosition = RootUI.WorldToScreenAnchor(Target.position + worldOffset, Camera.main) + screenOffset;
            }
        }

        protected virtual void LateUpdate()
        {
            UpdateTracking();
        }
    }
}
