/*
 * Runs a chest reward dialog. Icons for the chest's possible rewards stream from a start point to
 * an end point, and pressing the open button speeds the stream up, swaps the chest visuals and
 * then presents each awarded reward in turn. Show must run before the first Update, because Update
 * reads the shuffled spin list that Show builds. While running, the Open_Sequence coroutine
 * rewrites spinSpeed, spawnInterval and rewardScale, and Update reads those values every frame, so
 * the coroutine controls the stream's pace. The state moves from Spinning to Opening to Opened;
 * only Opened stops the stream and lets a background tap close the dialog.
 */
using com.torvinex.pangolin.config;
using com.torvinex.utils;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GachaRewardDialog : BaseDialog, IChestRewardDialog
{
    /// <summary>
    /// The normal values apply while idle spinning; the opening values are the targets reached over
    /// openingDuration seconds once the chest is opened (6.25 / 1000 is 0.00625 seconds between
    /// spawns).
    /// </summary>
    [Header("Animation Timings")]
    [SerializeField] private float normalSpeed = 2;
    [SerializeField] private float openingSpeed = 20;
    [SerializeField] private float openingDuration = 2;
    [SerializeField] private float normalSpawnInterval = 0.25f;
    [SerializeField] private float openingSpawnInterval = 6.25f / 1000.0f;
    [SerializeField] private Vector3 normalRewardScale = new Vector3(1, 1, 1);
    [SerializeField] private Vector3 openingRewardScale = new Vector3(1, 2, 1);
    [SerializeField] private float rewardMidScale = 1.25f;
    /// <summary>
    /// Seconds each non-currency final reward stays shown before the next one; there is no pause
    /// after the last reward.
    /// </summary>
    [SerializeField] private float rewardDisplayTime = 2f;

    [SerializeField] private Text Title;
    [SerializeField] private GameObject ChestOpening;
    [SerializeField] private GameObject ChestOpened;
    [SerializeField] private NamedEnableGroup[] NamedEnableGroups = new NamedEnableGroup[0];
    [SerializeField] private GameObject rewardContainer;
    // Rewards start will be from the top of the gacha machine and move down
    [SerializeField] private Transform rewardStartPosition;
    // Rewards end will be before your horizontal mask
    [SerializeField] private Transform rewardEndPosition;

    /// <summary>
    /// These are the live values read by Update: Start sets them to the normal settings and
    /// Open_Sequence interpolates them toward the opening settings.
    /// </summary>
    private Vector3 rewardScale = new Vector3(1, 1, 1);
    private float spawnInterval = 0.25f;
    private float spinSpeed = 2;

    [SerializeField] private ButtonSymbol openButton;

    [SerializeField] private ResourceSymbol RewardResourcePrefab;
    [SerializeField] private ResourceBoostSymbol RewardBoostPrefab;
    [SerializeField] private DroneItem RewardDronePrefab;
    [SerializeField] private SprayCanItem rewardSprayCanItem;
    [SerializeField] private RewardProxy finalReward;
    [SerializeField] private UIAnimSequence chestOpenAnim;

    /// <summary>
    /// Icons currently moving; each is removed and returned to the pool once it passes the end
    /// position.
    /// </summary>
    private readonly List<UnityEngine.Transform> spinningRewards = new List<UnityEngine.Transform>();
    private GameObjectPool pool;
    /// <summary>
    /// Defaults to Spinning, the first enum value, so Update streams icons as soon as the dialog is
    /// active.
    /// </summary>
    private State state;

    /// <summary>
    /// Starts at zero, so the first Update spawns an icon right away.
    /// </summary>
    private float nextSpawnCountdown;

    private ChestTemplate Chest;
    private Reward[] Rewards;
    private int playerLevelAtTimeOfReward;
    private Reward[] rewardTemplatesToSpin;
    private int spinningRewardsCounter;
    [SerializeField] private RewardEffects RewardEffects;

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();

        // Five instances of each reward prefab are pooled up front; this dereferences all four
        // prefabs, so each must be assigned.
        pool = gameObject.AddMissingComponent<GameObjectPool>();

        pool.PrePool(RewardResourcePrefab.gameObject, 5);
        pool.PrePool(RewardBoostPrefab.gameObject, 5);
        pool.PrePool(RewardDronePrefab.gameObject, 5);
        pool.PrePool(rewardSprayCanItem.gameObject, 5);
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        this.spinSpeed = this.normalSpeed;
        this.spawnInterval = this.normalSpawnInterval;

        if (openButton)
        {
            openButton.SetOnClick(HandleOpenButton);
        }

        // The opening visual is shown until Open_Sequence finishes ramping up, then the two are
        // swapped.
        GameObjectUtils.SetActiveIfExists(ChestOpening, true);
        GameObjectUtils.SetActiveIfExists(ChestOpened, false);
    }

    protected override void Update()
    {
        base.Update();

        if (this.state != State.Opened)
        {
            Vector3 direction = (rewardEndPosition.position - rewardStartPosition.position);
            float distance = direction.magnitude;

            Vector3 normal = direction / distance;

            // Speed is a fraction of the whole path per second because delta scales the full
            // start-to-end vector; with a speed of 2, an icon crosses in 0.5 seconds.
            Vector3 delta = direction * this.spinSpeed * Time.deltaTime;

            for (int i = 0; i < spinningRewards.Count; ++i)
            {
                UnityEngine.Transform reward = spinningRewards[i];
                reward.transform.position += delta;
                reward.transform.localScale = rewardScale;

                // Projecting onto the path's unit direction and dividing by its length gives
                // progress from 0 at the start to 1 at the end.
                float dot = Vector3.Dot(normal, reward.transform.position - rewardStartPosition.position);
                if ((dot / distance) >= 1)
                {
                    // Stepping i back keeps the element that shifts into slot i from being
                    // skipped.
                    spinningRewards.RemoveAt(i--);
                    PooledGameObject.Release(reward.gameObject);
                }
            }

            this.nextSpawnCountdown -= Time.deltaTime;

            if (this.nextSpawnCountdown <= 0)
            {
                // The countdown adds to what is left rather than being reset, but at most one icon
                // spawns per frame, so intervals shorter than a frame are capped at one spawn per
                // frame.
                this.nextSpawnCountdown += this.spawnInterval;

                if (spinningRewardsCounter < this.rewardTemplatesToSpin.Length)
                {
                    Reward spinningItem = this.rewardTemplatesToSpin[spinningRewardsCounter];
                    SpawnSpinningReward(spinningItem);
                }

                // The counter wraps after the last entry, so the shuffled list repeats in the same
                // order; an empty list spawns nothing and resets the counter every time.
                if (++spinningRewardsCounter >= this.rewardTemplatesToSpin.Length)
                {
                    this.spinningRewardsCounter = 0;
                }
            }
        }
    }

    #region SPAWNER
    /// <summary>
    /// Picks the overload by the reward's runtime type; reward types not listed here spawn nothing.
    /// </summary>
    public void SpawnSpinningReward(com.torvinex.pangolin.config.Reward item)
    {
        if (item is PlayerBuffReward)
        {
            SpawnSpinningReward(((PlayerBuffReward)item).PlayerBuff);
        }
        else if (item is CurrencyReward)
        {
            SpawnSpinningReward((CurrencyReward)item);
        }
        else if (item is DroneReward)
        {
            SpawnSpinningReward(((DroneReward)item).Drone);
        }
        else if (item is SkinReward)
        {
            SpawnSpinningReward(((SkinReward)item).Skin);
        }
    }

    private void SpawnSpinningReward(CurrencyReward reward)
    {
        ResourceType type = ResourceType.NA;
        int amount = 0;

        // A missing currency or an amount of zero leaves the amount at 0, which the final overload
        // treats as nothing to spawn.
        if (reward != null && reward.Currency != null && reward.Currency.amount != 0)
        {
            type = reward.Currency.type;
            // The spinning icons show the amount at the current level, while the final display
            // uses the level captured in Show.
            amount = RewardUtil.GetModifiedRewardAmountAtCurrentLevel(reward);
        }

        SpawnSpinningReward(type, amount);
    }

    private void SpawnSpinningReward(com.torvinex.pangolin.config.Resource currency)
    {
        ResourceType type = ResourceType.NA;
        int amount = 0;

        if (currency != null)
        {
            type = currency.type;
            amount = currency.amount;
        }

        SpawnSpinningReward(type, amount);
    }

    private void SpawnSpinningReward(PlayerBuffTemplate playerBuff)
    {
        if (playerBuff != null && RewardBoostPrefab)
        {
            ResourceBoostSymbol reward = pool.TryGetC<ResourceBoostSymbol>(RewardBoostPrefab, rewardContainer.transform, rewardStartPosition.position, rewardStartPosition.rotation);
            // Scale is reset because pooled objects may come back at any scale; Update then
            // applies rewardScale on the next frame.
            reward.transform.localScale = new Vector3(1, 1, 1);
            reward.Set(playerBuff);
            spinningRewards.Add(reward.transform);
        }
    }

    private void SpawnSpinningReward(DroneTemplate drone)
    {
        if (RewardDronePrefab != null)
        {
            DroneItem reward = pool.TryGetC<DroneItem>(RewardDronePrefab, rewardContainer.transform, rewardStartPosition.position, rewardStartPosition.rotation);
            // The displayed star count is one above the drone's current star level in the garage.
            int stars = App.Instance.Profile.Garage.GetStarLevel(drone) + 1;
            reward.transform.localScale = new Vector3(1, 1, 1);
            reward.Setup(drone, stars, level: 1, isLocked: false, isBlurry: true, material: null);
            spinningRewards.Add(reward.transform);
        }
    }

    private void SpawnSpinningReward(ResourceType type, int amount)
    {
        if (amount != 0 && RewardResourcePrefab)
        {
            ResourceSymbol reward = pool.TryGetC<ResourceSymbol>(RewardResourcePrefab, rewardContainer.transform, rewardStartPosition.position, rewardStartPosition.rotation);
            reward.transform.localScale = new Vector3(1, 1, 1);
            reward.Set(type, amount);
            spinningRewards.Add(reward.transform);
        }
    }

    private void SpawnSpinningReward(SkinConfig skin)
    {
        if (rewardSprayCanItem != null)
        {
            SprayCanItem reward = pool.TryGetC<SprayCanItem>(rewardSprayCanItem, rewardContainer.transform, rewardStartPosition.position, rewardStartPosition.rotation);
            reward.transform.localScale = new Vector3(1, 1, 1);
            reward.Setup(skin);
            reward.SetState(SprayCanItem.State.Available);
            spinningRewards.Add(reward.transform);
        }
    }
    #endregion SPAWNER

    #region buttons
    /// <summary>
    /// Only reacts while spinning, so further presses during or after opening are ignored.
    /// </summary>
    private void HandleOpenButton()
    {
        if (state == State.Spinning)
        {
            StartCoroutine(Open_Sequence());
        }
    }

    private IEnumerator Open_Sequence()
    {
        state = State.Opening;
        App.Instance.Sound.Play("whoosh");
        if (chestOpenAnim)
        {
            chestOpenAnim.OnTriggerSequence();
        }

        openButton.gameObject.SetActive(false);

        float t = 0;

        // The speed, the interval and the scale ramp linearly over openingDuration. For example,
        // with a duration of 2 at t = 1, the speed is lerp(2, 20, 0.5) = 11 and the interval is
        // lerp(0.25, 0.00625, 0.5) ≈ 0.128.
        while (t < this.openingDuration)
        {
            float proportion = t / this.openingDuration;

            spinSpeed = Mathf.Lerp(this.normalSpeed, this.openingSpeed, proportion);
            this.spawnInterval = Mathf.Lerp(this.normalSpawnInterval, this.openingSpawnInterval, proportion);
            this.rewardScale = Vector3.Lerp(this.normalRewardScale, this.openingRewardScale, proportion);

            // The yield comes before t advances, so the first frame still uses the normal values.
            yield return null;
            t += Time.deltaTime;
        }

        GameObjectUtils.SetActiveIfExists(ChestOpening, false);
        GameObjectUtils.SetActiveIfExists(ChestOpened, true);

        if (finalReward)
        {
            // Each reward is shown in finalReward in turn. A currency reward waits on the
            // profile's reward processing when RewardEffects is set. Without RewardEffects, it
            // falls to the timed wait like any other reward. A currency reward with no Currency
            // entry moves on immediately.
            for (int i = 0; i < this.Rewards.Length; ++i)
            {
                Reward reward = Rewards[i];
                finalReward.Set(reward);

                CurrencyReward currencyReward = reward as CurrencyReward;
                if (currencyReward != null && this.RewardEffects)
                {
                    if (currencyReward.Currency != null)
                    {
                        // Uses the player level captured in Show, not the current level.
                        int amount = RewardUtil.GetModifiedRewardAmount(currencyReward, this.playerLevelAtTimeOfReward);
                        yield return App.Instance.Profile.ProcessReward(this.RewardEffects, new RewardEffects.RewardEffectParameters(currencyReward.Currency.type, amount, 0, 0.25f, 0.65f, finalReward.transform as RectTransform));
                    }
                }
                else if (i + 1 < this.Rewards.Length)
                {
                    yield return new WaitForSeconds(this.rewardDisplayTime);
                }
            }
        }

        // Setting Opened freezes the stream in Update and allows CloseFromBackground to close the
        // dialog.
        state = State.Opened;

        App.Instance.Sound.Play("ui_button_boom");
    }

    public override void CloseFromBackground()
    {
        if (state == State.Opened)
        {
            Close();
        }
    }
    #endregion buttons

    /// <summary>
    /// Stores the awarded rewards, configures the named enable groups for the chest and builds the
    /// decorative spin list from the chest's full reward table.
    /// </summary>
    public void Show(ChestTemplate chest, Reward[] rewards, int playerLevelAtTimeOfReward, bool useConfirmButton)
    {
        this.playerLevelAtTimeOfReward = playerLevelAtTimeOfReward;
        this.Chest = chest;
        this.Rewards = rewards;

        NamedEnableGroup.Setup(NamedEnableGroups, chest.UIEnableGroup);

        // Convert lists and decide the order and quantity of rewards inside.
        this.rewardTemplatesToSpin = RewardUtil.GetRewards(chest)
                            .SelectMany(r => Enumerable.Repeat(r, r.quantity))
                            .OrderBy(r => UnityEngine.Random.Range(0.0f, 1.0f))
                            .ToArray();

        spinningRewardsCounter = 0;
        Title.text = Lang.Tran(this.Chest.ChestName);
    }

    /// <summary>
    /// The values are declared in the order the dialog moves through them.
    /// </summary>
    private enum State
    {
        Spinning, Opening, Opened
    }
}
