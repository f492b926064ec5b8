/*
 * Shows one player level's reward inside the level-up dialog and plays its grant animation. Create
 * picks a prefab by the kind of reward, and Set stores the level and dialog and fills the icons
 * and text through Refresh. The Reward coroutine marks the item complete, grants the highlighted
 * resource through ProcessReward and fires a currency UI event for every reward of the level. Two
 * dialog references are used: Dialog, set by Set, drives the skip checks, and LevelUpDialog, set
 * only by Init, supplies RewardEffects. Both must be set before Reward runs.
 */
using DG.Tweening;
using com.torvinex.pangolin.config;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using events = com.torvinex.pangolin.events;

public class LevelUpReward : MonoBehaviour
{
    public Image RewardIcon;
    public Image LockedIcon;
    public Image CheckIcon;
    public Text QuantityText;
    public Text NameText;
    public Material VehicleMaterial;

    /// <summary>
    /// SetState gives Locked and Ready the same look; only Complete differs.
    /// </summary>
    public enum RewardStates
    {
        Locked,
        Ready,
        Complete
    }

    public PlayerLevelTemplate Level { get; private set; }
    public LevelUpDialog LevelUpDialog { get; private set; }
    /// <summary>
    /// The one reward chosen for display. It is set only when the level has no vehicle,
    /// transformation or chest display reward.
    /// </summary>
    public Resource Resource { get; private set; }
    /// <summary>
    /// All rewards of the level, set whenever a level is present, even when a display reward is
    /// shown instead.
    /// </summary>
    public Resource[] Resources { get; private set; }
    public LevelUpDialog Dialog { get; private set; }
    
    public void Set(LevelUpDialog dialog, PlayerLevelTemplate level)
    {
        Level = level;
        Dialog = dialog;
        Refresh();
    }

