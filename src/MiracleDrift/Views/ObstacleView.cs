/*
 * Binds a pooled sprite to an obstacle model. MakeView loads the definition's prefab and takes an
 * instance from the pool; Init sizes the sprite to the definition's bounding height, mirrors it
 * and places it at once; each Tick then moves it to the model's runner. Trigger contacts with a
 * vehicle go to the model's controller, and OnPoolSleep clears the model so that a sleeping view
 * stops moving and ignores contacts.
 */
using com.torvinex.utils;
using UnityEngine;

/// <summary>
/// Shows an obstacle where its model moves and reports the vehicles it meets to the obstacle's controller
/// </summary>
public class ObstacleView : MonoBehaviour, ITickable, IPoolableGameObject
{
	/// <summary>
	/// The effect left where the obstacle is destroyed
	/// </summary>
	public GameObject ExplosionPrefab;

	public ObstacleModel Model { get; private set; }

	public GameObjectPool Pool { get; private set; }
	public PooledGameObject PooledObject { get; private set; }

	public SpriteRenderer Sprite { get; private set; }

	public static ObstacleView MakeView(ObstacleModel model, GameObject parent, GameObjectPool pool)
	{
		if (string.IsNullOrEmpty(model.Definition.prefab))
		{
			return null;
		}

		var prefab = ResourceCache.Load<ObstacleView>(model.Definition.prefab);
		if (prefab == null)
		{
			Debug.LogWarning("FAILED to load " + model.Definition.prefab);
			return null;
		}
		var instance = pool.TryGet(prefab.gameObject, null);
		instance.transform.SetParent(parent.transform, false);

		var view = instance.gameObject.GetComponent<ObstacleView>();
		view.Init(model, pool);
		return view;
	}

	public void Init(ObstacleModel model, GameObjectPool pool)
	{
		Model = model;
		Pool = pool;
		Sprite = GetComponent<SpriteRenderer>();

		float scale = ViewManager.CalculateWorldScale(Model.Definition.boundingHeight, Sprite.sprite.bounds.size.y);
		transform.localScale = new Vector3(scale, scale, 1.0f);
		Sprite.flipX = Model.Flipped;

		// Tick(0) puts the view at the runner's position straight away rather than waiting for the
		// first tick.
		Tick(0f);
	}

	public void Tick(float deltaTime)
	{
		if (Model == null)
			return;

		transform.position = new Vector3(Model.Runner.Position, Model.Runner.Distance, 0f);
	}

	public void Explode()
	{
		// The explosion comes from the same pool as the obstacle and is moved to the obstacle's
		// current position.
		var instance = Pool.TryGet(ExplosionPrefab, null);
		if (instance != null)
		{
			instance.transform.position = transform.position;
		}
	}

	protected void OnTriggerEnter2D(Collider2D other)
	{
		var collider = other.GetComponent<VehicleCollisionEvent>();
		// The contact is ignored when the view is pooled (no model), when the other collider has
		// no VehicleCollisionEvent or reports only dodges, or when its vehicle has no model.
		if (Model == null || collider == null || collider.OnlySendDodgeEvent || collider.ParentVehicle.Model == null)
		{
			return;
		}

		// The contact point passed on lies halfway between the vehicle's position and the
		// obstacle's.
		Model.Controller.CollisionEventFromView(collider.ParentVehicle.Model, Vector3.Lerp(other.transform.position, transform.position, 0.5f));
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
		Model = null;
	}

	#endregion
}
