/*
 * Displays one mission card with name, description, icon, stars, rewards, progress and a
 * new-mission marker, and lets the player cash in a finished mission. MissionDisplayWidget creates
 * each card and calls Init, which stores the profile, entry and parent widget and then calls
 * Refresh to fill the visuals and slide the card in. The button queues CompleteMissionSequence,
 * which resolves the mission, plays reward effects and the completion animation, then asks the
 * widget to rebuild. Update switches between boosted and normal recharge timers while fewer
 * missions are active than the configured number.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.torvinex.pangolin;
using com.torvinex.pangolin.config;
using com.torvinex.unityui;
using pangolin;
using pangolin.Utility;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MissionDisplayElement : MonoBehaviour
{
    public Image Picture;
    public Text Name;
    public Text Desc;
    public Text Tracker;
    public Transform StarGrid;
    public GameObject StarElementPrefab;
    public ResourceSymbol CurrencySymbol;
    public RectTransform CurrencyHolder;
    public Image Check;
    public Image Rooster;
    public Button Button;
    public Color TrackerColor = Color.green;
    public RectTransform TransitionRoot;

    public UIAnimSequence CompleteSequence;

    public MissionDisplayRecharge RechargeBoosted;
    public MissionDisplayRecharge RechargeNormal;
    public Image MissionProgressFiller;

    /// <summary>
    /// Null for the empty placeholder cards the widget creates for unused mission slots.
    /// </summary>
    public PlayerMissions.MissionEntry Mission { get; private set; }
    public MissionDisplayWidget Menu { get; private set; }
    public Vector2 StartAnchorPos { get; private set; }


    private PlayerProfile Profile;
    /// <summary>
    /// Slot offset for recharge timers, passed on to both recharge displays.
    /// </summary>
    private int rechargeCount;

    private void Awake()
    {
        StartAnchorPos = TransitionRoot.anchoredPosition;

        if (Button != null)
        {
            // The matching RemoveListener is in OnDestroy.
            Button.onClick.AddListener(Complete);
        }
    }

    private void OnDestroy()
    {
        if (Button != null)
        {
            Button.onClick.RemoveListener(Complete); 
        }
    }
    
    public void Init(PlayerProfile profile, MissionDisplayWidget menu, PlayerMissions.MissionEntry mission, float duration, float delay)
    {
        Profile = profile;
        Mission = mission;
        Menu = menu;

        Refresh(duration, delay);
    }

    public void Refresh(float duration, float delay)
    {
        // With no mission, as for an empty slot, all content setup is skipped but the slide-in
        // below still runs.
        if (Mission != null)
        {
            if (Name != null)
            {
                Name.text = Lang.Tran(Mission.Template.Name);
            }

            if (Desc != null)
            {
                // The translated description is a format string whose {0} receives the template's
                // target amount as text.
                Desc.text = string.Format(Lang.Tran(Mission.Template.Desc), Mission.Template.GetAmountAsText());
            }

            if (Picture != null)
            {
                ResourceCache.LoadSpriteIntoImage(Mission.Template.Icon, Picture);
            }

            if (StarGrid != null)
            {
                // Star icons are destroyed and recreated, one per template star, on every refresh.
                StarGrid.gameObject.DestroyChildren();

                for (int i = 0; i < Mission.Template.NumStars; i++)
                {
                    Instantiate(StarElementPrefab, StarGrid, false);
                }
            }

            if (Mission != null && Mission.Template != null && Mission.Template.Rewards != null)
            {
                // Existing reward symbols are cleared before one is created per reward entry.
                if (CurrencyHolder != null)
                {
                    CurrencyHolder.gameObject.DestroyChildren();
                }

                foreach (com.torvinex.pangolin.config.Resource r in Mission.Template.Rewards)
                {
                    ResourceSymbol currency = Instantiate(CurrencySymbol, CurrencyHolder, false) as ResourceSymbol;

                    if (r != null)
                    {
                        // For display, level-scaled rewards use the profile's current level;
                        // CompleteMissionSequence instead uses the level captured before
                        // resolving.
                        int amount = Mission.Template.RewardsScaleWithLevel ? RewardUtil.GetModifiedCurrencyAmountAtCurrentLevel(r, Profile) : r.amount;
                        currency.Set(r.type, amount);
                    }
                }
            }

            if (Rooster != null)
            {
                // The marker reflects IsNew before it is cleared just below, so it appears on the
                // refresh that first shows the mission and not on later ones.
                Rooster.enabled = Mission.Entry.IsNew;
            }

            RefreshProgress();

            if (Mission.Entry.IsNew)
            {
                Mission.Entry.IsNew = false;
                // Clearing the flag changes saved profile state, so the profile is marked dirty.
                App.Instance.Profile.MarkDirty();
            }
        }

        // Both delay and duration must be positive; if either is zero the card stays in place
        // without sliding.
        if (TransitionRoot != null && delay > float.Epsilon && duration > float.Epsilon)
        {
            // Starts 1500 units right of its resting position and eases back after the delay, so
            // cards given staggered delays enter one after another.
            TransitionRoot.anchoredPosition = new Vector2(StartAnchorPos.x + 1500f, StartAnchorPos.y);
            TransitionRoot.DOAnchorPosX(StartAnchorPos.x, duration).SetDelay(delay).SetEase(Ease.InOutQuad);
        }
    }

    public void RefreshProgress()
    {
        if (Tracker != null && Mission != null && Mission.Entry != null)
        {
            // Hidden once complete; otherwise shows progress since the mission started, e.g.
            // Current 12, Start 4 and amount 10 give a coloured 8 over 10.
            Tracker.enabled = !Mission.Entry.Complete;

            Tracker.text = string.Format(Lang.Tran("mission-progress-of-total", "<color=#{0}>{1}</color>/{2}"),
                UnityStringUtils.GetHexFromColor(TrackerColor),
                Mission.Template.GetAmountAsText(Mission.Entry.Current - Mission.Entry.Start),
                Mission.Template.GetAmountAsText());

            if (MissionProgressFiller != null)
            {
                // Same progress as a fraction: (12 - 4) / 10 = 0.8; the float cast keeps integer
                // division from truncating it to 0.
                MissionProgressFiller.fillAmount = (float)(Mission.Entry.Current - Mission.Entry.Start) / Mission.Template.Amount;
            }
        }

        if (Check != null && Mission != null && Mission.Entry != null)
        {
            Check.gameObject.SetActive(Mission.Entry.Complete);
        }
    }

    public void Complete()
    {
        // Only queued when there is a profile with missions and a mission, and no game is active;
        // otherwise the press does nothing.
        if (Profile != null &&
            Profile.Missions != null &&
            Mission != null &&
            !App.Instance.IsGameActive)
        {
            // Appended to the app's sequence queue rather than started directly.
            App.Instance.SequenceRunner.QueueAppend(CompleteMissionSequence);
        }
    }
    
    public void SetRechargeOffset(int count)
    {
        rechargeCount = count;
        
        if (RechargeBoosted)
        {
            RechargeBoosted.Setup(rechargeCount);    
        }

        if (RechargeNormal)
        {
            RechargeNormal.Setup(rechargeCount);
        }
    }

    protected void Update()
    {
        // Profile must be set by Init before this first runs. Recharge timers show only while
        // fewer missions are active than the configured slot count; isBoosted then picks which of
        // the two is visible.
        bool shouldShowRecharges = Profile.Missions.ActiveMissionCount < GameConfigHandler.Instance.GlobalConfig.ActiveMissionCount;
        
        bool isBoosted = RechargeIsBoosted();

        if (RechargeBoosted != null)
        {
            bool active = isBoosted && shouldShowRecharges;
            // SetActive is called only when the state changes, so the recharge display's OnEnable
            // runs on transitions rather than every frame.
            if (RechargeBoosted.gameObject.activeSelf != active)
            {
                RechargeBoosted.gameObject.SetActive(active);
            }
        }

        if (RechargeNormal != null)
        {
            bool active = !isBoosted && shouldShowRecharges;
            if (RechargeNormal.gameObject.activeSelf != active)
            {
                RechargeNormal.gameObject.SetActive(active);
            }
        }
    }

    private bool RechargeIsBoosted()
    {
        // Boosted when any buff on the profile has a positive job recharge rate bonus percentage.
        return Profile.Buffs.FindAll(b => b.BuffTemplate.JobRechargeRateBonusPercent > 0).Any();
    }

    public IEnumerator CompleteMissionSequence()
    {
        // Captured before ResolveMission so scaled reward amounts use the level the player had
        // before resolving.
        int playerLevelAtRewardTime = Profile.Resources.Level;

        var result = Profile.Missions.ResolveMission(Mission, OpTypes.Real);

        // Effects and animation need a successful result, a completion sequence and a parent
        // widget; otherwise the coroutine ends with nothing shown.
        if (result == PlayerMissions.ResolveMissionResult.Success && CompleteSequence != null && Menu != null)
        {
            // Input to the whole list is blocked until the animation finishes and the list is
            // rebuilt.
            Menu.CanvasGroup.interactable = false;
            
            if (Mission.Template != null && Mission.Template.Rewards != null)
            {
                foreach (var reward in Mission.Template.Rewards)
                {
                    if (reward == null)
                    {
                        continue;
                    }
                    int amount = Mission.Template.RewardsScaleWithLevel ?
                                 RewardUtil.GetModifiedCurrencyAmount(reward, playerLevelAtRewardTime) :
                                 reward.amount;
                    // Each reward effect is played through the widget's RewardEffects, originating
                    // from this card's rect.
                    Profile.ProcessReward(Menu.RewardEffects, new RewardEffects.RewardEffectParameters(reward.type, amount, 0, 0, 0.65f, transform as RectTransform));
                }
            }

            CompleteSequence.OnTriggerSequence();

            // Polls once per frame until the completion animation stops.
            while (CompleteSequence != null && CompleteSequence.IsPlaying())
            {
                yield return null;
            }

            if (Menu != null)
            {
                // Rebuild destroys all cards, this one included, and recreates them from the
                // profile's active missions.
                Menu.Rebuild();
            }
            
            Menu.CanvasGroup.interactable = true;
        }

        yield break;
    }
}
