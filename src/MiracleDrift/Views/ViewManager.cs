/*
 * Builds and maintains the scene views for one game session. Init must run first: it creates a
 * child container for each kind of entity and a pool placed far to the side, preloads assets and
 * pool copies from the game config and the player's profile, and then subscribes to the session
 * model's created and destroyed events. Each created event makes a view through the pool and adds
 * it to a matching list. Each destroyed event finds the view whose Model is that same object,
 * hands it back and drops it from the list. Tick passes the frame time to each non-null listed
 * view, and Cleanup unsubscribes.
 */
using System.Collections.Generic;
using com.torvinex.pangolin.config;
using com.torvinex.unityui;
using com.torvinex.utils;
using UnityEngine;


public class ViewManager : MonoBehaviour, ITickable	
{
	#region Attributes

	private GameSessionModel	GameSessionModel;
	/// <summary>
	/// This pool is shared by every view factory and release call. It exists only after Init, so
	/// the prewarm steps and the callbacks depend on Init having run.
	/// </summary>
	private GameObjectPool		Pool;
	private GameObject			RoadParent;
	private GameObject			VehicleParent;
	private GameObject			DroneParent;
	private GameObject			BulletParent;
	private GameObject			PickupParent;
	private GameObject			ObstacleParent;
	/// <summary>
	/// Each list holds the live views for one entity kind. Destroyed handlers find entries by
	/// comparing the view's Model reference with the event's model.
	/// </summary>
	private List<VehicleView>	Vehicles        = new List<VehicleView>();
	private List<DroneView>		Drones          = new List<DroneView>();
	private List<RoadChunkView>	RoadChunks      = new List<RoadChunkView>();
	private List<BulletView>	Bullets         = new List<BulletView>();
	private List<PickupView>	Pickups         = new List<PickupView>();
	private List<ObstacleView>	Obstacles		= new List<ObstacleView>();
	private List<ForeshadowView>	Foreshadows	= new List<ForeshadowView>();
	#endregion // Attributes

	#region Initialization
	public void Init(GameSessionModel gameSessionModel)
	{
		GameSessionModel 	= gameSessionModel;			
		
		// Each container is parented with worldPositionStays false, so it uses this object's
		// transform as its local origin.
		RoadParent = new GameObject("Roads");
		RoadParent.transform.SetParent(transform, false);
		
		VehicleParent = new GameObject("Vehicles");
		VehicleParent.transform.SetParent(transform, false);
		
		DroneParent = new GameObject("Drones");
		DroneParent.transform.SetParent(transform, false);
		
		BulletParent = new GameObject("Bullets");
		BulletParent.transform.SetParent(transform, false);
		
		PickupParent = new GameObject("Pickups");
		PickupParent.transform.SetParent(transform, false);
		
		ObstacleParent = new GameObject("Obstacles");
		ObstacleParent.transform.SetParent(transform, false);

			
		// The pool object is not parented to this manager. It is moved to x = -5000, away from the
		// play area.
		Pool = new GameObject("Pool", typeof(GameObjectPool)).GetComponent<GameObjectPool>();
		Pool.transform.localPosition = new Vector3(-5000f, 0, 0);
		// Pool debug mode is off only while prewarming and is switched back on afterward.
		GameObjectPool.SetIsDebug(false);
		PrewarmDynamicPool();
		PrewarmPool("PoolPrewarmers/EffectsPrewarm", Pool);
		PrewarmPool("PoolPrewarmers/ProjectilesPrewarm", Pool);
		GameObjectPool.SetIsDebug(true);

		// Subscriptions come after prewarming, so no view is created before the pool has been
		// filled.
		GameSessionModel.OnRoadChunkCreated.AddListener(OnRoadChunkCreated);
		GameSessionModel.OnRoadChunkDestroyed.AddListener(OnRoadChunkDestroyed);
		
		// Overlay events reuse the road chunk handlers. Overlay views therefore live in RoadChunks
		// and are released by the same model match.
		GameSessionModel.OnRoadOverlayCreated.AddListener(OnRoadChunkCreated);
		GameSessionModel.OnRoadOverlayDestroyed.AddListener(OnRoadChunkDestroyed);
		
		GameSessionModel.OnVehicleCreated.AddListener(OnVehicleCreated);	
		GameSessionModel.OnVehicleDestroyed.AddListener(OnVehicleDestroyed);	

		GameSessionModel.OnDroneCreated.AddListener(OnDroneCreated);
		GameSessionModel.OnDroneDestroyed.AddListener(OnDroneDestroyed);
		
		GameSessionModel.OnProjectileCreated.AddListener(OnProjectileCreated);
		GameSessionModel.OnProjectileDestroyed.AddListener(OnProjectileDestroyed);	
		
		GameSessionModel.OnPickupCreated.AddListener(OnPickupCreated);
		GameSessionModel.OnPickupDestroyed.AddListener(OnPickupDestroyed);	
		
		GameSessionModel.OnObstacleCreated.AddListener(OnObstacleCreated);
		GameSessionModel.OnObstacleDestroyed.AddListener(OnObstacleDestroyed);	
	}

