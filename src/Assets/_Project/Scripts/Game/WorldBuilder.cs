/*
 * Scrolls the road toward the player each tick and picks which zone's chunks are spawned. Tick
 * runs in a set order. First, zone checks may queue a zone change. Then every road chunk and
 * overlay is moved down by the frame's travel, chunks far past zero are destroyed, and new chunks
 * and overlays are added until the road ahead is filled. All zone changes go through
 * OnZoneChanged, whose own ZoneChanged listener swaps the active zone and marks the next spawned
 * chunk as a zone boundary.
 */
using System;
using com.torvinex.pangolin.config;
using UnityEngine;

public interface IWorldBuilderStrategy
{
	void Init(GameSessionModel gameSession, IPangolinCoroutineRunner coroutineRunner);
}

public class WorldBuilderStrategy : ITickable, IWorldBuilderStrategy
{
	public enum ZoneNotifyTypes
	{
		Difficulty,
		Vehicle,
		Obstacle,
		/// <summary>
		/// GameSpeed and GetReady are aliases that share the values of Difficulty and Obstacle, so
		/// they compare equal to them.
		/// </summary>
		GameSpeed = Difficulty,
		GetReady = Obstacle
	}

	public readonly Command<ZoneTemplate, ZoneNotifyTypes> OnZoneChanged = new Command<ZoneTemplate, ZoneNotifyTypes>();
	public readonly Command<RoadChunkModel> OnRoadChunkPassed = new Command<RoadChunkModel>();

	private GameSessionModel GameSession;
	private IPangolinCoroutineRunner CoroutineRunner;

	private bool PendingZoneChange;
	private ZoneTemplate PrevZoneTemplate;

	private int LastZoneTraveller;
	private int ZoneChunkCount;

	private int NextLeagueZone;

	private float SpeedOverride;

	private static int DebugZoneRequested = 0;

	public void Init(GameSessionModel gameSession, IPangolinCoroutineRunner coroutineRunner)
	{
		GameSession = gameSession;
		CoroutineRunner = coroutineRunner;

		var zones = GameConfigHandler.Instance.Data.ZoneDatabase;
		// An override zone comes first. Otherwise the league room's first zone is used, with
		// NextLeagueZone pointing at the second, or else a weighted random zone that is not
		// special.
		if(GameSession.RaceSettingOverride == null)
		{
			if(GameSession.LeagueRoom.Zones == null || GameSession.LeagueRoom.Zones.Length == 0)
			{
				//select a random zone template on init
				GameSession.ActiveZoneTemplate = GameSessionModel.SelectWeighted(zones.Length, i => zones[i].weighting, i => zones[i], a => !a.specialZone);
			}
			else
			{
				GameSession.ActiveZoneTemplate = GameSession.LeagueRoom.Zones[0];
				NextLeagueZone = 1;
			}
		}
		else
		{
			GameSession.ActiveZoneTemplate = GameSession.RaceSettingOverride.ZoneTemplate;
		}
		GameSession.Player.Stats.AddTag(GameSession.ActiveZoneTemplate.missionTag);

		//automatic zone change
		OnZoneChanged.AddListener(ZoneChanged);

		GameSession.OnVehicleCreated.AddListener(OnVehicleCreated);
	}

	private void OnVehicleCreated(VehicleModel vehicle)
	{
		// A vehicle with a forced zone switches the zone when it is created, and restores the zone
		// that was active before when it is destroyed.
		if(vehicle.Template.forcedZoneChange != null)
		{
			vehicle.OnDestroyed.AddListener(OnPortalVehicleDestroyed);
			OnZoneChanged.Fire(vehicle.Template.forcedZoneChange, ZoneNotifyTypes.Vehicle);
		}
	}

	private void OnPortalVehicleDestroyed(VehicleModel model)
	{
		OnZoneChanged.Fire(PrevZoneTemplate, ZoneNotifyTypes.Vehicle);
	}

	private void ZoneChanged(ZoneTemplate zone, ZoneNotifyTypes notify)
	{
		// A null zone means picking a weighted random zone that is not special and is not the
		// active one.
		if(zone == null)
		{
			var zones = GameConfigHandler.Instance.Data.ZoneDatabase;
			zone = GameSessionModel.SelectWeighted(zones.Length, i => zones[i].weighting, i => zones[i], a => !a.specialZone && !a.Equals(GameSession.ActiveZoneTemplate));
		}

		PrevZoneTemplate = GameSession.ActiveZoneTemplate;
		GameSession.Player.Stats.RemoveTag(GameSession.ActiveZoneTemplate.missionTag);
		GameSession.ActiveZoneTemplate = zone;
		GameSession.Player.Stats.AddTag(GameSession.ActiveZoneTemplate.missionTag);

		// Resetting the count makes the next spawned chunk the new zone's startChunk, if it has
		// one.
		ZoneChunkCount = 0;
		PendingZoneChange = true;
	}

	private void MoveRoadChunks(float deltaTime)
	{
		// With the active vehicle inactive, the override is 1600 / deltaTime / 10, so travel is at
		// least 160 per tick whatever the frame time.
		SpeedOverride = GameSession.ActiveVehicle.IsActive ? 0f : 1600f / deltaTime / 10f;
		var difficultyModifier = GameSession.State == GameSessionModel.GameState.Starting ? 1f : GameSession.FinalDifficultyModifier;
		var distanceTravelled = Mathf.Max(SpeedOverride, GameSession.ActiveVehicle.FinalMoveSpeed * difficultyModifier) * deltaTime;

		for(int i = 0; i < GameSession.RoadChunks.Count; i++)
		{
			var roadChunkModel = GameSession.RoadChunks[i];

			roadChunkModel.Runner.Distance -= distanceTravelled;

			// OnRoadChunkPassed fires on every tick while a chunk's Distance stays below zero,
			// until the chunk is destroyed.
			if(roadChunkModel.Runner.Distance < 0f)
			{
				OnRoadChunkPassed.Fire(roadChunkModel);
			}
		}

		for (int i = 0; i < GameSession.RoadOverlays.Count; i++)
		{
			var roadOverlayModel = GameSession.RoadOverlays[i];

			roadOverlayModel.Runner.Distance -= distanceTravelled;
		}
	}

