/*
 * Fills an event panel. Set(EventTemplate) writes event-wide text and art. Set(MissionEntryTO,
 * MissionTemplate) switches between the active and inactive mission views, fills in progress and
 * rewards, and lets a mission's overrides replace the event art. Those overrides stick only if
 * this call comes after Set(EventTemplate). SetTime shows or hides the countdown. Writes go
 * through SetElement helpers that skip unassigned widgets and empty sprite names, so a prefab may
 * leave any of them out.
 */
using System;

using com.torvinex.pangolin.config;
using com.torvinex.pangolin.ui;
using pangolin.Utility;
using com.torvinex.pangolin.model;

using UnityEngine;
using UnityEngine.UI;

public class EventStateElement : MonoBehaviour
{
  [SerializeField]
  private string RemainingTimeLang = string.Empty;

  [SerializeField]
  private string RemainingTimeLangFallback = string.Empty;

  [SerializeField]
  private Text Title;

  [SerializeField]
  private Text Desc;

  [SerializeField]
  private Text JobTitle;

  [SerializeField]
  private Text JobDesc;

  [SerializeField]
  private Text JobProgress;

  [SerializeField]
  private Image JobFiller;

  [SerializeField]
  private Color TrackerColor = Color.green;
    
  [SerializeField]
  private Text TimeRemaining;

  [SerializeField]
  private Image EventImage;

  [SerializeField]
  private Image CharacterImage;
    
  [SerializeField]
  private Image CharacterBgImage;

  [SerializeField]
  private Image VehicleImage;

  [SerializeField]
  private Image EventStampImage;

  [SerializeField]
  private GameObject MissionActiveRoot;

  [SerializeField]
  private GameObject MissionInactiveRoot;

  [SerializeField]
  private Text AllMissionsComplete;

  [SerializeField]
  private Text EventCompleted;

  [SerializeField]
  private Image ClaimButtonImage;

  [SerializeField]
  private ResourceSymbol[] ResourceRewards;
  
  [SerializeField]
  private Button ExternalUrlButton;

  [SerializeField]
  private ChestAmountIcon rewardChestAmountIcon;
    
  private string externalUrl;
  
  public void Set(EventTemplate eventTemplate)
  {
    if (eventTemplate != null)
    {
      SetElement(Title, Lang.Tran(eventTemplate.Name));
      SetElement(Desc, Lang.Tran(eventTemplate.Desc));

      SetElement(EventImage, eventTemplate.Image);
      SetElement(CharacterImage, eventTemplate.CharacterSprite);
      SetElement(CharacterBgImage, eventTemplate.CharacterBgSprite);
      SetElement(VehicleImage, eventTemplate.VehicleSprite);
      SetElement(EventStampImage, eventTemplate.MissionStampSprite);
      SetElement(AllMissionsComplete, Lang.Tran(eventTemplate.AllMissionsCompleted));
      SetElement(EventCompleted, Lang.Tran(eventTemplate.EventEnded));
    }
  }

