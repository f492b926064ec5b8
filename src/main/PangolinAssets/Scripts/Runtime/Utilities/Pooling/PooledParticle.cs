/*
 * Returns a particle-effect instance to its pool once every ParticleSystem under it has stopped.
 * Start caches the systems. LateUpdate checks them each frame and calls Destroy as soon as none is
 * alive; Destroy releases through PooledGameObject when present and otherwise destroys the object.
 */
using com.torvinex.utils;
using UnityEngine;

namespace com.torvinex.utils
{
    public class PooledParticle : MonoBehaviour
    {
        private ParticleSystem[] particles;

        public static bool StopAllForDebug = false;

        protected void Start()
        {
            particles = gameObject.GetComponentsInChildren<ParticleSystem>();
        }

        protected void LateUpdate()
        {
            var isFinished = true;
            // When no ParticleSystem was found, the loop is skipped and the object is released on
            // its first LateUpdate.
            for (int i = (particles != null ? particles.Length : 0) - 1; i >= 0; i--)
            {
                var ps = particles[i];
                // Passing false limits each check to that one system, since the children are
                // already in the array.
                if(ps.IsAlive(false))
                {
                    isFinished = false;
                    break;
                }
            }

            if (isFinished)
            {
                Destroy();
            }
        }

        public void Destroy()
        {
            // Return to pool if possible
            var pooled = GetComponent<PooledGameObject>();
            if (pooled)
            {
                pooled.Release();
            }
            else
            {
                // We didn't get instantiated normally
                Destroy(this.gameObject);
            }
        }
    }
}
