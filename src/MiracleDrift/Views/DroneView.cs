/*
 * Builds and drives a drone's pooled view: MakeView takes the template's prefab from the pool,
 * runs Init and adds a WeaponView under it for each hardpoint that has a weapon at its upgrade
 * level. Tick places the drone at its runner's Position and Distance and ticks those weapons;
 * Destroy leaves an explosion and releases the view, and OnPoolSleep hands the weapons back and
 * unhooks from the model.
 */
using System.Collections.Generic;
using com.torvinex.utils;
using UnityEngine;

/// <summary>
/// Shows a drone beside its vehicle, in the colours of its level, with its weapons
/// </summary>
public class DroneView : MonoBehaviour, ITickable, IPoolableGameObject
{
	public DroneModel Model { get; private set; }

	public GameObjectPool Pool { get; private set; }
	public PooledGameObject PooledObject { get; private set; }

	public SpriteRenderer Sprite { get; private set; }

	private readonly List<WeaponView> Weapons = new List<WeaponView>();

	public static DroneView MakeView(DroneModel model, GameObject parent, GameObjectPool pool)
	{
		var prefab = ResourceCache.Load<DroneView>(model.Template.prefab);
		if (prefab == null)
		{
			Debug.LogError("FAILED to load " + model.Template.prefab);
			return null;
		}
		var instance = pool.TryGet(prefab.gameObject, null);
		instance.transform.SetParent(parent.transform, false);
		instance.transform.localScale = prefab.transform.localScale * 100f;

		var view = instance.gameObject.GetComponent<DroneView>();
		view.Init(model, pool);

		for (int i = 0; i < model.Template.weaponHardpoints.Length; i++)
		{
			var hardPoint = model.Template.weaponHardpoints[i];
			var weaponTemplate = model.Weapons.GetWeapon(i, model.GetUpgradeLevel(hardPoint.upgradeRef));
			// A hardpoint with no weapon at its level, or whose weapon view fails to load, gets no
			// view.
			if (weaponTemplate != null)
			{
				var weaponView = WeaponView.MakeView(model.Weapons, hardPoint, weaponTemplate, instance.gameObject, pool);
				if (weaponView != null)
				{
					view.Weapons.Add(weaponView);
				}
			}
		}

		return view;
	}

	public void Init(DroneModel model, GameObjectPool pool)
	{
		Model = model;
		Pool = pool;
		Sprite = GetComponent<SpriteRenderer>();

		var colours = Model.Template.colors;
		if (colours.Length > 0)
		{
			// The colour set goes by the highest upgrade level, one step for every ten levels,
			// held to the last set: with three sets, level 25 gives 25 / 10 = 2, the third set,
			// and level 47 gives 4, clamped to 2.
			int level = 0;
			foreach (var upgrade in Model.Definition.Upgrades)
			{
				level = Mathf.Max(level, upgrade.level);
			}
			VehicleSpriteUtil.SetupColours(Sprite, colours[Mathf.Clamp(level / 10, 0, colours.Length - 1)]);
		}

		// The listener is removed in OnPoolSleep, so a reused view follows only its current model.
		Model.OnActiveChanged.AddListener(OnActiveChanged);
		gameObject.SetActive(Model.IsActive);

		Tick(0f);
	}

	private void OnActiveChanged(bool active)
	{
		gameObject.SetActive(active);
	}

	public void Tick(float deltaTime)
	{
		if (Model == null)
			return;

		transform.position = new Vector3(Model.Runner.Position, Model.Runner.Distance, 0f);

		for (int i = 0; i < Weapons.Count; i++)
		{
			Weapons[i].Tick(deltaTime);
		}
	}

	/// <summary>
	/// The drone is gone: leaves its explosion where it was and goes back to the pool
	/// </summary>
	public void Destroy()
	{
		if (!string.IsNullOrEmpty(Model.Template.explosionPrefab))
		{
			var explosionPrefab = ResourceCache.Load<GameObject>(Model.Template.explosionPrefab);
			var instance = Pool.TryGet(explosionPrefab, null);
			if (instance != null)
			{
				instance.transform.position = transform.position;
			}
		}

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
		// The weapon views go back to the pool with the drone, and the list is emptied for the
		// view's next use.
		foreach (var weaponView in Weapons)
		{
			weaponView.PooledObject.Release();
		}
		Weapons.Clear();

		Model.OnActiveChanged.RemoveListener(OnActiveChanged);
		Model = null;
	}

	#endregion
}
