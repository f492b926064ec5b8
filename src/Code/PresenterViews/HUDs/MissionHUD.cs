/*
 * Plays the mission results screen in the Missions state through one SequenceRunner queue.
 * OnActivated queues the start sequence, which resolves legacy and tutorial missions. Mission
 * resolved, rank and star events from the profile queue animation pieces onto the same runner. If
 * nothing resolved, the session goes straight to Finished. Otherwise, after a short wait, the
 * finish step is queued; it refreshes the display and sets Finished 2.5 seconds later. The mission
 * listeners added in Init are removed in OnDestroy, and the bus listener is registered with
 * gameObject.
 */
using com.torvinex.pangolin;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class MissionHUD : BaseHUD
{
    public MissionStarSymbol MissionStar;
    public MissionDisplaySymbol MissionDisplay;

    public readonly SequenceRunner Sequencer = new SequenceRunner();

    public MissionHUD()
    {
    }

    public PlayerProfile Profile { get; private set; }

    public override bool IsRequiredState(GameSessionModel.GameState state)
    {
        return state == GameSessionModel.GameState.Missions;
    }

    public override void Init(GameSessionModel gameSession)
    {
        base.Init(gameSession);

        // OnDestroy reads Profile to unregister, so Init has to run before the object is
        // destroyed.
        Profile = GameSession.Player;

        Profile.Missions.OnMissionResolved.AddListener(OnMissionResolved);
        Profile.Missions.OnMissionRankComplete.AddListener(OnMissionRankComplete);
        Profile.Missions.OnMissionRankStarted.AddListener(OnMissionRankStarted);
        Profile.EventBus.AddListener<ResourceAddedEvent>(OnResourceAdded, gameObject);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Profile.Missions.OnMissionResolved.RemoveListener(OnMissionResolved);
        Profile.Missions.OnMissionRankComplete.RemoveListener(OnMissionRankComplete);
        Profile.Missions.OnMissionRankStarted.RemoveListener(OnMissionRankStarted);
    }

    public override void OnActivated()
    {
        Sequencer.Activate(App.Instance.CoroutineRunner);
        Sequencer.QueueAppend(StartMissionHUDSequence);
    }

    private void OnMissionResolved(PlayerMissions.MissionEntry mission)
    {
        // A mission with no displayed element queues no animation.
        var element = MissionDisplay.MissionObject.GetElement(mission);
        if (element != null)
        {
            Sequencer.QueueAnimSequence(element.gameObject, "Complete", 0.15f, true);
        }
    }

    private void OnMissionRankComplete(MissionRankTemplate rank)
    {
        Sequencer.QueueAnimSequence(MissionStar.MissionObject.gameObject, "Complete", 1f, true);
    }

    private void OnMissionRankStarted(MissionRankTemplate rank)
    {
        var passedRank = rank;
        // The star count is read when the event fires and passed to StartRankSequence. That
        // sequence may run later, once the queue reaches it.
        var passedCount = Profile.Resources.Get(ResourceType.MissionStars);
        Sequencer.QueueAppend(StartRankSequence, passedRank, passedCount);
        Sequencer.QueueAnimSequence(MissionStar.MissionObject.gameObject, "Refresh", true);
    }

    private void OnResourceAdded(ResourceAddedEvent resourceAddedEvent)
    {
        if (resourceAddedEvent.type == ResourceType.MissionStars)
        {
            Sequencer.QueueAnimSequence(MissionStar.MissionObject.gameObject, "AddStar", 0.35f, true);
        }
    }

    private void Continue()
    {
        // Clearing the queue stops pending pieces from playing after the state has moved on.
        Sequencer.Clear();
        GameSession.State = GameSessionModel.GameState.Finished;
        gameObject.SetActive(false); // we should dissapear asap
    }

    IEnumerator StartMissionHUDSequence()
    {
        this.MissionStar.Init();
        this.MissionDisplay.Init();

        var resolvedMissions = new List<PlayerMissions.MissionEntry>();
        // Both calls add into the same list, so the count below covers legacy and tutorial
        // missions together.
        Profile.Missions.ResolveMissions(ref resolvedMissions, MissionCategoryType.Legacy, false);
        Profile.Missions.ResolveMissions(ref resolvedMissions, MissionCategoryType.Tutorial, true);
        if (resolvedMissions.Count > 0)
        {
            // Add in a timeout here in case the SequenceRunner never gets any set pieces because no actual missions are resolved.
            yield return new WaitForSeconds(1.2f);
            // Appended after the wait, so it runs behind whatever pieces were queued by then.
            Sequencer.QueueAppend(FinishMissionHUDSequence);
        }
        else
        {
            Continue();
        }
    }

    IEnumerator StartRankSequence(MissionRankTemplate rank, int count)
    {
        MissionStar.MissionObject.Refresh(rank, count);
        yield return null;
    }

    IEnumerator FinishMissionHUDSequence()
    {
        MissionDisplay.MissionObject.Refresh();
        yield return new WaitForSeconds(2.5f);
        GameSession.State = GameSessionModel.GameState.Finished;
    }
}