	/// <summary>
	/// Every asset is loaded through ResourceCache, and PrePool is called only when the load
	/// returned something.
	/// </summary>
	private void PrewarmDynamicPool()
	{
		var p= App.Instance.Profile;
		// Zones come from the league room for the profile's tier. Special zones from the database
		// are added only when that room is found.
		var leatguedef = GameConfigHandler.Instance.GetLeagueRoom(p.LeagueTier);
		if(leatguedef != null)
		{
			foreach(var zone in leatguedef.Zones)
			{
				PrewarmZone(zone);
			}
			foreach(var zone in GameConfigHandler.Instance.Data.ZoneDatabase)
			{
				if(zone.specialZone)
				{
					PrewarmZone(zone);
				}
			}
		}
		// Vehicle
		var vehicleTO = App.Instance.Profile.Garage.CurrentVehicle;
		// This stays null when the profile has no current vehicle or its template is not found. A
		// null value turns off the NPC level filter below, so every NPC is then loaded.
		VehicleTemplate vehicleTemplate = null;
		if(vehicleTO != null)
		{
			vehicleTemplate = GameConfigHandler.Instance.GetVehicleById(vehicleTO.Template);
			if(vehicleTemplate != null)
			{
				if(!string.IsNullOrEmpty( vehicleTemplate.specular))
				{
					ResourceCache.Load<Texture2D>(vehicleTemplate.specular);
				}
				if(!string.IsNullOrEmpty( vehicleTemplate.explosionPrefab))
				{
					ResourceCache.Load<GameObject>(vehicleTemplate.explosionPrefab);
				}
				var vehicleView = ResourceCache.Load<VehicleView>(vehicleTemplate.prefab);
				if(vehicleView != null)
				{
					Pool.PrePool(vehicleView.gameObject, 1);
				}

				var armor = ResourceCache.Load<ArmorView>(vehicleTemplate.armorPrefab);
				if(armor != null)
				{
					Pool.PrePool(armor.gameObject, 1);
				}
			}
		}

		foreach(var v in GameConfigHandler.Instance.Data.NpcVehicleDatabase)
		{
			// NPCs are skipped based on their level relative to the player's vehicle. For a player
			// level of 5, level 3 is skipped (above 1.5 and below 4.5) and level 9 is skipped
			// (above 8.5). Levels 1, 5 and 8 are kept and get 15 pooled copies.
			if(vehicleTemplate != null && (
				(v.level > 1.5f && v.level < vehicleTemplate.level - 0.5f) ||
				v.level > vehicleTemplate.level + 3.5f))
			{
				continue;
			}
			ResourceCache.Load<GameObject>(v.explosionPrefab);
			var view = ResourceCache.Load<VehicleView>(v.prefab);
			if(view != null)
			{
				Pool.PrePool(view.gameObject, 15);
			}
		}
		// Every boss template gets one pooled copy, and the league's own boss is pooled once more
		// below.
		foreach(var v in GameConfigHandler.Instance.Data.BossVehicleDatabase)
		{
			var view = ResourceCache.Load<VehicleView>(v.prefab);
			if(view != null)
			{
				Pool.PrePool(view.gameObject, 1);
			}
		}
		if(leatguedef != null)
		{
			if(leatguedef.BossVehicle != null)
			{
					var view = ResourceCache.Load<VehicleView>(leatguedef.BossVehicle.prefab);
					if(view != null)
					{
						Pool.PrePool(view.gameObject, 1);
					}
			}
		}
		
		// A transformation vehicle is pooled only when the garage returns a record for it.
		foreach(var v in GameConfigHandler.Instance.Data.TransformationVehicleDatabase)
		{

			var to = p.Garage.GetVehicleTO(v);
			if(to == null)
			{
				continue;
			}
			var view = ResourceCache.Load<VehicleView>(v.prefab);
			if(view != null)
			{
				Pool.PrePool(view.gameObject, 1);
			}
		}
		
		foreach(var v in GameConfigHandler.Instance.Data.RivalVehicleDatabase)
		{
			var view = ResourceCache.Load<VehicleView>(v.prefab);
			if(view != null)
			{
				Pool.PrePool(view.gameObject, 5);
			}
		}
		
		foreach(var v in GameConfigHandler.Instance.Data.PickupDatabase)
		{
			var go = ResourceCache.Load<GameObject>(v.prefab);
			if(go != null)
			{
				Pool.PrePool(go, 5);
			}
		}
		// Buff effects, drone assets and weapon projectile prefabs are only loaded into the cache
		// and are not pre-pooled.
		foreach(var v in GameConfigHandler.Instance.Data.BuffDatabase)
		{
			if(!string.IsNullOrEmpty(v.effect))
			{
				ResourceCache.Load<GameObject>(v.effect);
			}
		}
		foreach(var v in GameConfigHandler.Instance.Data.DroneDatabase)
		{
			if(!string.IsNullOrEmpty(v.prefab))
			{
				ResourceCache.Load<GameObject>(v.prefab);
			}
			if(!string.IsNullOrEmpty(v.explosionPrefab))
			{
				ResourceCache.Load<GameObject>(v.explosionPrefab);
			}
			foreach(var c in v.colors)
			{
				if(!string.IsNullOrEmpty(c.Specular))
				{
					ResourceCache.Load<Texture2D>(c.Specular);
				}
			}
		}
		foreach(var v in GameConfigHandler.Instance.Data.WeaponDatabase)
		{
			var go = ResourceCache.Load<GameObject>(v.prefab);
			if(go != null)
			{
				Pool.PrePool(go, 5);
			}
			if(v != null && v.projectile != null)
			{
				go = ResourceCache.Load<GameObject>(v.projectile.prefab);
			}
		}
		// Obstacle bodies and foreshadow markers each get 10 copies, because OnObstacleCreated can
		// make one of each per obstacle.
		foreach(var v in GameConfigHandler.Instance.Data.ObstacleDatabase)
		{
			if(!string.IsNullOrEmpty(v.prefab))
			{
				var go = ResourceCache.Load<GameObject>(v.prefab);
				if(go != null)
				{
					Pool.PrePool(go, 10);
				}
			}
			if(!string.IsNullOrEmpty(v.foreshadowPrefab))
			{
				var go = ResourceCache.Load<GameObject>(v.foreshadowPrefab);
				if(go != null)
				{
					Pool.PrePool(go, 10);
				}
			}
		}
		LoadCacheMisses();
	}

