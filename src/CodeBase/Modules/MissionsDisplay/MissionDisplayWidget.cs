/*
 * Builds and maintains the list of mission cards for a player profile. Init runs once, subscribing
 * to the profile's mission refresh and resolve events, then calls Rebuild. Rebuild first calls
 * RefreshDailyMissions, destroys every card and recreates an optional event card, one card per
 * active mission and, if enabled, empty placeholder cards for the remaining slots, each sliding in
 * after the previous. Resolving a mission triggers that card's Complete animation, and cards call
 * Rebuild again when their completion sequence ends.
 */
using com.torvinex.pangolin;
using com.torvinex.pangolin.config;
using UnityEngine.Events;

using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Linq;

public class MissionDisplayWidget : MonoBehaviour
{
	public Transform Content;
	public MissionDisplayElement ElementPrefab;
	public MissionDisplayElement EmptyElementPrefab;
    public MissionDisplayElement EventJobPrefab;
	public PlayerProfile Profile;
	public bool AutoInit;
	public bool ShowEventJob = false;
	public RewardEffects RewardEffects;
	public bool ShowEmptyJobs = true;
	public CanvasGroup CanvasGroup;

	/// <summary>
	/// Cards currently shown, in display order; cleared and refilled by Rebuild.
	/// </summary>
	private List<MissionDisplayElement> Elements = new List<MissionDisplayElement>();
    /// <summary>
    /// Ensures listeners are added once; OnDestroy removes them only if Init added them.
    /// </summary>
    private bool IsInitialised = false;

	protected void Start()
	{
		if (AutoInit)
		{
			Init(App.Instance.Profile);
		}
	}

	public void Init(PlayerProfile profile)
	{
		if (IsInitialised)
		{
			return;
		}
		IsInitialised = true;
		Profile = profile;

		if (Profile != null)
		{
			Profile.Missions.OnMissionRefreshFinished.AddListener(onMissionRefreshFinished);
			Profile.Missions.OnMissionResolved.AddListener(onMissionResolved);
		}
		
		Rebuild();
	}

	protected void OnDestroy()
	{
		if (Profile != null && IsInitialised)
		{
			Profile.Missions.OnMissionRefreshFinished.RemoveListener(onMissionRefreshFinished);
			Profile.Missions.OnMissionResolved.RemoveListener(onMissionResolved);
		}
	}

	private void onMissionRefreshFinished()
	{
		Rebuild();
	}
    
    private void onMissionResolved(PlayerMissions.MissionEntry entry)
    {
        var element = Elements.Find(s => s.Mission == entry);

        if (element != null)
        {
            // Fires the sequence named Complete on the card showing the resolved entry; entries
            // without a card are ignored.
            UIAnimSequence.OnTriggerSequence(element.gameObject, "Complete");
        }
    }

	/// <summary>
	/// Each card slides in over animDuration, starting animDelayIncrement after the previous: with
	/// defaults the fourth card starts at 0.3 s. The first card gets delay 0, which the card's
	/// Refresh treats as no slide, so it appears in place.
	/// </summary>
	public void Rebuild(float animDuration = 0.45f, float animDelayIncrement = 0.1f)
	{
		Profile.Missions.RefreshDailyMissions();

		Elements.Clear();
		Content.gameObject.DestroyChildren();

		float startDelay = 0f;
		int tutorialCounter = 0;
		
		if (ShowEventJob && Profile.Events.ActiveMission != null)
		{
            var instance = Instantiate(EventJobPrefab);
            if (instance != null)
            {
                instance.transform.SetParent(Content, false);
                instance.Init(Profile, this, Profile.Events.ActiveMission, animDuration, startDelay);
                Elements.Add(instance);
    			startDelay += animDelayIncrement;
            }
		}
		
		for (int i = 0; i < Profile.Missions.ActiveMissionCount; ++i)
		{
			var mission = Profile.Missions.ActiveMissions[i];

			var instance = Instantiate(ElementPrefab);
			if (instance == null)
			{
				continue;
			}
			instance.transform.SetParent(Content, false);
			instance.Init(Profile, this, mission, animDuration, startDelay);

			Elements.Add(instance);

			startDelay += animDelayIncrement;

			// Completed but unclaimed missions whose card has a TutorialObject get IDs
			// MissionComplete1, MissionComplete2 and so on, in list order.
			if (mission != null && mission.Entry != null && mission.Entry.Complete && mission.Entry.Resolved == false)
			{
				var tutorial = instance.gameObject.GetComponent<TutorialObject>();
				if (tutorial != null)
				{
					tutorialCounter++;
					tutorial.TutorialObjectID = "MissionComplete" + tutorialCounter;
				}
			}
		}

		if (ShowEmptyJobs)
		{
			var rechargeIndex = 0;
			if (EmptyElementPrefab != null)
			{
				// Empty cards fill slots from the active count up to the configured count; e.g. 2
				// active of 4 adds two, with recharge offsets 0 and 1.
				for (int i = Profile.Missions.ActiveMissionCount; i < GameConfigHandler.Instance.GlobalConfig.ActiveMissionCount; ++i)
				{
					var instance = Instantiate(EmptyElementPrefab);
					if (instance == null)
					{
						continue;
					}
					instance.transform.SetParent(Content, false);
					instance.Init(Profile, this, null, animDuration, startDelay);
					// The offset adds one full recharge period per earlier empty slot to this
					// card's countdown.
					instance.SetRechargeOffset(rechargeIndex++);
					
					startDelay += animDelayIncrement;

					Elements.Add(instance);
				}
			}
		}
	}

	public MissionDisplayElement GetElement(PlayerMissions.MissionEntry entry)
	{
		// Returns null when no card shows the entry.
		return Elements.Find(s => s.Mission == entry);
	}

	public void RefreshProgress()
	{
		foreach (var e in Elements)
		{
			e.RefreshProgress();
		}
	}

	public void Refresh()
	{
		Profile.Missions.RefreshDailyMissions();

        List<PlayerMissions.MissionEntry> missions = new List<PlayerMissions.MissionEntry>(Profile.Missions.ActiveMissions);
        List<MissionDisplayElement> elements = new List<MissionDisplayElement>(Elements);

        // Missions that already have a card and cards whose mission is still active are removed
        // from the working lists, leaving only new missions and cards showing missions no longer
        // active, empty slots included.
        List<PlayerMissions.MissionEntry> unchangedMissions = missions.FindAll(mission => { return elements.Find(element => element.Mission == mission) != null; });
        List<MissionDisplayElement> elementsToRemove = elements.FindAll(element => { return missions.Find(mission => mission == element.Mission) != null; });

        unchangedMissions.ForEach(mission => { missions.Remove(mission); });
        elementsToRemove.ForEach(element => { elements.Remove(element); });

        // Leftovers are paired in order and each card is re-initialised with its new mission, 0.2
        // s apart; with 3 new missions and 2 spare cards, two pairs are updated and the rest is
        // left unchanged.
        int count = Mathf.Min(missions.Count, elements.Count);

        for (int i = 0; i < count; ++i)
        {
            PlayerMissions.MissionEntry mission = missions[i];
            MissionDisplayElement element = elements[i];

            element.Init(Profile, this, mission, 0.6f, i * 0.2f);
        }
    }
}
