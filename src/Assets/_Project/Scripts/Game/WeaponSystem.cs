/*
 * Keeps firing state for each hardpoint of one team member, aims each hardpoint every tick and
 * spawns shots when its cooldown runs out. Init creates one WeaponState per distinct hardpoint.
 * Tick refreshes AimDirection from GetLaunchDirection and counts NextShootTime down. TryShoot,
 * called with a chosen weapon, reads that aim and cooldown, emits projectiles through the session
 * or laser events, then resets the cooldown and the hardpoint's random spread value.
 */
using System;
using System.Collections.Generic;
using com.torvinex.pangolin.config;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Random = UnityEngine.Random;

public class WeaponSystem : ITeamMember, ITickable, IModelComponent
{
	public Teams Team { get { return TeamMember.Team; } }

	public GameSessionModel GameSession;
	public WeaponHardpointItem[] Hardpoints;
	public readonly Dictionary<WeaponHardpointItem, WeaponState> WeaponStateMap = new Dictionary<WeaponHardpointItem, WeaponState>();

	public readonly Command<LaserBeamShot> OnLaserBeamFired = new Command<LaserBeamShot>();
	public readonly Command<WeaponHardpointItem> OnHardpointFired = new Command<WeaponHardpointItem>();

	private ITeamMember TeamMember;
	public RoadRunner Runner;

	public void Init(GameSessionModel gameSession, ITeamMember team, WeaponHardpointItem[] hardpoints, RoadRunner source)
	{
		GameSession = gameSession;
		Hardpoints = hardpoints;
		Runner = source;
		TeamMember = team;

		if(Hardpoints != null)
		{
			foreach(var hardPoint in Hardpoints)
			{
				// AmmoCount -1 marks a magazine not yet loaded, which is filled on the first shot.
				// The first shot waits launchDelay. RandomNumber, in [-1, 1], drives the aim
				// spread.
				if (!WeaponStateMap.ContainsKey(hardPoint))
					WeaponStateMap.Add(hardPoint, new WeaponState{ NextShootTime = hardPoint.launchDelay, AmmoCount = -1, RandomNumber = Random.Range(-1f, 1f) });
			}
		}
	}

	public void Tick(float deltaTime)
	{
		foreach(var kvp in WeaponStateMap)
		{
			kvp.Value.AimDirection = GetLaunchDirection(kvp.Key);
			kvp.Value.NextShootTime -= deltaTime;
		}
	}

	private Vector2 GetLaunchDirection(WeaponHardpointItem hardPoint)
	{
		switch (hardPoint.launchType)
		{
			case LaunchType.Enemy:
			{
				if(GameSession != null)
				{
					//try to find an enemy
					var nearestDst = float.MaxValue;
					// Picks the nearest vehicle on another team by squared distance, which ranks
					// vehicles in the same order as plain distance.
					VehicleModel targetVehicle = null;
					var currentPos = Runner.Location;

					foreach(var vehicle in GameSession.Vehicles)
					{
						if(vehicle.Team == Team) continue;

						var diff = vehicle.Runner.Location - currentPos;
						if(diff.sqrMagnitude < nearestDst)
						{
							nearestDst = diff.sqrMagnitude;
							targetVehicle = vehicle;
						}
					}

					if(targetVehicle != null)
					{
						Vector2 targetLoc = targetVehicle.Runner.Location;

						// Enemy targets are led by half their template speed downward. Other
						// targets get a lateral spread of RandomNumber times half the road width
						// times (targetMultiplier - 1), so a multiplier of 1 gives none, plus a
						// forward targetOffset.
						if (targetVehicle.Team == Teams.Enemy)
							targetLoc -= Vector2.up*targetVehicle.Template.speed*0.5f; //next frame predict position
						else
						{
							targetLoc.x += WeaponStateMap[hardPoint].RandomNumber * GameConstants.RoadWidth * 0.5f * (hardPoint.targetMultiplier - 1f);
							targetLoc.y += hardPoint.targetOffset;
						}

						// Subtracting the hardpoint offset makes the direction start from the
						// muzzle rather than the runner.
						var vectorToTarget = targetLoc - currentPos - new Vector2(hardPoint.positionOffset, hardPoint.distanceOffset);
						var normalised = vectorToTarget.normalized;
						return new Vector2(normalised.x, normalised.y);
					}
				}
				break;
			}
			case LaunchType.Fixed:
			{
				var aimAngle = hardPoint.aimAngle;
				// Spread is up to (targetMultiplier - 1) * 90 degrees: aimAngle 0, multiplier 1.5
				// and RandomNumber 0.5 give 22.5 degrees, turned clockwise from up for the player
				// and from down otherwise.
				if(GameSession != null)
					aimAngle += WeaponStateMap[hardPoint].RandomNumber * (hardPoint.targetMultiplier-1f) * 90f;
                return Quaternion.Euler(0f, 0f, -aimAngle) * (Team == Teams.Player ? Vector3.up : -Vector3.up);
			}
			case LaunchType.Random:
			{
				if(GameSession != null)
				{
					var vectorToTarget = new Vector2(WeaponStateMap[hardPoint].RandomNumber * GameConstants.RoadWidth * 0.5f * hardPoint.targetMultiplier, hardPoint.targetOffset);
					var normalised = vectorToTarget.normalized;
					return new Vector2(normalised.x, normalised.y);
				}
				break;
			}
			case LaunchType.Input:
			{
				if(GameSession != null)
				{
					var ic = GameSession.InputController;
					var vectorToTarget = new Vector2(ic.Runner.Location.x * hardPoint.targetMultiplier, hardPoint.targetOffset);
					var normalised = vectorToTarget.normalized;
					return new Vector2(normalised.x, normalised.y);
				}
				break;
			}
			case LaunchType.Wave:
			{
				if(GameSession != null)
				{
					// Sweeps back and forth between -aimAngle and aimAngle, following the sine of
					// game time.
					var dir = Mathf.Sin(Time.time) * hardPoint.aimAngle;
					return Quaternion.Euler(0f, 0f, -dir) * (Team == Teams.Player ? Vector3.up : -Vector3.up);
				}
				break;
			}
		}
		
		// Fallback used when no session is set, or when no target is found.
		return Quaternion.Euler(0f, 0f, -hardPoint.aimAngle) * (Team == Teams.Player ? Vector3.up : -Vector3.up);
	}