	private void CleanupOldRoadChunks()
	{
		for (int i = 0; i < GameSession.RoadChunks.Count; i++)
		{
			var roadChunkModel = GameSession.RoadChunks[i];

			// A chunk is removed once Distance < -1.5 * length, so a chunk 400 long goes once it
			// is below -600.
			if(roadChunkModel.Runner.Distance + roadChunkModel.Template.length < -roadChunkModel.Template.length * 0.5f)
			{
				GameSession.DestroyRoadChunkModel(roadChunkModel);
			}
		}

		for (int i = 0; i < GameSession.RoadOverlays.Count; i++)
		{
			var roadChunkModel = GameSession.RoadOverlays[i];

			if(roadChunkModel.Runner.Distance + roadChunkModel.Template.length < -roadChunkModel.Template.length * 0.5f)
			{
				GameSession.DestroyRoadOverlayModel(roadChunkModel);
			}
		}
	}

	private void SpawnNewRoadChunks()
	{
		var nextDistance = 0f;
		if(GameSession.RoadChunks.Count > 0)
		{
			var lastRC = GameSession.RoadChunks[GameSession.RoadChunks.Count - 1];
			// New chunks start where the last one ends, and the loop keeps adding until that end
			// passes 1920.
			nextDistance = lastRC.Runner.Distance + lastRC.Template.length;
		}

		while(nextDistance <= 1920.0001f)
		{
			RoadChunkTemplate nextChunkTemplate = null;

			if(ZoneChunkCount == 0 && GameSession.ActiveZoneTemplate.startChunk != null)
			{
				nextChunkTemplate = GameSession.ActiveZoneTemplate.startChunk;
			}
			else
			{
				nextChunkTemplate = GameSessionModel.SelectWeighted(GameSession.ActiveZoneTemplate.chunks.Length, i => GameSession.ActiveZoneTemplate.chunks[i].weighting, i => GameSession.ActiveZoneTemplate.chunks[i]);
			}

			// LastRoadChunkTemplate holds the previous zone's endChunk only during this creation
			// call; the new chunk then overwrites it.
			if (PendingZoneChange && PrevZoneTemplate.endChunk != null)
			{
				GameSession.LastRoadChunkTemplate = PrevZoneTemplate.endChunk;
			}

			var newRcm = GameSession.CreateRoadChunkModel(GameSession.ActiveZoneTemplate, nextChunkTemplate, nextDistance, PendingZoneChange);

			GameSession.LastRoadChunkTemplate = nextChunkTemplate;
			ZoneChunkCount++;
			nextDistance += newRcm.Template.length;

			PendingZoneChange = false;
		}
	}

	private void SpawnNewRoadOverlays()
	{
		if (GameSession.ActiveZoneTemplate.overlays == null
		   || GameSession.ActiveZoneTemplate.overlays.Length == 0) return;

		var nextDistance = 0f;
		if (GameSession.RoadOverlays.Count > 0)
		{
			var lastRC = GameSession.RoadOverlays[GameSession.RoadOverlays.Count - 1];
			nextDistance = lastRC.Runner.Distance + lastRC.Template.length;
		}

		// Overlays are filled to a shorter reach of 1760, and only when the zone has overlays.
		while (nextDistance <= 1760f)
		{
			var newChunkTemplate = GameSessionModel.SelectWeighted(GameSession.ActiveZoneTemplate.overlays.Length,
				i => GameSession.ActiveZoneTemplate.overlays[i].weighting,
				i => GameSession.ActiveZoneTemplate.overlays[i]);

			var newRom = GameSession.CreateRoadOverlayModel(newChunkTemplate, nextDistance);
			nextDistance += newRom.Template.length;
		}
	}

	private void CheckZoneTraveller()
	{
		var nextZoneTraveller = Mathf.FloorToInt(GameSession.NextZoneTraveller);
		// During a special zone LastZoneTraveller is not updated, so a threshold crossed then
		// triggers the change on the first tick after the special zone ends.
		if(!GameSession.ActiveZoneTemplate.specialZone)
		{
			if(nextZoneTraveller > LastZoneTraveller)
			{
				// Without league zones a random zone is chosen. With them, zones advance in order,
				// and once all have been used no further change happens here.
				if(GameSession.LeagueRoom.Zones == null || GameSession.LeagueRoom.Zones.Length == 0)
				{
					//no predefined zones, so change it up automatically
					OnZoneChanged.Fire(null, ZoneNotifyTypes.Difficulty);
				}
				else if(NextLeagueZone < GameSession.LeagueRoom.Zones.Length)
				{
					//predefined zone setting, move onto the next zone definition
					var nextZone = GameSession.LeagueRoom.Zones[NextLeagueZone];
					NextLeagueZone++;

					OnZoneChanged.Fire(nextZone, ZoneNotifyTypes.Difficulty);
				}
			}
			LastZoneTraveller = nextZoneTraveller;
		}
	}

	public void Tick(float deltaTime)
	{
		CheckZoneTraveller();

		MoveRoadChunks(deltaTime);
		CleanupOldRoadChunks();

		SpawnNewRoadChunks();
		SpawnNewRoadOverlays();
	}

	public static void DebugZoneChange(int delta)
	{
	}
}
