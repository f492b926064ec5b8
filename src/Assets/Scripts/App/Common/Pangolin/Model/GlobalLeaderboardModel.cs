using System;
using System.Collections;
using System.Collections.Generic;
using com.torvinex.eventbus;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.network;
using com.torvinex.rpc;
using UnityEngine;

namespace com.torvinex.pangolin.model
{
    /// <summary>
    /// Caches one contiguous window of global leaderboard entries, with entry i at absolute index
    /// topIndex + i. FetchRange calls take turns through currentCommand.
    /// </summary>
    public class GlobalLeaderboardModel : IDisposable
    {
        // The total list of all up to date players
        private readonly List<LeagueRoomEntryTO> globalEntries = new List<LeagueRoomEntryTO>();
        private DateTime oldestEntry = DateTime.MaxValue;
        private int? myPositionFromServer;
        private int? myPositionInserted;
        public event Action<int?> MyPositionChanged;

        private GetLeaderboardCommand currentCommand;

        public RpcError LastError { get; private set; }

        // Index of our first loaded entry
        private int topIndex;
        // Index that is one past our last loaded entry
        private int bottomIndex { get { return topIndex + globalEntries.Count; } }

        private IPangolinCoroutineRunner coroutineRunner;

        public GlobalLeaderboardModel(IPangolinCoroutineRunner coroutineRunner)
        {
            this.coroutineRunner = coroutineRunner;
        }

        public void SetupProfileUtilListeners()
        {
            App.Instance.ProfileUtil.CurrentProfileBus.AddListener<StatUpdate>(HandleCurrentPlayerStatUpdate);
        }

        public void Dispose()
        {
            App.Instance.ProfileUtil.CurrentProfileBus.RemoveListener<StatUpdate>(HandleCurrentPlayerStatUpdate);
        }

        private void HandleCurrentPlayerStatUpdate(StatUpdate update)
        {
            // If our highscore has changed, then a new game has been submitted, we should expire the cache now
            if (update.StatType == StatType.HighScore)
            {
                ClearCache();
            }
        }

        public void ClearCache()
        {
            globalEntries.Clear();

            myPositionFromServer = null;
            myPositionInserted = null;

            topIndex = 0;
            LastError = null;
        }

        public bool ShouldExpireCache()
        {
            // The cache expires only when it holds entries and MinTimeBetweenFetches seconds have
            // passed since oldestEntry, which is reset only when the list is refilled from empty.
            return globalEntries.Count > 0 && DateTime.Now >= oldestEntry.AddSeconds(GameConfigHandler.Instance.Data.GlobalConfig.TopLeaderboardConstants.MinTimeBetweenFetches);
        }

