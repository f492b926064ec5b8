/*
 * Draws a mission rank as a set of star toggles plus its reward symbols. Init stores the profile
 * and, when asked, calls Refresh with the profile's current mission rank and star resource count.
 * Refresh destroys and recreates every star and reward child. AddStar then lights the next unlit
 * star with a pop, so it relies on Refresh having filled Elements first.
 */
using com.torvinex.pangolin.config;
using com.torvinex.unityui;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MissionStarWidget : MonoBehaviour
{
	public HexLayoutGroup Content;
	public Text Title;
	public MissionStarElement ElementPrefab;
	public PlayerProfile Profile;
	public RectTransform TransitionRoot;
	public Transform RewardsRoot;
	public ResourceSymbol RewardElementPrefab;
	public bool AutoInit;

	public int CurrentCount { get; private set; }
	public int CurrentMax { get; private set; }
	public Vector2 StartAnchorPos { get; private set; }

	private List<MissionStarElement> Elements = new List<MissionStarElement>();

	protected void Awake()
	{
		// Recorded once in Awake, before Start calls Init.
		StartAnchorPos = TransitionRoot.anchoredPosition;
	}

	protected void Start()
	{
		Init(App.Instance.Profile, AutoInit);
	}

	public void Init(PlayerProfile profile, bool refresh = false)
	{
		Profile = profile;

		if (refresh)
		{
			Refresh(Profile.Missions.MissionRank, Profile.Resources.Get(ResourceType.MissionStars));
		}
	}

	public void Refresh(MissionRankTemplate template, int starCount)
	{
		Elements.Clear();
		Content.gameObject.DestroyChildren();

		Title.text = template.name;

		CurrentCount = starCount;
		CurrentMax = template.starCount;

		// Above five stars the hex layout wraps: for 7 stars MaxColumns becomes 7 / 2 + 1 = 4.
		if (CurrentMax > 5)
		{
			Content.MaxColumns = (CurrentMax / 2) + 1;
		}

		for (int i = 0; i < CurrentMax; ++i)
		{
			MissionStarElement instance = Instantiate(ElementPrefab, Content.transform, false) as MissionStarElement;
			// Stars whose index is below the earned count start lit; e.g. 3 of 5 lights indices 0,
			// 1 and 2.
			instance.Set(i < CurrentCount);
			Elements.Add(instance);
		}

		RewardsRoot.gameObject.DestroyChildren();

		for (int i = 0; i < template.Rewards.Length; ++i)
		{
			ResourceSymbol currency = Instantiate(RewardElementPrefab, RewardsRoot, false) as ResourceSymbol;
			if (currency != null)
			{
				currency.Set(template.Rewards[i].type, template.Rewards[i].amount);
			}
		}
	}

	public void AddStar()
	{
		if (CurrentCount < CurrentMax)
		{
			// Post-increment lights the star at the old count, then advances it; once the count
			// reaches the max, further calls do nothing.
			Elements[CurrentCount++].Set(true, true);
		}
	}
}
