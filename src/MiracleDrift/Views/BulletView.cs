/*
 * Puts a pooled projectile on screen: MakeView loads the prefab its definition names, takes an
 * instance from the pool, parents and scales it, and Init ties it to the model. Tick copies the
 * runner's Position to x, its Distance to y and the model's Angle to the z rotation, and triggers
 * pass vehicle hits to the controller. OnPoolSleep drops the model, so a slept view neither moves
 * nor reports.
 */
using com.torvinex.utils;
using UnityEngine;

/// <summary>
/// Shows a projectile where its model flies and reports the vehicles it meets to the projectile's controller
/// </summary>
public class BulletView : MonoBehaviour, ITickable, IPoolableGameObject
{
	public ProjectileModel Model { get; private set; }

	public GameObjectPool Pool { get; private set; }
	public PooledGameObject PooledObject { get; private set; }

	public static BulletView MakeView(ProjectileModel model, GameObject parent, GameObjectPool pool)
	{
		var prefab = ResourceCache.Load<BulletView>(model.Definition.prefab);
		if (prefab == null)
		{
			Debug.LogError("FAILED to load " + model.Definition.prefab);
			return null;
		}
		var instance = pool.TryGet(prefab.gameObject, null);
		instance.transform.SetParent(parent.transform, false);
		instance.transform.localScale = prefab.transform.localScale * 100f;

		var view = instance.gameObject.GetComponent<BulletView>();
		view.Init(model, pool);
		return view;
	}

	public void Init(ProjectileModel model, GameObjectPool pool)
	{
		Model = model;
		Pool = pool;
		Tick(0f);
	}

	public void Tick(float deltaTime)
	{
		if (Model == null)
			return;

		transform.position = new Vector3(Model.Runner.Position, Model.Runner.Distance, 0f);
		transform.rotation = Quaternion.Euler(0, 0, Model.Angle);
	}

	protected void OnTriggerEnter2D(Collider2D other)
	{
		var collider = other.GetComponent<VehicleCollisionEvent>();
		// Only vehicle colliders count, and not those that only send dodge events; a bullet
		// without a model, or a vehicle without one, reports nothing.
		if (Model == null || collider == null || collider.OnlySendDodgeEvent || collider.ParentVehicle.Model == null)
		{
			return;
		}

		// The hit point is halfway between the two transforms.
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
