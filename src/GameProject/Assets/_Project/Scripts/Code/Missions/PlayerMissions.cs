/*
 * Tracks a player's missions: the ordered active list, ids of once-only missions already claimed,
 * progress driven by stat updates, completion, reward claiming, star-based mission ranks, and a
 * timed charge that restocks missions. Stat events flow through OnStatUpdated into
 * CompleteMission, and a completed mission is later paid out by ResolveMission, which also feeds
 * stars into CompleteMissionRank. RefreshDailyMissions prunes resolved entries, activates waiting
 * ones and draws new ones, and CheckForJobRefresh calls it when the charge fills. PopulateFromTO
 * must run before the rank, charge or list are read, and PopulateToTO writes the same state back.
 * The constructor subscribes to the profile's events and Dispose removes those listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.torvinex.logger;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using System.Collections;
using com.torvinex.pangolin.services;
using UnityEngine;

    public class PlayerMissions : IDisposable, IProfileComponent
    {
        /// <summary>
        /// Channel name passed to Logger.Error when the recharge simulation hits its loop bound.
        /// </summary>
        public const string LogCH = "Missions";
        public readonly PlayerProfile Profile;
        /// <summary>
        /// Charge timer for restocking missions; its time and progress are saved and loaded through
        /// the transfer object.
        /// </summary>
        private JobCharger JobCharger;
        
        /// <summary>
        /// Ordered list in which only the first GlobalConfig.ActiveMissionCount entries count as
        /// active slots; entries beyond that wait until earlier ones are removed.
        /// </summary>
        public readonly List<PlayerMissions.MissionEntry> ActiveMissions = new List<PlayerMissions.MissionEntry>();
        /// <summary>
        /// Template ids of once-only missions that have been claimed; restocking skips these ids.
        /// </summary>
        public readonly List<string> CompletedMissions = new List<string>();
        public readonly Command<MissionEntry> OnMissionUpdated = new Command<MissionEntry>();
        public readonly Command<MissionEntry> OnMissionComplete = new Command<MissionEntry>();
        public readonly Command<MissionEntry> OnMissionResolved = new Command<MissionEntry>();
        public readonly Command<MissionRankTemplate> OnMissionRankComplete = new Command<MissionRankTemplate>();
        public readonly Command<MissionRankTemplate> OnMissionRankStarted = new Command<MissionRankTemplate>();
        public readonly Command OnMissionRefreshFinished = new Command();

        /// <summary>
        /// Hooks stat updates and scope add/remove events; the same handler reacts to both scope
        /// changes, so Dispose must remove all three listeners.
        /// </summary>
        public PlayerMissions(PlayerProfile profile)
        {
            this.Profile = profile;
            this.Profile.EventBus.AddListener<StatUpdate>(new Action<StatUpdate>(this.OnStatUpdated));
            this.Profile.Stats.ScopeAdded.AddListener(new Action<StatScopeType>(this.OnScopeChanged));
            this.Profile.Stats.ScopeRemoved.AddListener(new Action<StatScopeType>(this.OnScopeChanged));
            JobCharger = new JobCharger();
        }

        
        /// <summary>
        /// Returns the live-event mission, or null when the profile or its event data is missing.
        /// </summary>
        public PlayerMissions.MissionEntry GetActiveEventMission()
        {
            if (Profile == null || Profile.Events == null)
            {
                return null;
            }
            return Profile.Events.ActiveMission;
        }

        /// <summary>
        /// Lazy iterator: yields every list entry flagged Active, walking the whole list rather
        /// than only the capped slots, and then the event mission if one exists. Because it reads
        /// the list while enumerating, callers iterating it should not add or remove entries.
        /// </summary>
        public IEnumerable<PlayerMissions.MissionEntry> AllActiveMissions()
        {
            int i = 0;
            while (i < ActiveMissions.Count)
            {
                var mission = ActiveMissions[i];
                if (mission.Entry.Active)
                {
                    yield return mission;
                }
                i++;
            }

            var eventMission = GetActiveEventMission();
            if (eventMission != null)
            {
                yield return eventMission;
            }
        }

        /// <summary>
        /// Number of usable slots, clamped to the configured cap; for example 7 entries with a cap
        /// of 5 gives 5.
        /// </summary>
        public int ActiveMissionCount
        {
            get
            {
                return Mathf.Min(ActiveMissions.Count,
                    GameConfigHandler.Instance.Data.GlobalConfig.ActiveMissionCount);
            }
        }

        public MissionRankTemplate MissionRank { get; private set; }
        public TimeSpan RemainingCooldown { get; private set; }

        
        /// <summary>
        /// True when any active mission, the event mission included, is still incomplete and counts
        /// the given stat.
        /// </summary>
        internal bool IsStatTracked(StatType dodgedStat)
        {
            foreach (var mission in AllActiveMissions())
            {
                if (mission.Entry.Complete || mission.Template.Stat != dodgedStat)
                {
                    continue;
                }
                return true;
            }
            
            return false;
        }

        public void Dispose()
        {
            Profile.EventBus.RemoveListener<StatUpdate>((OnStatUpdated));
            Profile.Stats.ScopeAdded.RemoveListener(OnScopeChanged);
            Profile.Stats.ScopeRemoved.RemoveListener(OnScopeChanged);
        }
        
        /// <summary>
        /// Claims every completed mission of one category among the capped slots, appending each
        /// success to resolvedMissions. When refillResolved is set and at least one was claimed, a
        /// refresh removes the claimed entries and restocks that many Daily missions; with op other
        /// than Real the claims only run their checks.
        /// </summary>
        public void ResolveMissions(
            ref List<PlayerMissions.MissionEntry> resolvedMissions,
            MissionCategoryType resolveCategory, 
            bool refillResolved = false,
            OpTypes op = OpTypes.Real)
        {
            int resolvedCount = 0;
            // The bound is re-read each pass, but the list is not changed inside this loop, so it
            // stays fixed.
            for (int index = 0; index < this.ActiveMissionCount; ++index)
            {
                var missionCategory = ActiveMissions[index].Template.MissionCategory;
                if ( missionCategory != resolveCategory)
                {
                    continue;
                }
                if (ResolveMission(ActiveMissions[index], op) == PlayerMissions.ResolveMissionResult.Success)
                {
                    resolvedMissions.Add(this.ActiveMissions[index]);
                    ++resolvedCount;
                }
            }
            // Nothing claimed, or no refill requested, leaves the list untouched.
            if (resolvedCount <= 0 || !refillResolved )
            {
                return;
            }
            this.RefreshDailyMissions(true, true, resolvedCount, MissionCategoryType.Daily);
        }

        /// <summary>
        /// When a non-global stat scope is added or removed, progress for missions tracked in that
        /// scope starts over from zero. Global scope changes are ignored because global missions
        /// measure progress against a captured stat baseline.
        /// </summary>
        private void OnScopeChanged(StatScopeType scope)
        {
            if (scope == StatScopeType.Global)
            {
                return;
            }
            foreach (var missionEntry in AllActiveMissions())
            {
                if (missionEntry.Scope != scope)
                {
                    continue;
                }
                missionEntry.Entry.Start = 0L;
                missionEntry.Entry.Current = 0L;
                this.OnMissionUpdated.Fire(missionEntry);
            }
        }

        /// <summary>
        /// Applies one stat change to each matching incomplete mission: same stat, same tracking
        /// scope, and every non-empty tag active.
        /// </summary>
        private void OnStatUpdated(StatUpdate statUpdate)
        {
            foreach (var allActiveMission in AllActiveMissions())
            {
                if (allActiveMission == null || allActiveMission.Entry.Complete)
                {
                    continue;
                }

                if (allActiveMission.Template.Stat != statUpdate.StatType)
                {
                    continue;
                }

                if (allActiveMission.Scope != statUpdate.TrackingScope)
                {
                    continue;
                }

                // A null tag array places no tag restriction; Empty entries in the array are
                // skipped, so only real tags must be active.
                if (allActiveMission.Template.Tags != null)
                {
                    bool allTagsActive = true;
                    for (int index = 0; index < allActiveMission.Template.Tags.Length; ++index)
                    {
                        MissionTagType tag = allActiveMission.Template.Tags[index];
                        if (tag == MissionTagType.Empty)
                        {
                            continue;
                        }

                        if (!this.Profile.Stats.IsTagActive(tag))
                        {
                            allTagsActive = false;
                            break;
                        }
                    }

                    if (!allTagsActive)
                    {
                        continue;
                    }
                }

                // Adds the change as a delta but never lets progress fall below Start. For
                // example, with Start 10, Current 12 and a change of -5, the result is max(7, 10)
                // = 10.
                long amountChange = statUpdate.NewAmount - statUpdate.OldAmount;
                allActiveMission.Entry.Current = 
                    Math.Max(allActiveMission.Entry.Current + amountChange, allActiveMission.Entry.Start);
                this.OnMissionUpdated.Fire(allActiveMission);
                // Tries to complete after every update; below the target it returns
                // Error_ConditionsNotComplete and changes nothing.
                this.CompleteMission(allActiveMission, OpTypes.Real);
            }
        }

        /// <summary>
        /// Trades the current rank's star cost for its rewards and moves to the next rank. It fails
        /// without an active rank or with too few stars; a non-Real op only runs the checks.
        /// </summary>
        private PlayerMissions.CompleteMissionRankResult CompleteMissionRank(
            OpTypes op = OpTypes.Real)
        {
            if (MissionRank == null)
            {
                return PlayerMissions.CompleteMissionRankResult.Error_NoActiveRank;
            }

            if (!Profile.Resources.CanAfford(ResourceType.MissionStars, MissionRank.starCount))
            {
                return PlayerMissions.CompleteMissionRankResult.Error_CantAfford;
            }

            if (op == OpTypes.Real)
            {
                Profile.Resources.Spend(ResourceType.MissionStars, MissionRank.starCount);
                foreach (Resource reward in MissionRank.Rewards)
                {
                    Profile.Resources.Add(reward, false, false, true);
                }

                OnMissionRankComplete.Fire(MissionRank);
                // Rank complete fires for the finished rank before the swap, and rank started
                // fires for the new rank after it.
                MissionRank = (GameConfigHandler.Instance.GetNextMissionRank(MissionRank));
                OnMissionRankStarted.Fire(MissionRank);
            }

            return PlayerMissions.CompleteMissionRankResult.Success;
        }

        private string GetActiveLiveEventId()
        {
            if (Profile != null && Profile.Events != null && Profile.Events.ActiveEvent != null)
            {
                return Profile.Events.ActiveEvent.ActiveEvent;
            }

            return null;
        }

        /// <summary>
        /// Marks a mission complete once its target is reached. The checks run in this order:
        /// transfer object present, not already complete, template present, target met. Only a Real
        /// op changes state; any other op returns Success after the checks without touching
        /// anything.
        /// </summary>
        public PlayerMissions.CompleteMissionResult CompleteMission(MissionEntry entry, OpTypes op = OpTypes.Real)
        {
            MissionEntryTO entryTo = entry.Entry;
            if (entryTo == null)
            {
                return CompleteMissionResult.Error_InvalidTO;
            }

            if (entryTo.Complete)
            {
                return PlayerMissions.CompleteMissionResult.Error_MissionAlreadyComplete;
            }

            MissionTemplate template = entry.Template;
            if (template == null)
            {
                return CompleteMissionResult.Error_InvalidTemplate;
            }

            if (!this.CheckMissionComplete(entry))
            {
                return CompleteMissionResult.Error_ConditionsNotComplete;
            }

            if (op == OpTypes.Real)
            {
                entryTo.Complete = true;
                OnMissionComplete.Fire(entry);
                Profile.Stats.Add(StatType.MissionsCompleted, 1L);
                // Must run after Complete is set so the pending count includes this mission.
                RefreshPendingResolveMissionCount();
                Profile.MarkDirty();

                string activeLiveEventId = GetActiveLiveEventId();
                PangolinAnalytics.TrackMissionComplete(entry.Template.id, activeLiveEventId);
            }

            return PlayerMissions.CompleteMissionResult.Success;
        }

        /// <summary>
        /// Claims a completed mission: sets Resolved, grants rewards, a chest and stars, and
        /// updates stats. It requires the entry to be complete and not yet resolved; a non-Real op
        /// stops after the checks.
        /// </summary>
        public PlayerMissions.ResolveMissionResult ResolveMission(MissionEntry entry, OpTypes op = OpTypes.Real)
        {
            MissionEntryTO entryTo = entry.Entry;
            if (entryTo == null)
            {
                return ResolveMissionResult.Error_InvalidTO;
            }

            if (!entryTo.Complete)
            {
                return ResolveMissionResult.Error_MissionNotComplete;
            }

            if (entryTo.Resolved)
            {
                return ResolveMissionResult.Error_MissionAlreadyResolved;
            }

            MissionTemplate template = entry.Template;
            if (template == null)
            {
                return ResolveMissionResult.Error_InvalidTemplate;
            }

            if (op == OpTypes.Real)
            {
                entryTo.Resolved = true;
                // Event missions are never recorded as claimed once-only missions; the Contains
                // check keeps the id list free of duplicates.
                if (template.MissionCategory != MissionCategoryType.Event && template.CompleteOnce 
                    && !CompletedMissions.Contains(template.id))
                {
                    CompletedMissions.Add(template.id);
                }

                // Daily and Tutorial rewards are passed with the free flag set.
                bool isFree = template.MissionCategory == MissionCategoryType.Daily ||
                              template.MissionCategory == MissionCategoryType.Tutorial;
                foreach (var reward in template.Rewards)
                {
                    Profile.Resources.Add(reward, template.RewardsScaleWithLevel, isFree, true);
                    PangolinAnalytics.TrackReward(null, "Mission", reward.type.ToString(), reward.amount);
                }

                // The chest is granted only when the reward counter allows it; the rest of the
                // claim goes ahead either way.
                if (template.ChestReward != null
                    && Profile.RewardCounter.CanConsumeChest(template.ChestReward))
                {
                    Profile.AwardChest(template.ChestReward, template.id);
                }

                Profile.Stats.Add(StatType.MissionsRewarded, 1L);
                OnMissionResolved.Fire(entry);
                // Stars are added one at a time, with a rank attempt after each, so a rank
                // finishes as soon as its cost is reached. For example, with a cost of 3, 2 stars
                // held and 2 earned: the first star brings the total to 3 and pays for the rank,
                // leaving 0, and the second leaves 1 toward the next rank.
                for (int step = 0; step < template.NumStars; ++step)
                {
                    Profile.Resources.Add(ResourceType.MissionStars, 1, false, true);
                    CompleteMissionRank(OpTypes.Real);
                }

                RefreshPendingResolveMissionCount();
                Profile.MarkDirty();

                string activeLiveEventId = GetActiveLiveEventId();
                PangolinAnalytics.TrackMissionClaimed(entry.Template.id, activeLiveEventId);
            }

            return ResolveMissionResult.Success;
        }

        /// <summary>
        /// Counts entries across the whole list, uncapped and excluding the event mission, that are
        /// complete but unclaimed, and stores that count as a stat.
        /// </summary>
        private void RefreshPendingResolveMissionCount()
        {
            int pendingResolutionMissions = 0;
            for (int i = 0; i < ActiveMissions.Count; ++i)
            {
                if (ActiveMissions[i] != null && ActiveMissions[i].Entry.Complete &&
                    !ActiveMissions[i].Entry.Resolved)
                {
                    ++pendingResolutionMissions;
                }
            }

            Profile.Stats.Set(StatType.MissionsPendingResolution, pendingResolutionMissions);
        }

        /// <summary>
        /// Progress is measured from the Start baseline; with Start 40 and Amount 10, Current must
        /// reach 50.
        /// </summary>
        public bool CheckMissionComplete(MissionEntry mission)
        {
            return mission.Entry.Current >= mission.Entry.Start + mission.Template.Amount;
        }

        /// <summary>
        /// Runs in order: optional auto-completion of the capped slots, removal of claimed entries,
        /// activation of waiting entries that have moved into a slot, then restocking. Activation
        /// comes after removal so that entries shifted forward by the removal are set up in the
        /// same call.
        /// </summary>
        public void RefreshDailyMissions(bool autoComplete = true, bool removeResolved = true,
            int restockMissions = 0, MissionCategoryType restockCategory = MissionCategoryType.Daily)
        {
            if (autoComplete)
            {
                for (int i = 0; i < ActiveMissionCount; ++i)
                {
                    CompleteMission(ActiveMissions[i], OpTypes.Real);
                }
            }

            if (removeResolved)
            {
                // Removes every claimed entry, including any beyond the slot cap, which shifts
                // later entries into freed slots.
                var removeCount = ActiveMissions.RemoveAll((s) => s.Entry.Resolved);
                if (removeCount > 0)
                {
                    Profile.MarkDirty();
                }
            }
            
            for (int index = 0; index < ActiveMissionCount; ++index)
            {
                if (ActiveMissions[index].Entry.Active)
                {
                    continue;
                }
                
                var entry = ActiveMissions[index].Entry;
                MissionTemplate template = ActiveMissions[index].Template;
                // Global missions count from the player's current global stat value so earlier
                // progress is excluded; scoped missions count from zero because their scope
                // tracking starts fresh.
                entry.Start = template.Scope == StatScopeType.Global
                    ? Profile.Stats.Get(template.Stat, StatScopeType.Global)
                    : 0L;
                entry.Current = entry.Start;
                entry.Active = true;
                Profile.MarkDirty();
            }

            if (restockMissions > 0)
            {
                int level = Profile.Resources.Level;
                // Candidates must match the category, have a player level within [MinLevel,
                // MaxLevel] inclusive, and not be a once-only mission that has already been
                // claimed.
                MissionTemplate[] missions = ArrayUtils.FindAll(GameConfigHandler.Instance.Data.MissionDatabase,
                    ((s) => s.MissionCategory == restockCategory && level >= s.MinLevel 
                         && level <= s.MaxLevel && (!s.CompleteOnce || !CompletedMissions.Contains(s.id))));
                while (ActiveMissionCount < GameConfigHandler.Instance.Data.GlobalConfig.ActiveMissionCount &&
                       restockMissions > 0)
                {
                    // Weighted pick that excludes templates already in the list, so the same
                    // template never appears twice; null means no eligible template is left.
                    MissionTemplate mission = GameSessionModel.SelectWeighted(missions.Length, ((i => missions[i].Weighting)),
                        (i) => missions[i], ((t) => ActiveMissions.Find((s) => s.Template.id == t.id) == null));
                    if (mission == null)
                    {
                        break;
                    }

                    var missionEntry = new MissionEntryTO
                    {
                        Mission = mission.id,
                        Start = mission.Scope == StatScopeType.Global
                            ? Profile.Stats.Get(mission.Stat, StatScopeType.Global)
                            : 0L,
                        Active = ActiveMissions.Count < GameConfigHandler.Instance.Data.GlobalConfig.ActiveMissionCount,
                        IsNew = true
                    };
                    missionEntry.Current = missionEntry.Start;
                    this.ActiveMissions.Add(new PlayerMissions.MissionEntry(missionEntry));
                    Profile.MarkDirty();

                    string activeLiveEventId = GetActiveLiveEventId();
                    PangolinAnalytics.TrackMissionStart(mission.id, activeLiveEventId);
                
                    restockMissions--;
                }
            }

            // A full set of slots zeroes the charge timer, so charging only counts while a slot is
            // free.
            if (ActiveMissionCount == GameConfigHandler.Instance.Data.GlobalConfig.ActiveMissionCount)
            {
                JobCharger.Reset();
            }
        }

        /// <summary>
        /// Rebuilds rank, mission list and claimed ids from saved data, looking up each template by
        /// the stored mission id. The charge timer is restored, and a negative computed progress
        /// resets it.
        /// </summary>
        public void PopulateFromTO(UserProfileTO profile)
        {
            this.MissionRank = GameConfigHandler.Instance.Data.GetMissionRankDatabaseById(profile.MissionRank);
            this.ActiveMissions.Clear();
            ArrayUtils.ForEach<MissionEntryTO>(profile.Missions, s => {
                this.ActiveMissions.Add(new PlayerMissions.MissionEntry(s));
            });
            this.CompletedMissions.Clear();
            this.CompletedMissions.AddRange(profile.CompletedMissions);
            
            JobCharger.Set(profile.JobChargeTsMs, profile.JobChargeProgress);
            float currentProgress = GetCurrentJobChargeProgress();
            if (currentProgress < 0f)
            {
                JobCharger.Reset();
            }
        }

        /// <summary>
        /// Writes the mission state back; the list's entry objects are what get stored, so later
        /// changes to them affect the next save as well.
        /// </summary>
        public void PopulateToTO(UserProfileTO profile)
        {
            profile.MissionRank = MissionRank.id;
            profile.Missions = ActiveMissions.ConvertAll((s) => s.Entry).ToArray();
            profile.CompletedMissions = CompletedMissions.ToArray();
            profile.JobChargeTsMs = DateUtils.DateTimeToUnixMs(JobCharger.JobChargeTime);
            profile.JobChargeProgress = JobCharger.JobChargeProgress;
        }
        
        /// <summary>
        /// True while at least one slot is empty.
        /// </summary>
        public bool AreThereJobsToRecharge()
        {
            return this.ActiveMissionCount < 
                   GameConfigHandler.Instance.GlobalConfig.ActiveMissionCount;
        }

        /// <summary>
        /// Charge progress at current server time, scaled by the buff multiplier active at that
        /// moment.
        /// </summary>
        public float GetCurrentJobChargeProgress()
        {
            DateTime currentServerTime = ServerTime.Instance.GetCurrentTime();
            
            float jobRechargeRateMultiplier = this.Profile.Buffs.GetJobRechargeRateMultiplier(currentServerTime);
            return this.JobCharger.GetJobChargeProgress(currentServerTime, jobRechargeRateMultiplier);
        }

        /// <summary>
        /// Brings the charge up to server time, then restocks at most one mission if a full charge
        /// has built up. Time is advanced segment by segment at each buff boundary, so every
        /// stretch is charged at the rate in effect at its start; the 5000-step cap bounds the
        /// loop.
        /// </summary>
        public void CheckForJobRefresh()
        {
            if (this.AreThereJobsToRecharge())
            {
                DateTime currentServerTime = ServerTime.Instance.GetCurrentTime();

                int maxLoops = 5000;
                for (int i = 0; i < maxLoops; i++)
                {
                    DateTime nextBuffEvent = Profile.Buffs.GetNextBuffEvent(JobCharger.JobChargeTime);
                    if (currentServerTime > nextBuffEvent)
                    {
                        AdvanceJobChargeTime(nextBuffEvent);
                    }
                    else
                    {
                        break;
                    }
                }
            
                // This covers only the stretch since the last boundary, using the multiplier at
                // the current time.
                float currentProgress = GetCurrentJobChargeProgress();
            
                if (currentProgress >= 1f)
                {
                    this.AdvanceJobChargeTime(currentServerTime);
                    // The charger is advanced to the current time before a charge is spent, so the
                    // stored time matches the moment of the restock.
                    this.JobCharger.ConsumeOneCharge();
                
                    this.RefreshDailyMissions(true, true, 1);
                    this.OnMissionRefreshFinished.Fire();
                    Profile.MarkDirty();
                }
            }
        }

        
        /// <summary>
        /// Advances the charger to targetTime at the rate in effect at the charger's own current
        /// time, the start of the stretch.
        /// </summary>
        private void AdvanceJobChargeTime(DateTime targetTime)
        {
            float chargeRateMultiplier = this.Profile.Buffs.GetJobRechargeRateMultiplier(JobCharger.JobChargeTime);
            this.JobCharger.AdvanceJobChargeTime(targetTime, chargeRateMultiplier);
        }

        
        /// <summary>
        /// Remaining fraction times the base recharge length; for example, progress 0.25 with 600
        /// seconds gives 450 seconds.
        /// </summary>
        internal TimeSpan GetTimeUntilNextJob()
        {
            var remainingSeconds = (1.0f - GetCurrentJobChargeProgress()) * GameConfigHandler.Instance.Data.GlobalConfig.JobRechargeSeconds;
            return TimeSpan.FromSeconds(remainingSeconds);
        }
        

        /// <summary>
        /// Predicts when every empty slot will be filled by running the charge forward on a local
        /// copy, leaving the live timer untouched. Each step moves to the earlier of the moment the
        /// charge fills and the next buff boundary. For example, with progress 0.5, 600 seconds and
        /// a rate of 2, a full charge is 150 seconds away. If no slot is empty, it returns the
        /// current time.
        /// </summary>
        public DateTime CalculateTimeJobsRecharged()
        {
            int missingJobsToFill = GameConfigHandler.Instance.Data.GlobalConfig.ActiveMissionCount - 
                                    this.ActiveMissionCount;
            var time = ServerTime.Instance.GetCurrentTime();
            var jobCharger = new JobCharger(this.JobCharger);
            int rechargeTime = GameConfigHandler.Instance.Data.GlobalConfig.JobRechargeSeconds;

            int maxLoops = 5000;
            while (missingJobsToFill > 0 && maxLoops-- > 0)
            {
                DateTime nextBuffEvent = Profile.Buffs.GetNextBuffEvent(time);
                var chargeRate = Profile.Buffs.GetJobRechargeRateMultiplier(nextBuffEvent);
                var nextTime = time.AddSeconds((1f - jobCharger.JobChargeProgress) * rechargeTime / chargeRate);
                
                time = nextTime < nextBuffEvent ? nextTime : nextBuffEvent;
                jobCharger.AdvanceJobChargeTime(time, chargeRate);
                // One step can produce several charges, each of which fills one missing slot.
                while (jobCharger.JobChargeProgress >= 1f)
                {
                    missingJobsToFill--;
                    jobCharger.ConsumeOneCharge();
                }
            }

            // Reaching the bound means the simulation stopped early, so the returned time is only
            // a partial estimate.
            if (maxLoops <= 0)
            {
                Logger.Error(LogCH, "Jobs: Infinite loop", time, jobCharger.JobChargeProgress, jobCharger.JobChargeTime);
            }

            return time;
        }

        /// <summary>
        /// Outcome of ResolveMission; error values mean nothing was changed.
        /// </summary>
        public enum ResolveMissionResult
        {
            Success,
            Error_MissionNotComplete,
            Error_InvalidTO,
            Error_InvalidTemplate,
            Error_MissionAlreadyResolved,
        }

        /// <summary>
        /// Outcome of CompleteMissionRank; the error values are returned before any resources are
        /// spent.
        /// </summary>
        public enum CompleteMissionRankResult
        {
            Success,
            Error_NoActiveRank,
            Error_CantAfford,
        }

        /// <summary>
        /// Outcome of CompleteMission; Error_ConditionsNotComplete is the normal result while
        /// progress is below target.
        /// </summary>
        public enum CompleteMissionResult
        {
            Success,
            Error_ConditionsNotComplete,
            Error_InvalidTemplate,
            Error_MissionAlreadyComplete,
            Error_InvalidTO,
        }

        /// <summary>
        /// Pairs a mission's saved progress with its configured template.
        /// </summary>
        public class MissionEntry
        {
            public MissionEntryTO Entry;
            public MissionTemplate Template;
            private StatScopeType? _scope;

            /// <summary>
            /// Looks up the template from the stored mission id.
            /// </summary>
            public MissionEntry(MissionEntryTO entry)
            {
                this.Entry = entry;
                this.Template = GameConfigHandler.Instance.Data.GetMissionDatabaseById(entry.Mission);
            }

            public MissionEntry(MissionEntryTO entry, MissionTemplate template)
            {
                this.Entry = entry;
                this.Template = template;
            }

            /// <summary>
            /// Reads the template's scope on first access and caches it, so a template swapped in
            /// afterwards does not change the cached scope.
            /// </summary>
            public StatScopeType Scope
            {
                get
                {
                    if (!this._scope.HasValue)
                    {
                        this._scope = this.Template.Scope;
                    }

                    return this._scope.Value;
                }
            }
        }
    }
