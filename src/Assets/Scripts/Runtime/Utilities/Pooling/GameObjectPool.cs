/*
 * A MonoBehaviour that hands out reusable instances of prefabs, keeping one PrefabPool per prefab
 * keyed by the prefab's instance ID. The TryGet and TryGetParticle overloads all reach the virtual
 * world-position TryGet, which finds or creates the pool and delegates to PrefabPool.TryGet. The
 * particle variants add a PooledParticle so the instance returns itself when its particles end.
 * Pool limits come from a PoolingSettings component on the prefab, or else from the default fields
 * here. Released instances are parked inactive under a lazily created child container, and three
 * signals let listeners observe creation, reuse and sleep.
 */
using System.Collections.Generic;
using com.torvinex.utils;
using UnityEngine;
using Object = UnityEngine.Object;

namespace com.torvinex.utils
{
    public class GameObjectPool : MonoBehaviour
    {
        public static bool IsDebugging { get; private set; }


        /// <summary>
        /// If there is no pooling settings on the prefab, the max pool size will default to this
        /// </summary>
        public int DefaultMaxPoolSize = 0;
        /// <summary>
        /// If there is no pooling settings on the prefab, the max create size will default to this
        /// </summary>
        public int DefaultMaxCreateSize = 0;

        /// <summary>
        /// Dispatched by PrefabPool whenever it instantiates a new instance, including during
        /// PrePool.
        /// </summary>
        public readonly Signal<PooledGameObject> InstanceCreated = new Signal<PooledGameObject>();
        /// <summary>
        /// Dispatched when a sleeping instance is taken back out of the pool.
        /// </summary>
        public readonly Signal<PooledGameObject> InstanceReused = new Signal<PooledGameObject>();
        /// <summary>
        /// Dispatched each time an instance is parked in the slept container, after it has been
        /// deactivated.
        /// </summary>
        public readonly Signal<PooledGameObject> InstanceSlept = new Signal<PooledGameObject>();

	    /// <summary>
	    /// Keyed by the prefab's GetInstanceID, not by the instances' IDs, so two prefab assets
	    /// never share a pool even if their names match.
	    /// </summary>
	    public Dictionary<int, PrefabPool> poolsByInstanceId = new Dictionary<int, PrefabPool>();

        public static void SetIsDebug(bool debugging)
        {
        }

        /// <summary>
        /// Instantiates count instances up front and parks them asleep. They count toward
        /// CreatedCount but not ActiveCount.
        /// </summary>
        public void PrePool(GameObject prefab, int count)
        {
            var pool = GetOrCreatePool(prefab);
            pool.PrePool(prefab, count);
        }

        public virtual PooledGameObject TryGet(GameObject prefab, Vector3 worldPos, Quaternion worldRotation, Transform parent = null)
        {
            // A null prefab yields null, and no pool is created.
            if (prefab == null)
            {
                return null;
            }

            var pool = GetOrCreatePool(prefab);
            return pool.TryGet(prefab, parent, worldPos, worldRotation);
        }

        public PooledGameObject TryGet(GameObject prefab, Transform parent = null)
        {
            // With a parent, the object takes the parent's position and rotation. Without one it
            // is placed at the origin, and PrefabPool parents it under this pool's transform.
            if (parent)
            {
                return TryGet(prefab, parent.position, parent.rotation, parent);
            }
            return TryGet(prefab, Vector3.zero, Quaternion.identity);
        }

        /// <summary>
        /// A local position is converted with TransformPoint, and a local rotation is composed as
        /// parent.rotation * rotation. Both flags are ignored when parent is null, so the values
        /// are then treated as world values.
        /// </summary>
        public PooledGameObject TryGet(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation, bool posIsLocal = false, bool rotIsLocal = false)
        {
            if (parent)
            {
                if (posIsLocal)
                {
                    position = parent.TransformPoint(position);
                }

                if (rotIsLocal)
                {
                    rotation = parent.rotation*rotation;
                }
            }

            return TryGet(prefab, position, rotation, parent);
        }

