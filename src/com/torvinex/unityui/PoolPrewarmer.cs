using System;
using com.torvinex.utils;
using UnityEngine;

namespace com.torvinex.unityui
{
    /// <summary>
    /// A list of prefabs, each with how many copies of it a pool makes ahead of time.
    /// </summary>
    public class PoolPrewarmer : MonoBehaviour
    {
        [Serializable]
        public class Entry
        {
            public GameObject Prefab;
            public int Count = 1;
        }

        public Entry[] Prefabs;

        public void Prewarm(GameObjectPool pool)
        {
            foreach (Entry entry in Prefabs)
            {
                if (entry.Prefab != null)
                {
                    pool.PrePool(entry.Prefab, entry.Count);
                }
            }
        }
    }
}