    /// <summary>
    /// Display branches take precedence in this order: vehicle, then transformation, then chest,
    /// then plain resources. Only the last branch sets Resource, so for the other branches Reward
    /// grants nothing through ProcessReward but still fires currency events.
    /// </summary>
    void Refresh()
    {
        Resource = null;
        Resources = null;

        if (Level != null)
        {
            Resources = Level.Rewards;

            if (Level.DisplayVehicleReward != null)
            {
                var sprite = ResourceCache.Load<SpriteRenderer>(Level.DisplayVehicleReward.prefab).sprite;

                if (RewardIcon != null)
                {
                    RewardIcon.sprite = sprite;
                    // Copies VehicleMaterial so the colours set just below apply to this icon
                    // only, not to the shared material.
                    RewardIcon.material = new Material(VehicleMaterial);
                    RewardIcon.sprite = sprite;

                    VehicleSpriteUtil.SetupColours(RewardIcon.material, Level.DisplayVehicleReward);
                }

                // The locked icon copies the reward art only when a reward icon exists.
                if (LockedIcon != null && RewardIcon != null)
                {
                    LockedIcon.sprite = sprite;
                }

                if (NameText != null)
                {
                    Lang.SetTran(NameText, Level.DisplayVehicleReward.name);
                }
            }
            else if (Level.DisplayTransformationReward != null)
            {
                if (RewardIcon != null)
                {
                    ResourceCache.LoadSpriteIntoImage("Icons/P_TransformUpgrade", RewardIcon);
                }

                if (LockedIcon != null && RewardIcon != null)
                {
                    ResourceCache.LoadSpriteIntoImage("Icons/P_TransformUpgrade", LockedIcon);
                }

                if (NameText != null)
                {
                    Lang.SetTran(NameText, Level.DisplayTransformationReward.name);
                }
            }
            else if (Level.DisplayChestReward != null)
            {
                if (RewardIcon != null)
                {
                    ResourceCache.LoadSpriteIntoImage(Level.DisplayChestReward.ChestClosedSprite, RewardIcon);
                }

                if (LockedIcon != null && RewardIcon != null)
                {
                    ResourceCache.LoadSpriteIntoImage(Level.DisplayChestReward.ChestClosedSprite, LockedIcon);
                }

                if (NameText != null)
                {
                    NameText.text = string.Empty;
                }
            }
            else if (Level.Rewards != null && Level.Rewards.Length > 0)
            {
                Resource = GetMostImportantReward(Level.Rewards);

                if (Resource != null)
                {
                    if (RewardIcon != null)
                    {
                        RewardIcon.sprite = GameConfigHandler.Instance.GetResourceSprite(Resource.type);
                    }

                    if (QuantityText != null)
                    {
                        QuantityText.text = ScoreTracker.GetCommaShortenedScore(Resource.amount, true);
                        // An amount of 1 or less hides the quantity.
                        QuantityText.enabled = Resource.amount > 1;
                    }

                    if (LockedIcon != null && RewardIcon != null)
                    {
                        LockedIcon.sprite = RewardIcon.sprite;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Priority is premium currency, then SoftCurrency1, then SoftCurrency2, else the first entry.
    /// Example: [SoftCurrency2 50, PremiumCurrency 5] returns the premium 5.
    /// </summary>
    private Resource GetMostImportantReward(Resource[] rewards)
    {
        if(rewards == null || rewards.Length == 0)
        {
            return null;
        }

        var premium = ArrayUtils.Find(rewards, s => { return s.type == ResourceType.PremiumCurrency; });
        if (premium != null)
        {
            return premium;
        }
        
        var soft1 = ArrayUtils.Find(rewards, s => { return s.type == ResourceType.SoftCurrency1; });
        if (soft1 != null)
        {
            return soft1;
        }
        
        var soft2 = ArrayUtils.Find(rewards, s => { return s.type == ResourceType.SoftCurrency2; });
        if (soft2 != null)
        {
            return soft2;
        }

        return rewards[0];
    }

    /// <summary>
    /// Uses RewardItem for display rewards, ResourceItem for a non-empty reward list, and EmptyItem
    /// otherwise, including a null template. Init is not called here, so callers must supply
    /// LevelUpDialog through it.
    /// </summary>
    public static LevelUpReward Create(LevelUpDialog dialog, PlayerLevelTemplate levelTemplate, RectTransform parent, bool worldPositionStays = false)
    {
        LevelUpReward item = null;

        if (levelTemplate != null)
        {
            if (levelTemplate.DisplayVehicleReward != null ||
                levelTemplate.DisplayTransformationReward != null ||
                levelTemplate.DisplayChestReward != null)
            {
                item = Instantiate(ResourceCache.Load<LevelUpReward>("UIPrefabs/LevelUp/RewardItem"));
                item.Set(dialog, levelTemplate);
                item.transform.SetParent(parent, worldPositionStays);
                return item;
            }

            if (levelTemplate.Rewards != null && levelTemplate.Rewards.Length > 0)
            {
                item = Instantiate(ResourceCache.Load<LevelUpReward>("UIPrefabs/LevelUp/ResourceItem"));
                item.Set(dialog, levelTemplate);
                item.transform.SetParent(parent, worldPositionStays);
                return item;
            }
        }

        item = Instantiate(ResourceCache.Load<LevelUpReward>("UIPrefabs/LevelUp/EmptyItem"));
        item.Set(dialog, levelTemplate);
        item.transform.SetParent(parent, worldPositionStays);
        return item;
    }

    public void Init(LevelUpDialog levelUpDialog)
    {
        LevelUpDialog = levelUpDialog;
    }

    /// <summary>
    /// The locked icon is hidden in every state. The other visuals show for any state except
    /// Complete, where only the check icon shows.
    /// </summary>
    public void SetState(RewardStates state)
    {
        if (LockedIcon != null)
        {
            LockedIcon.enabled = false;
        }
        if (RewardIcon != null)
        {
            RewardIcon.enabled = state != RewardStates.Complete;
        }
        if(QuantityText != null)
        {
            QuantityText.enabled = state != RewardStates.Complete;
        }
        if (CheckIcon != null)
        {
            CheckIcon.enabled = state == RewardStates.Complete;
        }

        if(NameText != null)
        {
            NameText.enabled = state != RewardStates.Complete;
        }
    }

    /// <summary>
    /// When not skipped, it waits up to 0.5 s, completes with a punch, yields on the result of
    /// ProcessReward, fires the currency events and waits again. When skipped, it does the same at
    /// once without waits or animation.
    /// </summary>
    public IEnumerator Reward(bool skip)
    {
        if (skip == false)
        {
            yield return StartCoroutine(WaitNotSkipped(.5f));
        }

        SetState(RewardStates.Complete);
        
        if(skip == false)
        {
            transform.DOPunchScale(Vector3.one*0.35f, 0.5f, 5, 1.0f);

            if (Resource != null)
            {
                yield return App.Instance.Profile.ProcessReward(LevelUpDialog.RewardEffects, new RewardEffects.RewardEffectParameters(Resource.type, Resource.amount, origin: transform as RectTransform, delay: 0.65f));
            }

            UpdateResources();

            yield return StartCoroutine(WaitNotSkipped(.5f));
        }
        else
        {
            // Skipped, so instant for all
            if (Resource != null)
            {
                // The return value is not yielded here, so the coroutine continues straight on.
                App.Instance.Profile.ProcessReward(LevelUpDialog.RewardEffects, new RewardEffects.RewardEffectParameters(Resource.type, Resource.amount, origin: transform as RectTransform, delay: 0.65f));
            }
            UpdateResources();
        }
    }

    /// <summary>
    /// Fires one UpdateUICurrencyEvent per level reward, with the amount as the delta and the
    /// permanent buff bonus as the bonus delta.
    /// </summary>
    void UpdateResources()
    {
        if(Resources == null)
        {
            return;
        }

        for(int i=0; i < Resources.Length; i++)
        {
            var r = Resources[i];
            var bonus = App.Instance.Profile.Buffs.GetPermanentBonusResourceAmount(r.type, r.amount);
            App.Instance.Profile.EventBus.Fire(new events.UpdateUICurrencyEvent() { resourceType = r.type, delta = r.amount, bonusDelta = bonus });
        }
    }

    /// <summary>
    /// Adds frame time each frame and stops at the duration or as soon as Dialog.Skip is set. If
    /// skipping is already on, it returns immediately; 0.5 s at 60 fps is about 30 frames.
    /// </summary>
    public IEnumerator WaitNotSkipped(float duration)
    {
        if(Dialog.Skip == false)
        {
            float time = 0f;
            while(time < duration && Dialog.Skip == false)
            {
                yield return null;
                time += Time.deltaTime;
            }
        }
    }
}
