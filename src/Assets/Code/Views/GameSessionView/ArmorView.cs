/*
 * Loads the armour prefab that the vehicle's template names, takes a pooled copy under the
 * vehicle, and Init shows as many panels as the armour upgrade allows. The view releases itself to
 * the pool when the vehicle is destroyed, and OnPoolSleep drops that listener and the model, so
 * each reuse needs Init again.
 */
using com.torvinex.utils;
using UnityEngine;

/// <summary>
/// The armour panels on a vehicle in the race: as many as its armour upgrade gives it, layered as in the garage
/// </summary>
public class ArmorView : MonoBehaviour, IPoolableGameObject
{
	public ArmorSection[] ArmorSections;

	public VehicleModel Model { get; private set; }

	public PooledGameObject PooledObject { get; private set; }

	public static ArmorView MakeView(VehicleModel model, GameObject parent, GameObjectPool pool)
	{
		var prefab = ResourceCache.Load<ArmorView>(model.Template.armorPrefab);
		if (prefab == null)
		{
			Debug.LogWarning("FAILED to load " + model.Template.armorPrefab);
			return null;
		}
		var instance = pool.TryGet(prefab.gameObject, parent.transform);
		instance.transform.localPosition = Vector3.zero;

		var view = instance.gameObject.GetComponent<ArmorView>();
		view.Init(model);
		return view;
	}

	public void Init(VehicleModel model)
	{
		Model = model;
		Model.OnDestroyed.AddListener(OnVehicleDestroyed);

		foreach (var section in ArmorSections)
		{
			// Hides every panel first so a reused copy shows none of its last vehicle's armour.
			section.SpriteRenderer.gameObject.SetActive(false);
		}

		if (Model.Template.levelSystem == null || !Model.IsUpgradeUnlocked(Model.Template.levelSystem.armorUpgrade))
		{
			return;
		}

		// Panels to show are the upgrade level plus two, laid over the sections in up to four
		// layers.
		var armorLevel = Model.GetUpgradeLevel(Model.Template.levelSystem.armorUpgrade) + 2;
		// Example: with 3 sections and armorLevel 4, pass 0 fills sections 0 to 2, and pass 1
		// refills section 0 with Levels[1]. Sections 1 and 2 keep Levels[0] because pass 0 was the
		// last one to reach them.
		for (int k = 0, p = 0; k < 4 && p < armorLevel; k++)
		{
			for (int i = 0; i < ArmorSections.Length && p < armorLevel; p++, i++)
			{
				ArmorSections[i].SpriteRenderer.gameObject.SetActive(true);

				// the sprite of the top layer
				if (p + ArmorSections.Length >= armorLevel)
				{
					ArmorSections[i].SpriteRenderer.sprite = ArmorSections[i].Levels[k];
				}
			}
		}
	}

	private void OnVehicleDestroyed(VehicleModel model)
	{
		GameObjectPool.Release(this);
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
		// Removing the listener stops this released copy from being released again by its old
		// vehicle.
		Model.OnDestroyed.RemoveListener(OnVehicleDestroyed);
		Model = null;
	}

	#endregion
}
