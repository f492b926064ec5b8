/*
 * Tracks a player's ad offers. Each VideoEventType has one VideoEntryTO holding the active offer
 * id, its end time, a daily count and a countdown of refused triggers, and a GlobalCooldown is
 * shared across types. TriggerVideoEvent runs a chain of checks (connectivity, daily prompts,
 * per-type countdown, global cooldown), then makes a weighted pick from the configured templates
 * and records it in the entry; SetActiveVideoEventTemplate starts a chosen template directly.
 * WatchVideo and WatchInterstitial capture the active entry and template before an ad plays, and
 * OnVideoReward uses those captured values to award the chest and clear the offer. PopulateFromTO
 * and PopulateToTO move the entries and cooldown between this object and the saved profile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;

public class PlayerAds : System.IDisposable, IProfileComponent 
{
	/// <summary>
	/// Equality is plain enum equality, and the hash is the enum's underlying integer, so each
	/// member hashes to its own number.
	/// </summary>
	public class VideoEventTypeComparer : IEqualityComparer<VideoEventType> 
	{
		public static readonly VideoEventTypeComparer Instance = new VideoEventTypeComparer();
		public bool Equals(VideoEventType x, VideoEventType y) {
			return x == y;
		}
		public int GetHashCode(VideoEventType obj) {
			return (int)obj;
		}
	}

	public enum TriggerVideoEventResult
	{
		Success,
		ERROR_MaxVideosWatched,
		ERROR_EventOnCooldown,
		ERROR_NoAvailableEvents,
		ERROR_OnGlobalCooldown,
		ERROR_NullEvent,
		ERROR_NullEntry,
		ERROR_Offline,
		ERROR_EventAlreadyActive,
	}

	/// <summary>
	/// AwaitingResult is set when WatchVideo or WatchInterstitial starts an ad and goes back to
	/// Idle at the end of OnVideoReward.
	/// </summary>
	public enum VideoStates
	{
		Idle,
		AwaitingResult,
	}

	/// <summary>
	/// Remembers whether music was playing when PauseMusic ran, so ResumeMusic unpauses only music
	/// that this class paused.
	/// </summary>
	bool MusicActive = false;

	public readonly PlayerProfile Profile;
	/// <summary>
	/// Holds at most one entry per event type. After PopulateFromTO these are the profile's own
	/// entry objects, so changes made here are what PopulateToTO writes back.
	/// </summary>
	public readonly Dictionary<VideoEventType, VideoEntryTO> VideoEventEntries = new Dictionary<VideoEventType, VideoEntryTO>();

	public PlayerAds(PlayerProfile profile)
	{
		Profile = profile;
		if (App.Instance != null && App.Instance.Ads != null)
		{
			// The listener is added only if the ads service exists at construction; otherwise
			// OnVideoReward never runs for this instance.
			App.Instance.Ads.OnAdResult.AddListener(OnVideoReward);
		}
	}

	/// <summary>
	/// Non-interstitial triggers before this time return ERROR_OnGlobalCooldown; each started offer
	/// sets it to now plus the template's EventCooldown.
	/// </summary>
	public System.DateTime GlobalCooldown { get; private set; }

	public VideoStates VideoState { get; private set; }
    public VideoEntryTO WatchingEntry { get; private set; }
    public VideoEventTemplate WatchingTemplate { get; private set; }

	/// <summary>
	/// Returns the first non-interstitial entry whose offer id is set and which is untimed or not
	/// yet past its end second. Lapsed entries are skipped, not cleared; CheckEventDuration clears
	/// them. If several qualify, dictionary order decides.
	/// </summary>
	public VideoEntryTO ActiveVideoEntry
	{
		get
		{
			foreach (VideoEventType type in VideoEventEntries.Keys)
			{
				VideoEntryTO entry = VideoEventEntries[type];
				if (entry.Event == VideoEventType.Interstitial)
					continue;
				
				if (string.IsNullOrEmpty(entry.ActiveEvent))
					continue;

				int unixNow = DateUtils.DateTimeToUnixSecs(System.DateTime.UtcNow);
				if (!entry.HasTimer || unixNow < entry.UnixEventEndSecs)
				{
					return entry;
				}
			}
			return null;
		}
	}

	public VideoEventTemplate ActiveVideoTemplate
	{
		get
		{
			VideoEntryTO entry = ActiveVideoEntry;
			if (entry != null)
			{
				return GameConfigHandler.Instance.Data.GetVideoEventDatabaseById(entry.ActiveEvent);
			}
			return null;
		}
	}

	/// <summary>
	/// Same test as ActiveVideoEntry but only for the Interstitial entry; with one entry per type,
	/// at most one can match.
	/// </summary>
	public VideoEntryTO ActiveInterstitialEntry
	{
		get
		{
			foreach (VideoEventType type in VideoEventEntries.Keys)
			{
				VideoEntryTO entry = VideoEventEntries[type];
				if (entry.Event != VideoEventType.Interstitial)
					continue;
				
				if (string.IsNullOrEmpty(entry.ActiveEvent))
					continue;

				int unixNow = DateUtils.DateTimeToUnixSecs(System.DateTime.UtcNow);
				if (!entry.HasTimer || unixNow < entry.UnixEventEndSecs)
				{
					return entry;
				}
			}
			return null;
		}
	}

	public VideoEventTemplate ActiveInterstitialTemplate
	{
		get
		{
			VideoEntryTO entry = ActiveInterstitialEntry;
			if (entry != null)
			{
				return GameConfigHandler.Instance.Data.GetVideoEventDatabaseById(entry.ActiveEvent);
			}
			return null;
		}
	}

	/// <summary>
	/// Starts the given template as its type's offer without the limit checks or weighted pick of
	/// TriggerVideoEvent, and does nothing if no ad of the matching kind is ready. It does not bump
	/// DailyCount or the VideoPromptsSeen stat.
	/// </summary>
	public void SetActiveVideoEventTemplate(VideoEventTemplate videoEventTemplate)
	{
		if (
			(videoEventTemplate.IsInterstitial && !App.Instance.Ads.HasAdAvailable(AdsType.Interstitial)) ||
			(!videoEventTemplate.IsInterstitial && !App.Instance.Ads.HasAdAvailable(AdsType.RewardedVideo)))
		{
			return;
		}

		VideoEntryTO entry;
		if (!VideoEventEntries.TryGetValue(videoEventTemplate.Event, out entry))
		{
			VideoEntryTO entryTO = new VideoEntryTO { Event = videoEventTemplate.Event };
			VideoEventEntries[videoEventTemplate.Event] = entryTO;
			entry = entryTO;
		}
		if (entry != null)
		{
			System.DateTime now = System.DateTime.UtcNow;
			entry.ActiveEvent = videoEventTemplate.id;
			entry.UnixDayCount = DateUtils.DateTimeToUnixDays(now);
			// Example: now at 1,000,000 seconds and EventDuration 600 gives an end of 1,000,600. A
			// duration of 0 leaves HasTimer false, so the offer never lapses by time.
			entry.UnixEventEndSecs = DateUtils.DateTimeToUnixSecs(now) + videoEventTemplate.EventDuration;
			entry.HasTimer = videoEventTemplate.EventDuration > 0;
			
			GlobalCooldown = now.AddSeconds(videoEventTemplate.EventCooldown);
			
			// Cooldown is the number of later TriggerVideoEvent calls for this type that will be
			// refused; each refused call lowers it by one.
			switch (videoEventTemplate.Event)
			{
				case VideoEventType.AfterFirstRace:
				{
					MinMax cooldown = GameConfigHandler.Instance.VideoAdConstants.AfterFirstRaceCooldown;
					entry.Cooldown = Random.Range(cooldown.Min, cooldown.Max);
				}
				break;
				
				case VideoEventType.OnMainMenu:
				{
					MinMax cooldown = GameConfigHandler.Instance.VideoAdConstants.OnMainMenuCooldown;
					entry.Cooldown = Random.Range(cooldown.Min, cooldown.Max);
				}
				break;
				
				case VideoEventType.OnRaceResults:
				{
					MinMax cooldown = GameConfigHandler.Instance.VideoAdConstants.OnRaceResultsCooldown;
					entry.Cooldown = Random.Range(cooldown.Min, cooldown.Max);
				}
				break;

				case VideoEventType.Interstitial:
				{
					MinMax cooldown = GameConfigHandler.Instance.VideoAdConstants.OnInterstitialCooldown;
					entry.Cooldown = Random.Range(cooldown.Min, cooldown.Max);
				}
				break;
			}
			
			Profile.MarkDirty();
			Profile.EventBus.Fire(new AdEventEvent()
            {
                VideoEntry = entry,
				VideoEvent = videoEventTemplate,
            });
		}
	}

    /// <summary>
    /// Works on the entry and template captured when the ad started, not on the current active
    /// offer. Stats and analytics need a completed ad and a template; the chest also needs an entry
    /// and a Reward.
    /// </summary>
    void OnVideoReward(AdsType type, AdsResult result)
    {
        VideoEntryTO entry = WatchingEntry;
        VideoEventTemplate eventTemplate = WatchingTemplate;
        
		if (result == AdsResult.Complete && eventTemplate != null)
		{
			PangolinAnalytics.TrackAdComplete(type, 
				eventTemplate.EventDuration > 0 ? eventTemplate.EventDuration : 0,
				eventTemplate.Reward != null ? eventTemplate.Reward.id : null);

			switch (type)
			{
				case AdsType.RewardedVideo:
					Profile.Stats.Add(StatType.VideoAdsWatched, 1, null);
					AppsFlyerUtils.TrackVideoView ();
					break;

				case AdsType.Interstitial:
					Profile.Stats.Add(StatType.InterstitialsWatched, 1, null);
					AppsFlyerUtils.TrackInterstitialView ();
					break;
			}
		}

		if (result == AdsResult.Complete && entry != null && eventTemplate != null && eventTemplate.Reward != null)
        {
            PlayerProfile.AwardChestResult awardResult = Profile.AwardChest(eventTemplate.Reward, "Ad", true, true);
        }
		
		// A completed ad always uses up the offer, whether or not a chest was given.
		if (result == AdsResult.Complete && entry != null)
		{
			// The offer has occurred
			ResetEvent(entry);
			entry = null;
		}

		// After a skipped or failed ad, the offer is kept only if it is timed and not
		// OnRaceResults, so it can be retried until its timer runs out.
		if (entry != null)
		{
			if (entry.Event == VideoEventType.OnRaceResults || !entry.HasTimer)
			{
				// The offer is not possible anymore
				ResetEvent(entry);
				entry = null;
			}
		}

        ResumeMusic();

        // The captured fields are cleared for every result, so a later result with no new watch
        // call finds nulls and awards nothing.
        WatchingEntry = null;
        WatchingTemplate = null;
        VideoState = VideoStates.Idle;
    }

	/// <summary>
	/// ResetEvent changes entry fields, not the dictionary, so this enumeration of Keys is not
	/// disturbed.
	/// </summary>
	public void CheckAllEventDurations()
	{
		foreach (VideoEventType videoEventType in VideoEventEntries.Keys)
		{
			CheckEventDuration(videoEventType);
		}
	}

	/// <summary>
	/// Clears a timed offer once now reaches its end second; untimed offers, empty entries and
	/// missing types are left as they are.
	/// </summary>
	public void CheckEventDuration(VideoEventType videoEventType)
	{
		VideoEntryTO entry = null;
		if (VideoEventEntries.TryGetValue(videoEventType, out entry))
		{
			if (string.IsNullOrEmpty(entry.ActiveEvent))
				return;
			
			if (!entry.HasTimer)
				return;
			
			System.DateTime now = System.DateTime.UtcNow;
			int unixNow = DateUtils.DateTimeToUnixSecs(now);
			int unixEventEnd = entry.UnixEventEndSecs;
			
			if (unixNow >= unixEventEnd)
			{
				ResetEvent(entry);
			}
		}
	}

	/// <summary>
	/// Clears only the offer; Cooldown, DailyCount and UnixDayCount are kept, so the limits carry
	/// over the reset.
	/// </summary>
	void ResetEvent(VideoEntryTO entry)
	{
		entry.ActiveEvent = null;
		entry.UnixEventEndSecs = 0;
		entry.HasTimer = false;
		
		Profile.MarkDirty();
	}

    public void ResetActiveEvent()
    {
        VideoEntryTO entry = ActiveVideoEntry;
        if (entry != null)
        {
            ResetEvent(entry);
        }
    }

    /// <summary>
    /// Returns false with no state change if no rewarded video is ready. The captured offer may be
    /// null, in which case OnVideoReward only resumes music and returns to Idle.
    /// </summary>
    public bool WatchVideo()
    {
        if (!App.Instance.Ads.HasAdAvailable(AdsType.RewardedVideo))
            return false;

        VideoState = VideoStates.AwaitingResult;
        WatchingEntry = ActiveVideoEntry;
        WatchingTemplate = ActiveVideoTemplate;
		PauseMusic ();
        App.Instance.Ads.PlayAd(AdsType.RewardedVideo);
        return true;
    }

    /// <summary>
    /// The interstitial plays only after the sponsor dialog's sequence completes, and that callback
    /// also destroys the dialog. The dialog is handed back through sponsorDialog.
    /// </summary>
    public bool WatchInterstitial(out UIAnimSequence sponsorDialog)
    {
		sponsorDialog = null;
        if (!App.Instance.Ads.HasAdAvailable (AdsType.Interstitial))
            return false;

        VideoState = VideoStates.AwaitingResult;
        WatchingEntry = ActiveInterstitialEntry;
        WatchingTemplate = ActiveInterstitialTemplate;
        PauseMusic ();

		UIAnimSequence uiAnim = sponsorDialog = App.Instance.RootUI.AddPrefabToLayer<UIAnimSequence>(ResourceCache.Load<UIAnimSequence>("UIPrefabs/SponsorDialog"), App.Instance.RootUI.TransitionLayer);
        if (uiAnim != null)
        {
            uiAnim.Events.OnSequenceComplete.AddListener(() => 
            {
                    App.Instance.Ads.PlayAd(AdsType.Interstitial);
                GameObject.DestroyObject(uiAnim.gameObject);
            });
        }

        return true;
    }

    void PauseMusic()
    {
		MusicActive = App.Instance.Sound.MusicState == Sound.MusicStates.Play;
		if( MusicActive == true )
		{
            App.Instance.Sound.SetMusicPaused (true);
		}
    }

    void ResumeMusic()
    {
        if (MusicActive)
        {
            App.Instance.Sound.SetMusicPaused (false);
        }
    }

	/// <summary>
	/// Checks run in order and the first failing one decides the result. Timers are expired first,
	/// so ActiveVideoEntry below sees the current state.
	/// </summary>
	public TriggerVideoEventResult TriggerVideoEvent (VideoEventType videoEventType)
	{
        CheckAllEventDurations ();

        if (App.Instance.Network.State != NetworkManager.NetworkState.Connected)
            return TriggerVideoEventResult.ERROR_Offline;

        // The test is >, so with MaxPrompts 3, counts 0 to 3 still pass. Four prompts are shown
        // per day and the fifth is refused.
        if (videoEventType != VideoEventType.Interstitial &&
            Profile.Stats.Get(StatType.VideoPromptsSeen, StatScopeType.Day) > GameConfigHandler.Instance.VideoAdConstants.MaxPrompts)
        {
            return TriggerVideoEventResult.ERROR_MaxVideosWatched;
        }

        if (videoEventType != VideoEventType.Interstitial &&
            ActiveVideoEntry != null)
        {
            return TriggerVideoEventResult.ERROR_EventAlreadyActive;
        }

        System.DateTime now = System.DateTime.UtcNow;
        VideoEntryTO entry = null;
        if (VideoEventEntries.TryGetValue(videoEventType, out entry))
        {
            // The countdown is checked before the day rollover, so it carries across days.
            // Example: Cooldown 2 refuses the next two calls, and the third goes on.
            if (entry.Cooldown > 0)
            {
                entry.Cooldown--;
                Profile.MarkDirty();
                return TriggerVideoEventResult.ERROR_EventOnCooldown;
            }
            
            int nowDays = DateUtils.DateTimeToUnixDays(now);
            // On a new UTC day the per-type count is zeroed and any leftover offer is cleared.
            if (nowDays > entry.UnixDayCount)
            {
				entry.DailyCount = 0;
                entry.UnixDayCount = nowDays;
                ResetEvent(entry);
            }
        }

        // Interstitials skip this check, but starting one still sets GlobalCooldown below.
        if (videoEventType != VideoEventType.Interstitial &&
            now < GlobalCooldown)
        {
            return TriggerVideoEventResult.ERROR_OnGlobalCooldown;
        }

        VideoEventTemplate[] eventDatabase = GameConfigHandler.Instance.Data.VideoEventDatabase;
        
        List<VideoEventTemplate> selection = new List<VideoEventTemplate>(eventDatabase.Length);
        for (int count = 0; count < eventDatabase.Length; ++count)
        {
            VideoEventTemplate videoEvent = eventDatabase[count];
            
            if (videoEvent.Event != videoEventType)
                continue;
			
			// DailyCount on the entry is per event type, shared by all its templates, and a
			// template limit of 0 means no limit. With a limit of 2, counts 0 to 2 pass, so three
			// offers are made per day and then the template is skipped.
			if (entry != null && videoEvent.DailyCount > 0 && entry.DailyCount > videoEvent.DailyCount)
				continue;

            if (!Profile.Stats.CheckConditions(videoEvent.Conditions, PlayerStats.TestTypes.And))
                continue;
            
            if (videoEvent.IsInterstitial && !App.Instance.Ads.HasAdAvailable(AdsType.Interstitial))
                continue;

            if (!videoEvent.IsInterstitial && !App.Instance.Ads.HasAdAvailable(AdsType.RewardedVideo))
                continue;
			
            selection.Add(videoEvent);
        }
        
        if (selection.Count == 0)
        {
            return TriggerVideoEventResult.ERROR_NoAvailableEvents;
        }
        
        // Picks one of the filtered templates with each template's Weighting as its weight.
        VideoEventTemplate selectedVideoEvent = GameSessionModel.SelectWeighted<VideoEventTemplate>(
            selection.Count,
            (int s) => selection[s].Weighting,
            (int s) => selection[s],
            null
            );
        
        if (selectedVideoEvent == null)
        {
            return TriggerVideoEventResult.ERROR_NullEvent;
        }

		if (entry == null)
		{
			VideoEntryTO entryTO = new VideoEntryTO { Event = videoEventType };
			VideoEventEntries[videoEventType] = entryTO;
			entry = entryTO;
		}
		
		if (entry != null)
		{
			// DailyCount is raised only on this path.
			entry.DailyCount++;
			entry.ActiveEvent = selectedVideoEvent.id;
			entry.UnixDayCount = DateUtils.DateTimeToUnixDays(now);
			entry.UnixEventEndSecs = DateUtils.DateTimeToUnixSecs(now) + selectedVideoEvent.EventDuration;
			entry.HasTimer = selectedVideoEvent.EventDuration > 0;
			
			GlobalCooldown = now.AddSeconds(selectedVideoEvent.EventCooldown);
			
			switch (videoEventType)
			{
				case VideoEventType.AfterFirstRace:
				{
					MinMax cooldown = GameConfigHandler.Instance.VideoAdConstants.AfterFirstRaceCooldown;
					entry.Cooldown = Random.Range(cooldown.Min, cooldown.Max);
				}
				break;

				case VideoEventType.OnMainMenu:
				{
					MinMax cooldown = GameConfigHandler.Instance.VideoAdConstants.OnMainMenuCooldown;
					entry.Cooldown = Random.Range(cooldown.Min, cooldown.Max);
				}
				break;

				case VideoEventType.OnRaceResults:
				{
					MinMax cooldown = GameConfigHandler.Instance.VideoAdConstants.OnRaceResultsCooldown;
					entry.Cooldown = Random.Range(cooldown.Min, cooldown.Max);
				}
				break;

				case VideoEventType.Interstitial:
				{
					MinMax cooldown = GameConfigHandler.Instance.VideoAdConstants.OnInterstitialCooldown;
					entry.Cooldown = Random.Range(cooldown.Min, cooldown.Max);
				}
				break;
			}

			// Only non-interstitial prompts count toward the MaxPrompts check above.
			if (videoEventType != VideoEventType.Interstitial)
			{
				Profile.Stats.Add(StatType.VideoPromptsSeen, 1, null);
			}

			PangolinAnalytics.TrackAdOffer(selectedVideoEvent.IsInterstitial ? AdsType.Interstitial : AdsType.RewardedVideo,
				selectedVideoEvent.EventDuration > 0 ? selectedVideoEvent.EventDuration : 0,
				selectedVideoEvent.Reward != null ? selectedVideoEvent.Reward.id : null);

			Profile.MarkDirty();
			Profile.EventBus.Fire(new AdEventEvent() 
            {
                VideoEntry = entry,
				VideoEvent = selectedVideoEvent,
            });
			return TriggerVideoEventResult.Success;
		}
		
		return TriggerVideoEventResult.ERROR_NullEntry;
	}
	
	/// <summary>
	/// Replaces all entries with the profile's. If two saved entries share an Event, the later one
	/// wins.
	/// </summary>
	public void PopulateFromTO (UserProfileTO profile)
	{
		VideoEventEntries.Clear();
		foreach (VideoEntryTO videoEntry in profile.VideoEvents)
		{
			VideoEventEntries[videoEntry.Event] = videoEntry;
		}
		GlobalCooldown = DateUtils.UnixSecondsToDateTime(profile.VideoAdsCooldown);
	}
	
	/// <summary>
	/// The array is sized to the entry count, so every slot is filled, in dictionary enumeration
	/// order.
	/// </summary>
	public void PopulateToTO (UserProfileTO profile)
	{
		VideoEntryTO[] videoEntries = new VideoEntryTO[VideoEventEntries.Count];
		int count = 0;
		foreach (KeyValuePair<VideoEventType, VideoEntryTO> item in VideoEventEntries)
		{
			videoEntries[count++] = item.Value;
		}
		profile.VideoEvents = videoEntries;
		profile.VideoAdsCooldown = DateUtils.DateTimeToUnixSecs(GlobalCooldown);
	}

    public void Dispose()
    {

    }
}
