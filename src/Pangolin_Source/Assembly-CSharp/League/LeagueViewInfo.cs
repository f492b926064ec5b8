/*
 * A popup with one league room's details. Activate shows it and fills the title, boss name,
 * description, reward heading, currency amounts and three icons from the template. Close only
 * hides it. LeagueElement's info button calls Activate with its own template.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Logger = TorviNex.Logger.Logger;
using com.torvinex.pangolin.config;
using Object = UnityEngine.Object;

public class LeagueViewInfo : MonoBehaviour
{
	[SerializeField]
	private Text TitleText;

	[SerializeField]
	private Text NameText;

	[SerializeField]
	private Text DescText;

	[SerializeField]
	private Text RewardText;

	[SerializeField]
	private Text SoftCurrencyAmount;

	[SerializeField]
	private Text PremiumCurrencyAmount;

	[SerializeField]
	private Image TrophyIcon;

	[SerializeField]
	private Image CharIcon;

	[SerializeField]
	private Image GangIcon;

	public void Activate(LeagueRoomTemplate template)
	{
		base.gameObject.SetActive(true);
		Lang.SetTran(this.TitleText, template.Name);
		Lang.SetTran(this.NameText, template.BossName);
		Lang.SetTran(this.DescText, template.Description);
		this.RewardText.text = string.Format(Lang.Tran("leagueview-rewardsfordefeating", "Rewards for defeating {0}"), Lang.Tran(template.BossName));
		// Unlike the promotion dialog, Rewards and its entries are not null-checked here. When a
		// currency type is absent, its label keeps the text from the previously shown template.
		Resource softCurrencyReward = ArrayUtils.Find<Resource>(template.Rewards, (Resource s) => s.type == ResourceType.SoftCurrency1);
		if (softCurrencyReward != null)
		{
			// Plain ToString, so unlike the other league screens the amount has no comma grouping.
			this.SoftCurrencyAmount.text = softCurrencyReward.amount.ToString();
		}
		Resource premiumCurrencyReward = ArrayUtils.Find<Resource>(template.Rewards, (Resource s) => s.type == ResourceType.PremiumCurrency);
		if (premiumCurrencyReward != null)
		{
			this.PremiumCurrencyAmount.text = premiumCurrencyReward.amount.ToString();
		}
		ResourceCache.LoadSpriteIntoImage(template.WheelIcon, this.TrophyIcon);
		// Only the boss portrait is loaded with Scene scope; the other icons use the default.
		ResourceCache.LoadSpriteIntoImage(template.BossPortrait, this.CharIcon, ResourceCache.Scope.Scene);
		ResourceCache.LoadSpriteIntoImage(template.GangIcon, this.GangIcon);
	}

	public void Close()
	{
		base.gameObject.SetActive(false);
	}
}
