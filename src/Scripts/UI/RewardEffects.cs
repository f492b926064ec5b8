using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.unityui;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// This script calculates things and spawns VFX accordingly
/// </summary>
public class RewardEffects : MonoBehaviour
{
    /// <summary>
    /// A struct that holds the effect parameters
    /// </summary>
    public struct RewardEffectParameters
    {
        /// <summary>
        /// Type of resource we're affecting such as stars, gems, coins, keys and such
        /// </summary>
        public ResourceType ResourceType;
        /// <summary>
        /// the amount of the resource we're awarding
        /// </summary>
        public int Amount;
        /// <summary>
        /// The bonus amount of the resource we're awarding
        /// </summary>
        public int BonusAmount;
        /// <summary>
        /// The delay we're going to wait until we can activate the reward
        /// </summary>
        public float Delay;
        /// <summary>
        /// The amount of time it takes for the reward to goto it's target
        /// </summary>
        public float Duration;
        /// <summary>
        /// The Rect of where the effect starts
        /// </summary>
        public RectTransform Origin;
        /// <summary>
        /// The Rect of where the effect ends
        /// </summary>
        public RectTransform Target;
        /// <summary>
        /// Should we update the ui corresponding to this resource
        /// </summary>
        public bool AutoUpdateUi;

        /// <summary>
        /// The default constructor in case we want to create our own RewardEffectParameters
        /// </summary>
        /// <param name="resourceType">The Resource Type</param>
        /// <param name="amount">The amount of the resource type</param>
        /// <param name="bonusAmount">Any bonus we want to apply</param>
        /// <param name="delay">Any delay we want to apply</param>
        /// <param name="duration">The duration we want the effect to last</param>
        /// <param name="origin">The location where the effect originates</param>
        /// <param name="target">The location where the effect ends</param>
        /// <param name="autoUpdateUI">Should we update our ui</param>
        public RewardEffectParameters(ResourceType resourceType, int amount, int bonusAmount = 0, float delay = 0f, float duration = 0.65f, RectTransform origin = null, RectTransform target = null, bool autoUpdateUI = true)
        {
            // A struct constructor must assign every field before it returns.
            ResourceType = resourceType;
            Amount = amount;
            BonusAmount = bonusAmount;
            Delay = delay;
            Duration = duration;
            Origin = origin;
            Target = target;
            AutoUpdateUi = autoUpdateUI;
        }
    }

    /// <summary>
    /// Holds the references to our resource
    /// </summary>
    [Serializable]
    public class RewardSetting
    {
        /// <summary>
        /// The enum type of our resource
        /// </summary>
        public ResourceType Type;

        /// <summary>
        /// the target rect of where we want the resource to prob be going
        /// </summary>
        [Header("Positions")]
        public RectTransform Target;
        /// <summary>
        /// the origin where we want the resource to come from
        /// </summary>
        public RectTransform Origin;

        /// <summary>
        /// the trail vfx to see just before and on raw the reward is completely done
        /// </summary>
        [Header("Prefabs")]
        public GameObject VFXTrailPrefab;
        /// <summary>
        /// The Explode VFX we see on impact of completed reward
        /// </summary>
        public GameObject VFXExplodePrefab;

        /// <summary>
        /// the audio id of the sound of the explosion
        /// </summary>
        [Header("Audio")]
        public string Sound; 

        [Range(0, 1)]
        public float BonusPathSeparation = 0.125f;
        public float BonusPathDelay = 0.1f;
    }

    /// <summary>
    /// AddReward does nothing without this proxy.
    /// </summary>
    [SerializeField]
    RewardProxy rewardProxy;

    [SymbolVariable]
    [SerializeField]
    private ButtonSymbol confirmButtonOverride;
    [SymbolVariable]
    [SerializeField]
    private UIAnimSequence buttonTransitionInOverride;
    [SymbolVariable]
    [SerializeField]
    private UIAnimSequence buttonTransitionOutOverride;


    [SerializeField]
    private ButtonSymbol confirmButton;
    [SerializeField]
    private UIAnimSequence buttonTransitionIn;
    [SerializeField]
    private UIAnimSequence buttonTransitionOut;

    /// <summary>
    /// meant for the inspector collective rewards handled
    /// </summary>
    [SerializeField]
    RewardSetting[] RewardSettings;

    /// <summary>
    /// Holds all of our data for the other scripts to reference, since all particles won't be active anymore
    /// </summary>
    public readonly Dictionary<ResourceType, RewardSetting> RewardsMap = new Dictionary<ResourceType, RewardSetting>();

    /// <summary>
    /// Holds a list of active effects called still moving
    /// </summary>
    List<Tween> activeEffects = new List<Tween>();

    ButtonSymbol ConfirmButton
    {
        get
        {
            return confirmButtonOverride ?? confirmButton;
        }
    }

