/*
 * Places a pooled warning sprite at the obstacle model's foreshadow runner on each tick. MakeView
 * loads the prefab named by the obstacle's definition, takes an instance from the pool, parents it
 * and binds it to the model, and returning it to the pool clears the model.
 */
using com.torvinex.utils;
using UnityEngine;

/// <summary>
/// Shows ahead of an obstacle where it is coming: the view follows the obstacle's foreshadow runner
/// </summary>
public class ForeshadowView : MonoBehaviour, ITickable, IPoolableGameObject
{
	public ObstacleModel Model { get; private set; }

	public GameObjectPool Pool { get; private set; }
	public PooledGameObject PooledObject { get; private set; }

	public SpriteRenderer Sprite { get; private set; }

	public static ForeshadowView MakeView(ObstacleModel model, GameObject parent, GameObjectPool pool)
	{
		// With no foreshadow prefab set, the obstacle gets no warning and the caller gets null.
		if (string.IsNullOrEmpty(model.Definition.foreshadowPrefab))
		{
			return null;
		}

		var prefab = ResourceCache.Load<ForeshadowView>(model.Definition.foreshadowPrefab);
		if (prefab == null)
		{
			Debug.LogWarning("FAILED to load " + model.Definition.foreshadowPrefab);
			return null;
		}
		var instance = pool.TryGet(prefab.gameObject, null);
		instance.transform.SetParent(parent.transform, false);

		var view = instance.gameObject.GetComponent<ForeshadowView>();
		view.Init(model, pool);
		return view;
	}

	public void Init(ObstacleModel model, GameObjectPool pool)
	{
		Model = model;
		Pool = pool;
	}

	protected virtual void Start()
	{
		// Sprite is fetched only here, so calling UpdateSprite before Start leaves the sprite as
		// it is.
		Sprite = GetComponent<SpriteRenderer>();
	}

	/// <summary>
	/// Turns the warning to the side the obstacle comes on
	/// </summary>
	protected void UpdateSprite()
	{
		if (Sprite != null)
		{
			Sprite.flipX = Model.Flipped;
		}
	}

	public virtual void Tick(float deltaTime)
	{
		// The runner's Position becomes world x and its Distance becomes world y.
		transform.position = new Vector3(Model.ForeshadowRunner.Position, Model.ForeshadowRunner.Distance, 0f);
	}

	#region IPoolableGameObject

	GameObject IPoolableGameObject.gameObject
	{
		get { return gameObject; }
	}

	public void OnPoolAwake()
	{
		if (PooledObject == null)
			PooledObject = GetComponent<PooledGameObject>();
	}

	public void OnPoolSleep()
	{
		// Clearing the model leaves a reused instance free to be bound again by Init.
		Model = null;
	}

	#endregion
}