	/// <summary>
	/// Loads fixed UI and impact assets into ResourceCache, so their first use during play finds
	/// them already cached.
	/// </summary>
	private static void LoadCacheMisses()
	{
		ResourceCache.Load<SAUIWorldTracker>("UIPrefabs/HealthBarPrefabBoss");
		ResourceCache.Load<SAUIWorldTracker>("UIPrefabs/HealthBarPrefab");
		ResourceCache.Load<WorldTrackingUI>("UIPrefabs/ScorePrefab");
		ResourceCache.Load<GameObject>("Sprites/Impacts/Impact");

	}

	/// <summary>
	/// The start, end and transition chunks are optional. Every regular chunk and overlay prefab
	/// gets 5 pooled copies.
	/// </summary>
	private void PrewarmZone(ZoneTemplate zone)
	{
		if(zone.startChunk != null)
		{
			var go = ResourceCache.Load<GameObject>(zone.startChunk.prefab);
			if(go != null)
			{
				Pool.PrePool(go, 5);
			}
		}
		if(zone.endChunk != null)
		{
			var go = ResourceCache.Load<GameObject>(zone.endChunk.prefab);
			if(go != null)
			{
				Pool.PrePool(go, 5);
			}
		}
		if(zone.transitionChunk != null)
		{
			var go = ResourceCache.Load<GameObject>(zone.transitionChunk.prefab);
			if(go != null)
			{
				Pool.PrePool(go, 5);
			}
		}
		foreach(var chunk in zone.chunks)
		{
			var go = ResourceCache.Load<GameObject>(chunk.prefab);
			if(go != null)
			{
				Pool.PrePool(go, 5);
			}
		}
		foreach(var overlay in zone.overlays)
		{
			var go = ResourceCache.Load<GameObject>(overlay.prefab);
			if(go != null)
			{
				Pool.PrePool(go, 5);
			}
		}
	}
	/// <summary>
	/// A missing prewarmer asset at path is skipped. Otherwise the loaded asset fills the given
	/// pool itself.
	/// </summary>
	private void PrewarmPool(string path, GameObjectPool pool)
	{	
		var templates = ResourceCache.Load<PoolPrewarmer>(path);
		if(templates != null)
		{
			templates.Prewarm(pool);
		}
	}
	#endregion // Initialization
	