    /// <summary>
    /// This picks by whether confirmButtonOverride is set, not whether the override transition is.
    /// An override button with no transition therefore gets none.
    /// </summary>
    UIAnimSequence ButtonTransitionIn
    {
        get
        {
            return confirmButtonOverride ? buttonTransitionInOverride : buttonTransitionIn;
        }
    }

    UIAnimSequence ButtonTransitionOut
    {
        get
        {
            return confirmButtonOverride ? buttonTransitionOutOverride : buttonTransitionOut;
        }
    }

    /// <summary>
    /// Cache all of our reward settings for referencing in RewardsMap dictionary
    /// </summary>
    private void Awake()
    {
        RefreshRewardsMap();
    }

    public void RefreshRewardsMap()
    {
        // Clearing first drops types no longer listed. With duplicate Types, the last entry wins.
        RewardsMap.Clear();
        foreach (var setting in RewardSettings)
        {
            RewardsMap[setting.Type] = setting;
        }
    }

    /// <summary>
    /// Make sure all tweens are completed
    /// </summary>
    public void StopAllActiveEffects()
    {
        foreach (var t in activeEffects)
        {
            // Complete jumps to the end and runs OnComplete. The explosion, UI event and sound
            // still fire now rather than being dropped.
            t.Complete();
        }
        activeEffects.Clear();
    }