	public class WeaponState
	{
		public Vector2 AimDirection;
		public float NextShootTime;
		public int AmmoCount;
		public float RandomNumber;
	}

	public WeaponTemplate GetWeapon(int hardPoint, int level)
	{
		if (Hardpoints != null && Hardpoints.Length > 0 && Hardpoints.Length > hardPoint && Hardpoints[hardPoint].weaponProgression != null && Hardpoints[hardPoint].weaponProgression.weaponLevels.Length > 0) {
			var hp = Hardpoints [hardPoint];
			if (hp == null || hp.weaponProgression == null) {
				return null;
			}
			// Out-of-range levels are clamped: with three weapon levels, level 5 uses index 2 and
			// -1 uses index 0.
			var levelUsing = Mathf.Clamp (level, 0, hp.weaponProgression.weaponLevels.Length - 1);
			return hp.weaponProgression.weaponLevels [levelUsing].weapon;
		}
		return null;
	}

	public virtual void TryShoot(GameSessionModel gameSession, WeaponHardpointItem hardPoint, WeaponTemplate weapon, Buffable buffs, float distance, float position)
	{
		if (weapon == null) return;
		
		var state = WeaponStateMap[hardPoint];
		// Fires only once the countdown from Tick has gone below zero.
		if(state.NextShootTime < 0f)
		{
			//ammo ready
			if(state.AmmoCount == -1) state.AmmoCount = weapon.ammoCount;

			// The shot count is truncated after the modifier and then extra shots are added, so 3
			// shots at modifier 1.5 give 4, plus ExtraShots.
			var numShots = (int)(weapon.numShots * (buffs != null ? buffs.ShotCountModifier : 1f)) + (buffs != null ? buffs.ExtraShots : 0);
			var fireRate = weapon.rateOfFire * (buffs != null ? buffs.FireRateModifier : 1f);
			var aim = state.AimDirection;
			var perpendicular = new Vector2(aim.y, -aim.x);
			// Centres the volley on the muzzle: 3 shots spaced 10 apart start 10 back along the
			// perpendicular and land at -10, 0 and +10.
			var startLoc = new Vector2(position + hardPoint.positionOffset, distance + hardPoint.distanceOffset) - perpendicular * ((numShots-1) * weapon.shotSpacing * 0.5f);
			for(int i = 0; i < numShots; i++)
			{
				if (weapon.type == WeaponType.Projectile)
				{
					gameSession.CreateProjectileModel(this, weapon, buffs, startLoc.x, startLoc.y, state.AimDirection, state.RandomNumber, hardPoint.targetType);
				}
				else if (weapon.type == WeaponType.Laser)
				{
					OnLaserBeamFired.Fire(new LaserBeamShot { WeaponHardPoint = hardPoint, WeaponTemplate = weapon, WeaponBuffs = buffs, LaunchPosition = new Vector2(startLoc.x, startLoc.y), LaunchVector = state.AimDirection });
				}

				startLoc += weapon.shotSpacing * perpendicular;
			}

			if(Team == Teams.Player)
				gameSession.Player.Stats.Add(StatType.ShotsFired, numShots);

			// A weapon with ammoCount 0 or less never empties and always waits 1 / fireRate, for
			// example 0.25 seconds at rate 4. A magazine weapon that reaches zero waits reloadTime
			// and refills.
			if(weapon.ammoCount > 0 && state.AmmoCount > 0) state.AmmoCount--;

			//reload or fire again soon
			if(weapon.ammoCount > 0 && state.AmmoCount == 0)
			{
				state.NextShootTime = weapon.reloadTime;
				state.AmmoCount = weapon.ammoCount;
			}
			else
			{
				state.NextShootTime = 1f / fireRate;
			}

			// A new spread value for each volley changes the next aim.
			state.RandomNumber = Random.Range(-1f, 1f);

			OnHardpointFired.Fire(hardPoint);
		}
	}

	/// <summary>
	/// Carries the details of one laser shot to OnLaserBeamFired listeners.
	/// </summary>
	public class LaserBeamShot : ICollidable
	{
		public WeaponTemplate WeaponTemplate;
		public WeaponHardpointItem WeaponHardPoint;
		public Buffable WeaponBuffs;
		public Vector2 LaunchPosition;
		public Vector2 LaunchVector;

		public void OnCollision(ICollidable collider)
		{
		}
	}
}