	#region ITickable implementation
  	/// <summary>
  	/// Removes the road chunk, vehicle, projectile, pickup and obstacle listeners that Init added.
  	/// It requires Init to have set GameSessionModel.
  	/// </summary>
  	public void Cleanup()
	{
		GameSessionModel.OnRoadChunkCreated.RemoveListener(OnRoadChunkCreated);
		GameSessionModel.OnRoadChunkDestroyed.RemoveListener(OnRoadChunkDestroyed);
		
		GameSessionModel.OnVehicleCreated.RemoveListener(OnVehicleCreated);	
		GameSessionModel.OnVehicleDestroyed.RemoveListener(OnVehicleDestroyed);	
		
		GameSessionModel.OnProjectileCreated.RemoveListener(OnProjectileCreated);
		GameSessionModel.OnProjectileDestroyed.RemoveListener(OnProjectileDestroyed);
		
		GameSessionModel.OnPickupCreated.RemoveListener(OnPickupCreated);
		GameSessionModel.OnPickupDestroyed.RemoveListener(OnPickupDestroyed);
		
		GameSessionModel.OnObstacleCreated.RemoveListener(OnObstacleCreated);
		GameSessionModel.OnObstacleDestroyed.RemoveListener(OnObstacleDestroyed);
	}
	
	/// <summary>
	/// Views tick in a fixed order: road, vehicles, drones, bullets, pickups, obstacles,
	/// foreshadows. Null entries, which include destroyed Unity objects, are skipped.
	/// </summary>
	public void Tick(float deltaTime)
	{
		for(int i = 0; i < RoadChunks.Count; i++) {
			if(RoadChunks[i] != null) {				
				RoadChunks[i].Tick(deltaTime);
			}
		}
		
		for(int i = 0; i < Vehicles.Count; i++) {
			if(Vehicles[i] != null) {
				Vehicles[i].Tick(deltaTime);
			}
		}
		for(int i = 0; i < Drones.Count; i++) {
			if(Drones[i] != null) {
				Drones[i].Tick(deltaTime);
			}
		}
		for(int i = 0; i < Bullets.Count; i++) {
			if(Bullets[i] != null) {				
				Bullets[i].Tick(deltaTime);
			}
		}
		
	    for(int i = 0; i < Pickups.Count; i++) {
			if(Pickups[i] != null) {
				Pickups[i].Tick(deltaTime);
			}
		}

	    for(int i = 0; i < Obstacles.Count; i++) {
			if(Obstacles[i] != null) {
				Obstacles[i].Tick(deltaTime);
			}
		}
		 
	    for(int i = 0; i < Foreshadows.Count; i++) {
			if(Foreshadows[i] != null) {
				Foreshadows[i].Tick(deltaTime);
			}
		}

	}
	#endregion // ITickable implementation

	#region Helpers
	
	/// <summary>
	/// Creates a fresh GameObject carrying component T and parents it without keeping its world
	/// position.
	/// </summary>
	private T MakeView<T>(string name, GameObject parent)
	{
		var go = new GameObject(name, typeof(T));
		go.transform.SetParent(parent.transform, false);	
		return go.GetComponent<T>();
	}
	
	// http://forum.unity3d.com/threads/mapping-texture-rectangle-to-world-space.175250/
	public static float CalculateWorldScale(float wantedWorldSize, float boundsHeight) {
		// The result is 100 when wantedWorldSize is zero or less. Otherwise it works out to
		// wantedWorldSize / boundsHeight. For example, a wanted size of 2 with a bounds height of
		// 0.5 gives 50 as the current height, 0.04 as the ratio and 4 as the scale.
		float worldScale = 100f; { 
			if(wantedWorldSize > 0f) {
				float currentBoundsHeight = boundsHeight * 100f;
				float ratio = wantedWorldSize / currentBoundsHeight;	
				worldScale = 100 * ratio;
			}
		}		
		return worldScale;
	}
	#endregion // Helpers
	
