/*
 * A UIAnimSequence that returns itself to GameObjectPool when its sequence completes, and caches
 * its PooledGameObject component the first time the pool wakes it.
 */
using com.torvinex.utils;
using UnityEngine.Events;

public class PooledUIAnimSequence : UIAnimSequence, IPoolableGameObject
{
    public PooledGameObject PooledObject { get; private set; }

    protected void Awake()
    {
        // Registered once in Awake, so each completion of a reused instance releases it again.
        Events.OnSequenceComplete.AddListener(new UnityAction(() => GameObjectPool.Release(this)));
    }

    public void OnPoolAwake()
    {
        if (PooledObject == null)
        {
            PooledObject = GetComponent<PooledGameObject>();
        }
    }

    public void OnPoolSleep()
    {

    }

    UnityEngine.GameObject IPoolableGameObject.gameObject
    {
        get
        {
            return gameObject;
        }
    }
}
