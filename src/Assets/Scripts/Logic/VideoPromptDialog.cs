using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using UnityEngine.UI;

/// <summary>
/// Offers the player a video ad for the video event's reward. Watching plays the ad (the profile's ads award the
/// reward once it has been watched to its end); either way the prompt closes.
/// </summary>
public class VideoPromptDialog : BaseDialog
{
    public Text RewardName;
    public Image RewardIcon;
    public Button WatchButton;
    public Button CloseButton;

    private VideoEventTemplate eventTemplate;

    /// <summary>
    /// Shows the offer of the event, on the race's results or (with no race) in the menus.
    /// </summary>
    public void Show(VideoEntryTO videoEntry, VideoEventTemplate template, GameSessionModel gameSession)
    {
        eventTemplate = template;
        // With no reward the name and icon stay as in the prefab.
        if (template.Reward != null)
        {
            Lang.SetTran(RewardName, template.Reward.ChestName);
            ResourceCache.LoadSpriteIntoImage(template.Reward.Icon, RewardIcon);
        }
        // Each call to Show adds these listeners again.
        WatchButton.onClick.AddListener(Watch);
        CloseButton.onClick.AddListener(Close);
    }

    private void Watch()
    {
        // The start is tracked only when WatchVideo returns true; the prompt closes either way.
        if (App.Instance.Profile.Videos.WatchVideo())
        {
            PangolinAnalytics.TrackAdStart(AdsType.RewardedVideo,
                eventTemplate.EventDuration > 0 ? eventTemplate.EventDuration : 0,
                eventTemplate.Reward != null ? eventTemplate.Reward.id : null);
        }
        Close();
    }
}