	#region GameSessionModel callbacks
	/// <summary>
	/// When the factory returns null, no view is tracked, and a later destroyed event for this
	/// model finds nothing.
	/// </summary>
	private void OnRoadChunkCreated(RoadChunkModel roadChunk)
	{
		var view = RoadChunkView.MakeView(roadChunk, RoadParent, Pool);
		if(view != null)
		{
			RoadChunks.Add(view);
		}
	}
	
	private void OnRoadChunkDestroyed(RoadChunkModel roadChunk)
	{
		// The view goes back to the pool before it leaves the list.
		var view = RoadChunks.Find(r => r.Model == roadChunk);
		if(view != null) 
		{			
			GameObjectPool.Release(view);	
			RoadChunks.Remove(view);
		}
	}
	
	private void OnVehicleCreated(VehicleModel vehicle)
	{
		var view = VehicleView.MakeView(vehicle, VehicleParent, Pool);
		if(view != null)
		{
			Vehicles.Add(view);
		}
	}
	
	private void OnVehicleDestroyed(VehicleModel vehicle)
	{
		var view = Vehicles.Find(v => v.Model == vehicle);
		if(view != null) 
		{
			// The explosion plays only when the vehicle died, not when it was removed while still
			// alive.
			if(!vehicle.Health.IsAlive)
			{
				view.Explode();
			}
			GameObjectPool.Release(view);	
			Vehicles.Remove(view);
		}
	}

	private void OnDroneCreated(DroneModel drone)
	{
		var view = DroneView.MakeView(drone, DroneParent, Pool);
		if(view != null)
		{
			Drones.Add(view);
		}
	}

	private void OnDroneDestroyed(DroneModel drone)
	{
		var view = Drones.Find(v => v.Model == drone);
		if(view != null) 
		{
			// Drone views are torn down through their own Destroy instead of being released to the
			// pool.
			view.Destroy();	
			Drones.Remove(view);
		}
	}
	private void OnProjectileCreated(ProjectileModel bullet)
	{
		var view = BulletView.MakeView(bullet, BulletParent, Pool);
		if(view != null)
		{
			Bullets.Add(view);
		}
	}
	
	private void OnProjectileDestroyed(ProjectileModel bullet)
	{
		var view = Bullets.Find(b => b.Model == bullet);
		if(view != null)
		{
			GameObjectPool.Release(view);	
		}
		Bullets.Remove(view);
	}
	
	private void OnPickupCreated(PickupModel pickup)
	{
		// Pickup views are parented under the Vehicles container.
		var view = PickupView.MakeView(pickup, VehicleParent, Pool);
		if(view != null)
		{
			Pickups.Add(view);
		}
	}
	
	private void OnPickupDestroyed(PickupModel pickup)
	{
		var view = Pickups.Find(p => p.Model == pickup);
		if(view != null)
		{
			GameObjectPool.Release(view);	
		}
		Pickups.Remove(view);
	}

	private void OnObstacleCreated(ObstacleModel obstacle)
	{
		var view = ObstacleView.MakeView(obstacle, ObstacleParent, Pool);
		if(view != null)
		{
			Obstacles.Add(view);
		}
		
		// Each obstacle also gets a foreshadow view built from the same model. Either view may be
		// null without affecting the other.
		var foreshadow = ForeshadowView.MakeView(obstacle, ObstacleParent, Pool);
		if(foreshadow != null)
		{
			Foreshadows.Add(foreshadow);
		}

	}

private void OnObstacleDestroyed(ObstacleModel obstacle)
	{
		var view = Obstacles.Find(p => p.Model == obstacle);
		if(view != null)
		{
			if(!obstacle.Health.IsAlive)
			{
				view.Explode();
			}
			GameObjectPool.Release(view);	
			
			Obstacles.Remove(view);
		}
		
		// The foreshadow is looked up on its own, so it is released even when no obstacle view was
		// found.
		var foreshadow = Foreshadows.Find(p => p.Model == obstacle);
		if(foreshadow != null)
		{
			GameObjectPool.Release(foreshadow);	
			
			Foreshadows.Remove(foreshadow);
		}
	}
	#endregion // GameSessionModel callbacks
}
