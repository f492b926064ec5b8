/*
 * Builds the ordered list of league entries either from a server room or from a JSON cache file.
 * When there is no usable cache, fourteen generated bots are used instead. Both RecieveNewData and
 * StartRefresh end in FinalizeDataAndNotify, which replaces the local player's row with profile
 * data, sorts the list, records the player's index in the profile, rewrites the cache and fires
 * RefreshLeagueRoomEntries. Seen scores per clide are kept separately in PlayerPrefs and filtered
 * against the current Entries.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;
using com.torvinex.logger;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using com.torvinex.rpc;
using System.Linq;
using System;

/// <summary>
/// Caches ranking data from the server and contains the state information for displaying a league room
/// </summary>
public class LeagueRoomModel {
	public const string LeagueCacheFilename = "/LeagueCache.json";
	private const string SEEN_LEAGUE_PLAYER_SCORES_PREF = "SeenRankPositions";
	

	/// <summary>
	/// Entries is null until LoadCache or RecieveNewData first runs. FilterSeenLeagueScores reads
	/// it with no null check, so one of those must run before seen scores are set or non-empty ones
	/// are read.
	/// </summary>
	public List<LeagueRoomEntryModel> Entries;

	public readonly Command<List<LeagueRoomEntryModel>> RefreshLeagueRoomEntries = new Command<List<LeagueRoomEntryModel>>();

	public LeagueRoomModel() {
	}

	/// <summary>
	/// Builds the local row from the profile, using the global high score and the profile's name,
	/// image and level.
	/// </summary>
	private void AddLocalPlayer() {
		PlayerProfile profile = App.Instance.Profile;

		var playerEntry = new LeagueRoomEntryTO()
		{
			Clide = profile.GetServerOrLocalClide(),
			Score = profile.Stats.Get(StatType.HighScore, StatScopeType.Global),
			PlayerInfo = new LeagueRoomPlayerInfoTO()
			{
				Name = profile.Name,
				ProfileImage = profile.ProfileImage,
				Level = profile.Resources.Level
			}
		};


		var playerModel = new LeagueRoomEntryModel(playerEntry);

		this.Entries.Add(playerModel);
	}

	private void UpdateLocalPlayerPositionInProfile() {
		var localClide = App.Instance.Profile.GetServerOrLocalClide();
		// The index is zero-based, and the last match wins. If no row matches, LeaguePosition
		// keeps its old value.
		for(var index = 0; index < this.Entries.Count; index++) {
			var entry = this.Entries[index];
			if(entry.Clide == localClide) {
				App.Instance.Profile.LeaguePosition = index;
			}
		}
	}

	private void FinalizeDataAndNotify() {
		var playerClide = App.Instance.Profile.GetServerOrLocalClide();
		// Every row for the local player, whether from the server or from the cache, is dropped,
		// so after AddLocalPlayer there is exactly one.
		this.Entries.RemoveAll(e => e.Clide == playerClide);

		this.AddLocalPlayer();

		// Sorts by score, highest first. Ties compare clides in reverse, so clides "a" and "b" on
		// equal scores put "b" first.
		this.Entries.Sort((entry1, entry2) =>
		{
			if(entry1.Score == entry2.Score) {
				return entry2.Clide.CompareTo(entry1.Clide);
			} else {
				return entry2.Score.CompareTo(entry1.Score);
			}
		});

		this.UpdateLocalPlayerPositionInProfile();
		this.SaveCache();
		this.RefreshLeagueRoomEntries.Fire(this.Entries);
	}

	public void RecieveNewData(LeagueRoomTO room) {
		var cachedPlayerInfos = new Dictionary<string, LeagueRoomPlayerInfoTO>();

		// The old cache is read only to recover player info by clide, and its entries are then
		// replaced. With no cache file this generates bots instead, so the lookup then holds the
		// bot clides.
		this.LoadCache();
		if(this.Entries != null) {
			foreach(var cachedEntry in this.Entries) {
				cachedPlayerInfos[cachedEntry.Clide] = cachedEntry.PlayerInfo;
			}
		}

		this.Entries = new List<LeagueRoomEntryModel>();
		var missingInfoPlayers = new List<string>();
		var sanitizer = new Util.NameSanitizer(GameConfigHandler.Instance.Data.NameConfig);
		foreach(var entryTO in room.Entries) {
			if(entryTO.PlayerInfo != null) {
				// A sanitised name sent by the server is kept. Otherwise one is stored only when
				// sanitizing changes the name, so Name falls back to the raw name when sanitizing
				// leaves it as it was.
				if(string.IsNullOrEmpty(entryTO.PlayerInfo.SanitisedName)) {
					var sanitisedName = sanitizer.Sanitize(entryTO.PlayerInfo.Name);
					if(sanitisedName != entryTO.PlayerInfo.Name) {
						entryTO.PlayerInfo.SanitisedName = sanitisedName;
					}
				}
			} else {
				// try to get player info from cache
				if(!cachedPlayerInfos.TryGetValue(entryTO.Clide, out entryTO.PlayerInfo)) {
					// Clides with neither server nor cached info keep a null PlayerInfo, because
					// TryGetValue writes null on a miss. Their rows then show the clide, the
					// missing portrait and level 1.
					missingInfoPlayers.Add(entryTO.Clide);
				}
			}

			var newEntry = new LeagueRoomEntryModel(entryTO);
			this.Entries.Add(newEntry);
		}

		if(missingInfoPlayers.Count > 0) {
			Logger.WarnCh("Leagues", "Missing player info for league ", missingInfoPlayers);
		}

		this.FinalizeDataAndNotify();
	}

	public void StartRefresh() {
		// if refresh is called before updating the room, use the cached data
		if(this.Entries == null || this.Entries.Count == 0) {
			// LoadCache replaces Entries, or generates bots when there is no usable cache file.
			this.LoadCache();
		}
		
		this.FinalizeDataAndNotify();
	}

	private void GenerateBotsForOfflineLeaderboard() {
		
		var leagueRoomTemplate = GameConfigHandler.Instance.GetLeagueRoom(1);
		// Each bot scores one more step of BossScoreToBeat/15. For a boss score of 1500 the
		// fourteen bots score 100, 200 and so on up to 1400.
		var delta = leagueRoomTemplate.BossScoreToBeat/15;
		
		var score = delta;

		var botTemplates = new List<BotTemplate>();
		if(GameConfigHandler.Instance.GlobalConfig.DefaultBots != null && GameConfigHandler.Instance.GlobalConfig.DefaultBots.Length > 0)
			botTemplates.AddRange(GameConfigHandler.Instance.GlobalConfig.DefaultBots);

		for(var i = 0; i < 14; i++) {
			BotTemplate botTemplate = null;
			if (botTemplates != null && botTemplates.Count > 0) {
				// A picked template is removed from the list, so no template repeats. Once the
				// list is empty, the remaining bots use the numbered fallback name and the missing
				// portrait.
				var randomIndex = UnityEngine.Random.Range(0, botTemplates.Count);
				botTemplate = botTemplates[randomIndex];
				botTemplates.RemoveAt(randomIndex);
			}
			
			var entryTO = new LeagueRoomEntryTO();
			entryTO.PlayerInfo = new LeagueRoomPlayerInfoTO();
			entryTO.Clide = "bot" + i;
			entryTO.PlayerInfo.Name = botTemplate != null && !string.IsNullOrEmpty(botTemplate.name) ? botTemplate.name : Lang.Tran("bot-name-template", "number", (i + 1).ToString(), "Rival [number]");
			entryTO.PlayerInfo.ProfileImage = botTemplate != null && !string.IsNullOrEmpty(botTemplate.picture) ? botTemplate.picture : "ProfileImages/missing";
			entryTO.PlayerInfo.Level = 1;
			entryTO.Score = score;            

			var entry = new LeagueRoomEntryModel(entryTO);
			this.Entries.Add(entry);
			score += delta;
		}
	}

	private void LoadCache() {
		// Entries is reset before the file is checked, so the earlier in-memory list is lost even
		// when the file is absent.
		this.Entries = new List<LeagueRoomEntryModel>();
		var fileName = Application.persistentDataPath + LeagueCacheFilename;

		if(!System.IO.File.Exists(fileName)) {
			GenerateBotsForOfflineLeaderboard();
			return;
		}
		var cacheFileContents = System.IO.File.ReadAllText(fileName);
		if(string.IsNullOrEmpty(cacheFileContents)) {
			GenerateBotsForOfflineLeaderboard();
			return;
		}
		var oldEntries = JsonReader.Deserialize<LeagueRoomEntryModel[]>(cacheFileContents);
		var sanitizer = new Util.NameSanitizer(GameConfigHandler.Instance.Data.NameConfig);
		foreach(var entry in oldEntries)
			if(entry.PlayerInfo != null) {
				// When PlayerInfo.Name is empty, this uses the derived Name instead, which can
				// return a SanitisedName stored earlier.
				string playerName = !string.IsNullOrEmpty(entry.PlayerInfo.Name) ? entry.PlayerInfo.Name : entry.Name;
				var sanitisedName = sanitizer.Sanitize(playerName);
				if(sanitisedName != playerName) {
					entry.PlayerInfo.SanitisedName = sanitisedName;
				}
			}

		this.Entries.AddRange(oldEntries);
	}

	private void SaveCache() {
		// An empty list is not written, so an existing cache file is left as it is.
		if(this.Entries == null || this.Entries.Count == 0)
			return;

		var fileContents = JsonWriter.Serialize(Entries);
		var fileName = Application.persistentDataPath + LeagueCacheFilename;

		System.IO.File.WriteAllText(fileName, fileContents);
	}

	/// <summary>
	/// Null deletes the stored map. Otherwise scores for clides no longer in Entries are dropped
	/// before the map is saved as JSON.
	/// </summary>
	public void SetSeenLeagueScores(Dictionary<string, long> seenLeagueScores) {
		if(seenLeagueScores == null) {
			PlayerPrefs.DeleteKey(SEEN_LEAGUE_PLAYER_SCORES_PREF);
		} else {
			seenLeagueScores = FilterSeenLeagueScores(seenLeagueScores);
			PlayerPrefs.SetString(SEEN_LEAGUE_PLAYER_SCORES_PREF, JsonWriter.Serialize(seenLeagueScores));
		}
	}

	private Dictionary<string, long> FilterSeenLeagueScores(Dictionary<string, long> seenRankPositions) {
		return seenRankPositions.Where(v => Entries.Exists(e => e.Clide == v.Key)).ToDictionary(v => v.Key, v => v.Value);
	}

	public Dictionary<string, long> GetSeenLeagueScores() {
		Dictionary<string, long> seenLeagueScores = null;

		// Returns an empty map, never null, when nothing is stored or the JSON yields null. Stored
		// values are filtered against the current Entries.
		var seenLeagueScoresJson = PlayerPrefs.GetString(SEEN_LEAGUE_PLAYER_SCORES_PREF, null);
		if(!string.IsNullOrEmpty(seenLeagueScoresJson)) {
			seenLeagueScores = JsonReader.Deserialize<Dictionary<string, long>>(seenLeagueScoresJson);
			if(seenLeagueScores != null) {
				seenLeagueScores = FilterSeenLeagueScores(seenLeagueScores);
			}
		}

		return seenLeagueScores ?? new Dictionary<string, long>();
	}
}
