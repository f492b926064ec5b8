/*
 * Puts a pooled pickup on screen: MakeView takes the prefab its definition names from the pool and
 * parents it, and Init sizes it and ties it to the model. Tick copies the runner's Position to x,
 * its Distance to y and the model's Rotation to the z angle; triggers pass vehicle hits, met
 * halfway between the two transforms, to the controller. OnPoolSleep drops the model, so a slept
 * view neither moves nor reports.
 */
using com.torvinex.utils;
using UnityEngine;

/// <summary>
/// Shows a pickup where its model moves, turning as it spins, and reports the vehicles it meets to the pickup's controller
/// </summary>
public class PickupView : MonoBehaviour, ITickable, IPoolableGameObject
{
	public PickupModel Model { get; private set; }

	public GameObjectPool Pool { get; private set; }
	public PooledGameObject PooledObject { get; private set; }

	public SpriteRenderer Sprite { get; private set; }

	public static PickupView MakeView(PickupModel model, GameObject parent, GameObjectPool pool)
	{
		var prefab = ResourceCache.Load<PickupView>(model.Definition.prefab);
		if (prefab == null)
		{
			Debug.LogError("FAILED to load " + model.Definition.prefab);
			return null;
		}
		var instance = pool.TryGet(prefab.gameObject, null);
		instance.transform.SetParent(parent.transform, false);

		var view = instance.gameObject.GetComponent<PickupView>();
		view.Init(model, pool);
		return view;
	}

	public void Init(PickupModel model, GameObjectPool pool)
	{
		Model = model;
		Pool = pool;
		Sprite = GetComponent<SpriteRenderer>();

		// The size comes from the definition's world size against the sprite's own height, not
		// from the prefab's scale, and is the same on x and y.
		float scale = ViewManager.CalculateWorldScale(Model.Definition.worldSize, Sprite.sprite.bounds.size.y);
		transform.localScale = new Vector3(scale, scale, 1.0f);

		Tick(0f);
	}

	public void Tick(float deltaTime)
	{
		if (Model == null)
			return;

		transform.position = new Vector3(Model.Runner.Position, Model.Runner.Distance, 0f);
		transform.rotation = Quaternion.Euler(0, 0, Model.Rotation);
	}

	protected void OnTriggerEnter2D(Collider2D other)
	{
		var collider = other.GetComponent<VehicleCollisionEvent>();
		// Vehicle colliders that only send dodge events, and vehicles without a model, are
		// ignored.
		if (Model == null || collider == null || collider.OnlySendDodgeEvent || collider.ParentVehicle.Model == null)
		{
			return;
		}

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
