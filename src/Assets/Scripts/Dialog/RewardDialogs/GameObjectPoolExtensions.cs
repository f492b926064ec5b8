using com.torvinex.utils;
using UnityEngine;

/// <summary>
/// Takes a pooled copy of a prefab named by one of its components, handing back that component of the copy.
/// </summary>
public static class GameObjectPoolExtensions
{
    public static T TryGetC<T>(this GameObjectPool pool, T prefab) where T : Component
    {
        return GetComponent<T>(pool.TryGet(prefab != null ? prefab.gameObject : null));
    }

    public static T TryGetC<T>(this GameObjectPool pool, T prefab, Transform parent, Vector3 position, Quaternion rotation) where T : Component
    {
        return GetComponent<T>(pool.TryGet(prefab != null ? prefab.gameObject : null, parent, position, rotation));
    }

    private static T GetComponent<T>(PooledGameObject pooled) where T : Component
    {
        return pooled != null ? pooled.GetComponent<T>() : null;
    }
}
