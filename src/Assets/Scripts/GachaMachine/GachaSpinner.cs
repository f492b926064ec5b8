/*
 * Streams reward icons for a chest from a start point to an end point, the same way the chest
 * reward dialog does, but without any opening sequence. SetChest builds a shuffled list from the
 * chest's reward table and sets IsSpinning. Update moves and spawns icons only while IsSpinning is
 * true. Speed, spawn interval and scale stay at the values Awake sets. Only buff, currency and
 * drone rewards produce icons.
 */
using com.torvinex.pangolin.config;
using com.torvinex.utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GachaSpinner : MonoBehaviour
{
    [SerializeField] private float rewardMidScale = 1.25f;
    [SerializeField] private float rewardDisplayTime = 2f;
    [SerializeField] private GameObject rewardContainer;
    // Rewards start will be from the top of the gacha machine and move down
    [SerializeField] private Transform rewardStartPosition;
    // Rewards end will be before your horizontal mask
    [SerializeField] private Transform rewardEndPosition;

    /// <summary>
    /// False until SetChest runs, so Update does nothing before a chest is given.
    /// </summary>
    public bool IsSpinning { get; private set; }

    /// <summary>
    /// Stays at one, since nothing in this class changes it after initialisation.
    /// </summary>
    private Vector3 rewardScale = new Vector3(1, 1, 1);
    [SerializeField] private float normalSpeed = 2;
    private float spinSpeed = 2;
    [SerializeField] private float normalSpawnInterval = 0.25f;
    private float spawnInterval = 0.25f;

    [SerializeField] private ResourceBoostSymbol RewardBoostPrefab;
    [SerializeField] private DroneItem RewardDronePrefab;
    [SerializeField] private ResourceSymbol RewardResourcePrefab;

    private readonly List<UnityEngine.Transform> spinningRewards = new List<UnityEngine.Transform>();

    private GameObjectPool pool;

    private float nextSpawnCountdown;

    private Reward[] rewardTemplatesToSpin;
    private int spinningRewardsCounter;

    protected virtual void Awake()
    {
        pool = gameObject.AddMissingComponent<GameObjectPool>();

        // Five instances of each of the three reward prefabs are pooled up front; all three must
        // be assigned.
        pool.PrePool(RewardResourcePrefab.gameObject, 5);
        pool.PrePool(RewardBoostPrefab.gameObject, 5);
        pool.PrePool(RewardDronePrefab.gameObject, 5);

        // Copied once here; after this, no code in the class changes either value.
        this.spinSpeed = this.normalSpeed;
        this.spawnInterval = this.normalSpawnInterval;
    }

    public void SetChest(ChestTemplate chest)
    {
        // Convert lists and decide the order and quantity of rewards inside.
        this.rewardTemplatesToSpin = RewardUtil.GetRewards(chest)
                            .SelectMany(r => Enumerable.Repeat(r, r.quantity))
                            .OrderBy(r => Random.Range(0.0f, 1.0f))
                            .ToArray();

        // Restarts the cycle at the first entry of the new list.
        spinningRewardsCounter = 0;
        IsSpinning = true;
    }

    protected virtual void Update()
    {
        if (IsSpinning)
        {
            Vector3 direction = (rewardEndPosition.position - rewardStartPosition.position);
            float distance = direction.magnitude;

            Vector3 normal = direction / distance;

            // Moves each icon by spinSpeed path-lengths per second; at 2, an icon crosses the path
            // in 0.5 seconds.
            Vector3 delta = direction * this.spinSpeed * Time.deltaTime;

            for (int i = 0; i < spinningRewards.Count; ++i)
            {
                UnityEngine.Transform reward = spinningRewards[i];
                reward.transform.position += delta;
                reward.transform.localScale = rewardScale;

                // Progress along the path: 0 at the start and 1 at the end, where the icon is
                // released.
                float dot = Vector3.Dot(normal, reward.transform.position - rewardStartPosition.position);
                if ((dot / distance) >= 1)
                {
                    // Decrementing i keeps the next element, now shifted into slot i, from being
                    // skipped.
                    spinningRewards.RemoveAt(i--);
                    PooledGameObject.Release(reward.gameObject);
                }
            }

            this.nextSpawnCountdown -= Time.deltaTime;

            if (this.nextSpawnCountdown <= 0)
            {
                // At most one icon spawns per frame, whatever the interval.
                this.nextSpawnCountdown += this.spawnInterval;

                if (spinningRewardsCounter < this.rewardTemplatesToSpin.Length)
                {
                    Reward item = this.rewardTemplatesToSpin[spinningRewardsCounter];
                    SpawnSpinningReward(item);
                }

                // Wrapping makes the shuffled list cycle endlessly; an empty list never spawns.
                if (++spinningRewardsCounter >= this.rewardTemplatesToSpin.Length)
                {
                    this.spinningRewardsCounter = 0;
                }
            }
        }
    }

    #region SPAWNER
    /// <summary>
    /// Dispatches by runtime type; skin rewards and any other types spawn nothing here.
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
    }

    private void SpawnSpinningReward(CurrencyReward reward)
    {
        ResourceType type = ResourceType.NA;
        int amount = 0;

        // A missing currency or a zero amount yields amount 0, which the final overload skips.
        if (reward != null && reward.Currency != null && reward.Currency.amount != 0)
        {
            type = reward.Currency.type;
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
            reward.transform.localScale = new Vector3(1,1,1);
            reward.Set(playerBuff);
            spinningRewards.Add(reward.transform);
        }
    }

    private void SpawnSpinningReward(DroneTemplate drone)
    {
        if(RewardDronePrefab != null)
        { 
            DroneItem reward = pool.TryGetC<DroneItem>(RewardDronePrefab, rewardContainer.transform, rewardStartPosition.position, rewardStartPosition.rotation);
            // The icon shows one star above the drone's current garage star level.
            int stars = App.Instance.Profile.Garage.GetStarLevel(drone)+1;
            reward.transform.localScale = new Vector3(1,1,1);
            // Because isBlurry is true, Setup takes the blurry-sprite path, where the material
            // argument is not read.
            reward.Setup(drone, stars, level: 1, isLocked: false, isBlurry: true, material : reward.DroneImage.material);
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
    #endregion SPAWNER
}