        public PooledParticle TryGetParticle(GameObject prefab, Transform parent = null)
        {
            if (parent)
            {
                return TryGetParticle(prefab, parent.position, parent.rotation, parent);
            }
            return TryGetParticle(prefab, Vector3.zero, Quaternion.identity);
        }

        /// <summary>
        /// Applies the same local-to-world conversion as the matching TryGet overload.
        /// </summary>
        public PooledParticle TryGetParticle(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation, bool posIsLocal = false, bool rotIsLocal = false)
        {
            if (parent)
            {
                if (posIsLocal)
                {
                    position = parent.TransformPoint(position);
                }

                if (rotIsLocal)
                {
                    rotation = parent.rotation * rotation;
                }
            }

            return TryGetParticle(prefab, position, rotation, parent);
        }

        public PooledParticle TryGetParticle(GameObject prefab, Vector3 worldPos, Quaternion worldRotation, Transform parent = null)
        {
            var go = TryGet(prefab, worldPos, worldRotation, parent);
            if (go)
            {
                // Adds PooledParticle only if it is missing, so a reused instance keeps its
                // existing component.
                return go.gameObject.AddMissingComponent<PooledParticle>();
            }
            return null;
        }

        public PrefabPool GetOrCreatePool(GameObject prefab)
        {
            if (prefab == null)
            {
                return null; 
            }

            var prefabId = prefab.GetInstanceID();
            PrefabPool pool;
            // Settings and HasPoolInterface are fixed when the pool is first created. Later
            // changes to the prefab's components are not picked up.
            if (!poolsByInstanceId.TryGetValue(prefabId, out pool))
            {
                var pooled = prefab.GetComponent<IPoolableGameObject>();
                pool = new PrefabPool(prefabId, this, prefab.name);
                pool.HasPoolInterface = pooled != null;
                SetupPoolSettings(pool, prefab);
                poolsByInstanceId[prefabId] = pool;
            }

            return pool;
        }

        /// <summary>
        /// Release an object back into the pool that it was taken out of
        /// </summary>
        /// <param name="pooled"></param>
        public static void Release(IPoolableGameObject pooled)
        {
            // PooledObject is read through the interface. When it is null, the instance is
            // destroyed instead of pooled.
            if (pooled.PooledObject != null)
            {
                pooled.PooledObject.Release();
            }
            else
            {
                // This will happen if you use the object after it was released
                Object.Destroy(pooled.gameObject);
            }
        }

        protected virtual void SetupPoolSettings(PrefabPool pool, GameObject prefab)
        {
            var info = prefab.GetComponent<PoolingSettings>();
            // Without PoolingSettings, SimulateAwakeStart keeps its default of false.
            if (info)
            {
                pool.MaxCreateSize = info.MaxCreateSize;
                pool.MaxPoolSize = info.MaxPoolSize;
                pool.SimulateAwakeStart = info.SimulateAwakeStart;
            }
            else
            {
                // With both defaults at 0 the pool is unlimited, because PrefabPool treats 0 or
                // less as no limit.
                pool.MaxCreateSize = DefaultMaxCreateSize;
                pool.MaxPoolSize = DefaultMaxPoolSize;
            }
        }
        
        protected Transform _sleptContainer;
        public virtual Transform SleptContainer
        {
            get
            {
                // Created on first access as an inactive child at the local origin, so anything
                // parented to it is hidden. It is recreated if it has been destroyed.
                if (_sleptContainer == null)
                {
                    GameObject go = new GameObject("slept");
                    go.transform.SetParent(this.transform);
                    go.transform.localPosition = Vector3.zero;
                    go.SetActive(false);
                    _sleptContainer = go.transform;
                }
                return _sleptContainer;
            }
        }


        public static void Release(GameObject go)
        {
            // Goes through the PooledGameObject component, which warns and destroys the object if
            // that component is absent.
            PooledGameObject.Release(go);
        }


    }
}