    /// <summary>
    /// Handles the combined rewards
    /// </summary>
    /// <param name="reward">The Actual reward</param>
    /// <param name="playerLevelAtTimeOfReward">The player level used to modify the reward amount</param>
    /// <param name="useConfirmButton">Whether to wait for the confirm button before continuing</param>
    /// <returns>An IEnumerator for these effects</returns>
    public IEnumerator AddReward(Reward reward, int playerLevelAtTimeOfReward, bool useConfirmButton)
    {
        // Return if no reward proxy was available.
        if (rewardProxy == null)
        {
            yield break;
        }

        // A null clone ends the coroutine before any currency effect plays.
        GameObject rewardGameObject = rewardProxy.CloneInner(reward);
        if (rewardGameObject == null)
        {
            yield break;
        }

        // Reparent and set the reward to be shown

        rewardGameObject.transform.SetParent(transform, true);
        // If gameObject is innactive we need to set it to active
        if(!rewardGameObject.gameObject.activeSelf)
        {
            rewardGameObject.SetActive(true);
        }

        bool confirmClicked = false;
        if (ConfirmButton && useConfirmButton)
        {
            if (ButtonTransitionOut && ButtonTransitionOut.Sequence != null)
            {
                // The running out-transition is finished first. Its callback hides the button, so
                // it must fire before the button is shown again.
                ButtonTransitionOut.Sequence.Complete(true);
            }

            ConfirmButton.gameObject.SetActive(true);
            if (ButtonTransitionIn)
            {
                ButtonTransitionIn.OnTriggerSequence();
            }

            ConfirmButton.SetOnClick(() =>
            {
                // A click counts only while this component still exists.
                if (this)
                {
                    confirmClicked = true;
                }
            });
            // This polls each frame with no timeout, so the coroutine waits until a click.
            while (!confirmClicked)
            {
                yield return null;
            }

            // The handler is cleared so later clicks do not reach this finished wait.
            ConfirmButton.SetOnClick(null);

            if (ButtonTransitionOut)
            {
                ButtonTransitionOut.OnTriggerSequence();
                // The button is hidden only once the out-transition has finished.
                ButtonTransitionOut.Sequence.OnComplete(() =>
                {
                    ConfirmButton.gameObject.SetActive(false);
                });
            }
            else
            {
                ConfirmButton.gameObject.SetActive(false);
            }
        }

        UIAnimSequence uiAnim = rewardGameObject.GetComponent<UIAnimSequence>();
        // A reward with its own animation is waited out. Otherwise there is a fixed 3 second
        // pause, skipped if the user already confirmed.
        if (uiAnim != null)
        {
            // Wait for it to stop playing.
            while (uiAnim && uiAnim.IsPlaying())
            {
                yield return null;
            }
        }
        else if (!confirmClicked)
        {
            yield return new WaitForSeconds(3.0f);
        }

        // This section requires a currency reward
        var currencyReward = reward as CurrencyReward;
        // Only currency rewards fly particles. Other rewards just shrink and are destroyed.
        if (currencyReward != null && currencyReward.Currency != null)
        {
            // The amount is scaled by the level at reward time, and the bonus is computed from
            // that scaled amount.
            var modifiedRewardAmount = RewardUtil.GetModifiedRewardAmount(currencyReward, playerLevelAtTimeOfReward);
            var bonusAmount = App.Instance.Profile.Buffs.GetPermanentBonusResourceAmount(currencyReward.Currency.type, modifiedRewardAmount);

            var theRectTransform = rewardGameObject.transform as RectTransform;
            // The reward object is the origin, so particles start from where it is shown.
            yield return AddResource(new RewardEffectParameters(currencyReward.Currency.type, modifiedRewardAmount, bonusAmount, origin: theRectTransform));
        }

        // The object shrinks over 0.25 seconds, then is destroyed. The loop below waits until
        // Unity reports it gone.
        rewardGameObject.transform.DOScale(0, 0.25f).OnComplete(() =>
        {
            DestroyObject(rewardGameObject);
        });

        // Wait for the gameObject to be destroyed
        while (rewardGameObject)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Will run the sequence of how we're going to add a new resource
    /// </summary>
    /// <param name="rewardEffectParameters">The parameters that we're going to use for our reward such as amount and type</param>
    /// <returns>The coroutine which animates particles</returns>
    public Coroutine AddResource(RewardEffectParameters rewardEffectParameters)
    {
        // Yielding on this waits only through Delay and the spawn. The flight of Duration seconds
        // continues after it returns.
        return this.StartProfiledCoroutine("AddResource", AddResourceSequence(rewardEffectParameters));
    }

    /// <summary>
    /// This coroutine handles the sequence of particle that will cause our reward addition
    /// </summary>
    /// <param name="parameters">The parameters for our reward such as: Type, Amount and other optional parameters</param>
    /// <returns>A sequence that for the lifespan of the particles that are arcing across the screen to this point where the ui is updated</returns>
    private IEnumerator AddResourceSequence(RewardEffectParameters parameters)
    {

        // If the resource type is empty do nothing
        if (parameters.ResourceType == ResourceType.None)
        {
            // None and unmapped types end silently, with no effect and no UI event.
            yield break;
        }

        var type = parameters.ResourceType;
        RewardSetting setting = null;

        // Try to extract the resource type
        if (!RewardsMap.TryGetValue(type, out setting))
        {
            yield break;
        }

        // Check if the reward setting is available and return if its not available
        if (setting == null)
        {
            yield break;
        }

        // Per-call Origin and Target win over the setting. The struct is a copy, so filling them
        // in does not change the caller's value.
        if (parameters.Origin == null)
        {
            parameters.Origin = setting.Origin;
        }

        if (parameters.Target == null)
        {
            parameters.Target = setting.Target;
        }

        // Since we're working with a serialized struct we need to verify that all of our needed components are there from our nullable nature
        if (setting.VFXTrailPrefab == null || setting.VFXExplodePrefab == null || parameters.Target == null || parameters.Origin == null)
        {
            // If any of these is missing, the sequence ends without firing UpdateUICurrencyEvent,
            // so listeners are not refreshed for this reward.
            yield break;
        }

        // Create a vfx where we'll want to go and make it do it's thing
        yield return new WaitForSeconds(parameters.Delay);
        var activeVFX = Instantiate(setting.VFXTrailPrefab, transform, false) as GameObject;
        // Stop is called on this when the trail arrives.
        var activeAutoKill = activeVFX.AddComponent<AutoKillParticles>();

        activeVFX.transform.position = parameters.Origin.position;

        // The destination is read once at start. The explosion uses Target's position at arrival.
        Tweener tween = activeVFX.transform.DOMove(parameters.Target.position, parameters.Duration, false).SetEase(Ease.InSine).OnComplete(() =>
        {
            // Do our explosion to give that vfx feedback sound and animations
            Explode(setting.VFXExplodePrefab, parameters.Target.position);

            // Check to see if we want to refresh the ui
            if (parameters.AutoUpdateUi)
            {
                // Amount and BonusAmount travel as delta and bonusDelta, which drive the tally
                // split in listening symbols.
                App.Instance.Profile.EventBus.Fire(new UpdateUICurrencyEvent()
                {
                    resourceType = parameters.ResourceType,
                    delta = parameters.Amount,
                    bonusDelta = parameters.BonusAmount,
                });
            }

            // Play the sound attached to our resource
            App.Instance.Sound.Play(setting.Sound);

            activeAutoKill.Stop();
        });

        // The tween is tracked so StopAllActiveEffects can force it to finish.
        activeEffects.Add(tween);
    }

    /// <summary>
    /// this activates the explosion vfx and destroys it on impact which is when an explosion takes place
    /// </summary>
    /// <param name="explodeVFX">The reference to our explode vfx</param>
    /// <param name="position">The position which we'll want to spawn our explosion</param>
    private void Explode(GameObject explodeVFX, Vector3 position)
    {
        // null check our vfx
        if (explodeVFX != null)
        {
            // Instantiate and relocate our new explosion to the resource's target
            var ins = Instantiate(explodeVFX, transform, false) as GameObject;
            ins.transform.position = position;
            ins.AddComponent<AutoKillParticles>();
        }
    }
}
