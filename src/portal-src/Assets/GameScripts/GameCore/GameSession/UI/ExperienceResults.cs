/*
 * Plays the results screen as a queue of coroutine steps that a SequenceRunner runs one after
 * another. Activate snapshots the player's XP and level templates, sets the starting bar and
 * labels, and queues these steps: a currency tally, one step per rival beaten with positive XP, a
 * step for each mission reported through OnMissionResolved, a bonus-XP step, and an end step that
 * calls Complete. The queue starts only when the intro sequence finishes. Each XP step passes its
 * amount to StartXPSequence, which walks CurrentXP across level thresholds. A click sets
 * IsSkipped, which finishes the running tweens and shortens the waits in the current step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.torvinex.pangolin.config;
using DG.Tweening;
using System.Linq;
using System;
using com.torvinex.pangolin.util;
using UnityEngine.UI;

/// <summary>
/// Shows how much the player's level has increased and which rivals he beat.
/// Sequences:
/// 1. Previous level, bonus XP, beaten rivals... all come in loop.
/// 2. Level increasing and XP progress bar.
/// 3. Final level display result.
/// </summary>
public class ExperienceResults : BaseResults
{
    #region RIVAL VARS

    [Header("Rival Vars")]

    public UIAnimSequence RivalSequence;  // Entire root element with rival's stats in it

    public Image RivalImage;

    public Text RivalName;

    #endregion

    #region BONUSXP VARS

    [Header("BonusXP Vars")]

    public UIAnimSequence BonusXPSequence;

    public Image BonusXPImage;

    public Text BonusXPAmount;

    #endregion

    #region MISSION VARS

    [Header("Mission Vars")]

    public UIAnimSequence MissionSequence;  // Entire root element with the completed mission's stats in it

    public Text MissionName;

    #endregion

    #region XP VARS

    [Header("XP Vars")]

    public Image ProfilePic;

    public Image XPFillImage;

    public Text XPLevel;

    public Text XPAmount;

    public UIAnimSequence XPSequence;

    public RewardEffects RewardEffects;

    [Header("Currency Vars")]

    public Text SoftCurrency1Label;
    public Text PremiumCurrencyLabel;
    public UIAnimSequence SoftCurrencySequence;
    public UIAnimSequence PremiumCurrencySequence;

    /// <summary>
    /// Holds the queued steps in the order Activate appends them; nothing runs until
    /// OnIntroComplete activates it.
    /// </summary>
    public readonly SequenceRunner SequenceRunner = new SequenceRunner();

    #endregion

    //--- Results runtime state vars.
    private bool IsSkipped;

    /// <summary>
    /// Running value shown on the soft currency label; mission rewards tally upward from it, so it
    /// must already hold the session total when a mission step runs.
    /// </summary>
    private int CurrentSoftCurrency1;

    private int CurrentPremiumCurrency;

    /// <summary>
    /// Total XP, not XP within the level; the labels show it minus CurrentLevelTemplate.XpRequired.
    /// </summary>
    private int CurrentXP = 0;

    private int CurrentLevel = 0;

    private PlayerLevelTemplate CurrentLevelTemplate;

    private PlayerLevelTemplate NextLevelTemplate;

    private int NextXP
    {
        // int.MaxValue when there is no next level, so no XP amount can reach the next threshold.
        get { return NextLevelTemplate != null ? NextLevelTemplate.XpRequired : int.MaxValue; }
    }

    private float CurrentXPProgress
    {
        // Fraction of the current level already earned; the float cast on the numerator avoids
        // integer division. For example, with 1000 required for this level, 1500 for the next and
        // CurrentXP 1200, the result is 200 / 500 = 0.4.
        get { return (float)(CurrentXP - CurrentLevelTemplate.XpRequired) / (NextXP - CurrentLevelTemplate.XpRequired); }
    }

    /// <summary>
    /// Tweens a click must finish at once; Tally and StartXPSequence add tweens here only while not
    /// skipped, and Update completes and clears them.
    /// </summary>
    private List<Tween> ActiveTweens = new List<Tween>();

    public override void Activate(bool playOut = true)
    {
        base.Activate(playOut);

        XPSequence.PreloadSequence(false);
        BonusXPSequence.PreloadSequence(true);
        RivalSequence.PreloadSequence(true);
        MissionSequence.PreloadSequence(true);
        SoftCurrencySequence.PreloadSequence(false);
        PremiumCurrencySequence.PreloadSequence(false);
        IntroSequence.Events.OnSequenceComplete.AddListener(OnIntroComplete);

        // The listener is added before ResolveMissions runs, so missions resolved there are
        // queued; each one lands wherever the queue stands when the event fires. Complete removes
        // the listener.
        GameSession.Player.Missions.OnMissionResolved.AddListener(OnMissionResolved);

        // Both labels start at zero because StartSequence tallies them up from 0.
        SoftCurrency1Label.text = PremiumCurrencyLabel.text = "0";

        if (ProfilePic)
        {
            ResourceCache.LoadSpriteIntoImage(GameSession.Player.ProfileImage, ProfilePic);
        }

        CurrentXP = GameSession.Player.Resources.Get(ResourceType.Xp);
        CurrentLevel = GameSession.Player.Resources.Level;
        CurrentLevelTemplate = GameSession.Player.Resources.GetLevel(CurrentLevel);
        // Null here is treated as the top level: the bar is shown empty and StartXPSequence skips
        // its loop.
        NextLevelTemplate = GameSession.Player.Resources.GetLevel(CurrentLevel + 1);

        if (NextLevelTemplate != null)
        {
            XPFillImage.fillAmount = CurrentXPProgress;
            XPAmount.text = string.Format("{0}/{1}", CurrentXP - CurrentLevelTemplate.XpRequired, NextXP - CurrentLevelTemplate.XpRequired);
        }
        else
        {
            XPFillImage.fillAmount = 0f;
            XPAmount.text = string.Empty;
        }

        XPLevel.text = string.Format("{0}", CurrentLevel);

        SequenceRunner.QueueAppend(StartSequence);

        foreach (GameSessionModel.RivalBeaten rivalBeaten in GameSession.RivalsBeaten)
        {
            // Rivals that gave zero or negative XP get no step.
            if (rivalBeaten.XP <= 0)
                continue;

            SequenceRunner.QueueAppend(RivalBeatenSequence, rivalBeaten);
        }

        var missingRewards = new List<PlayerMissions.MissionEntry>();
        GameSession.Player.Missions.ResolveMissions(ref missingRewards, MissionCategoryType.Legacy);
        GameSession.Player.Missions.ResolveMissions(ref missingRewards, MissionCategoryType.Tutorial, true);

        // The bonus step is queued after the rival steps and only when the bonus XP is positive.
        if (GameSession.XPRival.XP > 0)
        {
            SequenceRunner.QueueAppend(BonusXPGainedSequence, GameSession.XPRival);
        }

        // Must stay last because it calls Complete and ends the screen.
        SequenceRunner.QueueAppend(EndSequence);
    }

    private void OnIntroComplete()
    {
        SequenceRunner.Activate(App.Instance.CoroutineRunner);
    }

    public Tween TallySoftCurrency1()
    {
        CurrentSoftCurrency1 = GameSession.SessionResources.Get(ResourceType.SoftCurrency1);
        // Stores the session total in CurrentSoftCurrency1 so later mission rewards continue
        // counting from it; the currency animation is triggered when the count starts.
        return Tally(SoftCurrency1Label, 0, CurrentSoftCurrency1).OnStart(() =>
        {
            SoftCurrencySequence.OnTriggerSequence();
        });
    }

    public Tween TallyPremiumCurrency1()
    {
        CurrentPremiumCurrency = GameSession.SessionResources.Get(ResourceType.PremiumCurrency);
        return Tally(PremiumCurrencyLabel, 0, CurrentPremiumCurrency).OnStart(() =>
        {
            PremiumCurrencySequence.OnTriggerSequence();
        });
    }

    /// <summary>
    /// Counts the label from one number to another over 0.45 seconds. Once the screen is skipped,
    /// the tween is completed at once with its callbacks instead of being tracked.
    /// </summary>
    private Tween Tally(Text label, int from, int to, string format = "{0:0}")
    {
        var tween = label.DoCountText(from, to, 0.45f, format);
        if (IsSkipped)
        {
            tween.Complete(true);
        }
        else
        {
            ActiveTweens.Add(tween);
        }
        return tween;
    }

    private IEnumerator StartSequence()
    {
        // Each step clears IsSkipped as it begins, so a click skips only the step that is running.
        IsSkipped = false;

        Tween tallySoft = TallySoftCurrency1();
        Tween tallyPremium = TallyPremiumCurrency1();

        // Holds the tally on screen for 0.6 seconds, or less if a click sets IsSkipped.
        yield return StartCoroutine(PredicateWait(0.6f, () => !IsSkipped));
    }

    private IEnumerator EndSequence()
    {
        // Sets the final fill directly, with no tween, so the bar is right even if earlier fill
        // tweens were cut short. It then waits one frame before completing.
        XPFillImage.fillAmount = CurrentXPProgress;
        yield return null;

        Complete();
    }

    private void OnMissionResolved(PlayerMissions.MissionEntry missionEntry)
    {
        SequenceRunner.QueueAppend(MissionCompleteSequence, missionEntry);
    }

    /// <summary>
    /// Counts frame time until the duration passes or the predicate turns false; a null predicate
    /// makes this a plain timer. At 60 frames per second, 0.6 seconds is about 36 frames.
    /// </summary>
    private IEnumerator PredicateWait(float duration, Func<bool> pred = null)
    {
        var timer = 0f;
        while (timer < duration && (pred == null || pred()))
        {
            timer += Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator BonusXPGainedSequence(GameSessionModel.RivalBeaten rivalProfile)
    {
        IsSkipped = false;
        ResourceCache.LoadSpriteIntoImage(rivalProfile.EntryModel.PortraitSprite, BonusXPImage);
        BonusXPAmount.text = rivalProfile.XP.ToString();

        BonusXPSequence.OnTriggerSequence();

        // When not skipped, the step waits for the whole XP animation. When skipped, the XP
        // coroutine is started but not awaited, and it runs its level steps at once.
        if (!IsSkipped)
            yield return StartCoroutine(StartXPSequence(rivalProfile.XP));
        else
            StartCoroutine(StartXPSequence(rivalProfile.XP));

        if (!IsSkipped)
            yield return StartCoroutine(PredicateWait(0.6f, () => !IsSkipped));

        // A click during the step jumps the bonus panel animation to its end.
        if (IsSkipped)
            BonusXPSequence.Skip(true);
    }

    /// <summary>
    /// Same flow as the bonus step, but fills the rival panel with the beaten rival's portrait and
    /// leaderboard name.
    /// </summary>
    private IEnumerator RivalBeatenSequence(GameSessionModel.RivalBeaten rivalProfile)
    {
        IsSkipped = false;
        ResourceCache.LoadSpriteIntoImage(rivalProfile.EntryModel.PortraitSprite, RivalImage);
        RivalName.text = LeaderboardUtil.GetName(rivalProfile.EntryModel);

        RivalSequence.OnTriggerSequence();

        if (!IsSkipped)
            yield return StartCoroutine(StartXPSequence(rivalProfile.XP));
        else
            StartCoroutine(StartXPSequence(rivalProfile.XP));

        if (!IsSkipped)
            yield return StartCoroutine(PredicateWait(0.6f, () => !IsSkipped));

        if (IsSkipped)
            RivalSequence.Skip(true);
    }

    private IEnumerator MissionCompleteSequence(PlayerMissions.MissionEntry missionEntry)
    {
        IsSkipped = false;
        MissionName.text = Lang.Tran(missionEntry.Template.Name);

        MissionSequence.OnTriggerSequence();

        // Only soft and premium currency rewards are tallied here; XP is handled below and other
        // reward types are ignored.
        foreach (var reward in missionEntry.Template.Rewards)
        {
            switch (reward.type)
            {
                case ResourceType.SoftCurrency1:
                    // The from argument reads the old value before += updates the field and passes
                    // the new total as the target. For example, 120 plus a reward of 30 tallies
                    // 120 to 150 and leaves the field at 150. The 1.5 second delay holds the count
                    // back while the mission panel animates.
                    Tally(SoftCurrency1Label, CurrentSoftCurrency1, CurrentSoftCurrency1 += reward.amount).SetDelay(1.5f).OnStart(() =>
                    {
                        SoftCurrencySequence.OnTriggerSequence();
                    });
                    break;
                case ResourceType.PremiumCurrency:
                    Tally(PremiumCurrencyLabel, CurrentPremiumCurrency, CurrentPremiumCurrency += reward.amount).SetDelay(1.5f).OnStart(() =>
                    {
                        PremiumCurrencySequence.OnTriggerSequence();
                    });
                    break;
            }
        }

        // Find returns null when the mission has no XP reward, and the null check then skips the
        // XP animation.
        var xpReward = missionEntry.Template.Rewards.Find(s => s.type == ResourceType.Xp);

        if (xpReward != null && xpReward.amount > 0)
        {
            if (!IsSkipped)
                yield return StartCoroutine(StartXPSequence(xpReward.amount));
            else
                StartCoroutine(StartXPSequence(xpReward.amount));
        }

        if (!IsSkipped)
            yield return StartCoroutine(PredicateWait(0.6f, () => !IsSkipped));

        if (IsSkipped)
            MissionSequence.Skip(true);
    }

    /// <summary>
    /// Unless skipped, waits 1.5 seconds (or until a click) and then hands the XP amount to
    /// ProcessReward with RewardEffects. The loop then spends the amount one level at a time,
    /// changing CurrentXP, CurrentLevel and the templates as it goes.
    /// </summary>
    private IEnumerator StartXPSequence(int amount)
    {
        if (!IsSkipped)
        {
            yield return StartCoroutine(PredicateWait(1.5f, () => !IsSkipped));
            App.Instance.Profile.ProcessReward(RewardEffects, new RewardEffects.RewardEffectParameters(ResourceType.Xp, amount));
        }

        if (NextLevelTemplate != null)
        {
            while (amount > 0)
            {
                XPSequence.OnTriggerSequence();
                if (IsSkipped)
                {
                    XPSequence.Skip(true);
                }

                // Strict less-than: reaching exactly NextXP counts as a level-up.
                if (CurrentXP + amount < NextXP)
                {
                    int oldXP = CurrentXP;
                    CurrentXP += amount;
                    amount = 0;

                    // Within one level: with 1000 required, 1500 next, CurrentXP 1200 and an
                    // amount of 100, the label counts 200 to 300 as "300/500" and the bar fills to
                    // 0.6.
                    Tally(XPAmount, oldXP - CurrentLevelTemplate.XpRequired, CurrentXP - CurrentLevelTemplate.XpRequired, "{0:0}/" + (NextXP - CurrentLevelTemplate.XpRequired));

                    var fillTween = XPFillImage.DOFillAmount(CurrentXPProgress, 0.4f);
                    if (IsSkipped)
                    {
                        fillTween.Complete(true);
                        RewardEffects.StopAllActiveEffects();
                    }
                    else
                    {
                        ActiveTweens.Add(fillTween);
                    }
                }
                else
                {
                    // Crossing a level: with CurrentXP 1200, NextXP 1500 and an amount of 400,
                    // toLevel is 300, CurrentXP becomes 1500, and the next pass spends the
                    // remaining 100 against the new level's template.
                    int toLevel = NextXP - CurrentXP;
                    CurrentXP += toLevel;
                    CurrentLevel++;
                    CurrentLevelTemplate = NextLevelTemplate;
                    NextLevelTemplate = GameSession.Player.Resources.GetLevel(CurrentLevel + 1);
                    amount -= toLevel;

                    // Fills to full, then resets the bar and shows the new level. The callback
                    // reads the fields when the tween finishes, not when it is created.
                    var fillTween = XPFillImage.DOFillAmount(1f, 0.4f).OnComplete(delegate
                    {
                        this.XPFillImage.fillAmount = 0f;
                        this.XPLevel.text = string.Format("{0}", this.CurrentLevel);
                        this.XPAmount.text = string.Format("{0}/{1}", 0, NextXP - CurrentLevelTemplate.XpRequired);
                    });

                    if (IsSkipped)
                    {
                        fillTween.Complete(true);
                    }
                    else
                    {
                        ActiveTweens.Add(fillTween);
                    }

                    // Pauses 0.4 seconds between level-ups so each one is visible, unless a click
                    // ends the pause.
                    if (!IsSkipped)
                        yield return StartCoroutine(PredicateWait(0.4f, () => !IsSkipped));

                    if (IsSkipped)
                        RewardEffects.StopAllActiveEffects();
                }
            }
        }
    }

    public override void Complete()
    {
        // Removing the listener stops missions resolved later from being queued into a finished
        // runner.
        GameSession.Player.Missions.OnMissionResolved.RemoveListener(OnMissionResolved);
        base.Complete();
    }

    void Update()
    {
        // Only the first click in a step counts, because IsSkipped stays true until the next step
        // clears it.
        if (IsActive
            && !IsSkipped
            && Input.GetMouseButtonDown(0))
        {
            IsSkipped = true;

            for (int i = 0; i < ActiveTweens.Count; i++)
            {
                if (ActiveTweens[i] != null)
                {
                    // Completing with callbacks runs pending OnComplete handlers, such as the
                    // level-up label reset, so the labels end in their final state.
                    ActiveTweens[i].Complete(true);
                }
            }
            ActiveTweens.Clear();
        }
    }
}
