/*
 * Marks an instance as belonging to a PrefabPool so it can be returned there, and reports its
 * destruction back to that pool. Create sets Pool and Destroyed when it instantiates. Release then
 * routes the instance into Pool.Release, and OnDestroy invokes Destroyed so the pool's
 * CreatedCount drops.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using com.torvinex.logger;

namespace com.torvinex.utils
{
    public class PooledGameObject : MonoBehaviour
    {
        internal PrefabPool Pool;
        internal Action Destroyed;

        public void Release()
        {
            if (Pool != null)
            {
                Pool.Release(this);
            }
            else
            {
                // We didn't get instantiated normally
                GameObject.Destroy(this.gameObject);
            }
        }

        void OnDestroy()
        {
            if (Destroyed != null)
            {
                Destroyed();
            }
        }


        // Helper
        public static void Release(GameObject go)
        {
            // A null or already-destroyed GameObject is ignored without a warning.
            if (go)
            {
                var pooled = go.GetComponent<PooledGameObject>();
                if (pooled)
                {
                    pooled.Release();
                }
                else
                {
                    Logger.Warn("Tried to release GameObject not in pool - " + GameObjectUtils.GetHierarchicalPath(go));
                    Destroy(go);
                }
            }
        }
    }
}