  public void Set(MissionEntryTO entry, MissionTemplate template)
  {
    // A missing entry or template shows the inactive view, for example when there is no current
    // mission.
    if (entry == null || template == null)
    {
      GameObjectUtils.SetActiveIfExists(MissionActiveRoot, false);
      GameObjectUtils.SetActiveIfExists(MissionInactiveRoot, true);
      GameObjectUtils.SetActiveIfExists(ExternalUrlButton, true);
    }
    else 
    {
      GameObjectUtils.SetActiveIfExists(MissionActiveRoot, true);
      GameObjectUtils.SetActiveIfExists(MissionInactiveRoot, false);
      // The claim button image shows only for a completed mission.
      GameObjectUtils.SetActiveIfExists(ClaimButtonImage, entry.Complete);
      GameObjectUtils.SetActiveIfExists(ExternalUrlButton, template.EventOverrides != null && !string.IsNullOrEmpty(template.EventOverrides.ExternalLinkUrl));

      // Mission
      SetElement(JobTitle,     Lang.Tran(template.Name));
      // The translated description is a format string whose {0} receives the mission's target
      // amount as text.
      SetElement(JobDesc,      string.Format(Lang.Tran(template.Desc), ConfigExtensions.GetAmountAsText(template)));
      // Progress counts from entry.Start. With Start 10, Current 25 and a target of 50, this shows
      // "15/" in the tracker colour followed by "50".
      SetElement(JobProgress,  string.Format("<color=#{0}>{1}/</color>{2}", 
        UnityStringUtils.GetHexFromColor(TrackerColor), 
        ConfigExtensions.GetAmountAsText(template, entry.Current - entry.Start),
        ConfigExtensions.GetAmountAsText(template))
      );

      // In the same example the fill is 15/50 = 0.3. The clamp keeps it within 0 to 1 when
      // progress overshoots the target or goes below the start.
      SetElementFill(JobFiller, Mathf.Clamp01((float)(entry.Current - entry.Start) / template.Amount));

      // Slot i is shown only when the template has a reward at index i. Rewards beyond the number
      // of slots are not shown. Amounts are scaled to the player's level when
      // RewardsScaleWithLevel is set.
      for (int i = 0; i < ResourceRewards.Length; i++)
      {
        bool isActive = template.Rewards.Length > i;
        ResourceRewards[i].gameObject.SetActive(isActive);

        if (isActive)
        {
          int amount = template.RewardsScaleWithLevel ? RewardUtil.GetModifiedCurrencyAmountAtCurrentLevel(template.Rewards[i]) : template.Rewards[i].amount;
          ResourceRewards[i].Set(template.Rewards[i].type, amount);
        }
      }

      // Cleared first, so a mission without overrides does not keep the link of a mission shown
      // earlier.
      externalUrl = string.Empty;

      // Each override replaces the event art only when it is non-null, and SetElement also ignores
      // empty names.
      if (template.EventOverrides != null)
      {
        if (template.EventOverrides.BackgroundImage != null)
        {
          SetElement(EventImage, template.EventOverrides.BackgroundImage);
        }
        
        if (template.EventOverrides.CharacterSprite != null)
        {
          SetElement(CharacterImage, template.EventOverrides.CharacterSprite);
        }
        
        if (template.EventOverrides.CharacterBgSprite != null)
        {
          SetElement(CharacterBgImage, template.EventOverrides.CharacterBgSprite);
        }
        
        if (template.EventOverrides.VehicleSprite != null)
        {
          SetElement(VehicleImage, template.EventOverrides.VehicleSprite);
        }
        
        if (template.EventOverrides.MissionStampSprite != null)
        {
          SetElement(EventStampImage, template.EventOverrides.MissionStampSprite);
        }
        
        // May be null or empty, in which case the button click does nothing.
        externalUrl = template.EventOverrides.ExternalLinkUrl;
      }
    }
    
    if (rewardChestAmountIcon)
    {
      // we only display the chest reward on the mission item when a user hasn't consumed it yet
      rewardChestAmountIcon.Setup(template != null && template.ChestReward != null && App.Instance.Profile.RewardCounter.CanConsumeChest(template.ChestReward) ? 
        template.ChestReward : null);
    }
  }
  
  public void OnExternalUrlButtonClick()
  {
    if (!string.IsNullOrEmpty(externalUrl))
    {
      Application.OpenURL(externalUrl);
    }
  }

  /// <summary>
  /// A null span hides the label. Otherwise the translated format receives a friendly time string
  /// as {0}.
  /// </summary>
  public void SetTime(TimeSpan? timeSpan)
  {
    if (TimeRemaining != null)
    {
      TimeRemaining.enabled = timeSpan != null;
    }

    if (timeSpan != null)
    {
      SetElement(TimeRemaining, string.Format(Lang.Tran(RemainingTimeLang, RemainingTimeLangFallback), DateUtils.CreateFriendlyTimeSpanString((TimeSpan)timeSpan)));
    }
  }

  private void SetElement(Text label, string text)
  {
    if (label != null)
    {
      label.text = text;
    }
  }

  private void SetElementFill(Image filler, float progress)
  {
    if (filler != null)
    {
      filler.fillAmount = progress;
    }
  }

  /// <summary>
  /// An empty sprite name keeps whatever the image already shows, which is what lets mission
  /// overrides fall back to the event art.
  /// </summary>
  private void SetElement(Image image, string sprite)
  {
    if (image != null && !string.IsNullOrEmpty(sprite))
    {
      ResourceCache.LoadSpriteIntoImage(sprite, image);
    }
  }
}
