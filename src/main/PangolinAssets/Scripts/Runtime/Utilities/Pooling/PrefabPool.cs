/*
 * Manages the instances of one prefab. It keeps a queue of sleeping instances to reuse, a count of
 * live created instances capped by MaxCreateSize, and a cap on how many sleepers are kept. TryGet
 * reuses a sleeper or creates a new instance within the cap, places and activates it, optionally
 * replays Awake and Start, notifies IPoolableGameObject components and counts it active. Release
 * reverses this, parking the object under the parent pool's slept container or destroying it when
 * the queue is full. Create links each instance's PooledGameObject back to this pool, so both
 * release and destruction reach it.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace com.torvinex.utils
{
    public class PrefabPool
    {
        public readonly int PrefabId;
        public readonly GameObjectPool Parent;
        public readonly string DebugId;
        /// <summary>
        /// Counts instances created and not yet destroyed. Create increments it and
        /// OnInstanceDestroyed decrements it, so destroyed instances free room under MaxCreateSize.
        /// </summary>
        public int CreatedCount { get; private set; }

        /// <summary>
        /// Max number of objects that can be created to re-use. Set to less than 0 for unlimited
        /// </summary>
        public int MaxCreateSize;

        /// <summary>
        /// Max number of inactive objects in the pool
        /// </summary>
        public int MaxPoolSize;

        /// <summary>
        /// Simulate Awake and Start when re-entering the world
        /// </summary>
        public bool SimulateAwakeStart;

        /// <summary>
        /// When true, the object will get Unity Messages of the pooled type (PoolAwake/PoolSleep)
        /// </summary>
        public bool HasPoolInterface  = false;
        
        /// <summary>
        /// The number of instances or objects from this pool that are currently in use.
        /// </summary>
        public int ActiveCount;

        /// <summary>
        /// The highest ActiveCount seen.
        /// </summary>
        public int PeakCount;

        public PrefabPool(int instanceId, GameObjectPool parent, string debugId)
        {
            PrefabId = instanceId;
            Parent = parent;
            DebugId = debugId;
        }

        internal PooledGameObject TryGet(GameObject prefab, Transform parent, Vector3 worldPos, Quaternion worldRotation)
        {
            // Stops a prefab from being served by a pool keyed to a different prefab ID.
            if (PrefabId != prefab.GetInstanceID())
            {
                throw new System.Exception("Instance ids do not match: " + PrefabId + " vs " + prefab.GetInstanceID() + " to TryGet " + prefab);
            }

            if (!parent)
            {
                // Without a caller-supplied parent, the instance goes under the GameObjectPool's
                // own transform, so it is not left at the scene root.
                parent = Parent.transform;
            }

            var go = DequeueFromPool();
            if (go)
            {
                go.transform.SetParent(null); // Deattach from sleep container and attach to scene
                go.transform.localScale = prefab.transform.localScale; // Reset scale to original prefab
                if (parent != null)
                {
                    go.transform.SetParent(parent);
                }
                // Position and rotation are set after reparenting, so they stay world values
                // whatever the new parent is.
                go.transform.position = worldPos;
                go.transform.rotation = worldRotation;
                go.gameObject.SetActive(true);
                if (SimulateAwakeStart)
                {
                    // BroadcastMessage reaches this object and all its children, and it runs these
                    // methods again on components that already ran them when first created.
                    go.BroadcastMessage("Awake", SendMessageOptions.DontRequireReceiver);
                    go.BroadcastMessage("Start", SendMessageOptions.DontRequireReceiver);
                }
                Parent.InstanceReused.Dispatch(go);
            }
            else if (MaxCreateSize <= 0 || CreatedCount < MaxCreateSize)
            {
                go = Create(prefab, worldPos, worldRotation);
                if (go)
                {
                    go.transform.localScale = prefab.transform.localScale; // Reset scale to original prefab
                    if (parent != null)
                    {
                        go.transform.SetParent(parent);
                    }
                    go.gameObject.SetActive(true);
                }
            }

            if (go && HasPoolInterface)
            {
                // Both reused and newly created instances get OnPoolAwake, after activation.
                CallPoolAwake(go.gameObject);
            }

            // A null result, from an exhausted cap, is not counted as active.
            if (go != null)
            {
                ActiveCount++;
                if(ActiveCount > PeakCount) {
                    PeakCount = ActiveCount;
                }
            }

            return go;
        }

        public void PrePool(GameObject prefab, int count)
        {
            if (PrefabId != prefab.GetInstanceID())
            {
                throw new System.Exception("Instance ids do not match: " + PrefabId + " vs " + prefab.GetInstanceID() + " to PrePool " + prefab);
            }

            // PrePool does not consult MaxCreateSize or MaxPoolSize, so it can push the counts
            // past both.
            while (count > 0)
            {
                --count;
                var go = Create(prefab, Vector3.zero, Quaternion.identity);
                if (go)
                {
                    EnqueueToPool(go);
                }
            }
            
        }

        private PooledGameObject Create(GameObject prefab, Vector3 worldPos, Quaternion worldRotation)
        {
            var go = (GameObject)Object.Instantiate(prefab, worldPos, worldRotation);
            
            // Strip out the POOL script and properties
            var pool = go.GetComponent<PoolingSettings>();
            if (pool != null)
            {
                Object.Destroy(pool);
            }

            // The returned component's Pool and Destroyed point back here. Destroyed keeps
            // CreatedCount in step whoever destroys the instance.
            var pooled = go.AddMissingComponent<PooledGameObject>();
            pooled.Pool = this;
            pooled.Destroyed = OnInstanceDestroyed;

            CreatedCount++;

            Parent.InstanceCreated.Dispatch(pooled);

            return pooled;
        }

        private PooledGameObject DequeueFromPool()
        {
            // Destroyed sleepers are discarded as they come off the queue. The first live one is
            // returned, or null if none is left.
            while (asleepPool.Count > 0)
            {
                var item = asleepPool.Dequeue();
                if (item)
                {
                    return item;
                }
            }
            return null;
        }

        private void EnqueueToPool(PooledGameObject obj)
        {
            // Deactivated before InstanceSlept fires. A listener may destroy the object, and the
            // check below then keeps it out of the queue.
            obj.gameObject.SetActive(false);
            obj.transform.SetParent(Parent.SleptContainer);
            Parent.InstanceSlept.Dispatch(obj);
            if (obj)
            {
                asleepPool.Enqueue(obj);
            }
        }
        
        public void Release(PooledGameObject obj)
        {
            if (obj)
            {                                                                                                                                           
                ActiveCount--;
                // Contains scans the whole queue, so each release takes time proportional to
                // AsleepCount.
                if (asleepPool.Contains(obj))
                {
                    // Error! We're already in pool, the object was likely released twice.
                    return;
                }

                if (HasPoolInterface)
                {
                    CallPoolSleep(obj.gameObject);
                }

                if (!obj) // Event was handled and destroyed the object
                {
                    return;
                }

                // With MaxPoolSize 2 and 2 sleepers, a third release destroys the object, and its
                // Destroyed callback then lowers CreatedCount.
                if (MaxPoolSize <= 0 || AsleepCount < MaxPoolSize)
                {

                    EnqueueToPool(obj);
                }
                else
                {
                    Object.Destroy(obj.gameObject);
                }
            }
        }

        private void OnInstanceDestroyed()
        {
            CreatedCount--;
        }
        
        /// <summary>
        /// Holds inactive instances first-in, first-out. Entries can be destroyed while queued and
        /// are skipped on dequeue.
        /// </summary>
        private Queue<PooledGameObject> asleepPool = new Queue<PooledGameObject>();
        public int AsleepCount {
            get {
                return asleepPool.Count;
            }
        }

        private void CallPoolAwake(GameObject gameObj)
        {
            // Only IPoolableGameObject components on the root object are notified, not those on
            // its children. CallPoolSleep does the same on release.
            var pooled = gameObj.GetComponents<IPoolableGameObject>();
            for (int i = 0, count = pooled.Length; i < count; i++)
            {
                var p = pooled[i];
                if (p != null)
                {
                    p.OnPoolAwake();
                }
            }
        }

        private void CallPoolSleep(GameObject gameObj)
        {
            var pooled = gameObj.GetComponents<IPoolableGameObject>();
            for (int i = 0, count = pooled.Length; i < count; i++)
            {
                var p = pooled[i];
                if (p != null)
                {
                    p.OnPoolSleep();
                }
            }
        }
    }

}
