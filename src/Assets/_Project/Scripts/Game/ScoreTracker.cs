/*
 * Adds up a run's score from kills and distance, adds a bonus based on level, and formats large
 * scores with suffixes. Init subscribes to the session's destroy events, which add kill points.
 * Each Tick recomputes the distance score and adds the change in total to the profile's TotalScore
 * stat.
 */
using com.torvinex.pangolin.config;
using UnityEngine;

public class ScoreTracker : ITickable
{
	public long TotalScore { get { return KillScore + DistanceScore + BonusScore; } }
	public long LastScore { get; private set; }

	public long DistanceScore;
	public long KillScore;

	public long BonusScore { get {
			var baseScore = KillScore + DistanceScore;
			// The bonus is the base score times the player's level times the configured
			// multiplier, so it grows with both.
			var multiplier = App.Instance.Profile.Resources.Level * GameConfigHandler.Instance.GlobalConfig.PlayerLevelScoreMultiplier;
			return (long)(baseScore * multiplier);
	}}

	private GameSessionModel GameSession;

	public void Init(GameSessionModel gameSession)
	{
		GameSession = gameSession;

		GameSession.OnVehicleDestroyed.AddListener(VehicleDestroyed);
		GameSession.OnObstacleDestroyed.AddListener(ObstacleDestroyed);
	}

	private void ObstacleDestroyed(ObstacleModel obstacle)
	{
		if(!obstacle.Health.IsAlive)
		{
			// Points count only when the obstacle is no longer alive, scaled by the active
			// vehicle's score buff.
			KillScore += (long)(obstacle.Definition.pointsValue * (double)GameSession.ActiveVehicle.Buffs.ScoreModifier);
			GameSession.Player.Stats.Add(StatType.ObstaclesDestroyed);
		}
	}

	private void VehicleDestroyed(VehicleModel vehicle)
	{
		if(!vehicle.Health.IsAlive)
		{
			KillScore += (long)(vehicle.Template.pointsValue * (double)GameSession.ActiveVehicle.Buffs.ScoreModifier);
			GameSession.Player.Stats.Add(StatType.VehiclesDestroyed);
		}
	}

	public void Tick(float deltaTime)
	{
		// While a boss vehicle exists, the distance score and the profile stat stop updating.
		if(GameSession.BossVehicle != null) return;
		
		DistanceScore = (long)(GameSession.DistanceTravelled * GameConfigHandler.Instance.GlobalConfig.DistanceScoreMod * GameSession.PlayerVehicle.Template.distanceScoreMultiplier);
		App.Instance.Profile.Stats.Add (StatType.TotalScore, TotalScore - LastScore);

		LastScore = TotalScore;
	}

	private static readonly string[] ordersOfMagnitudeTran = new []{
		"score-K",
		"score-M",
		"score-B",
		"score-T"
	};

	private static readonly string[] ordersOfMagnitudeFallback = new []{
		"K",
		"M",
		"B",
		"T"
	};

	public static string GetCommaShortenedScore(long score, bool addCommas = true)
	{
		for (int i = ordersOfMagnitudeTran.Length - 1; i >= 0; i--)
		{
			var oneBelow = (long)Mathf.Pow(1000f, i + 1);
			var cur = (long)Mathf.Pow(1000f, i + 2);

			// Shortening starts only above one million: 2,500,000 at i 0 is greater than 1000
			// squared, so it becomes 2500 with the K suffix.
			if (score > cur)
			{
				score /= oneBelow;
				return (addCommas ? StringUtils.AddCommasToNumber(score) : score.ToString()) + Lang.Tran(ordersOfMagnitudeTran[i], ordersOfMagnitudeFallback[i]);
			}
		}
		return addCommas ? StringUtils.AddCommasToNumber(score) : score.ToString();
	}
}
