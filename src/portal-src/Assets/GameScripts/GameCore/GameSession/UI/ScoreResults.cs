/*
 * Counts the distance, damage, bonus and total score labels up in one DOTween sequence that calls
 * Complete when it finishes. It also shows either the high-score or the great-run banner, with
 * that banner's effect turned on after a short delay. A click while the sequence plays jumps it to
 * its end.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using com.torvinex.pangolin.config;
using UnityEngine.UI;
using com.torvinex.pangolin.util;

/// <summary>
/// Shows the calculated distance, damage, bonus and total score of the player during a chase.
/// Also shows the multiplier for the room the player chased in.
/// Sequences:
/// 1. Enters the results page, transitions.
/// </summary>
public class ScoreResults : BaseResults
{

    public Text DistanceLabel;

    public Text DamageLabel;

    public Text BonusLabel;

    public Text ScoreLabel;

    public Text MultiplierLabel;

    [SerializeField]
    private GameObject greatRunObj;
    [SerializeField]
    private GameObject greatRunVfx;
    [SerializeField]
    private GameObject highscoreObj;
    [SerializeField]
    private GameObject highscoreVfx;

    private Sequence GameResultsAnimationSequence;

    public override void Activate(bool playOut = true)
    {
        base.Activate(playOut);
        
        ScoreLabel.text = "0";

        DistanceLabel.text = "0";
        DamageLabel.text = "0";
        BonusLabel.text = "0";

        var leagueRoom = GameConfigHandler.Instance.GetLeagueRoomEntry(GameSession.Player);
        // The multiplier label is set only when a league room entry is found; otherwise it keeps
        // its previous text.
        if (leagueRoom != null)
        {
            MultiplierLabel.text = string.Format("{0:0.0}", leagueRoom.multiplier);
        }

        // The total label counts in three legs, each starting where the last one ended: to the
        // distance score, then to distance plus kills, then to TotalScore. The other labels join
        // those legs, and the last two legs wait 0.6 seconds before starting.
        GameResultsAnimationSequence = DOTween.Sequence()
            .Append(DistanceLabel.DoCountScoreExtra(0, GameSession.ScoreTracking.DistanceScore, 0.85f))
            .Join(ScoreLabel.DoCountScoreExtra(0, GameSession.ScoreTracking.DistanceScore, 0.85f))
            .Join(DamageLabel.DoCountScoreExtra(0, GameSession.ScoreTracking.KillScore, 0.85f))
                .Append(ScoreLabel.DoCountScoreExtra(GameSession.ScoreTracking.DistanceScore, GameSession.ScoreTracking.DistanceScore + GameSession.ScoreTracking.KillScore, 0.85f).SetDelay(0.6f))
            .Join(BonusLabel.DoCountScoreExtra(0, GameSession.ScoreTracking.BonusScore, 0.85f))
                .Append(ScoreLabel.DoCountScoreExtra(GameSession.ScoreTracking.DistanceScore + GameSession.ScoreTracking.KillScore, GameSession.ScoreTracking.TotalScore, 0.85f).SetDelay(0.6f))
                .OnComplete(Complete);


        // Greater-or-equal means a total equal to the stored global high score still shows the
        // high-score banner.
        var highscore = GameSession.ScoreTracking.TotalScore >= GameSession.Player.Stats.Get(com.torvinex.pangolin.config.StatType.HighScore, StatScopeType.Global);

        if (highscore)
        {
            GameObjectUtils.SetActiveIfExists(highscoreObj, true);
            GameObjectUtils.SetActiveIfExists(greatRunObj, false);
            this.StartProfiledCoroutine("ScoreResultsVfx", DoVfx(highscoreVfx));
        }
        else
        {
            GameObjectUtils.SetActiveIfExists(highscoreObj, false);
            GameObjectUtils.SetActiveIfExists(greatRunObj, true);
            this.StartProfiledCoroutine("ScoreResultsVfx", DoVfx(greatRunVfx));
        }


    }

    IEnumerator DoVfx(GameObject vfx)
    {
        // The effect turns on 0.65 seconds after activation, whichever banner was chosen.
        yield return new WaitForSeconds(0.65f);
        GameObjectUtils.SetActiveIfExists(vfx, true);
    }


    void Update()
    {
        if (Input.GetMouseButtonDown(0) && GameResultsAnimationSequence != null && GameResultsAnimationSequence.IsPlaying())
        {
           // Completing with callbacks fires OnComplete, so a click still calls Complete and ends
           // the results; the IsPlaying check keeps clicks after the end from doing this again.
           GameResultsAnimationSequence.Complete(true);
        }
    }
}
