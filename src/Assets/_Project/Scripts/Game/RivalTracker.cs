/*
 * Builds an ordered queue of league opponents for the player to overtake during a run, and moves
 * through it as the score grows. Init stores the session and league room, then calls
 * RefreshRivals, which fills the queue, takes the first rival and fires PlayerChanged and then
 * RivalChanged. Each Tick compares the session's tracked total score with RivalScore; once that
 * score is reached, CurrentRival moves to LastRival and the next rival is pulled.
 */
using System.Collections.Generic;
using com.torvinex.pangolin.model;
using UnityEngine;

public class RivalTracker : ITickable
{
	public const int RivalsBelow = 2;
	public const int RivalsAbove = 4;

	public LeagueRoomEntryModel PlayerLeagueEntry { get; private set; }
	public long PlayerScore { get { return GameSession.TotalScore; } }

	public LeagueRoomEntryModel LastRival { get; private set; }
	public LeagueRoomEntryModel CurrentRival { get; private set; }
	public long RivalScore { get; private set; }

	public Queue<LeagueRoomEntryModel> Rivals { get; private set; }
	public bool RivalsAvailable { get { return Rivals.Count > 0; } }

    public bool PendingRivalUpdate { get; private set; }

    public GameSessionModel GameSession;

    private LeagueRoomModel LeagueRoom;

	public readonly Command<RivalTracker> PlayerChanged = new Command<RivalTracker>();
	public readonly Command<RivalTracker, bool> RivalChanged = new Command<RivalTracker, bool>();

	public void Init(GameSessionModel gameSession, LeagueRoomModel leagueRoom)
	{
		Rivals = new Queue<LeagueRoomEntryModel>();
		GameSession = gameSession;
		LeagueRoom = leagueRoom;

		RefreshRivals();
	}

	private void RefreshRivals()
	{
		Rivals.Clear();

		var raceSettings = GameSession.LeagueRoom;
		if(raceSettings == null || raceSettings.Entries == null || raceSettings.Entries.Length == 0) return;

		var boss = new LeagueRoomEntryTO
		{
			Score = raceSettings.BossScoreToBeat,
			Clide = "BOSS",
			PlayerInfo = new LeagueRoomPlayerInfoTO
			{
				Level = 0,
				Name = Lang.Tran(raceSettings.BossName),
				ProfileImage = raceSettings.BossPortrait
			}
		};

		string playerClide = App.Instance.Profile.GetServerOrLocalClide();
		var playerIndex = LeagueRoom.Entries.FindIndex(s => s.Clide == playerClide);
		PlayerLeagueEntry = LeagueRoom.Entries[playerIndex];
		PlayerLeagueEntry.PlayerInfo.Level = App.Instance.Profile.Resources.Level;
		PlayerLeagueEntry.PlayerInfo.Name = App.Instance.Profile.Name;
		PlayerLeagueEntry.PlayerInfo.ProfileImage = App.Instance.Profile.ProfileImage;

		// Both counts are capped by the player's level, so at level 0 no league rivals are queued:
		// only the player's own entry, when it has a score, and the boss.
		int rivalsBelow = Mathf.Min(RivalTracker.RivalsBelow, App.Instance.Profile.Resources.Level);
		int rivalsAbove = Mathf.Min(RivalTracker.RivalsAbove, App.Instance.Profile.Resources.Level);

		var nearbyRivals = new List<LeagueRoomEntryModel>();
		int lastIndex = LeagueRoom.Entries.Count - 1;
		int indicesAbovePlayer = lastIndex - playerIndex;
		// Spreads the picks above the player evenly: with lastIndex 9, playerIndex 3 and four
		// rivals, step is max(1, 6/5) = 1.2, and positions 8.4, 7.2, 6.0 and 4.8 pick entries 8,
		// 7, 6 and 4.
		float step = Mathf.Max(1, (float)indicesAbovePlayer / (rivalsAbove + 1));

		float position = lastIndex - step * 0.5f;
		for (int i = 0; position > playerIndex && i < rivalsAbove; i++)
		{
			nearbyRivals.Add(LeagueRoom.Entries[(int)position]);
			position -= step;
		}

		if(PlayerLeagueEntry.Score != 0)
			nearbyRivals.Add(PlayerLeagueEntry);

		// Then takes up to rivalsBelow entries directly below the player's index, nearest first.
		for (int i = 0, j = playerIndex - 1; j >= 0 && i < rivalsBelow; j--, i++)
		{
			nearbyRivals.Add(LeagueRoom.Entries[j]);
		}

		for (int i = 0; i < nearbyRivals.Count; i++)
		{
			Rivals.Enqueue(nearbyRivals[i]);
		}

		// The boss entry goes last, so it is reached only after every league rival.
		Rivals.Enqueue(new LeagueRoomEntryModel(boss));
		LastRival = null;
		CurrentRival = Rivals.Dequeue();
		RivalScore = CurrentRival.Score;

		PlayerChanged.Fire(this);
		RivalChanged.Fire(this, false);
	}

	public void Tick(float deltaTime)
	{
		var playerScore = GameSession.ScoreTracking.TotalScore;

		if (playerScore >= RivalScore && !PendingRivalUpdate)
		{
			//player beat current rival, time for the next one
            PendingRivalUpdate = true;
			LastRival = CurrentRival;

			if (RivalsAvailable)
			{
				var prevRivalScore = RivalScore;
				CurrentRival = Rivals.Dequeue();
				RivalScore = CurrentRival.Score;

				RivalChanged.Fire(this, prevRivalScore > PlayerLeagueEntry.Score);
                PendingRivalUpdate = false;
			}
			else
			{
				// With the queue empty, the player's own entry becomes the rival and RivalScore
				// follows the score, so this branch runs again on each later tick.
				CurrentRival = PlayerLeagueEntry;
				RivalScore = playerScore;

				RivalChanged.Fire(this, true);
                PendingRivalUpdate = false;
			}
		}
	}
}
