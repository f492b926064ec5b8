using com.torvinex.utils;
using UnityEngine;

/// <summary>
/// A list of prefabs to make ahead into a pool, so the race does not make them while it runs
/// </summary>
public class PoolPrewarmer : MonoBehaviour
{
	public GameObject[] Prefabs;
	public int Count = 5;

	public void Prewarm(GameObjectPool pool)
	{
		foreach (var prefab in Prefabs)
		{
			if (prefab != null)
			{
				pool.PrePool(prefab, Count);
			}
		}
	}
}
