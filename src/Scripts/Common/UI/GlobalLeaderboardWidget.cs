/*
 * Shows a global leaderboard as a scrolling window of rows that is loaded and unloaded around the
 * viewport instead of held whole. While no fetch is running, Update checks whether to fetch rows
 * below or above, one page at a time and only when connected. It also checks whether to prune rows
 * that have drifted far off screen. The fields entries, topIndex and isFetching describe the
 * loaded window and keep fetches from overlapping. Profile events refresh single rows and the
 * player's own rank, which appears in a pinned top or bottom row when the player's row is out of
 * view. Indicators show loading or offline while no rows are loaded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using UnityEngine;
using UnityEngine.UI;
using com.torvinex.pangolin.util;
using com.torvinex.utils;

namespace com.torvinex.pangolin.ui
{
    public class GlobalLeaderboardWidget : MonoBehaviour
    {
        [SerializeField]
        private LeaderboardElement LeaderboardBossElement;
        [SerializeField]
        private Image LeagueImage;

        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private RectTransform leaderboardContent;

        [SerializeField]
        private LeaderboardElement elementPrefab;
        /// <summary>
        /// Pairs a prefab with the one rank it replaces. The rank defaults to 1.
        /// </summary>
        [System.Serializable]
        private class SpecialElementPrefab
        {
            [SerializeField]
            internal LeaderboardElement elementPrefab;
            [SerializeField]
            internal int rank = 1;
        }
        [SerializeField]
        private SpecialElementPrefab[] specialElementPrefabs;

        /// <summary>
        /// Pinned copies of the player's row, shown at the top or bottom edge when the player is
        /// ranked above or below what is on screen.
        /// </summary>
        [SerializeField]
        private LeaderboardElement myElementTop;
        [SerializeField]
        private LeaderboardElement myElementBottom;

        [SerializeField]
        private GameObject loadingIndicator;
        [SerializeField]
        private GameObject offlineIndicator;

        /// <summary>
        /// Loaded rows in rank order, where entries[0] is the highest-ranked loaded row. Fills add
        /// rows at either end and pruning removes them from either end.
        /// </summary>
        [SerializeField]
        private List<LeaderboardElement> entries;
        /// <summary>
        /// Zero-based global index of entries[0]. FillAbove decrements it and pruning above
        /// increments it.
        /// </summary>
        private int topIndex = 0;
        /// <summary>
        /// One past the last loaded global index, which also equals the last row's rank. For
        /// example, topIndex 50 with 25 rows gives 75, the rank of entries[24].
        /// </summary>
        private int bottomIndex { get { return topIndex + entries.Count; } }

        /// <summary>
        /// Set while a fill or refresh coroutine runs. While it is set, Update neither starts fills
        /// nor prunes, so only one path changes the window at a time.
        /// </summary>
        private bool isFetching = false;

        private GameObjectPool pool;

        /// <summary>
        /// The loaded row that shows the player, if any. It is cleared when that row is pruned or
        /// no longer carries the server id.
        /// </summary>
        private LeaderboardElement myElementInLeaderboard = null;

        private GlobalLeaderboardModel model;

        /// <summary>
        /// Both thresholds are measured in viewport heights. Unloading happens farther out than
        /// loading, which leaves a band where a row is neither fetched nor dropped, so edge rows do
        /// not flip-flop.
        /// </summary>
        [SerializeField]
        private float pagesAheadLoadThreshold = 2.0f; // how many screens-full to fill
        [SerializeField]
        private float pagesBehindUnloadThreshold = 3.0f; // how many screens-full away before unmounting itemsfrom the display
        /// <summary>
        /// Number of rows requested per fetch, and also the number of pool objects created up
        /// front. FillBelow stops if this is zero or less.
        /// </summary>
        private int fetchPageSize = 25;

        private void Awake()
        {
            // Each listener is registered with this GameObject passed as its owner.
            App.Instance.ProfileUtil.CurrentProfileBus.AddListener<PlayerDetailsChangedEvent>(OnProfileDetailsChanged, this.gameObject);
            App.Instance.ProfileUtil.CurrentProfileBus.AddListener<GlobalLeaderboardEntryUpdated>(HandleEntryUpdated, this.gameObject);
            App.Instance.ProfileUtil.CurrentProfileBus.AddListener<GlobalLeaderboardMyPositionChanged>(HandleMyPositionChanged, this.gameObject);

            // The pool is created once per widget and holds plain rows only; special-rank rows are
            // instantiated separately.
            if (!pool)
            {
                pool = new GameObject("GlobalLeaderboardPool", typeof(GameObjectPool)).GetComponent<GameObjectPool>();
                pool.PrePool(this.elementPrefab.gameObject, fetchPageSize);
            }

            // The pinned rows stay hidden until the player's position is known.
            GameObjectUtils.SetActiveIfExists(myElementTop, false);
            GameObjectUtils.SetActiveIfExists(myElementBottom, false);

            this.model = App.Instance.GlobalLeaderboard;

            UpdateNetworkStatusDisplay();
        }

        private void OnEnable()
        {
            UpdateNetworkStatusDisplay();
            App.Instance.Network.OnNetworkStateChanged += HandleNetworkStateChange;

            var model = App.Instance.GlobalLeaderboard;

            // Only a widget that already has rows and an expired cache clears the cache and
            // refetches exactly the loaded range. An empty widget gets fresh data from Update's
            // first fill.
            if (model.ShouldExpireCache() && this.entries.Count > 0)
            {
                model.ClearCache();
                StartCoroutine(RefreshAll());
            }
        }

        private void OnDisable() {
            App.Instance.Network.OnNetworkStateChanged -= HandleNetworkStateChange;
            // Deactivating the GameObject stops its coroutines, so a fill cut off mid-fetch never
            // clears its own flag. Clearing it here lets Update fetch again after re-enabling.
            this.isFetching = false;
        }

        private void HandleNetworkStateChange(NetworkManager.NetworkState newState)
        {
            UpdateNetworkStatusDisplay();
        }

        /// <summary>
        /// Tries to connect up to three times while disconnected, with timeouts of 1, 2 and 3, then
        /// refetches the loaded range only if connected. The !this checks end the coroutine if the
        /// component was destroyed during a wait.
        /// </summary>
        private IEnumerator RefreshAll()
        {
            this.isFetching = true;

            // if disconnected, try to connect with
            // increasing timeouts for a few seconds
            var network = App.Instance.Network;
            var timeout = 1.0f;
            while(network.State != NetworkManager.NetworkState.Connected && timeout <= 3.0f)
            {
                yield return network.TryConnectNow(timeout);
                if(!this)
                {
                    yield break;
                }

                timeout += 1.0f;
            }

            // if we're connected, fetch
            if (network.State == NetworkManager.NetworkState.Connected)
            {
                // Fetches from topIndex for the current row count, which is the range already on
                // screen.
                yield return App.Instance.CoroutineRunner.StartProfiledCoroutine("GlobalLeaderboard OnEnable refresh",
                    this.model.FetchRange(topIndex, this.entries.Count));
                if (!this)
                {
                    yield break;
                }
            }

            this.isFetching = false;
        }

        /// <summary>
        /// Indicators show only while no rows are loaded: offline when the state is Disconnected,
        /// and loading in any other state.
        /// </summary>
        private void UpdateNetworkStatusDisplay()
        {
            bool hasLeaderboardEntries = this.entries.Any();
            bool isDisconnected = App.Instance.Network.State == NetworkManager.NetworkState.Disconnected;
            GameObjectUtils.SetActiveIfExists(this.offlineIndicator,  !hasLeaderboardEntries && isDisconnected);
            GameObjectUtils.SetActiveIfExists(this.loadingIndicator, !hasLeaderboardEntries && !isDisconnected);
        }

        private void HandleEntryUpdated(GlobalLeaderboardEntryUpdated update)
        {
            // globalIndex is zero-based and rows display rank globalIndex + 1. With topIndex 10,
            // globalIndex 12 updates entries[2] to rank 13. Updates outside the loaded window are
            // ignored.
            int updateIndex = update.globalIndex - this.topIndex;
            if(updateIndex >= 0 && updateIndex < this.entries.Count)
            {
                var element = this.entries[updateIndex];
                element.Set(update.globalIndex + 1, update.entry);
            }
        }

        private void OnProfileDetailsChanged(PlayerDetailsChangedEvent profile)
        {
            SetupMyElements(App.Instance.GlobalLeaderboard);
        }

        private void HandleMyPositionChanged(GlobalLeaderboardMyPositionChanged myPosition)
        {
            SetupMyElements(App.Instance.GlobalLeaderboard);
        }

        private void RefreshLeaderUI(LeagueRoomEntryTO leader)
        {
            LeaderboardBossElement.SetForTopPlayer(leader.Score, LeaderboardUtil.GetName(leader), portrait: leader.PlayerInfo.ProfileImage);
        }

        /// <summary>
        /// Fetches pages starting at bottomIndex and appends one row per entry until
        /// ShouldFillBelow turns false. It stops when the model returns nothing for the range, then
        /// refreshes the pinned rows.
        /// </summary>
        private IEnumerator FillBelow()
        {
            this.isFetching = true;

            while(ShouldFillBelow())
            {
                if(this.fetchPageSize <= 0)
                {
                    break;
                }

                yield return App.Instance.CoroutineRunner.StartProfiledCoroutine("GlobalLeaderboard FillBelow",
                    this.model.FetchRange(this.bottomIndex, this.fetchPageSize));
                if (!this)
                {
                    yield break;
                }

                // Fetched entries are compared with this id to find the player's row.
                var myClide = App.Instance.Profile.GetServerOrLocalClide();
                List<LeagueRoomEntryTO> newEntries = model.GetRange(bottomIndex, fetchPageSize);
                if (newEntries != null && newEntries.Count > 0)
                {
                    foreach (var newEntry in newEntries)
                    {
                        // Before the add, bottomIndex + 1 is the new row's rank. With topIndex 0
                        // and 3 rows, the new row is rank 4.
                        var item = SpawnLeaderboardElement(this.bottomIndex + 1);
                        var itemTransform = (RectTransform)item.transform;

                        itemTransform.SetParent(leaderboardContent.transform, false);
                        // A zero width delta makes the row exactly as wide as its anchors span.
                        itemTransform.sizeDelta = new Vector2(0, itemTransform.sizeDelta.y);

                        // if that is not the first element out there, stack the script window based off the last item
                        var previousLastItem = this.entries.LastOrDefault();

                        if (previousLastItem != null)
                        {
                            var previousTransform = ((RectTransform)previousLastItem.transform);
                            // The row is placed right below the last row, and the content grows to
                            // reach its bottom edge. A last row at -200 with height 100 puts a
                            // 100-high row at -300 and makes the content 400 tall.
                            itemTransform.anchoredPosition = previousTransform.anchoredPosition - new Vector2(0, previousTransform.rect.height);
                            this.leaderboardContent.sizeDelta = new Vector2(this.leaderboardContent.sizeDelta.x, -itemTransform.anchoredPosition.y + itemTransform.rect.height);
                        }
                        else
                        {
                            // The first row starts at the top of the content.
                            itemTransform.anchoredPosition = new Vector2(itemTransform.anchoredPosition.x, 0); // the x is intentionally left unaltered
                        }

                        this.entries.Add(item);
                        UpdateNetworkStatusDisplay();

                        // After the add, bottomIndex has grown by one and equals this row's rank,
                        // matching the rank used to spawn it.
                        item.Set(this.bottomIndex, newEntry);

                        if(newEntry.Clide == myClide)
                        {
                            this.myElementInLeaderboard = item;
                        }

                        // The rank 1 row also updates the separate leader display.
                        if (item.RankNumber == 1)
                        {
                            this.RefreshLeaderUI(newEntry);
                        }

                        // Stops mid-page once the viewport is filled. The remaining entries of the
                        // page get no rows this time.
                        if (!ShouldFillBelow())
                        {
                            break;
                        }
                    }

                    GameObjectUtils.SetActiveIfExists(loadingIndicator, false);
                }
                else
                {
                    break;
                }                
            }

            SetupMyElements(this.model);
            this.isFetching = false;
        }

        /// <summary>
        /// Fetches entries just above topIndex and inserts their rows above the current first row,
        /// nearest rank first. It ends at the top, when the model returns nothing, or when
        /// ShouldFillAbove turns false.
        /// </summary>
        private IEnumerator FillAbove()
        {
            this.isFetching = true;

            var myClide = App.Instance.Profile.GetServerOrLocalClide();
            while (ShouldFillAbove())
            {
                // The count is capped so the range never starts below index 0. With topIndex 10
                // only 10 entries are fetched, from index 0, and with topIndex 0 the loop ends.
                var fetchCount = Mathf.Min(this.topIndex, this.fetchPageSize);
                if (fetchCount <= 0)
                {
                    break;
                }

                var newTopIndex = this.topIndex - fetchCount;

                yield return App.Instance.CoroutineRunner.StartProfiledCoroutine("GlobalLeaderboard FillAbove",
                    this.model.FetchRange(newTopIndex, fetchCount));
                if (!this)
                {
                    yield break;
                }

                List<LeagueRoomEntryTO> newEntries = model.GetRange(newTopIndex, fetchCount);
                if (newEntries != null && newEntries.Count > 0)
                {
                    // Walking the page backwards inserts the entry nearest the current top first,
                    // so each new row stacks on the previous first row.
                    for (int entryIndex = newEntries.Count - 1; entryIndex >= 0; --entryIndex)
                    {
                        var newEntry = newEntries[entryIndex];

                        // The new row's global index is topIndex - 1, so its rank is topIndex.
                        // With topIndex 25 the row is rank 25, and topIndex then becomes 24.
                        var item = SpawnLeaderboardElement(this.topIndex);
                        var itemTransform = (RectTransform)item.transform;

                        itemTransform.SetParent(leaderboardContent.transform, false);
                        itemTransform.sizeDelta = new Vector2(0, itemTransform.sizeDelta.y);

                        // if that is not the first element out there, stack the script window based off the first item
                        var previousFirstItem = this.entries.FirstOrDefault();
                        if (previousFirstItem != null)
                        {
                            var previousTransform = ((RectTransform)previousFirstItem.transform);
                            // The row is placed one of its own heights above the current first
                            // row.
                            itemTransform.anchoredPosition = previousTransform.anchoredPosition + new Vector2(0, itemTransform.rect.height);
                        }

                        item.Set(this.topIndex, newEntry);
                        UpdateNetworkStatusDisplay();

                        this.topIndex--;
                        this.entries.Insert(0, item);

                        if(newEntry.Clide == myClide)
                        {
                            this.myElementInLeaderboard = item;
                        }

                        if (!ShouldFillAbove())
                        {
                            break;
                        }
                    }
                }
                else
                {
                    break;
                }
            }

            this.isFetching = false;
        }

        /// <summary>
        /// The first special entry with a matching rank and an assigned prefab is instantiated
        /// fresh. Every other rank takes a plain row from the pool.
        /// </summary>
        private LeaderboardElement SpawnLeaderboardElement(int rank)
        {
            LeaderboardElement element = null;

            for (int i = 0; i < specialElementPrefabs.Length; ++i)
            {
                var prefab = specialElementPrefabs[i];

                if (prefab.rank == rank && prefab.elementPrefab)
                {
                    element = GameObject.Instantiate(prefab.elementPrefab);
                    break;
                }
            }

            if (element == null)
            {
                element = this.pool.TryGetC<LeaderboardElement>(this.elementPrefab);
            }

            return element;
        }

        /// <summary>
        /// Writes the player's position and entry into whichever of the pinned rows and the in-list
        /// row exist. With no known position nothing is written, but visibility is still
        /// recomputed.
        /// </summary>
        private void SetupMyElements(GlobalLeaderboardModel model)
        {
            int? myPos = model.GetMyPosition();
            if (myPos.HasValue)
            {
                var myEntry = App.Instance.GlobalLeaderboard.GetOrCreateMyEntry();

                if(this.myElementBottom)
                {
                    this.myElementBottom.Set(myPos.Value, myEntry);
                }
                if(this.myElementTop)
                {
                    this.myElementTop.Set(myPos.Value, myEntry);
                }
                if(this.myElementInLeaderboard)
                    {
                        this.myElementInLeaderboard.Set(myPos.Value, myEntry);
                    }
            }

            UpdateMyElementVisibility();
        }

        private void UpdateMyElementVisibility()
        {
            // Runs only when both pinned rows are assigned. An in-list row that no longer carries
            // the server id is forgotten first.
            if(this.myElementBottom && this.myElementTop)
            {
                var model = App.Instance.GlobalLeaderboard;
                var myPosition = model.GetMyPosition();
                var shouldShow = myPosition.HasValue && model.AmIABlackWidow();
                if (myElementInLeaderboard && (myElementInLeaderboard.Clide != App.Instance.Profile.ServerClide))
                {
                    this.myElementInLeaderboard = null;
                }

                // If the player's row is loaded, the bottom pin shows only while that row is below
                // the pin. Otherwise it shows when the rank is past the window: with topIndex 0
                // and 25 rows, bottomIndex is 25, so rank 26 or more.
                this.myElementBottom.gameObject.SetActive(shouldShow &&
                    (this.myElementInLeaderboard ?
                        (this.myElementInLeaderboard.transform.position.y < this.myElementBottom.transform.position.y) :
                        (this.myElementBottom.RankNumber >= this.bottomIndex + 1)));

                // The top pin mirrors the bottom one. With topIndex 50 the first loaded rank is
                // 51, so rank 40 shows the top pin.
                this.myElementTop.gameObject.SetActive(shouldShow && 
                    (this.myElementInLeaderboard ? 
                        (this.myElementInLeaderboard.transform.position.y > this.myElementTop.transform.position.y) :
                        (this.myElementTop.RankNumber < this.topIndex + 1)));
            }
        }

        /// <summary>
        /// Determines whether or not more leaderboards should be fetched up top
        /// to fill out the viewable area
        /// </summary>
        /// <returns></returns>
        private bool ShouldFillAbove()
        {
            // Fills above only while rows exist and vertical velocity is negative, and never past
            // rank 1. It fills while the top row's y, in the viewport's space, is below
            // pagesAheadLoadThreshold heights: 1600 for height 800 with the default of 2.
            var shouldFillAbove = this.entries.Count > 0 && scrollRect.velocity.y < 0;
            if (shouldFillAbove)
            {
                var topEntry = this.entries.First();
                if (topEntry.RankNumber <= 1)
                {
                    return false;
                }

                var topPosition = this.GetTopElementPosition();
                var height = this.GetScrollRectHeight();
                var threshold = height * this.pagesAheadLoadThreshold;

                shouldFillAbove = topPosition.y < threshold;
            }

            return shouldFillAbove;
        }

        /// <summary>
        /// Determines whether or not more elements should be fetched below
        /// to fill out the viewable area
        /// </summary>
        /// <returns></returns>
        private bool ShouldFillBelow()
        {
            // An empty list always asks to fill, which starts the first load.
            if(this.entries.Count == 0)
            {
                return true;
            }

            // Zero velocity counts, so a list at rest still fills. Filling stops at the configured
            // leaderboard size. With height 800 the limit is -1600, so a bottom row at -1200
            // triggers a fetch and one at -1700 does not.
            var shouldFillBelow = scrollRect.velocity.y >= 0;
            if (shouldFillBelow)
            {
                var bottomEntry = this.entries.Last();
                if (bottomEntry.RankNumber >= GameConfigHandler.Instance.Data.GlobalConfig.TopLeaderboardConstants.Size)
                {
                    return false;
                }

                var bottomPosition = this.GetBottomElementPosition();
                var height = this.GetScrollRectHeight();
                var threshold = -height * this.pagesAheadLoadThreshold;
                shouldFillBelow = bottomPosition.y > threshold;
            }

            return shouldFillBelow;
        }

        private bool ShouldPruneAbove()
        {
            if(this.entries.Count == 0)
            {
                return false;
            }

            // Prunes the top only while velocity is positive and the top row is more than
            // pagesBehindUnloadThreshold heights above the viewport's origin.
            var shouldPruneAbove = scrollRect.velocity.y > 0;
            if (shouldPruneAbove)
            {
                var height = this.GetScrollRectHeight();
                var topPosition = this.GetTopElementPosition();
                var threshold = height * this.pagesBehindUnloadThreshold;
                shouldPruneAbove = this.entries.Count > 0 && topPosition.y > threshold;
            }

            return shouldPruneAbove;
        }

        private bool ShouldPruneBelow()
        {
            if(this.entries.Count == 0)
            {
                return false;
            }

            // Mirrors the top check: velocity is negative and the bottom row is below minus that
            // many heights.
            var shouldPruneBelow = scrollRect.velocity.y < 0;
            if (shouldPruneBelow)
            {
                var bottomPosition = this.GetBottomElementPosition();
                var height = this.GetScrollRectHeight();
                var threshold = -height * this.pagesBehindUnloadThreshold;
                shouldPruneBelow = this.entries.Count > 0 && bottomPosition.y < threshold;
            }

            return shouldPruneBelow;
        }

        private float GetScrollRectHeight()
        {
            var viewRect = (RectTransform)scrollRect.transform;
            return viewRect.rect.height;
        }

        /// <summary>
        /// Positions are taken in the scroll view's local space, so they compare directly with
        /// multiples of its height.
        /// </summary>
        private Vector3 GetTopElementPosition()
        {
            return scrollRect.transform.InverseTransformPoint(this.entries.First().transform.position);
        }

        private Vector3 GetBottomElementPosition()
        {
            return scrollRect.transform.InverseTransformPoint(this.entries.Last().transform.position);
        }

        /// <summary>
        /// The viewport rect shifted by its anchored position; it is used only for gizmo line
        /// widths.
        /// </summary>
        private Rect GetScrollRect()
        {
            var viewRect = ((RectTransform)scrollRect.transform);
            var realRect = viewRect.rect;
            realRect.center += viewRect.anchoredPosition;
            return realRect;
        }

        /// <summary>
        /// Fills start only when connected, and at most one row is pruned from each end per frame.
        /// Both fills cannot start in the same frame, because they need opposite velocity signs.
        /// </summary>
        private void Update()
        {
            if(!isFetching)
            {
                if(App.Instance.Network.State == NetworkManager.NetworkState.Connected)
                {
                    if (this.ShouldFillBelow())
                    {
                        StartCoroutine(FillBelow());
                    }

                    if (this.ShouldFillAbove())
                    {
                        StartCoroutine(FillAbove());
                    }
                }

                if(this.ShouldPruneAbove())
                {
                    var item = this.entries[0];
                    // When the player's row is pruned, the reference is cleared so the pinned rows
                    // take over.
                    if(item.Clide == App.Instance.Profile.GetServerOrLocalClide() ||
                        item == this.myElementInLeaderboard)
                    {
                        this.myElementInLeaderboard = null;
                    }

                    this.entries.RemoveAt(0);
                    // Pruning above shifts topIndex. Pruning below changes no index, because
                    // bottomIndex is derived from the row count.
                    this.topIndex++;

                    PooledGameObject.Release(item.gameObject);
                }

                if(this.ShouldPruneBelow())
                {
                    var item = this.entries[this.entries.Count - 1];
                    if(item.Clide == App.Instance.Profile.GetServerOrLocalClide() ||
                        item == this.myElementInLeaderboard)
                    {
                        this.myElementInLeaderboard = null;
                    }

                    this.entries.RemoveAt(this.entries.Count - 1);

                    PooledGameObject.Release(item.gameObject);
                }
            }

            // Runs every frame, since the pins depend on row positions that change while
            // scrolling.
            UpdateMyElementVisibility();
        }

        /// <summary>
        /// Editor lines: magenta marks the loaded top and bottom rows, cyan the unload thresholds
        /// and yellow the load thresholds. The lower line of each pair is drawn darker.
        /// </summary>
        private void OnDrawGizmos()
        {
            var realRect = GetScrollRect();

            if (this.entries.Count > 0)
            {
                var top = GetTopElementPosition();
                var bottom = GetBottomElementPosition();

                Gizmos.color = Color.magenta;
                DrawLine(new Vector3(-realRect.width, top.y, 0), new Vector3(realRect.width, top.y, 0));
                DarkenGizmosColor();
                DrawLine(new Vector3(-realRect.width, bottom.y, 0), new Vector3(realRect.width, bottom.y, 0));
            }

            Gizmos.color = Color.cyan;
            DrawLine(new Vector3(-realRect.width, GetScrollRectHeight() * this.pagesBehindUnloadThreshold, 0), new Vector3(realRect.width, GetScrollRectHeight() * this.pagesBehindUnloadThreshold, 0));
            DarkenGizmosColor();
            DrawLine(new Vector3(-realRect.width, -GetScrollRectHeight() * this.pagesBehindUnloadThreshold, 0), new Vector3(realRect.width, -GetScrollRectHeight() * this.pagesBehindUnloadThreshold, 0));

            Gizmos.color = Color.yellow;
            DrawLine(new Vector3(-realRect.width, GetScrollRectHeight() * this.pagesAheadLoadThreshold, 0), new Vector3(realRect.width, GetScrollRectHeight() * this.pagesAheadLoadThreshold, 0));
            DarkenGizmosColor();
            DrawLine(new Vector3(-realRect.width, -GetScrollRectHeight() * this.pagesAheadLoadThreshold, 0), new Vector3(realRect.width, -GetScrollRectHeight() * this.pagesAheadLoadThreshold, 0));
        }

        /// <summary>
        /// Halves red, green and blue and keeps alpha.
        /// </summary>
        private static void DarkenGizmosColor()
        {
            var color = Gizmos.color;
            color.r *= 0.5f;
            color.g *= 0.5f;
            color.b *= 0.5f;
            Gizmos.color = color;
        }

        /// <summary>
        /// Points are taken as local to this widget and converted to world space.
        /// </summary>
        private void DrawLine(Vector3 p0, Vector3 p1)
        {
            p0 = this.transform.localToWorldMatrix.MultiplyPoint(p0);
            p1 = this.transform.localToWorldMatrix.MultiplyPoint(p1);
            Gizmos.DrawLine(p0, p1);
        }
    }
}
