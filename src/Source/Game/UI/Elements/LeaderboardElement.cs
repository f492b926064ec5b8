/*
 * Drives one leaderboard row that can be pooled and reused. It fills the row as a top player, as a
 * boss or as a regular entry, shading the local player's row differently. It stores the current
 * rank and the previous rank, so the widget can fill the row first and later call
 * ActivateRankChange to reveal the up or down arrow and the final rank. The move-in and move-out
 * sequences, and the score tween, let the widget animate rows while it shuffles them.
 */
using System.Collections;
using com.torvinex.pangolin.model;
using com.torvinex.pangolin.util;
using com.torvinex.utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardElement : MonoBehaviour, IPoolableGameObject
{
    /// <summary>
    /// The entry's id. The widget uses it to break ties when sorting and to find the local player's
    /// row.
    /// </summary>
    public string Clide;

    [SerializeField] private Text Name;
    [SerializeField] private Text Rank;
    [SerializeField] private Text Level;

    [SerializeField] private Text Score;
    [SerializeField] private Text Taunt;
    [SerializeField] private Image ProfileImage;
    [SerializeField] private Image PlayerBG;

    [SerializeField] private GameObject ActiveStateGO;
    [SerializeField] private GameObject DefeatedStateGO;

    [SerializeField] private Image RankChangeArrow;
    [SerializeField] private Text RankChangeLabel;

    [SerializeField] private Image GangSignIcon;
    
    [SerializeField] private UIAnimSequence startMoving;
    [SerializeField] private UIAnimSequence endMoving;
    [SerializeField] private UIAnimSequence showRank;

    private bool isPlayer;

    /// <summary>
    /// -1 means no rank has been set yet; ShouldShowRankChange ignores any previous rank that is
    /// not above zero.
    /// </summary>
    public int RankNumber = -1;
    public int PrevRankNumber = -1;

    public bool IsPlayer()
    {
        return isPlayer;
    }

    public void OnPoolAwake() { }
    public void OnPoolSleep() { }
    GameObject IPoolableGameObject.gameObject => gameObject;
    public PooledGameObject PooledObject { get; private set; }

    private void Awake()
    {
        // Adds the pool component only if the prefab lacks one, so reused instances do not get a
        // second copy.
        PooledObject = gameObject.AddMissingComponent<PooledGameObject>();
    }

    public void SetForTopPlayer(long score, string name, string portrait)
    {
        Lang.SetTran(Name, "leaderboard-topplayer", "name", name);
        gameObject.name = "LeaderboardElement Top Player " + Name.text;
        Score.text = ScoreTracker.GetCommaShortenedScore(score);
        ResourceCache.LoadSpriteIntoImage(portrait, ProfileImage);
    }


    public void SetForBoss(long score, string name, string portrait, string taunt, string gangSign, bool defeated)
    {
        Name.text = name;
        gameObject.name = "LeaderboardElement Boss " + Name.text;
        Score.text = ScoreTracker.GetCommaShortenedScore(score);
        Taunt.text = taunt;
        ResourceCache.LoadSpriteIntoImage(portrait, ProfileImage);
        this.PlayerBG.enabled = true;
        this.ActiveStateGO.SetActive(!defeated);
        this.DefeatedStateGO.SetActive(defeated);

        ResourceCache.LoadSpriteIntoImage(gangSign, GangSignIcon);
    }

    public void Set(int rank, LeagueRoomEntryTO newEntry)
    {
        this.Clide = newEntry.Clide;
        // The rank is passed as both rank and previous rank, with no animation, so a row filled
        // this way never shows a rank change. The row is treated as the player's when its id
        // equals the profile's id.
        Set(rank, newEntry.Score, LeaderboardUtil.GetName(newEntry), newEntry.PlayerInfo.ProfileImage, newEntry.PlayerInfo.Level, newEntry.Clide == App.Instance.Profile.GetServerOrLocalClide(), rank, false);
    }

    public void Set(int rank, long score, string name, string portrait, int level, bool isPlayer, int prevRank, bool animatingRank)
    {
        this.isPlayer = isPlayer;
        // When animating with a known previous rank, the old rank is shown first;
        // ActivateRankChange later replaces it with RankNumber.
        SetRank(animatingRank && prevRank > 0 ? prevRank : rank);
        Name.text = name;
        Name.color = isPlayer ? Color.black : Color.white;
        gameObject.name = "LeaderboardElement " + rank + (isPlayer ? " Player " : " ") + Name.text;
        Lang.SetTran(this.Level, "level-number", "Level", StringUtils.AddCommasToInt(level), "Level [Level]");
        this.Level.color = isPlayer ? Color.black : Color.gray;
        SetScore(score);
        Score.color = isPlayer ? Color.black : Color.white;
        ResourceCache.LoadSpriteIntoImage(portrait, ProfileImage);
        PlayerBG.enabled = isPlayer;

        // The arrow and label are always hidden here; the branch below only prepares their look,
        // and ActivateRankChange decides whether they appear.
        this.RankChangeArrow.gameObject.SetActive(false);
        this.RankChangeLabel.gameObject.SetActive(false);

        RankNumber = rank;
        PrevRankNumber = prevRank;

        if (ShouldShowRankChange() && this.RankChangeArrow != null && this.RankChangeLabel != null)
        {
            // Lower rank numbers are better, so a move from 7 to 3 counts as positive and shows an
            // upward green arrow. The label shows the previous rank, not the difference.
            var isPositive = (prevRank > rank);
            RankChangeArrow.transform.localRotation = isPositive ? Quaternion.Euler(0f, 0f, 0f) : Quaternion.Euler(0f, 0f, 180f);
            RankChangeArrow.color = isPositive ? new Color32(0, 255, 86, 255) : new Color32(255, 84, 64, 255);
            this.RankChangeLabel.text = prevRank.ToString();
        }
    }

    public void SetRank(int setRank)
    {
        Rank.text = StringUtils.AddCommasToNumber(setRank);
    }

    public void SetNameAndProfileImage(string name, string profileImage)
    {
        Name.text = name;
        this.gameObject.name = "LeaderboardElement " + Name.text;
        ResourceCache.LoadSpriteIntoImage(profileImage, ProfileImage);
    }

    /// <summary>
    /// Call after Set. It reveals the arrow and label when a change qualifies, writes the final
    /// rank text, plays showRank if one is assigned, and returns whether a change was shown.
    /// </summary>
    public bool ActivateRankChange()
    {
        var shouldShow = ShouldShowRankChange();
        this.RankChangeArrow.gameObject.SetActive(shouldShow);
        this.RankChangeLabel.gameObject.SetActive(shouldShow);
        this.Rank.text = StringUtils.AddCommasToNumber(RankNumber);
        
        if (showRank && shouldShow)
        {
            this.showRank.OnTriggerSequence();
        }
        return shouldShow;
    }

    private bool ShouldShowRankChange()
    {
        // The player's row shows any change, while other rows show only improvements. For example,
        // another entry going from 5 to 8 shows nothing.
        return this.PrevRankNumber > 0  && (isPlayer ? RankNumber != PrevRankNumber : RankNumber < PrevRankNumber);
    }
            

    public Coroutine StartMoving()
    {
        return StartCoroutine(StartMovingTask());
    }

    private IEnumerator StartMovingTask()
    {
        if (startMoving)
        {
            var seq = startMoving.OnTriggerSequence();
            // The coroutine, and so the Coroutine handed back by StartMoving, finishes only when
            // the sequence stops playing, which lets callers yield on it.
            while (startMoving.IsPlaying())
            {
                yield return null;
            }
        }
    }

    public void SetScore(long score)
    {
        Score.text = ScoreTracker.GetCommaShortenedScore(score);
    }

    public void TweenScore(long prevScore, long newScore, float duration)
    {
        // The setter rewrites the text only when the tweened value changes, and it tracks the last
        // value in the captured prevScore.
        DOTween.To(() => prevScore, s =>
        {
            if (s != prevScore)
            {
                Score.text = ScoreTracker.GetCommaShortenedScore(s);
                prevScore = s;
            }
        }, newScore, duration).SetEase(Ease.InOutQuad);
    }

    public Coroutine StopMoving()
    {
        return StartCoroutine(StopMovingTask());
    }

    private IEnumerator StopMovingTask()
    {
        if (endMoving)
        {
            var seq = endMoving.OnTriggerSequence();
            while (endMoving.IsPlaying())
            {
                yield return null;
            }
        }
    }
}
