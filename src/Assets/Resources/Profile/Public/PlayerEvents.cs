/*
 * Tracks the player's live events by keeping a log of per-event entries, copying it to and from
 * the saved profile, and checking the configured event database against server time. CheckEvents
 * runs the coroutine StartCheckEvents, which compares the current time with each enabled
 * template's show, start, end and hide dates. It adds, starts, finishes or removes log entries and
 * calls TryStartEvent, which either starts an event at once or first asks the network service for
 * permission. Starting an event assigns its first uncompleted mission, sets the pickup sprites and
 * runs intro flows. When an event mission is resolved, it is recorded as done and CheckEvents runs
 * again to assign the next one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using pangolin;
using pangolin.Utility;
using com.torvinex.logger;
using com.torvinex.pangolin;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using com.torvinex.pangolin.commands;
using com.torvinex.pangolin.util;

/// <summary>
/// Subscribes to mission events in the constructor and to network state in CheckEvents; Dispose
/// removes both subscriptions.
/// </summary>
public class PlayerEvents : IDisposable, IProfileComponent
{
  public const string LogCH = "Events";

  /// <summary>
  /// Backing field, written only through the CurrentActivationStatus setter so that every real
  /// change is logged and reported.
  /// </summary>
  private ActivationStatus activationStatus;
  /// <summary>
  /// Cached wrapper for the active event mission, rebuilt by ActiveMission only when the mission id
  /// changes.
  /// </summary>
  private PlayerMissions.MissionEntry _ActiveMission;

  /// <summary>
  /// CheckEvents adds an entry for a template id only when none exists yet. ShowingEvent and
  /// ActiveEvent return the first match, so order matters.
  /// </summary>
  public readonly List<EventEntryTO> EventLog = new List<EventEntryTO>();
  /// <summary>
  /// Starts as an empty delegate so the setter can invoke it without checking for null.
  /// </summary>
  public Action<ActivationStatus> OnActivationStatusChanged = (a) => { };
  public readonly PlayerProfile Profile;

  public PlayerEvents(PlayerProfile profile)
  {
    // The field already holds NotTrying, the enum's first member, so this assignment neither logs
    // nor fires the callback.
    this.CurrentActivationStatus = ActivationStatus.NotTrying;

    this.Profile = profile;
    this.Profile.Missions.OnMissionComplete.AddListener(this.HandleMissionComplete);
    this.Profile.Missions.OnMissionResolved.AddListener(this.HandleMissionResolved);
  }

  public ActivationStatus CurrentActivationStatus
  {
    get
    {
      return this.activationStatus;
    }

    private set
    {
      if (this.activationStatus != value)
      {
        this.activationStatus = value;
        Logger.InfoCh(LogCH, "Activation status changed to: " + this.activationStatus);
        this.OnActivationStatusChanged(this.activationStatus);
      }
    }
  }

  /// <summary>
  /// Returns the first entry whose template exists, is enabled and is not Inactive. This includes
  /// Starting and Finished entries and has no level check, unlike ActiveEvent.
  /// </summary>
  public EventEntryTO ShowingEvent
  {
    get
    {
      if (!FeatureFlags.LiveEvents)
      {
        return null;
      }
      foreach (var s in this.EventLog)
      {
        var eventTemplate = GameConfigHandler.Instance.Data.GetEventDatabaseById(s.ActiveEvent);
        if (eventTemplate != null && eventTemplate.Enabled && s.EventState != EventStateType.Inactive)
        {
          return s;
        }
      }
      return null;
    }
  }

  /// <summary>
  /// Requires the Active state and the player's level to reach the template's MinPlayerLevel. A
  /// Starting event that is still waiting on level is therefore showing but not active.
  /// </summary>
  public EventEntryTO ActiveEvent
  {
    get
    {
      if (!FeatureFlags.LiveEvents)
      {
        return null;
      }
      foreach (var s in this.EventLog)
      {
        var eventTemplate = GameConfigHandler.Instance.Data.GetEventDatabaseById(s.ActiveEvent);
        if (s.EventState == EventStateType.Active && eventTemplate != null && eventTemplate.Enabled && this.Profile.Resources.Level >= eventTemplate.MinPlayerLevel)
        {
          return s;
        }
      }
      return null;
    }
  }

  /// <summary>
  /// The getter updates the cache as a side effect. While the mission id stays the same, the same
  /// MissionEntry instance is returned. When the id changes, for example from A to B, a new entry
  /// is built. When there is no active event or mission, the cache is cleared.
  /// </summary>
  public PlayerMissions.MissionEntry ActiveMission
  {
    get
    {
      if (!FeatureFlags.LiveEvents)
      {
        return null;
      }
      var activeE = this.ActiveEvent;
      if (activeE != null && activeE.ActiveMission != null)
      {
        if (this._ActiveMission == null || this._ActiveMission.Template.id != activeE.ActiveMission.Mission)
        {
          this._ActiveMission = new PlayerMissions.MissionEntry(activeE.ActiveMission);
        }
      }
      else if (activeE == null || activeE.ActiveMission == null)
      {
        this._ActiveMission = null;
      }

      return this._ActiveMission;
    }
  }

  /// <summary>
  /// Measured from the showing event, so a countdown exists while the entry is still Starting. Once
  /// the start time has passed it returns zero rather than null.
  /// </summary>
  public TimeSpan? GetTimeUntilEventStarts()
  {
    var se = this.ShowingEvent;
    if (se == null)
    {
      return null;
    }

    var template = GameConfigHandler.Instance.Data.GetEventDatabaseById(se.ActiveEvent);
    if (template == null || template.Enabled == false)
    {
      return null;
    }

    // Unix milliseconds are converted to UTC before comparison with server time.
    DateTime start = DateUtils.UnixMsToDateTime(template.GetStartDate()).ToUniversalTime();
    DateTime current = ServerTime.Instance.GetCurrentTime();
    if (current >= start)
    {
      return TimeSpan.Zero;
    }

    return start - current;
  }

  /// <summary>
  /// Unlike the start countdown, this returns null once the end time is reached.
  /// </summary>
  public TimeSpan? GetTimeUntilEventEnds()
  {
    var ae = this.ActiveEvent;
    if (ae == null)
    {
      return null;
    }

    var template = GameConfigHandler.Instance.Data.GetEventDatabaseById(ae.ActiveEvent);
    if (template == null || template.Enabled == false)
    {
      return null;
    }

    DateTime end = DateUtils.UnixMsToDateTime(template.EndDateMsecs).ToUniversalTime();
    DateTime current = ServerTime.Instance.GetCurrentTime();
    if (current >= end)
    {
      return null;
    }

    return end - current;
  }

  public void Dispose()
  {
    this.Profile.Missions.OnMissionComplete.RemoveListener(this.HandleMissionComplete);
    this.Profile.Missions.OnMissionResolved.RemoveListener(this.HandleMissionResolved);
    if (App.Instance.Network != null)
    {
      App.Instance.Network.OnNetworkStateChanged -= this.HandleNetworkStateChanged;
    }
  }

  /// <summary>
  /// On reconnect the check runs again, so an event left Offline by TryStartEvent gets another
  /// start attempt.
  /// </summary>
  private void HandleNetworkStateChanged(NetworkManager.NetworkState newState)
  {
    if (newState == NetworkManager.NetworkState.Connected)
    {
      this.CheckEvents();
    }
  }

  private void HandleMissionComplete(PlayerMissions.MissionEntry entry)
  {
    if (!FeatureFlags.LiveEvents)
    {
      return;
    }

    if (entry != null && entry.Template != null && entry.Template.MissionCategory == MissionCategoryType.Event)
    {
    }
  }

  /// <summary>
  /// Acts only on Event-category missions. Completion is recorded only when the mission is the
  /// active event's current mission, but CheckEvents runs for any event mission.
  /// </summary>
  private void HandleMissionResolved(PlayerMissions.MissionEntry entry)
  {
    if (!FeatureFlags.LiveEvents)
    {
      return;
    }

    if (entry != null && entry.Template != null && entry.Template.MissionCategory == MissionCategoryType.Event)
    {
      var activeE = this.ActiveEvent;
      if (activeE != null && activeE.ActiveMission != null && activeE.ActiveMission.Mission == entry.Template.id)
      {
        //mission event finished
        App.Instance.Network.NotifyEventMissionCompleted(activeE.ActiveEvent, entry.Template.id);
        ArrayUtils.AddToArray(ref activeE.CompletedMissions, entry.Template.id);
        this.ShowMissionOutro(entry.Template);
        // ActiveMission must be cleared before CheckEvents, because TryStartEventMission only
        // assigns a mission when none is set. For missions [A,B], resolving A leads on to B.
        activeE.ActiveMission = null;
      }
      //force find+start next mission - in case the active event is wrong
      this.CheckEvents();
    }
  }

  /// <summary>
  /// Replaces the whole log with the saved entries. A null Events array makes AddRange throw.
  /// </summary>
  public void PopulateFromTO(UserProfileTO userProfile)
  {
    this.EventLog.Clear();
    this.EventLog.AddRange(userProfile.Events);
  }

  public void PopulateToTO(UserProfileTO userProfile)
  {
    // ToArray makes a new array, but the entries are the same objects the log holds.
    userProfile.Events = this.EventLog.ToArray();
  }

  public void CheckEvents()
  {
    if (App.Instance.Network != null)
    {
      // Removing before adding keeps exactly one subscription, however often CheckEvents is
      // called.
      App.Instance.Network.OnNetworkStateChanged -= this.HandleNetworkStateChanged;
      App.Instance.Network.OnNetworkStateChanged += this.HandleNetworkStateChanged;
    }
    App.Instance.StartProfiledCoroutine("StartCheckEvents", this.StartCheckEvents());
  }

  /// <summary>
  /// Each enabled template moves through a time-based lifecycle. Between show and hide, a new entry
  /// is created as Starting. Between start and end, at the required level, it is started. At end, a
  /// started entry becomes Finished. At hide, the entry becomes Inactive and is removed from the
  /// log.
  /// </summary>
  IEnumerator StartCheckEvents()
  {
    if (!FeatureFlags.LiveEvents)
    {
      yield break;
    }

    // Read once, so every template in this pass is judged against the same instant, even after
    // yields for network starts.
    var currentTime = ServerTime.Instance.GetCurrentTime();

    var events = GameConfigHandler.Instance.Data.EventDatabase;
    foreach (var e in events)
    {
      var eventTemplate = e;
      if (!eventTemplate.Enabled)
      {
        continue;
      }

      var existingEventTO = this.EventLog.Find(s => s.ActiveEvent == eventTemplate.id);
      var startDate = DateUtils.UnixMsToDateTime(eventTemplate.ShowDateMsecs).ToUniversalTime();
      var readyDate = DateUtils.UnixMsToDateTime(eventTemplate.GetStartDate()).ToUniversalTime();
      var endDate = DateUtils.UnixMsToDateTime(eventTemplate.EndDateMsecs).ToUniversalTime();
      var hideDate = DateUtils.UnixMsToDateTime(eventTemplate.HideDateMsecs).ToUniversalTime();

      // Seeing an event for the first time also resets PickupCurrency1 to zero, so event currency
      // starts fresh.
      if ((currentTime >= startDate && currentTime < hideDate) && existingEventTO == null)
      {
        //first time seeing this event, add it as pending since the start date has passed

        existingEventTO = new EventEntryTO
        {
          ActiveEvent = eventTemplate.id,
          ActiveMission = null,
          CompletedMissions = new string[0],
          EventState = EventStateType.Starting
        };
        this.EventLog.Add(existingEventTO);
        this.Profile.Resources.Set(ResourceType.PickupCurrency1, 0);
        this.Profile.EventBus.Fire(new EventShownEvent { entry = existingEventTO });
        this.Profile.MarkDirty();
      }

      // The yield waits for TryStartEvent, including any network round trip, before the next
      // template is processed.
      if ((currentTime >= readyDate && currentTime < endDate) && existingEventTO != null && existingEventTO.EventState != EventStateType.Active && Profile.Resources.Level >= eventTemplate.MinPlayerLevel)
      {
        //Start the event once we're in the time frame of it and we're at the required level
        yield return App.Instance.StartCoroutine(this.TryStartEvent(existingEventTO));
      }

      // Lets the outro play only on the pass that makes the Finished transition, not on later
      // checks.
      bool eventJustFinished = false;

      // Starting entries are excluded, so an event that never started, for example because the
      // player's level was too low, is never reported finished.
      if (currentTime >= endDate && existingEventTO != null && existingEventTO.EventState != EventStateType.Finished && existingEventTO.EventState != EventStateType.Starting)
      {
        existingEventTO.EventState = EventStateType.Finished;
        eventJustFinished = true;
        this.Profile.EventBus.Fire(new EventFinishedEvent { entry = existingEventTO });
        this.Profile.MarkDirty();
      }

      // If the end and hide times have both passed in one check, the entry is first marked
      // Finished and then Inactive. Because the state is no longer Finished, the outro below does
      // not play.
      if (currentTime >= hideDate && existingEventTO != null)
      {
        existingEventTO.EventState = EventStateType.Inactive;
        this.Profile.EventBus.Fire(new EventHiddenEvent { entry = existingEventTO });
        this.EventLog.Remove(existingEventTO);
        this.Profile.MarkDirty();
      }

      // The local reference survives removal from the log. For an Inactive entry,
      // TryStartEventMission and SetPickupSprite both do nothing.
      if (existingEventTO != null)
      {
        //if the event just finished, check to trigger an outro
        if (existingEventTO.EventState == EventStateType.Finished && eventJustFinished)
        {
          this.ShowOutroFlow(existingEventTO.ActiveEvent);
        }
        this.TryStartEventMission(existingEventTO);
        this.SetPickupSprite(eventTemplate, existingEventTO);
      }
    }
  }

  /// <summary>
  /// Uses the event template's sprites, replaced one by one by the active mission's overrides.
  /// Starting and Inactive entries leave the sprites unchanged.
  /// </summary>
  private void SetPickupSprite(EventTemplate eventTemplate, EventEntryTO existingEventTo)
  {
    if (existingEventTo == null || (existingEventTo.EventState == EventStateType.Inactive || existingEventTo.EventState == EventStateType.Starting))
    {
      return;
    }

    if (eventTemplate != null)
    {
      //default pickups
      Sprite generalPickup = this.TryGetSprite(eventTemplate.PickupCurrency_General);
      Sprite pickup1 = this.TryGetSprite(eventTemplate.PickupCurrency1);
      Sprite pickup2 = this.TryGetSprite(eventTemplate.PickupCurrency2);
      Sprite pickup3 = this.TryGetSprite(eventTemplate.PickupCurrency3);

      var activeMission = existingEventTo.ActiveMission;
      if (activeMission != null && !string.IsNullOrEmpty(activeMission.Mission))
      {
        var template = GameConfigHandler.Instance.Data.GetMissionDatabaseById(activeMission.Mission);
        if (template != null && template.EventOverrides != null)
        {
          // The null-coalescing operator keeps the event default whenever an override gives no
          // sprite.
          generalPickup = this.TryGetSprite(template.EventOverrides.PickupCurrency_General) ?? generalPickup;
          pickup1 = this.TryGetSprite(template.EventOverrides.PickupCurrency1) ?? pickup1;
          pickup2 = this.TryGetSprite(template.EventOverrides.PickupCurrency2) ?? pickup2;
          pickup3 = this.TryGetSprite(template.EventOverrides.PickupCurrency3) ?? pickup3;
        }
      }
      SetPickupSprites(generalPickup, pickup1, pickup2, pickup3);
    }
  }

  /// <summary>
  /// Returns null for a null or empty path without calling the resource cache.
  /// </summary>
  private Sprite TryGetSprite(string path)
  {
    if (string.IsNullOrEmpty(path))
    {
      return null;
    }
    return ResourceCache.Load<Sprite>(path);
  }

  /// <summary>
  /// Only non-null sprites are written, so a missing one keeps whatever sprite was set before. The
  /// general pickup is set as the resource sprite for PickupCurrency1.
  /// </summary>
  private void SetPickupSprites(Sprite generalPickup, Sprite pickup1, Sprite pickup2, Sprite pickup3)
  {
    if (generalPickup != null)
    {
      GameConfigHandler.Instance.SetResourceSprite(ResourceType.PickupCurrency1, generalPickup);
    }
    if (pickup1 != null)
    {
      GameConfigHandler.Instance.SetEventSprite(GameConfigHandler.EventSprite.PickupCurrency1, pickup1);
    }
    if (pickup2 != null)
    {
      GameConfigHandler.Instance.SetEventSprite(GameConfigHandler.EventSprite.PickupCurrency2, pickup2);
    }
    if (pickup3 != null)
    {
      GameConfigHandler.Instance.SetEventSprite(GameConfigHandler.EventSprite.PickupCurrency3, pickup3);
    }
  }

  /// <summary>
  /// Templates that do not need to go online start at once. A null template falls through to the
  /// network path. When offline, the status becomes Offline and the entry stays Starting until a
  /// later check.
  /// </summary>
  private IEnumerator TryStartEvent(EventEntryTO existingEventTO)
  {
    var template = GameConfigHandler.Instance.Data.GetEventDatabaseById(existingEventTO.ActiveEvent);

    if (template != null && template.MustGoOnlineToStart == false)
    {
      this.StartEvent(existingEventTO);
      yield break;
    }
    if (App.Instance.Network == null || App.Instance.Network.State != NetworkManager.NetworkState.Connected)
    {
      this.CurrentActivationStatus = ActivationStatus.Offline;
      yield break;
    }
    //ask the game service to start this event, and store its result for next time
    Logger.InfoCh(LogCH, "TryStartEvent - asking game service for permission to start event: ", existingEventTO.ActiveEvent);
    this.CurrentActivationStatus = ActivationStatus.InProgress;
    // Waits for the request coroutine. The callback either starts the event, which resets the
    // status to NotTrying, or sets Failed.
    yield return App.Instance.StartCoroutine(App.Instance.Network.RequestEventStart(existingEventTO.ActiveEvent, (StartEventResp response) =>
      {
        if (response != null && response.result == StartEventResult.Ok)
        {
          //store result and continue with initialisation
          Logger.InfoCh(LogCH, "TryStartEvent success - game service gave permission to start event: ", existingEventTO.ActiveEvent);
          this.StartEvent(existingEventTO);
        }
        else
        {
          this.CurrentActivationStatus = ActivationStatus.Failed;
          var result = response != null ? response.result.ToString() : "null";
          Logger.ErrorCh(LogCH, "TryStartEvent failed for event: " + existingEventTO.ActiveEvent + " game service response: " + result);
        }
      }));
    // Covers a request that finishes without the callback changing the status, so it does not stay
    // InProgress.
    if (this.CurrentActivationStatus == ActivationStatus.InProgress)
    {
      this.CurrentActivationStatus = ActivationStatus.NotTrying;
    }
  }

  public enum ActivationStatus
  {
    NotTrying,
    InProgress,
    Offline,
    Failed
  }

  private void StartEvent(EventEntryTO existingEventTO)
  {
    // Set first because TryStartEventMission and SetPickupSprite both do nothing unless the entry
    // is Active.
    existingEventTO.EventState = EventStateType.Active;

    this.TryStartEventMission(existingEventTO);
    EventTemplate template = GameConfigHandler.Instance.Data.GetEventDatabaseById(existingEventTO.ActiveEvent);
    this.SetPickupSprite(template, existingEventTO);
    this.Profile.EventBus.Fire(new EventStartedEvent { entry = existingEventTO });
    this.Profile.MarkDirty();
    this.CurrentActivationStatus = ActivationStatus.NotTrying;

    // The intro flow runs after the mission is assigned, so any mission intro from
    // TryStartEventMission is started before the event intro.
    this.ShowIntroFlow(existingEventTO.ActiveEvent);
  }

  private void ShowMissionIntro(MissionTemplate missionTemplate)
  {
    if (missionTemplate != null && missionTemplate.EventOverrides != null && missionTemplate.EventOverrides.IntroFlow != null)
    {
      this.TryStartFlow(missionTemplate.EventOverrides.IntroFlow);
    }
  }

  private void ShowMissionOutro(MissionTemplate missionTemplate)
  {
    if (missionTemplate != null && missionTemplate.EventOverrides != null && missionTemplate.EventOverrides.OutroFlow != null)
    {
      this.TryStartFlow(missionTemplate.EventOverrides.OutroFlow);
    }
  }

  private void ShowIntroFlow(string templateId)
  {
    var t = GameConfigHandler.Instance.Data.GetEventDatabaseById(templateId);
    if (t != null && t.IntroFlow != null)
    {
      this.TryStartFlow(t.IntroFlow);
    }
  }

  private void ShowOutroFlow(string templateId)
  {
    var t = GameConfigHandler.Instance.Data.GetEventDatabaseById(templateId);
    if (t != null && t.OutroFlow != null)
    {
      this.TryStartFlow(t.OutroFlow);
    }
  }

  private void TryStartFlow(OnboardingFlowTemplate template)
  {
    // The flow starts only if all of the template's conditions hold, combined with And.
    if (this.Profile.Stats.CheckConditions(template.conditions, PlayerStats.TestTypes.And))
    {
      App.Instance.StartOnboardingFlow(template);
    }
  }

  /// <summary>
  /// Picks the first non-null mission in template order whose id is not among CompletedMissions.
  /// For [A,B,C] with A completed, it picks B. If all are done, nothing is assigned.
  /// </summary>
  private void TryStartEventMission(EventEntryTO existingEventTO)
  {
    if (existingEventTO != null && existingEventTO.EventState == EventStateType.Active && existingEventTO.ActiveMission == null)
    {
      var template = GameConfigHandler.Instance.Data.GetEventDatabaseById(existingEventTO.ActiveEvent);
      if (template != null && template.Enabled)
      {
        List<MissionTemplate> missions = new List<MissionTemplate>(template.EventMissions);
        Func<MissionTemplate, bool> selector = (s) =>
        {
          return s != null && (existingEventTO.CompletedMissions == null || !existingEventTO.CompletedMissions.Contains(s.id));
        };
        MissionTemplate mTemplate = missions.FirstOrDefault(selector);
        if (mTemplate != null)
        {
          var missionTO = new MissionEntryTO();
          missionTO.Mission = mTemplate.id;
          // A Global-scope mission starts from the stat's current value so that only later
          // progress counts. Other scopes start from zero.
          missionTO.Start = mTemplate.Scope == StatScopeType.Global ? this.Profile.Stats.Get(mTemplate.Stat) : 0;
          missionTO.Current = missionTO.Start;
          missionTO.Active = true;
          missionTO.IsNew = true;
          existingEventTO.ActiveMission = missionTO;
          this.Profile.MarkDirty();
          if (App.Instance.Network != null)
          {
            App.Instance.Network.NotifyEventMissionStart(template.id, mTemplate.id);
          }
          PangolinAnalytics.TrackMissionStart(mTemplate.id, template.id);
          this.ShowMissionIntro(mTemplate);
        }
      }
    }
  }

  /// <summary>
  /// Returns null for None or when there is no active event. Otherwise it takes the event's prefab
  /// path and replaces it with the active mission's override when that is non-empty.
  /// </summary>
  public string GetEventPrefabPath(EventPrefabOverrideType templateEventPrefabOverride)
  {
    string prefabPath = null;
    if (templateEventPrefabOverride != EventPrefabOverrideType.None && this.ActiveEvent != null)
    {
      var eventTemplate = GameConfigHandler.Instance.Data.GetEventDatabaseById(this.ActiveEvent.ActiveEvent);
      if (eventTemplate != null)
      {
        //get the default values
        switch (templateEventPrefabOverride)
        {
          case EventPrefabOverrideType.BigVehicle:
              prefabPath = eventTemplate.EventBigVehiclePrefab;
            break;
          case EventPrefabOverrideType.NormalVehicle:
              prefabPath = eventTemplate.EventVehiclePrefab;
            break;
        }
      }

      if (this.ActiveEvent.ActiveMission != null && !string.IsNullOrEmpty(this.ActiveEvent.ActiveMission.Mission))
      {
        var missionTemplate = GameConfigHandler.Instance.Data.GetMissionDatabaseById(this.ActiveEvent.ActiveMission.Mission);
        if (missionTemplate != null && missionTemplate.EventOverrides != null)
        {
          switch (templateEventPrefabOverride)
          {
            case EventPrefabOverrideType.BigVehicle:
              prefabPath = string.IsNullOrEmpty(missionTemplate.EventOverrides.EventBigVehiclePrefab) ? prefabPath : missionTemplate.EventOverrides.EventBigVehiclePrefab;
              break;
            case EventPrefabOverrideType.NormalVehicle:
              prefabPath = string.IsNullOrEmpty(missionTemplate.EventOverrides.EventVehiclePrefab) ? prefabPath : missionTemplate.EventOverrides.EventVehiclePrefab;
              break;
          }
        }
      }
    }
    return prefabPath;
  }
}
