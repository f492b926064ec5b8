/*
 * Manages the player's current alliance and a two-level cache of alliance data, kept in memory and
 * as serialized files under the temporary cache path. Create, get, leave, join, search and member
 * requests each run as profiled coroutines. Each coroutine first tries to connect and then runs a
 * server command; several of the commands' success callbacks update MyAlliance or the caches
 * before calling the caller's callback. MyAlliance is also set by events on the alliance event
 * bus, which the constructor subscribes to and Dispose unsubscribes from. Alliance lookups check
 * memory, then the file cache, and refetch from the server when the file is older than the
 * configured refresh interval. Expired files are deleted on construction and when a game ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.torvinex.alliances;
using com.torvinex.alliances.model;
using com.torvinex.logger;
using com.torvinex.pangolin.alliances;
using com.torvinex.pangolin.alliances.events;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using com.torvinex.rpc;
using raksha;
using UnityEngine;
using System.IO;

namespace com.torvinex.pangolin.model
{
	public class PlayerAlliance : IDisposable, IProfileComponent
	{
		/// <summary>
		/// In-memory alliances by id. Entries come from server results, from files read back from
		/// disk and from GetAllianceResult events, and StartGetAlliance consults this dictionary
		/// before the disk.
		/// </summary>
		public readonly Dictionary<string, Alliance> allianceCache = new Dictionary<string, Alliance>();
		public readonly Dictionary<string, AllianceMember[]> allianceMembersCache = new Dictionary<string, AllianceMember[]>();

		PlayerProfile profile;
		readonly IPangolinCoroutineRunner coroutineRunner;
		public PlayerAlliance(PlayerProfile profile)
		{
			this.profile = profile;

			// The runner is only taken when an App instance exists, and every Start method in this
			// class uses it to launch its coroutine.
			if (App.Instance != null)
				coroutineRunner = App.Instance.CoroutineRunner;

			AllianceEventBus.EventBus.AddListener<AllianceCreated>(HandleAllianceCreated);
			AllianceEventBus.EventBus.AddListener<GetAllianceResult>(HandleGotAlliance);
			AllianceEventBus.EventBus.AddListener<GotMyAlliance>(HandleGotMyAlliance);
			AllianceEventBus.EventBus.AddListener<AllianceJoined>(HandleAllianceJoined);
			profile.EventBus.AddListener<GameEndedEvent>(HandleGameEnded);
			
			// Prunes expired cache files right away, so stale files from an earlier session are
			// not loaded.
			CleanCache();
		}

		public Alliance MyAlliance { get; private set; }

		/// <summary>
		/// Detaches the five handlers the constructor added, so bus events stop reaching this
		/// instance.
		/// </summary>
		public void Dispose()
		{
			profile.EventBus.RemoveListener<GameEndedEvent>(HandleGameEnded);
			AllianceEventBus.EventBus.RemoveListener<AllianceCreated>(HandleAllianceCreated);
			AllianceEventBus.EventBus.RemoveListener<GetAllianceResult>(HandleGotAlliance);
			AllianceEventBus.EventBus.RemoveListener<GotMyAlliance>(HandleGotMyAlliance);
			AllianceEventBus.EventBus.RemoveListener<AllianceJoined>(HandleAllianceJoined);
		}

		private void HandleGameEnded(GameEndedEvent end)
		{
			CleanCache();
		}

		/// <summary>
		/// Deletes each file in the alliance directory whose last write is more than
		/// allianceCacheMaximumAge seconds old. With a maximum of 3600, a file written two hours
		/// ago is removed. The members directory is not pruned here.
		/// </summary>
		public void CleanCache()
		{
			var cacheDir = GetAllianceCacheDirectory();
			var files = Directory.GetFiles(cacheDir);
			foreach(var file in files)
			{
				var fi = new FileInfo(file);
				var lastWriteTime = fi.LastWriteTimeUtc;
				if (DateTime.UtcNow > lastWriteTime.AddSeconds(GameConfigHandler.Instance.Data.AllianceConfig.allianceCacheMaximumAge))
				{
					File.Delete(file);
				}
			}
		}
		
		public void PopulateFromTO(UserProfileTO userProfile)
		{
		}

		public void PopulateToTO(UserProfileTO userProfile)
		{
		}

		private static string GetAllianceCacheFilename(string allianceId)
		{
			var allianceCacheDir = GetAllianceCacheDirectory();
			return Path.Combine(allianceCacheDir, allianceId);
		}
		
		/// <summary>
		/// Creates the directory on demand, so callers, including CleanCache, can list or write
		/// into it without checking first.
		/// </summary>
		private static string GetAllianceCacheDirectory()
		{
			var allianceCacheDir = Path.Combine(Application.temporaryCachePath, "alliance");
			if (!Directory.Exists(allianceCacheDir))
			{
				Directory.CreateDirectory(allianceCacheDir);
			}
			return allianceCacheDir;
		}

		public string GetAllianceMembersCacheFilename(string allianceId)
		{
			var allianceCacheDir = GetAllianceMembersCacheDirectory();
			return Path.Combine(allianceCacheDir, allianceId);
		}
		private static string GetAllianceMembersCacheDirectory()
		{
			var allianceCacheDir = Path.Combine(Application.temporaryCachePath, "allianceMembers");
			if (!Directory.Exists(allianceCacheDir))
			{
				Directory.CreateDirectory(allianceCacheDir);
			}
			return allianceCacheDir;
		}

		/// <summary>
		/// Returns null when there is no current alliance. Otherwise it looks the player up in the
		/// member list by ServerClide; if the player is absent, it returns a fresh member built
		/// from the profile, which is not added to the list.
		/// </summary>
		public AllianceMember GetMyAllianceMember()
		{
			AllianceMember ret = null;
			if (MyAlliance != null)
			{
				ret = (AllianceMember)MyAlliance.Members.Find((m) => m.Clide == profile.ServerClide);
				if (ret == null)
					ret = MakeMyAllianceMember();
			}
			
			return ret;
		}

		private AllianceMember MakeMyAllianceMember()
		{
			var allianceMember = new AllianceMember
			{
				AllianceId = MyAlliance != null ? MyAlliance.Id : null,
				Clide = profile.ServerClide,
				Name = profile.Name
			};
			return allianceMember;
		}

		void HandleGotAlliance(GetAllianceResult got)
		{
			if (got.alliance != null)
				allianceCache[got.alliance.Id] = (Alliance)got.alliance;
		}
		
		void HandleGotMyAlliance(GotMyAlliance got)
		{
			MyAlliance = (Alliance)got.alliance;
		}

		/// <summary>
		/// If the creation cost is affordable, the creation coroutine starts at once. Otherwise,
		/// when the shop has an item for the missing currency, a purchase prompt is shown with the
		/// same action as its follow-up.
		/// </summary>
		public void StartCreateAlliance(AllianceInfoTO info, Action<Alliance> onSuccess, AllianceCommandError onError)
		{
			var cost = GameConfigHandler.Instance.Data.AllianceConfig.createAllianceCost;

			Action action = () => { coroutineRunner.StartProfiledCoroutine("CreateAlliance", CreateAlliance(info, onSuccess, onError)); };

			if (profile.Resources.CanAfford(cost))
			{
				// Go ahead and create the alliance.
				action();
			}
			else
			{
				// Redirect to purchasing.
				var shopItem = profile.Shop.GetFirstInsufficientFundsItem(cost.type, cost.amount);
				if (shopItem != null)
				{
					InsufficentFundsDialog.DoPromptPurchase(cost, action, () => { });
				}
			}
		}

		/// <summary>
		/// Builds an open alliance with the player as its member, tries to connect, then runs the
		/// create command. On success, the new alliance becomes MyAlliance and is written to both
		/// caches before onSuccess runs.
		/// </summary>
		IEnumerator CreateAlliance(AllianceInfoTO info, Action<Alliance> onSuccess, AllianceCommandError onError)
		{
			var alliance = new Alliance();
			alliance.Info = info;
			alliance.Type = AllianceType.OPEN;
			var allianceMember = new AllianceMember();
			var profile = App.Instance.Profile;

			allianceMember.Clide = profile.ServerClide;
			allianceMember.Name = profile.Name;

			yield return App.Instance.Network.TryConnectNow(5.0f);
			
			yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(new CreateAllianceCommand(alliance, allianceMember, () => {
				MyAlliance = alliance;
				CacheAlliance(alliance);
				if (onSuccess != null)
					onSuccess(alliance);
			}, onError));
		}
		
		private void HandleAllianceCreated(AllianceCreated created)
		{
			MyAlliance = (Alliance)created.alliance;
		}

		/// <summary>
		/// Any cached copy is passed to onSuccess right away. If its file is older than the refresh
		/// interval, the same object is refetched and onSuccess fires again, so callers can be
		/// called twice. With no cached copy, the alliance is fetched from the server.
		/// </summary>
		public Coroutine StartGetAlliance(string allianceId, Action<Alliance> onSuccess, AllianceCommandError onError)
		{
			var cachedAlliance = GetAllianceFromCache(allianceId, onSuccess);
			return FetchOrRefreshAlliance(allianceId, cachedAlliance, onSuccess, onError);
		}

		private Coroutine FetchOrRefreshAlliance(string allianceId, Alliance alliance, Action<Alliance> onSuccess, AllianceCommandError onError)
		{
			// RefreshAlliance returns null when the cache file is still fresh; in that case no
			// coroutine starts and onSuccess is not called a second time.
			if (alliance != null)
			{
				// refresh if older than the cache value
				return RefreshAlliance(alliance, () => { if (onSuccess != null) onSuccess(alliance); });
			}

			// An empty alliance is handed to the command to be filled in, and the success lambda
			// captures this same object.
			alliance = new Alliance();
			return coroutineRunner.StartProfiledCoroutine("GetAlliance", FetchAlliance(allianceId, alliance, () => { if (onSuccess != null) onSuccess(alliance); }, onError));
		}

		private Alliance GetAllianceFromCache(string allianceId, Action<Alliance> onSuccess )
		{
			Alliance cacheAlliance;
			// Memory is checked before disk. An alliance read from disk is also stored in memory,
			// so later lookups skip the file read. Returns null on a miss in both.
			if (allianceCache.TryGetValue(allianceId, out cacheAlliance))
			{
				if (onSuccess != null) 
					onSuccess(cacheAlliance);
			}
			else
			{
				// Try to find the alliance in the app cache.
				var allianceCacheFilename = GetAllianceCacheFilename(allianceId);
				if (File.Exists(allianceCacheFilename))
				{
					cacheAlliance = new Alliance();
					var buffer = File.ReadAllBytes(allianceCacheFilename);
					var allianceTO = ProtoItem.FromBytes<AllianceTO>(buffer); // don't use pool
					cacheAlliance.Load(allianceTO);
					allianceCache[allianceId] = cacheAlliance;

					if (onSuccess != null) 
						onSuccess(cacheAlliance);
				}
			}

			return cacheAlliance;
		}
		
		IEnumerator FetchAlliance(string allianceId, Alliance targetAlliance, Action onSuccess, AllianceCommandError onError)
		{
			yield return App.Instance.Network.TryConnectNow(5.0f);
			
			// On success, the filled alliance is saved to file and memory, which also resets the
			// file write time used for expiry.
			yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(new GetAllianceCommand(allianceId, targetAlliance, () => {
				CacheAlliance(targetAlliance);
				
				if (onSuccess != null)
					onSuccess();
			}, onError));
		}

		private void CacheAlliance(Alliance alliance)
		{
			var cacheFilename = GetAllianceCacheFilename(alliance.Id);
			var allianceTO = alliance.Save();
			var buffer = allianceTO.ToBytes();
			File.WriteAllBytes(cacheFilename, buffer);
			allianceCache[alliance.Id] = alliance;
		}
		
		private DateTime GetAllianceCacheDate(Alliance alliance)
		{
			var cacheFilename = GetAllianceCacheFilename(alliance.Id);
			var file = new FileInfo(cacheFilename);
			// A missing file yields DateTime.MinValue, which IsAllianceCacheExpired treats as
			// expired.
			return file.Exists ? file.LastWriteTimeUtc : DateTime.MinValue;
		}

		#region leave alliance
		public Coroutine StartLeaveAlliance(Action onSuccess, AllianceCommandError onError)
		{
			return coroutineRunner.StartProfiledCoroutine("LeaveAlliance", LeaveAlliance(onSuccess, onError));
		}

		IEnumerator LeaveAlliance(Action onSuccess, AllianceCommandError onError)
		{
			yield return App.Instance.Network.TryConnectNow(5.0f);

            // Leaves using the current alliance and the player's member entry. MyAlliance is
            // cleared only in the success callback.
            App.Instance.Network.ConnectionProvider.GameService.Execute(new LeaveAllianceCommand(MyAlliance, GetMyAllianceMember(), () => { 
				MyAlliance = null;
				
				if (onSuccess != null)
					onSuccess();
			}, onError));
		}
		#endregion

		#region refresh alliance
		public Coroutine RefreshAlliance(Alliance alliance, Action action)
		{
			Coroutine ret = null;
			
			if (IsAllianceCacheExpired(alliance))
			{
				// On failure only a warning is logged, and action is not called.
				ret = coroutineRunner.StartProfiledCoroutine("FetchAlliance", FetchAlliance(alliance.Id, alliance, () => { 
					CacheAlliance(alliance);

					if (action != null)
						action();
				}, (code, message) => {
					Logger.WarnCh("Alliance", "Error refreshing alliance code=", code, " message=", message);
				}));
			}
			
			return ret;
		}

		private bool IsAllianceCacheExpired(Alliance alliance)
		{
			var cacheDate = GetAllianceCacheDate(alliance);

			// The cache counts as expired once more than allianceCacheMinimumRefresh seconds have
			// passed since the file was written. With 300 seconds, a file written ten minutes ago
			// is refetched.
			return DateTime.UtcNow > cacheDate.AddSeconds(GameConfigHandler.Instance.Data.AllianceConfig.allianceCacheMinimumRefresh);
		}
		#endregion

		#region find alliances
		public Coroutine StartFindAlliances(string searchTermText, Action<Alliance[]> onSuccess, AllianceCommandError onError)
		{
			return coroutineRunner.StartProfiledCoroutine("FindAlliances", FindAlliances(searchTermText, onSuccess, onError));
		}

		IEnumerator FindAlliances(string searchTermText, Action<Alliance[]> onSuccess, AllianceCommandError onError)
		{
			yield return App.Instance.Network.TryConnectNow(5.0f);
			// Requests ten alliances from the server and keeps those whose name contains the
			// search text, ignoring case. For example, "wolf" matches "Lone Wolves", and an empty
			// search text keeps all of them.
			yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(new GetABunchOfAlliancesCommand(10, alliances => onSuccess(alliances.Where(a => a.Info.name.IndexOf(searchTermText, StringComparison.OrdinalIgnoreCase) >= 0).ToArray()), onError));
		}
		#endregion

		#region join alliance
		public Coroutine StartJoinAlliance(Alliance alliance, Action onSuccess, AllianceCommandError onError)
		{
			// The member is built before MyAlliance changes, so its AllianceId is the current
			// alliance's id or null, not the id of the alliance being joined.
			var allianceMember = MakeMyAllianceMember();
			return coroutineRunner.StartProfiledCoroutine("JoinAlliance", JoinAlliance(alliance, allianceMember, onSuccess, onError));
		}

		IEnumerator JoinAlliance(Alliance alliance, AllianceMember allianceMember, Action onSuccess, AllianceCommandError onError)
		{
			yield return App.Instance.Network.TryConnectNow(5.0f);

			yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(new JoinAllianceRequestCommand(alliance, allianceMember, onSuccess, onError));
		}

		void HandleAllianceJoined(AllianceJoined join)
		{
			// On joining, MyAlliance is set here from the bus event rather than in the join
			// command's callback.
			MyAlliance = (Alliance)join.alliance;
		}
		#endregion

		#region get alliance members

		public void StartGetAllianceMembers(Alliance alliance, Action<IList<AllianceMember>> onSuccess, AllianceCommandError onError)
		{
			coroutineRunner.StartProfiledCoroutine("GetAllianceMembers", GetAllianceMembers(alliance, onSuccess, onError));
		}

		IEnumerator GetAllianceMembers(Alliance alliance, Action<IList<AllianceMember>> onSuccess, AllianceCommandError onError)
		{
			yield return App.Instance.Network.TryConnectNow(5.0f);
			// After the command succeeds, the alliance's Members entries of type AllianceMember
			// are copied into a new list for onSuccess.
			yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(new GetAllianceMembersCommand(alliance, () => {
				if (onSuccess != null)
					onSuccess(alliance.Members.OfType<AllianceMember>().ToList());
			}, onError));
		}

		#endregion
	}
}
