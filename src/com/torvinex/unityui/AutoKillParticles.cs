using UnityEngine;

namespace com.torvinex.unityui
{
    /// <summary>
    /// Destroys an effect once none of its particle systems has a particle alive.
    /// </summary>
    public class AutoKillParticles : MonoBehaviour
    {
        private ParticleSystem[] particleSystems;

        private void Awake()
        {
            particleSystems = GetComponentsInChildren<ParticleSystem>();
        }

        /// <summary>
        /// Stops the effect emitting; it goes once the particles already out are gone.
        /// </summary>
        public void Stop()
        {
            foreach (ParticleSystem particles in particleSystems)
            {
                if (particles != null)
                {
                    particles.Stop();
                }
            }
        }

        private void Update()
        {
            foreach (ParticleSystem particles in particleSystems)
            {
                if (particles != null && particles.IsAlive(true))
                {
                    return;
                }
            }
            Destroy(gameObject);
        }
    }
}
