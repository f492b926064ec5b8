/*
 * Builds the scrolling league map when the dialog starts. It sorts the configured rooms from
 * highest tier to lowest and stacks a top piece, one LeagueElement per room and a bottom piece
 * under Content. It then tweens the scroll toward the current tier. PlayAnims only takes effect if
 * called before Start, because the flag is read only there.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Logger = TorviNex.Logger.Logger;
using com.torvinex.pangolin.config;
using Object = UnityEngine.Object;

public class LeagueViewDialog : BaseDialog
{
	[SerializeField]
	private GameObject Content;

	[SerializeField]
	private GameObject LeagueElementPrefab;

	[SerializeField]
	private GameObject LeagueBottomElementPrefab;

	[SerializeField]
	private GameObject LeagueTopElementPrefab;

	[SerializeField]
	private ScrollRect ScrollRect;

	[SerializeField]
	public LeagueViewInfo InfoPopup;

	private bool ShouldPlayAnims;

	protected override bool CanCloseFromEscKey
	{
		get
		{
			return true;
		}
	}

	protected override void Start()
	{
		base.Start();
		// The sort runs on a copy, so the config database keeps its own order.
		List<LeagueRoomTemplate> configs = new List<LeagueRoomTemplate>(GameConfigHandler.Instance.Data.LeagueRoomDatabase);
		// Descending by tier, so the highest tier sits at the top of the content.
		configs.Sort((LeagueRoomTemplate lhs, LeagueRoomTemplate rhs) => rhs.Tier.CompareTo(lhs.Tier));
		int currentTier = App.Instance.Profile.LeagueTier;
		GameObject topInstance = Object.Instantiate(LeagueTopElementPrefab);
		topInstance.transform.SetParent(Content.transform, false);
		for (int i = 0; i < configs.Count; i++)
		{
			LeagueRoomTemplate template = configs[i];
			GameObject clone = Object.Instantiate(LeagueElementPrefab);
			clone.transform.SetParent(Content.transform, false);
			LeagueElement element = clone.GetComponent<LeagueElement>();
			// The next item in the list is the next lower tier. Its CityPath drives this element's
			// lower connector, and the lowest element falls back to 1.
			LeagueRoomTemplate otherConfig = ((i + 1 >= configs.Count) ? null : configs[i + 1]);
			element.Init(template, (otherConfig != null) ? otherConfig.CityPath : 1, InfoPopup);
			if (ShouldPlayAnims)
			{
				// The tier just below the current one plays the defeat animation, and the current
				// tier plays the promote animation.
				if (template.Tier + 1 == currentTier)
				{
					element.PlayDefeatAnimation();
				}
				else if (template.Tier == currentTier)
				{
					element.PlayPromoteAnimation();
				}
			}
		}
		GameObject bottomInstance = Object.Instantiate(LeagueBottomElementPrefab);
		bottomInstance.transform.SetParent(Content.transform, false);
		// For example, 10 rooms and current tier 4 give 1/11.8 × 3 ≈ 0.254. Tier 1 gives 0, the
		// bottom of the vertical scroll, and Clamp01 caps large values at 1.
		float interp = Mathf.Clamp01(1f / ((float)configs.Count + 1.8f) * (float)(currentTier - 1));
		DOTween.To(() => ScrollRect.verticalNormalizedPosition, delegate(float a)
		{
			ScrollRect.verticalNormalizedPosition = a;
		}, interp, 0.3f).SetEase(Ease.InOutQuad);
	}

	internal void PlayAnims()
	{
		ShouldPlayAnims = true;
	}
}
