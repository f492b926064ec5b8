/*
 * Shows a follow-up dialog after the player says whether they enjoy the game, then either opens
 * the configured rating link or opens a prefilled feedback email. Activate must run first, because
 * it stores which path applies and sets the bubble text to match. OnYes credits the configured
 * rating reward to the profile at once. It then starts a coroutine that opens the external link,
 * plays the reward display, waits kRewardDelay and closes. OnNo only closes, with no reward.
 */
using System.Collections;
using com.torvinex.pangolin.config;
using com.torvinex.utils;
using UnityEngine;
using UnityEngine.UI;

public class RateGameDialog : BaseDialog
{
    /// <summary>
    /// Used both as the start delay of the reward particle and as the pause after the reward
    /// display before the dialog closes.
    /// </summary>
    public const float kRewardDelay = 0.5f;

    public Text BubbleText;
    public RewardEffects RewardEffects;

    /// <summary>
    /// Set only by Activate; it picks both the bubble text and which coroutine OnYes starts.
    /// </summary>
    bool IsGoodCandidateToRate;

    protected override bool CanCloseFromEscKey { get { return true; } }

    internal void Activate(bool isGoodCandidateToRate)
        {
        IsGoodCandidateToRate = isGoodCandidateToRate;
        if(IsGoodCandidateToRate)
        {
            BubbleText.text = Lang.Tran("rate-game-positive", "Great! You can tell others to join the party! I'll give you a few Gems for the effort!");
        }
        else
        {
            BubbleText.text = Lang.Tran("rate-game-negative", "Sad to hear that... Drop me a mail and we'll use your feedback to make it better!");
        }
    }

    public void OnYes()
    {
        // Blocks further taps so OnYes cannot credit the reward twice while the coroutine runs;
        // the dialog closes at the end rather than being re-enabled.
        CanvasGroup.interactable = false;

        Resource rewardForRating = GameConfigHandler.Instance.GlobalConfig.RewardForRating;
        // The reward goes into the profile before any link opens, so the player keeps it whether
        // or not they finish rating or sending the mail.
        App.Instance.Profile.ApplyResource(rewardForRating.type, rewardForRating.amount, true, false, true);

        // Mandatory since we're modifying an item
        App.Instance.Profile.MarkDirty();

        if(IsGoodCandidateToRate)
        {
            StartCoroutine(RatingProcess(rewardForRating));
        }
        else
        {
            StartCoroutine(FeedbackProcess(rewardForRating));
        }
    }

    public void OnNo()
    {
        Close();
    }

    IEnumerator RatingProcess(Resource resource)
    {
        Application.OpenURL(GameConfigHandler.Instance.GlobalConfig.AndroidRatingURL);
        // The resource is already in the profile; this only plays its display, with a start delay
        // of kRewardDelay and a 0.65 second flight.
        yield return App.Instance.Profile.ProcessReward(RewardEffects, new RewardEffects.RewardEffectParameters(resource.type, resource.amount, 0, kRewardDelay, 0.65f));
        yield return new WaitForSeconds(kRewardDelay);
        Close();
    }

    IEnumerator FeedbackProcess(Resource resource)
    { 
        GiveFeedback();
        // Unlike RatingProcess, this drives RewardEffects directly instead of going through the
        // profile's reward processing; the delay and flight time are the same.
        yield return RewardEffects.AddResource(new RewardEffects.RewardEffectParameters(resource.type, resource.amount, 0, kRewardDelay, 0.65f));
        yield return new WaitForSeconds(kRewardDelay);
        Close();
    }

    public void GiveFeedback()
    {
        var profile = App.Instance.Profile;
        string clide = profile.GetServerOrLocalClide();
        // Body placeholders {0} to {5} are filled in order with the profile name, the clide value,
        // device model, a fixed build label, language and league tier; the subject carries the
        // clide value too.
        SendMail(string.Format(Lang.Tran("feedback-report-subject", "Feedback Report: {0}"), clide), string.Format(Lang.Tran("feedback-report-body", "Hi! \n\nI have some feedback regarding Fastlane:\n\n<enter feedback here>\n\nSincerely, \n{0}. \n\nPlease do not write below this line \n________________________________________________________________________ \nClide: {1}\nDevice: {2}\nVersion: {3}\nLanguage: {4}\nLeague: {5}\n"), profile.Name, clide, SystemInfo.deviceModel, "1.20.1.4082", DeviceSettings.Language, profile.LeagueTier));
    }

    public static void SendMail(string subject, string body)
    {
        // An empty subject or body is dropped by URLPart. If the subject is empty, the body part
        // still starts with '&', giving mailto:address?&body=...
        string mail = "mailto:" + To () + "?" + URLPart ("subject=", subject) + URLPart ("&body=", body);
        Debug.Log(mail);
        Application.OpenURL (mail);
    }

    static string To () { return GameConfigHandler.Instance.Data.SystemConfig.CCSEmailAddress; }

    static string URLPart (string prefix, string body)
    {
        if (string.IsNullOrEmpty (body)) {
            return string.Empty;
        }

        // EscapeURL turns spaces into '+', and each one is rewritten to %20, so 'Hi there' becomes
        // Hi%20there. A literal plus is already escaped as %2B, so the replacement touches only
        // spaces.
        return prefix + WWW.EscapeURL(body).Replace ("+","%20");
    }
}
