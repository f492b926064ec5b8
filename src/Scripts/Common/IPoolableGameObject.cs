using UnityEngine;

namespace com.torvinex.utils
{
    // A poolable gameobject
    public interface IPoolableGameObject
    {
        /// <summary>
        /// Lowercase gameObject matches the MonoBehaviour property, so a MonoBehaviour satisfies it
        /// as is.
        /// </summary>
        GameObject          gameObject { get; }             
                            
        PooledGameObject    PooledObject { get; }

        void                OnPoolAwake();                                              // called when awake from pool

        void                OnPoolSleep();                                              // called when sleeping in pool

    }
}