        public IEnumerator FetchRange(int offset, int countToRequest)
        {
            // First wait for any outstanding requests
            while (currentCommand != null && !NetworkUtil.IsFinished(currentCommand))
            {
                yield return null;
            }

            // Check to see if this range is already cached, no request needed!
            if (HaveRangeCached(offset, countToRequest))
            {
                yield break;
            }

            int chunkSize = GameConfigHandler.Instance.Data.GlobalConfig.TopLeaderboardConstants.FetchChunkSize;
            int end = offset + countToRequest;

            // Snap the end to a higher chunk increment
            end = (end + chunkSize - 1) / chunkSize * chunkSize;

            // Snap offset to one chunk lower
            offset = offset / chunkSize * chunkSize;

            // With chunkSize 50, offset 70 and count 20: end 90 rounds up to 100 and offset rounds
            // down to 50, so 50 entries are requested.
            countToRequest = end - offset;

            // Send the request, what we get is what we've got
            currentCommand = new GetLeaderboardCommand(offset, countToRequest, true);
            yield return coroutineRunner.StartProfiledCoroutine("GlobalLeaderboardFetch", currentCommand.Fetch());

            // The server position is updated even when no players come back.
            SetMyServerPosition(currentCommand.MyPosition.HasValue ? currentCommand.MyPosition.Value : (int?)null);

            // Only merge when the request has come back with players
            if (currentCommand.Players != null && currentCommand.Players.Length > 0)
            {
                // Add the players we've gathered to our list of global entries
                // There are 3 cases:
                // 1) We want to load the same region we were at before, and we're overlapping
                // 2) We want to load a region before and overlapping
                // 3) We want to load a region after and perhaps overlapping (but guaranteed after)

                int countFetched = currentCommand.Players.Length;

                // The cache is replaced when the fetched range covers all of it or leaves a gap on
                // either side. A range ending exactly at topIndex, or starting exactly at
                // bottomIndex, falls through and is joined with no gap.
                if (offset <= topIndex && offset + countFetched >= bottomIndex || offset + countFetched < topIndex || offset > bottomIndex)
                {
                    // Case 1. We are loading the same range as we have before, the server returned the same amount, or we have no overlap.
                    // An initial new load with expired entries will also be this case
                    // Simply clear our cache and reset it
                    topIndex = offset;
                    globalEntries.Clear();

                    oldestEntry = DateTime.Now;

                    globalEntries.AddRange(currentCommand.Players);

                    FireEntriesUpdated(0, globalEntries.Count);
                }
                else if (offset < topIndex)
                {
                    // Case 2, loading above our current cache
                    int wantCount = topIndex - offset;
                    // The extra fetched rows overlap the head of the cache, and those cached rows
                    // are dropped for the fresh ones. With topIndex 100, offset 50 and 80 fetched:
                    // wantCount 50, extraCount 30, topIndex becomes 50.
                    int extraCount = countFetched - wantCount;

                    topIndex -= wantCount;

                    if (extraCount > 0)
                    {
                        globalEntries.RemoveRange(0, extraCount);
                    }

                    // Empty? Fresh again!
                    if (globalEntries.Count == 0)
                    {
                        // Partly overlapping loads keep the age of the older surviving entries, so
                        // the timer restarts only when nothing survived.
                        oldestEntry = DateTime.Now;
                    }

                    globalEntries.InsertRange(0, currentCommand.Players);

                    FireEntriesUpdated(0, currentCommand.Players.Length);
                }
                else
                {
                    // Case 3, loading below our current cache, we're guaranteed that offset is # > top
                    int bottomOverlapCount = (bottomIndex - offset);
                    if (bottomOverlapCount > 0)
                    {
                        // Cached rows from offset onward are replaced by the fetched ones. With
                        // topIndex 0, 100 cached and offset 80, the last 20 are removed.
                        globalEntries.RemoveRange(globalEntries.Count - bottomOverlapCount, bottomOverlapCount);
                    }

                    if (globalEntries.Count == 0)
                    {
                        oldestEntry = DateTime.Now;
                    }

                    int prevOffset = globalEntries.Count;
                    globalEntries.AddRange(currentCommand.Players);

                    FireEntriesUpdated(prevOffset, currentCommand.Players.Length);
                }
            }

            // The last thing we need to do is to reinsert our own entry by score
            int myEntryIndex = globalEntries.FindIndex(ge => ge.Clide == App.Instance.Profile.ServerClide);

            if (myEntryIndex != -1)
            {
                // This swaps the server row for one built from the local profile, so a newer local
                // highscore can move it up.
                globalEntries[myEntryIndex] = CreateMyEntry();
                
                // Since we are using the server position, no need to remove ourselves
                BubbleMyEntryUpwards(globalEntries, topIndex, myEntryIndex);
            }
            else
            {
                globalEntries.Add(CreateMyEntry());
                
                // Remove ourselves at the end since we didn't have a placeholder before
                BubbleMyEntryUpwards(globalEntries, topIndex, globalEntries.Count - 1);
                // This keeps the list length unchanged. If the appended entry moved up, the entry
                // pushed into the last slot is dropped; if it stayed, it is the one dropped.
                globalEntries.RemoveAt(globalEntries.Count - 1);
            }

            // Clearing this lets a waiting FetchRange go ahead.
            currentCommand = null;
        }

        private void FireEntriesUpdated(int arrayOffset, int count)
        {
            // Offsets are turned back into absolute indices for GetRange and for the fired events.
            List<LeagueRoomEntryTO> entries = GetRange(topIndex + arrayOffset, count);

            EventBus profileBus = App.Instance.ProfileUtil.CurrentProfileBus;
            for (int i = 0; i < count; ++i)
            {
                profileBus.Fire(new GlobalLeaderboardEntryUpdated
                {
                    globalIndex = topIndex + arrayOffset + i,
                    entry = entries[i]
                });
            }
        }

