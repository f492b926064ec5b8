/*
 * Draws one league tier as a node on the league map. Init compares the profile's LeagueTier with
 * the template's Tier to choose a look: complete (the profile is past this tier), active (equal)
 * or locked. It then fills the texts and sprites, shows the path connectors, tints them and wires
 * the info button to a shared LeagueViewInfo popup. The two Play methods fire optional animation
 * sequences and are called after Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Logger = TorviNex.Logger.Logger;
using com.torvinex.pangolin.config;
using Object = UnityEngine.Object;

public class LeagueElement : MonoBehaviour
{
	[SerializeField]
	private Image[] CharacterSprites;

	[SerializeField]
	private Text CharacterText;

	[SerializeField]
	private Text LeagueText;

	[SerializeField]
	private Text ScoreText;

	[SerializeField]
	private Image MapSprite;

	[SerializeField]
	private Image CrossSprite;

	[SerializeField]
	private Image[] UpperConnectorImages;

	[SerializeField]
	private Image[] LowerConnectorImages;

	[SerializeField]
	private Image OutlineSprite;

	[SerializeField]
	private Image WheelSprite;

	[SerializeField]
	private Image GangSprite;

	[SerializeField]
	private GameObject[] ActiveRoots;

	[SerializeField]
	private GameObject[] CompleteRoots;

	[SerializeField]
	private GameObject CaptionRoot;

	[SerializeField]
	private Button InfoButton;

	[SerializeField]
	private Image QuestionMark;

	[SerializeField]
	private Color ActiveColor = Color.white;

	[SerializeField]
	private Color CompleteColor = Color.white;

	[SerializeField]
	private Color LockedColor = Color.white;

	[SerializeField]
	private UIAnimSequence Defeat;

	[SerializeField]
	private UIAnimSequence Promoted;

	public void Init(LeagueRoomTemplate template, int prevCityPath, LeagueViewInfo info)
	{
		// For example, with profile tier 3, a tier-2 template is destroyed (complete) and a tier-3
		// template is active. Any higher tier is neither, so it gets the locked look.
		bool isDestroyed = App.Instance.Profile.LeagueTier > template.Tier;
		bool isActive = App.Instance.Profile.LeagueTier == template.Tier;
		Sprite[] sprites = Resources.LoadAll<Sprite>("Characters/Characterstile");
		// Only when BossPortrait is set does each character image get the sprite named after
		// BossPortrait_Half. If no sprite has that name, the images keep their current sprite.
		if (!string.IsNullOrEmpty(template.BossPortrait))
		{
			for (int k = 0; k < this.CharacterSprites.Length; k++)
			{
				Sprite sprite = ArrayUtils.Find<Sprite>(sprites, (Sprite s) => s.name == template.BossPortrait_Half);
				if (sprite != null)
				{
					this.CharacterSprites[k].sprite = sprite;
				}
			}
		}
		Lang.SetTran(this.LeagueText, template.Name);
		// The score is formatted with commas, and "[Number]pts" is the fallback pattern. The text
		// is only visible on the active tier.
		Lang.SetTran(this.ScoreText, "number-points", "Number", StringUtils.AddCommasToNumber(template.BossScoreToBeat), "[Number]pts");
		this.ScoreText.enabled = isActive;
		this.CharacterText.text = ((!isDestroyed) ? Lang.Tran(template.Subtitle) : Lang.Tran(template.Complete));
		if (!string.IsNullOrEmpty(template.BackgroundSprite))
		{
			ResourceCache.LoadSpriteIntoImage(template.BackgroundSprite, this.MapSprite);
		}
		this.CrossSprite.enabled = isDestroyed;
		foreach (GameObject go in this.ActiveRoots)
		{
			go.SetActive(isActive);
		}
		foreach (GameObject go in this.CompleteRoots)
		{
			go.SetActive(isDestroyed);
		}
		// Only the lower connector whose index equals prevCityPath is shown. The dialog passes the
		// next lower tier's CityPath, or 1 for the lowest tier. For example, prevCityPath 2 shows
		// index 2 alone. Its colour is ActiveColor when active, CompleteColor when complete, and
		// LockedColor otherwise.
		for (int i = 0; i < this.LowerConnectorImages.Length; i++)
		{
			this.LowerConnectorImages[i].gameObject.SetActive(prevCityPath == i);
			this.LowerConnectorImages[i].color = ((!isActive) ? ((!isDestroyed) ? this.LockedColor : this.CompleteColor) : this.ActiveColor);
		}
		// Upper connectors follow this template's own CityPath. Unlike the lower ones, an active
		// tier tints them with LockedColor.
		for (int j = 0; j < this.UpperConnectorImages.Length; j++)
		{
			this.UpperConnectorImages[j].gameObject.SetActive(template.CityPath == j);
			this.UpperConnectorImages[j].color = ((!isActive) ? ((!isDestroyed) ? this.LockedColor : this.CompleteColor) : this.LockedColor);
		}
		this.OutlineSprite.color = ((!isDestroyed) ? this.LockedColor : this.CompleteColor);
		ResourceCache.LoadSpriteIntoImage(template.WheelIcon, this.WheelSprite);
		ResourceCache.LoadSpriteIntoImage(template.GangIcon, this.GangSprite);
		// Locked tiers hide the caption; active and complete tiers show it.
		this.CaptionRoot.SetActive(isDestroyed || isActive);
		// Each Init call adds another listener. The button only accepts clicks on the active tier.
		this.InfoButton.onClick.AddListener(delegate
		{
			info.Activate(template);
		});
		this.InfoButton.interactable = isActive;
		this.QuestionMark.enabled = isActive;
	}

	/// <summary>
	/// The sequence is optional; when it is unassigned, nothing plays.
	/// </summary>
	public void PlayPromoteAnimation()
	{
		if (this.Promoted != null)
		{
			this.Promoted.OnTriggerSequence();
		}
	}

	public void PlayDefeatAnimation()
	{
		if (this.Defeat != null)
		{
			this.Defeat.OnTriggerSequence();
		}
	}
}
