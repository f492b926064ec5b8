/*
 * Runs the continue prompt while the session is in the Continue state. OnActivated shows the
 * current continue cost, starts a countdown of kContinueCountdown seconds and fills either the
 * boss layout or the regular player and rival layout with the score gap. Update shows the whole
 * seconds left and moves the session to Finished once the timer ends. A continue click calls
 * ContinueRace directly when the cost is affordable. Otherwise it pauses the countdown while a
 * purchase prompt is open, continuing the race from one callback and resuming the timer from the
 * other.
 */
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class ContinueHUD : BaseHUD
{
    public const float kContinueCountdown = 5f;

    public LeaderboardPlayer Player;
    public LeaderboardPlayer Rival;
    public LeaderboardPlayer Boss;
    public ButtonSymbol ButtonSymbol;
    public ResourceSymbol ResourceSymbol;
    public Text Countdown;
    public Text TempterLabel;
    public Text BossTempterLabel;

    public GameObject RegularRoot;
    public GameObject BossRoot;

    private Timer Timer = new Timer();

    public override bool IsRequiredState(GameSessionModel.GameState state)
    {
        return state == GameSessionModel.GameState.Continue;
    }

    public override void OnActivated()
    {
        RivalTracker rivalTracker = GameSession.RivalTracking;

        ButtonSymbol.SetOnClick(OnContinueClicked);

        var cost = GameSession.GetCurrentContinueCost();
        ResourceSymbol.Set(cost.type, cost.amount);

        Timer.Start(kContinueCountdown);

        LeagueRoomEntryModel rival = rivalTracker.CurrentRival;
        // Picks one of three texts. If the player is their own rival and is behind, it uses the
        // personal best text. If the player is behind another entry, it names that rival in colour
        // and large size. If the player is level or ahead, it uses the extend-lead text. For
        // example, a player at 800 against another entry at 1000 gets the second text.
        string temptText = rivalTracker.PlayerLeagueEntry == rivalTracker.CurrentRival && rivalTracker.PlayerScore < rivalTracker.RivalScore
                ? Lang.Tran("continue-tempt-personalbest", "Rep needed to beat your personal best:")
                : rivalTracker.PlayerScore < rivalTracker.RivalScore
                 ? Lang.Tran("continue-tempt-rival2",
                   "NextPlayer", string.Format("<size=70><color=#fa9c00>{0}</color></size>", rivalTracker.CurrentRival.Name),
                   "Rep needed to defeat [NextPlayer]:")
                 : Lang.Tran("continue-tempt-extendlead", "Top score holder, extend your lead!");
        // The boss layout is used only when the rival's Clide equals "BOSS".
        if (rival.Clide == "BOSS")
        {
            // boss
            RegularRoot.gameObject.SetActive(false);
            BossRoot.gameObject.SetActive(true);
            Boss.Set(rivalTracker.CurrentRival, rivalTracker.RivalScore - rivalTracker.PlayerScore, force: true);
            BossTempterLabel.text = temptText;
        }
        else
        {
            // regular racer
            RegularRoot.gameObject.SetActive(true);
            BossRoot.gameObject.SetActive(false);
            Player.Popper.gameObject.SetActive(rivalTracker.PlayerLeagueEntry == rivalTracker.CurrentRival);
            // Shows the gap while the player is behind and the player's own score otherwise. With
            // the rival at 1000, a player at 800 gives 200 and a player at 1200 gives 1200.
            long playerValue = rivalTracker.RivalScore - rivalTracker.PlayerScore > 0 ? rivalTracker.RivalScore - rivalTracker.PlayerScore : rivalTracker.PlayerScore;
            Player.Set(rivalTracker.PlayerLeagueEntry, playerValue, force: true);
            Rival.Popper.gameObject.SetActive(rivalTracker.PlayerLeagueEntry != rivalTracker.CurrentRival);
            Rival.Set(rivalTracker.CurrentRival, rivalTracker.RivalScore - rivalTracker.PlayerScore, force: true);
            TempterLabel.text = temptText;
        }
        App.Instance.ResourcesView.SetActive(true);
    }

    protected override void Update()
    {
        base.Update();
        if (Timer.Finished)
        {
            GameSession.State = GameSessionModel.GameState.Finished;
        }
        else
        {
            // Counts down from 5 to 1. At 30% completion it shows ceil(0.7 × 5) = 4.
            Countdown.text = Mathf.CeilToInt((1f - Timer.GetCompletionPercentage()) * kContinueCountdown).ToString();
        }
    }

    public override void OnDeactivated()
    {
        base.OnDeactivated();
        App.Instance.ResourcesView.SetActive(false);
    }

    public void OnContinueClicked()
    {
        var cost = GameSession.GetCurrentContinueCost();
        if (!App.Instance.Profile.Resources.CanAfford(cost))
        {
            // When the cost can't be paid and no purchase can be prompted, the click does nothing
            // and the countdown keeps running.
            if (InsufficentFundsDialog.CanPromptPurchase(cost))
            {
                Timer.Pause();
                InsufficentFundsDialog.DoPromptPurchase(cost, () => {
                    GameSession.ContinueRace(OpTypes.Real);
                }, () =>{
                    Timer.Resume();
                });
            }
        }
        else
        {
            var result = GameSession.ContinueRace(OpTypes.Real);
        }
    }

    public void OnSkipContinueClicked()
    {
        // Skipping is ignored until more than a tenth of the countdown has elapsed.
        if (Timer.GetCompletionPercentage() > 0.1f)
        {
            GameSession.State = GameSessionModel.GameState.Finished;
        }
    }
}
