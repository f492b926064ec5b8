/*
 * Keeps a league leaderboard list in step with server refreshes and profile changes. While
 * enabled, it listens for refreshed league-room entries, asks for fresh data, and restarts a
 * single refresh coroutine on each update. The helpers sort entries by score or rank, using the id
 * as a tie-breaker. They place rows in activeEntries order at stacked y positions, either at once
 * or by tweening, and they derive rank texts from those positions. Each frame, Update shows a copy
 * of the player's row pinned to the top or the bottom when the player's real row lies beyond that
 * edge.
 */
using System.Collections;
using System.Collections.Generic;
using com.torvinex.pangolin;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public partial class LeaderboardWidget : MonoBehaviour {
    [SerializeField] private LeaderboardElement LeaderboardBossElement;
    [SerializeField] private LeaderboardElement TopSticky;
    [SerializeField] private LeaderboardElement BottomSticky;
    [SerializeField] private LeaderboardElement LeaderboardElementPrefab;
    [SerializeField] private ScrollRect ScrollRect;
    [SerializeField] private RectTransform LeaderboardContent;
    [SerializeField] private GameObject LoadingRoot;
    [SerializeField] private Text LeagueName;
    [SerializeField] private Image LeagueImage;

    public int ShowNumAbove;
    public int ShowNumBelow;
    private LeaderboardElement PlayerElement;
    [SerializeField] private bool trackPlayerDuringMovement;

    /// <summary>
    /// Applied to the scroll rect only in Start, so changing it later has no effect until it is
    /// applied again.
    /// </summary>
    public bool AllowScrolling = true;
    [SerializeField]
    [Header("Leaderboard Animation Stuff")]
    private float initialDuration = 0.25f;
    [SerializeField] private float shuffleDurationBase = 0.5f;
    [SerializeField] private Ease scrollEasing = Ease.InOutQuad;
    [SerializeField] private Ease entryEasing = Ease.InOutCubic;
    [SerializeField] private float shuffleDurationPerEntry = 0.1f;
    [SerializeField] private bool debugAlwaysMoveSomeEntries = false;
    /// <summary>
    /// List order is display order: LayoutEntries, AnimateEntries and SetRankTextsFromPositions all
    /// take a row's position and rank from its index.
    /// </summary>
    private readonly List<LeaderboardElement> activeEntries = new List<LeaderboardElement>();
    /// <summary>
    /// Holds the running refresh coroutine so that a newer refresh can stop it.
    /// </summary>
    private IEnumerator leaderboardRefreshTask;
    /// <summary>
    /// While false, Update keeps both sticky player rows hidden.
    /// </summary>
    private bool showStickyPlayer = false;


    protected void Start()
    {
        ScrollRect.vertical = AllowScrolling;
    }

    protected void OnEnable()
    {
        // The listener is added before data is requested, so a reply raised during the request is
        // still received; OnDisable removes both listeners.
        App.Instance.Network.LeagueRoom.RefreshLeagueRoomEntries.AddListener(HandleLeaderboardRefresh);
        App.Instance.Network.RefreshLeaderboardData();
        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<PlayerDetailsChangedEvent>(OnProfileDetailsChanged);
    }

    protected void OnDisable()
    {
        App.Instance.Network.LeagueRoom.RefreshLeagueRoomEntries.RemoveListener(HandleLeaderboardRefresh);
        App.Instance.ProfileUtil.CurrentProfileBus.RemoveListener<PlayerDetailsChangedEvent>(OnProfileDetailsChanged);
    }

    private void OnProfileDetailsChanged(PlayerDetailsChangedEvent e)
    {
        // find the player element in our lists, and update it
        var playerProfile = e.PlayerProfile;
        if (PlayerElement != null)
        {
            this.PlayerElement.SetNameAndProfileImage(playerProfile.Name, playerProfile.ProfileImage);
        }
        if (TopSticky != null)
        {
            this.TopSticky.SetNameAndProfileImage(playerProfile.Name, playerProfile.ProfileImage);
        }
        if (BottomSticky != null)
        {
            this.BottomSticky.SetNameAndProfileImage(playerProfile.Name, playerProfile.ProfileImage);
        }
    }

    private void HandleLeaderboardRefresh(List<LeagueRoomEntryModel> entries)
    {
        // Only one refresh animation runs at a time: a new batch of entries stops the previous
        // coroutine before starting its own.
        if (this.leaderboardRefreshTask != null)
        {
            this.StopCoroutine(this.leaderboardRefreshTask);
        }

        this.StartCoroutine(this.leaderboardRefreshTask = this.LeaderboardRefreshTask(entries));
    }

    private void SortByScore(List<LeagueRoomEntryModel> entries)
    {
        entries.Sort((LeagueRoomEntryModel a, LeagueRoomEntryModel b) =>
        {
            // Highest score comes first; equal scores are ordered by ordinal id comparison, so the
            // order does not vary between refreshes.
            var result = b.Score.CompareTo(a.Score);
            if (result == 0)
            {
                result = string.CompareOrdinal(a.Clide, b.Clide);
            }
            return result;
        });
    }
    private void SortByRank(List<LeaderboardElement> leaderboardElements)
    {
        leaderboardElements.Sort((LeaderboardElement a, LeaderboardElement b) =>
        {
            var result = a.RankNumber.CompareTo(b.RankNumber);
            if (result == 0)
            {
                result = string.CompareOrdinal(a.Clide, b.Clide);
            }
            return result;
        });
    }

    private void SortByPrevRank(List<LeaderboardElement> leaderboardElements)
    {
        leaderboardElements.Sort((LeaderboardElement a, LeaderboardElement b) =>
        {
            var result = a.PrevRankNumber.CompareTo(b.PrevRankNumber);
            if (result == 0)
            {
                result = string.CompareOrdinal(a.Clide, b.Clide);
            }
            return result;
        });
    }

    private void SetRankTextsFromPositions()
    {
        for (var rank0 = 0; rank0 < this.activeEntries.Count; ++rank0)
        {
            var element = activeEntries[rank0];
            // Rank is list position plus one, e.g. the third row is rank 3; the player's stickies
            // copy the player's rank.
            var rank1 = rank0 + 1;
            element.SetRank(rank1);
            // set the sticky player stuff too
            if (element == this.PlayerElement)
            {
                if (TopSticky)
                {
                    TopSticky.SetRank(rank1);
                }
                if (this.BottomSticky)
                {
                    this.BottomSticky.SetRank(rank1);
                }
            }
        }
    }

    /// <summary>
    /// Maps each id to its score; if an id appears twice, the later entry wins.
    /// </summary>
    private Dictionary<string, long> GetLeagueScores(List<LeagueRoomEntryModel> entries)
    {
        var previousSeenScores = new Dictionary<string, long>();
        for (int i = 0; i < entries.Count; ++i)
        {
            var entry = entries[i];
            previousSeenScores[entry.Clide] = entry.Score;
        }
        return previousSeenScores;
    }

    /// <summary>
    /// Returns the last index whose id matches the profile, or 0 if none matches, which looks the
    /// same as the player being first.
    /// </summary>
    private int GetPlayerIndex(List<LeagueRoomEntryModel> entries)
    {
        var newPlayerIndex = 0;
        var clide = App.Instance.Profile.GetServerOrLocalClide();
        for (int i = 0; i < entries.Count; ++i)
        {
            var isNewPlayer = entries[i].Clide == clide;
            if (isNewPlayer)
            {
                newPlayerIndex = i;
            }
        }
        return newPlayerIndex;
    }
    private int GetPlayerIndex(List<LeaderboardElement> entries)
    {
        var newPlayerIndex = 0;
        var clide = App.Instance.Profile.GetServerOrLocalClide();
        for (int i = 0; i < entries.Count; ++i)
        {
            var isNewPlayer = entries[i].Clide == clide;
            if (isNewPlayer)
            {
                newPlayerIndex = i;
            }
        }
        return newPlayerIndex;
    }

    /// <summary>
    /// Produces fake earlier scores for testing: every entry starts at its current score, then four
    /// random picks get a lower score taken from an entry at or below them.
    /// </summary>
    private void MockPreviousSeenScores(List<LeagueRoomEntryModel> entries, Dictionary<string, long> previousSeenScores)
    {
        // prefill entries
        for (int i = 0; i < entries.Count; ++i)
        {
            var entry = entries[i];
            previousSeenScores[entry.Clide] = entry.Score;
        }

        // simulate score updates of some players
        var numSimulated = 4;
        for (int i = 0; i < numSimulated; ++i)
        {
            // Unity's integer Range excludes its upper bound, so the last entry is never the one
            // changed.
            var index = Random.Range(0, entries.Count - 1);
            var entry = entries[index];
            var valIndex = Random.Range(index, entries.Count);
            var val = entries[valIndex];
            // The factor 1 - r1*r2 lies between 0 and 1. For example, a score of 1000 with draws
            // of 0.5 and 0.4 gives 1000 * 0.8 = 800.
            var seenScore = (long) (val.Score * ( 1f - Random.Range(0f, 1f) * Random.Range(0f, 1f)));
            previousSeenScores[entry.Clide] = seenScore;
        }
    }

    /// <summary>
    /// Orders by the remembered score when one exists and by the current score otherwise, highest
    /// first, with no id tie-break.
    /// </summary>
    private void SortByPreviousOrCurrentScore(List<LeagueRoomEntryModel> entries, Dictionary<string, long> previousSeenScores)
    {
        entries.Sort((LeagueRoomEntryModel a, LeagueRoomEntryModel b) =>
        {
            long scoreA;
            if (previousSeenScores.TryGetValue(a.Clide, out scoreA) == false)
            {
                scoreA = a.Score;
            }
            long scoreB;
            if (previousSeenScores.TryGetValue(b.Clide, out scoreB) == false)
            {
                scoreB = b.Score;
            }
            return scoreB.CompareTo(scoreA);
        });
    }

    /// <summary>
    /// Maps a row index to a value from 1 at the top to 0 at the bottom, treating the first and
    /// last two rows as fixed ends. With 10 rows, index 5 gives 1 - 3/6 = 0.5; indices 0 to 2 give
    /// 1, and index 8 gives 0.
    /// </summary>
    private float GetNormalizedScrollPosition(int index)
    {
        var minIndex = 2;
        var maxIndex = activeEntries.Count - minIndex - minIndex;
        var normIndex = index - minIndex;
        return 1f - Mathf.Clamp01(normIndex / (float) maxIndex);
    }

    private void LayoutEntries()
    {
        // Rows stack downward from y 0 by their own heights, e.g. three 100-tall rows sit at 0,
        // -100 and -200. The content height becomes the total, here 300, so the scroll area fits
        // them.
        var yValue = 0f;
        for (var i = 0; i < this.activeEntries.Count; ++i)
        {
            var entry = this.activeEntries[i];
            var entryTransform = (RectTransform)entry.transform;
            entryTransform.SetParent(this.LeaderboardContent, false);
            entryTransform.anchoredPosition3D = new Vector3(0f, yValue, 0f);
            yValue -= entryTransform.sizeDelta.y;
        }
        this.LeaderboardContent.sizeDelta = new Vector2(this.LeaderboardContent.sizeDelta.x, -yValue);
    }

    /// <summary>
    /// Computes the same stacked targets as LayoutEntries but tweens each row there. It does not
    /// reparent the rows or resize the content.
    /// </summary>
    private void AnimateEntries(float duration)
    {
        var yValue = 0f;
        for (int i = 0; i < activeEntries.Count; ++i)
        {
            var entry = activeEntries[i];
            var entryTransform = (RectTransform) entry.transform;
            var outPosition = new Vector3(0f, yValue, 0f);
            StartTween(entryTransform, outPosition, duration);
            yValue -= entryTransform.sizeDelta.y;
        }
    }

    private void StartTween(RectTransform entryTransform, Vector3 endValue, float duration)
    {
        DOTween.To(
            () => entryTransform.anchoredPosition3D,
            (p) =>
            {
                // The position is only written, and the layout marked for rebuild, when the
                // tweened value actually differs.
                if (p != entryTransform.anchoredPosition3D)
                {
                    entryTransform.anchoredPosition3D = p;
                    LayoutRebuilder.MarkLayoutForRebuild(LeaderboardContent);
                }
            },
            endValue,
            duration
            ).SetEase(this.entryEasing);
    }

    protected void Update()
    {
        // The top copy shows when the player's row is above the top sticky, that is, scrolled off
        // the top. The bottom copy shows when the player has no row or the row is below the bottom
        // sticky.
        GameObjectUtils.SetActiveIfExists(this.TopSticky, showStickyPlayer && this.PlayerElement != null && this.PlayerElement.transform.position.y > this.TopSticky.transform.position.y);
        GameObjectUtils.SetActiveIfExists(this.BottomSticky, showStickyPlayer && (this.PlayerElement == null || this.PlayerElement.transform.position.y < this.BottomSticky.transform.position.y));
    }
}
