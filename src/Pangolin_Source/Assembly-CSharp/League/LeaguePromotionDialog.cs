/*
 * Shows the reward screen after reaching a league tier. Set finds the room template for the tier,
 * fills the title, boss image and currency labels, then starts RewardCoroutine. That coroutine
 * waits for the opening transition and grants each reward through the profile with a flying
 * effect. It then waits three seconds and closes the dialog. If no template matches the tier, Set
 * logs an error and closes at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Logger = TorviNex.Logger.Logger;
using com.torvinex.pangolin.config;
using Object = UnityEngine.Object;

public class LeaguePromotionDialog : BaseDialog
{
	public Text LeagueInfoLabel;

	public Image BossImage;

	public GameObject SoftCurrencyRoot;

	public GameObject PremiumCurrencyRoot;

	public GameObject XPCurrencyRoot;

	public Text SoftCurrencyLabel;

	public Text PremiumCurrencyLabel;

	public Text XPCurrencyLabel;

	public RewardEffects RewardEffects;

	public void Set(int tier)
	{
		// Returns the first template with a matching tier and skips null entries in the database.
		LeagueRoomTemplate leagueRoomTemplate = ArrayUtils.Find<LeagueRoomTemplate>(GameConfigHandler.Instance.Data.LeagueRoomDatabase, (LeagueRoomTemplate s) => s != null && s.Tier == tier);
		if (leagueRoomTemplate == null)
		{
			Logger.ErrorCh("config", "Room config not found for tier", tier);
			Close();
		}
		else
		{
			if (LeagueInfoLabel != null)
			{
				// For example, a name translating to "Docks" becomes "DOCKS RECLAIMED!". A null
				// translation gives an empty name rather than an exception.
				LeagueInfoLabel.text = string.Format(Lang.Tran("league-reclaimed", "{0} RECLAIMED!"), (Lang.Tran(leagueRoomTemplate.Name) ?? string.Empty).ToUpper());
			}
			if (BossImage != null)
			{
				ResourceCache.LoadSpriteIntoImage(leagueRoomTemplate.BossPortrait, BossImage);
			}
			// Each lookup takes the first reward of one type. The matching root is hidden when
			// there is none. Only soft currency, premium currency and XP have labels, but
			// RewardCoroutine still grants every entry in Rewards.
			Resource softCurrencyReward = (leagueRoomTemplate.Rewards != null) ? ArrayUtils.Find<Resource>(leagueRoomTemplate.Rewards, (Resource s) => s != null && s.type == ResourceType.SoftCurrency1) : null;
			Resource premiumCurrencyReward = (leagueRoomTemplate.Rewards != null) ? ArrayUtils.Find<Resource>(leagueRoomTemplate.Rewards, (Resource s) => s != null && s.type == ResourceType.PremiumCurrency) : null;
			Resource xpCurrencyReward = (leagueRoomTemplate.Rewards != null) ? ArrayUtils.Find<Resource>(leagueRoomTemplate.Rewards, (Resource s) => s != null && s.type == ResourceType.Xp) : null;
			GameObjectUtils.SetActiveIfExists(SoftCurrencyRoot, softCurrencyReward != null);
			GameObjectUtils.SetActiveIfExists(PremiumCurrencyRoot, premiumCurrencyReward != null);
			GameObjectUtils.SetActiveIfExists(XPCurrencyRoot, xpCurrencyReward != null);
			if (softCurrencyReward != null && SoftCurrencyLabel != null)
			{
				SoftCurrencyLabel.text = StringUtils.AddCommasToNumber(softCurrencyReward.amount);
			}
			if (premiumCurrencyReward != null && PremiumCurrencyLabel != null)
			{
				PremiumCurrencyLabel.text = StringUtils.AddCommasToNumber(premiumCurrencyReward.amount);
			}
			if (xpCurrencyReward != null && XPCurrencyLabel != null)
			{
				XPCurrencyLabel.text = StringUtils.AddCommasToNumber(xpCurrencyReward.amount);
			}
			StartCoroutine(RewardCoroutine(leagueRoomTemplate.Rewards));
		}
	}

	/// <summary>
	/// Rewards are granted one at a time, each AddResource finishing before the next starts. With
	/// three rewards, closing takes at least 0.6 s plus the final 3 s after the transition.
	/// </summary>
	private IEnumerator RewardCoroutine(Resource[] rewards)
	{
		while (TransitionIn.IsPlaying())
		{
			yield return null;
		}
		if (rewards != null)
		{
			foreach (Resource res in rewards)
			{
				yield return StartCoroutine(AddResource(res, 0.2f));
			}
		}
		yield return new WaitForSeconds(3f);
		Close();
	}

	private IEnumerator AddResource(Resource resource, float delay)
	{
		// Also waits on the base dialog's IsTransitionActive before reading the reward, then adds
		// the per-reward delay.
		while (IsTransitionActive())
		{
			yield return null;
		}
		ResourceType type = resource.type;
		int amount = resource.amount;
		yield return new WaitForSeconds(delay);
		// The effect starts from GetOrigin's rect for this type.
		App.Instance.Profile.ProcessReward(RewardEffects, new RewardEffects.RewardEffectParameters(type, amount, 0, 0f, 0.65f, GetOrigin(type), null, true));
	}

	/// <summary>
	/// Only premium currency and SoftCurrency1 have an origin here. XP and every other type return
	/// null, so no start rect comes from this dialog.
	/// </summary>
	public RectTransform GetOrigin(ResourceType type)
	{
		if (type == ResourceType.PremiumCurrency)
		{
			return PremiumCurrencyRoot.transform as RectTransform;
		}
		if (type != ResourceType.SoftCurrency1)
		{
			return null;
		}
		return SoftCurrencyRoot.transform as RectTransform;
	}
}