        // Read Only!
        
        #region Read Only
        public bool HaveRangeCached(int offset, int count)
        {
            // This is true only when [offset, offset + count) lies inside [topIndex, bottomIndex).
            if (offset < topIndex || offset + count > bottomIndex)
            {
                return false;
            }

            return true;
        }

        public List<LeagueRoomEntryTO> GetRange(int offset, int count)
        {
            int relativeIndex = offset - topIndex;

            List<LeagueRoomEntryTO> ret = null;
            if (relativeIndex >= 0)
            {
                // The result is null when offset lies before the window, and count is clamped to
                // the entries left.
                ret = globalEntries.GetRange(relativeIndex, Mathf.Min(count, globalEntries.Count - relativeIndex));
            }
            return ret;
        }

        private static LeagueRoomEntryTO CreateMyEntry()
        {
            PlayerProfile profile = App.Instance.Profile;

            return new LeagueRoomEntryTO()
            {
                Clide = profile.ServerClide,
                Score = profile.Stats.Get(StatType.HighScore, StatScopeType.Global),
                PlayerInfo = new LeagueRoomPlayerInfoTO()
                {
                    Level = (int)profile.Stats.Get(StatType.Level, StatScopeType.Global),
                    Name = profile.Name,
                    ProfileImage = profile.ProfileImage
                }
            };
        }

        public LeagueRoomEntryTO GetOrCreateMyEntry()
        {
            return globalEntries.Find(e => e.Clide == App.Instance.Profile.ServerClide) ?? CreateMyEntry();
        }

        /// <summary>
        /// This expects the entries above to be sorted by descending score. Only a strictly higher
        /// score moves up, so ties keep the existing entry first.
        /// </summary>
        private void BubbleMyEntryUpwards(List<LeagueRoomEntryTO> entries, int offset, int myStartIndex)
        {
            int i = myStartIndex - 1;

            for (; i >= 0; --i)
            {
                LeagueRoomEntryTO o1 = entries[i];
                LeagueRoomEntryTO o2 = entries[i + 1];

                if (o2.Score > o1.Score)
                {
                    entries[i] = o2;
                    entries[i + 1] = o1;
                }
                else
                {
                    break;
                }
            }

            int myEndIndex = i + 1;

            if (myEndIndex == myStartIndex)
            {
                SetMyInsertedPosition(null);
            }
            else
            {
                // This gives a 1-based absolute position: topIndex 50 with a final index of 3
                // yields 54. An entry that did not move leaves the server position in effect.
                SetMyInsertedPosition(offset + myEndIndex + 1);
            }
        }

        private void SetMyServerPosition(int? i)
        {
            myPositionFromServer = i;
            TriggerMyPositionChanged();
        }

        private void SetMyInsertedPosition(int? i)
        {
            myPositionInserted = i;
            TriggerMyPositionChanged();
        }

        private void TriggerMyPositionChanged()
        {
            // The flag is stored so AmIABlackWidow can still answer when no position is known.
            PlayerPrefs.SetInt("AmIABlackWidow", AmIABlackWidowFromData() ? 1 : 0);

            // All position changed events are fired from the fire hose
            App.Instance.ProfileUtil.CurrentProfileBus.Fire(new GlobalLeaderboardMyPositionChanged
            {
                position = GetMyPosition()
            });
        }

        public int? GetMyPosition()
        {
            int? pos = myPositionFromServer;

            if (myPositionInserted != null)
            {
                // The position worked out locally takes priority over the one from the server.
                pos = myPositionInserted;
            }

            return pos;
        }

        public bool AmIABlackWidow()
        {
            return GetMyPosition().HasValue ? AmIABlackWidowFromData() : PlayerPrefs.GetInt("AmIABlackWidow", 0) != 0;
        }

        private bool AmIABlackWidowFromData()
        {
            int? pos = GetMyPosition();
            // Positions are 1-based, so this holds for positions 1 through
            // TopLeaderboardConstants.Size.
            return pos != null && pos >= 1 && pos <= GameConfigHandler.Instance.Data.GlobalConfig.TopLeaderboardConstants.Size;
        }

        #endregion
    }
}
