using UnityEngine;

namespace com.torvinex.utils
{
    /// <summary>
    /// Read from the prefab when its pool is created and stripped from every instance. For both
    /// limits, zero or less means no limit.
    /// </summary>
    public class PoolingSettings : MonoBehaviour
    {
        /// <summary>
        /// The number of re-usable instances allowed to be created
        /// </summary>
        public int MaxCreateSize = 0;

        /// <summary>
        /// The maximum size of the pool. Extra instances that are released to will be destroyed
        /// </summary>
        public int MaxPoolSize = 0;

        /// <summary>
        /// Simulate Awake on an object when it leavees the pool - can be useful for other systems
        /// that need to use Awake/Start methods correctly
        /// </summary>
        public bool SimulateAwakeStart = false;
    }
}
