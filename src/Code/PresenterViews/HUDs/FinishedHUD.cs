/*
 * Runs the post-race results chain in the Finished state. The order is event results (only when a
 * mission event is active), then experience results, then score results without outro. Each panel
 * starts the next through its OnResultsComplete. After the score results it raises the blocker and
 * requests a race-results video, falling back to an interstitial when that does not succeed. Ad
 * events from the profile bus lower the blocker and run a follow-up coroutine. Interstitials
 * switch the state to Intersitial and end in Invalid, while other videos open a prompt dialog and
 * raise the blocker again when it closes. Chest award events open a reward dialog.
 */
using com.torvinex.pangolin;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FinishedHUD : BaseHUD
{
    public ScoreResults ScoreResults;
    public ExperienceResults ExperienceResults;
    public EventResults EventResults;
    public GameObject Blocker;

    private PlayerAds.TriggerVideoEventResult VideoResult;
    private PlayerAds.TriggerVideoEventResult InterstitialResult;

    public override bool IsRequiredState(GameSessionModel.GameState state)
    {
        return state == GameSessionModel.GameState.Finished;
    }

    public override void Init(GameSessionModel gameSession)
    {
        // Each panel's completion starts the next, so these listeners fix the order: event,
        // experience, then score. The bus listeners are registered with gameObject.
        base.Init(gameSession);

        ScoreResults.Init(gameSession);
        ScoreResults.OnResultsComplete.AddListener(ScoreResultsComplete);
        ScoreResults.gameObject.SetActive(false);

        ExperienceResults.Init(gameSession);
        ExperienceResults.OnResultsComplete.AddListener(ExperienceResultsComplete);
        ExperienceResults.gameObject.SetActive(false);

        EventResults.Init(gameSession);
        EventResults.OnResultsComplete.AddListener(EventResultsComplete);
        EventResults.gameObject.SetActive(false);

        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<AdEventEvent>(OnVideoEvent, gameObject);
        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<ChestAwardingEvent>(OnChestAwarding, gameObject);
        Blocker.SetActive(false);
    }

    public override void OnActivated()
    {
        // The event panel comes first only when a mission event is active; otherwise the chain
        // starts at experience.
        if(GameSession.Player.Events.ActiveMission != null)
        {
            EventResults.Activate();
        }
        else
        {
            ExperienceResults.Activate();
        }
    }

    private void EventResultsComplete()
    {
        ExperienceResults.Activate();
    }

    private void ExperienceResultsComplete()
    {
        // Passing false makes the score panel skip its wait and stay on screen after it completes.
        ScoreResults.Activate(false);
    }

    private void ScoreResultsComplete()
    {
        // The blocker stays up until an ad event reaches OnVideoEvent.
        Blocker.SetActive(true);
        VideoResult = GameSession.Player.Videos.TriggerVideoEvent(VideoEventType.OnRaceResults);
        if (VideoResult != PlayerAds.TriggerVideoEventResult.Success)
        {
            InterstitialResult = GameSession.Player.Videos.TriggerVideoEvent(VideoEventType.Interstitial);
        }
    }

    public void Finished()
    {
        // While the interstitial flow owns the state, this leaves it alone; that flow sets Invalid
        // itself when it is done.
        if(GameSession.State != GameSessionModel.GameState.Intersitial)
        {
            GameSession.State = GameSessionModel.GameState.Invalid;
        }
    }

    void OnChestAwarding(ChestAwardingEvent e)
    {
        var rewards = e.Rewards;
        if (rewards != null && rewards.Any())
        {
            // The rewards are expanded before the dialog opens. The last argument is true when the
            // player did not initiate the award.
            rewards = GameSession.EnumerateAndExpandRewards(rewards).ToArray();
            App.Instance.StartCoroutine(RewardHandler.OpenChestRewardDialog_Sequence(e.ChestTemplate, rewards, GameSession.Player.Resources.Level, !e.UserInitiated));
        }
    }

    private void OnVideoEvent(AdEventEvent e)
    {
        Blocker.SetActive(false);
        var eventTemplate = e.VideoEvent;
        var videoEvent = e.VideoEntry;
        if (eventTemplate.IsInterstitial)
        {
            GameSession.State = GameSessionModel.GameState.Intersitial;
            // The coroutines run on App.Instance, so they keep going even if this HUD's object is
            // deactivated.
            App.Instance.StartCoroutine(OnInterstitialEventSequence(videoEvent, eventTemplate));
        }
        else
        {
            App.Instance.StartCoroutine(OnVideoEventSequence(videoEvent, eventTemplate));
        }
    }

    private IEnumerator OnInterstitialEventSequence(VideoEntryTO videoEvent, VideoEventTemplate eventTemplate)
    {
        UIAnimSequence sponsorAnim;
        var playing = App.Instance.Profile.Videos.WatchInterstitial(out sponsorAnim);

        // Non-positive durations are reported as 0, and a missing reward is reported as a null id.
        PangolinAnalytics.TrackAdStart(AdsType.Interstitial,
                eventTemplate.EventDuration > 0 ? eventTemplate.EventDuration : 0,
                eventTemplate.Reward != null ? eventTemplate.Reward.id : null);

        if (playing && sponsorAnim != null)
        {
            // Waits until both the sponsor animation and the interstitial ad have stopped. If
            // nothing started playing, it moves on at once.
            while (sponsorAnim.IsPlaying()  || App.Instance.Ads.IsPlayingAd(AdsType.Interstitial))
            {
                yield return null;
            }
        }

        Blocker.SetActive(true);
        GameSession.State = GameSessionModel.GameState.Invalid;
    }

    private IEnumerator OnVideoEventSequence(VideoEntryTO videoEvent, VideoEventTemplate eventTemplate)
    {
        var videoAdDialog = App.Instance.RootUI.AddPrefabToLayer(Resources.Load<VideoPromptDialog>("UIPrefabs/VideoAdPrompt"),
                                                     App.Instance.RootUI.TransitionLayer);
        videoAdDialog.Show(videoEvent, eventTemplate, GameSession);

        while (!videoAdDialog.IsClosed)
        {
            yield return null;
        }

        Blocker.SetActive(true);
    }

    public override void Close()
    {
        base.Close();
    }
}
