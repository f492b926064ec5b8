/*
 * Pooled UI element that shows one resource's icon and amount and can follow the current profile
 * live. While it is enabled it listens for profile loads, buff changes and language changes. Setup
 * rebinds it to a profile and subscribes to resource changes only when AutoTrackResource is set.
 * Each Set updates the name and icon at once but queues the amount display on a SequenceRunner, so
 * successive changes animate one after another. The amount sequence can count up in two stages,
 * first the base amount and then the bonus.
 */
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.ui;
using com.torvinex.pangolin.util;
using com.torvinex.unityui;
using com.torvinex.utils;
using DG.Tweening;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ResourceSymbol : MonoBehaviour, IPoolableGameObject, UISymbolic, UISymbolLiveUpdatable
{
    [UISymbolField]
    public ResourceType AutoTrackResource;

    [UISymbolField]
    public float TallyDuration;
    [UISymbolField]
    public float TallyDelay;
    [UISymbolField]
    public bool TallyPop;

    [UISymbolField]
    [SerializeField]
    private TextExplosion addedVfxPrefab;

    [UISymbolField]
    [SerializeField]
    private TextExplosion bonusAddedVfxPrefab;

    [SerializeField]
    private Transform bonusAddedVfxSpawnLocation;

    [UISymbolField]
    [SerializeField]
    private bool showAvailableCapacity;

    protected PlayerProfile Profile;

    [SerializeField]
    protected Text NameAndAmountLabel;
    [SerializeField]
    protected Text AmountLabel;
    [SerializeField]
    protected Image ResourceIcon;

    [SerializeField]
    private Image resourceProgress;

    [UISymbolField]
    public ResourceType BonusResource;

    [SerializeField]
    private UIAnimSequence bonusActivated;
    [SerializeField]
    private UIAnimSequence bonusFinished;
    [SerializeField]
    private Text[] bonusAmounts;

    [UISymbolField]
    [SerializeField]
    private float BonusDelay;

    //Cache
    ResourceType lastType;
    /// <summary>
    /// Amount last shown on AmountLabel and the starting point of the next count-up; 0 means
    /// nothing has been shown yet, which forces an instant update instead of a tally.
    /// </summary>
    long lastAmount;
    [SerializeField]
    private bool BlurredIcon = false;

    /// <summary>
    /// Runs the queued UpdateAmountSequence calls in order on coroutineRunner; it is activated in
    /// OnEnable.
    /// </summary>
    private SequenceRunner sequenceRunner = new SequenceRunner();
    private PangolinCoroutineRunner coroutineRunner;

    public PooledGameObject PooledObject
    {
        get; private set;
    }

    protected virtual void Awake()
    {
        PooledObject = gameObject.AddMissingComponent<PooledGameObject>();
        coroutineRunner = gameObject.AddComponent<PangolinCoroutineRunner>();
    }

    private void OnEnable()
    {
        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<LoadEvent>(HandleLoadEvent);
        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<BuffsChangedEvent>(HandleBuffsChanged);
        DeviceSettings.LanguageChanged += OnLanguageChange;
        // Setup runs on every enable because resource changes made while the symbol was disabled
        // were not received.
        Setup(App.Instance.Profile);
        sequenceRunner.Activate(coroutineRunner);
    }

    private void OnDisable()
    {
        App.Instance.ProfileUtil.CurrentProfileBus.RemoveListener<LoadEvent>(HandleLoadEvent);
        App.Instance.ProfileUtil.CurrentProfileBus.RemoveListener<BuffsChangedEvent>(HandleBuffsChanged);
        DeviceSettings.LanguageChanged -= OnLanguageChange;
        // Pairs with the AddUnique in AutoUpdateFromProfile, so a disabled symbol gets no resource
        // callbacks.
        RemoveAutoTrack();
    }

    void OnLanguageChange(string language)
    {
        // Re-runs Set with the cached type and amount so the name and amount text are rebuilt; the
        // long amount is narrowed to int.
        Set(lastType, (int)lastAmount);
    }

    private void RemoveAutoTrack()
    {
        if (AutoTrackResource != ResourceType.None && Profile != null)
        {
            Profile.Resources.Changed -= HandleProfileChanged;
        }
    }

    private void HandleLoadEvent(LoadEvent load)
    {
        Setup(load.profile);
    }

    private void HandleBuffsChanged(BuffsChangedEvent obj)
    {
        AutoUpdateBonusFromProfile();
    }

    private void Setup(PlayerProfile playerProfile)
    {
        // Detaches from the previous profile before switching, so a load event that swaps profiles
        // does not leave the old one calling back.
        RemoveAutoTrack();
        Profile = playerProfile;
        if (AutoTrackResource != ResourceType.None)
        {
            AutoUpdateFromProfile(AutoTrackResource);
        }
        AutoUpdateBonusFromProfile();
    }

    private void AutoUpdateBonusFromProfile()
    {
        if (bonusActivated)
        {
            // The bonus is treated as a percentage: a bonus of 50 gives (50 + 100) / 100 = 1.5 as
            // the displayed multiplier, and a bonus of 0 or less hides the badge.
            var bonus = Profile.Buffs.GetPermanentBonusForResource(BonusResource);
            var isActive = bonus > 0;
            bonusActivated.SetActiveIfExists(isActive);
            if (isActive && bonusAmounts != null)
            {
                foreach (var bonusAmount in bonusAmounts)
                {
                    if (bonusAmount)
                    {
                        bonusAmount.text = Lang.Tran("times-number", "Number", StringUtils.AddCommasToFloat((bonus + 100f) / 100f, 0), "x[Number]");
                    }
                }
            }
        }
    }

    private void AutoUpdateFromProfile(ResourceType type)
    {
        AutoTrackResource = type;
        // AddUnique keeps repeated Setup calls from registering the handler twice.
        Profile.Resources.Changed.AddUnique(HandleProfileChanged);
        Set(AutoTrackResource, Profile.Resources.Get(AutoTrackResource));
    }

    protected virtual void HandleProfileChanged(ResourceType type, int total, int delta)
    {
        if (type == AutoTrackResource)
        {
            Set(AutoTrackResource, total);
        }
    }

    public virtual void Set(ResourceType type, int amount, int notificationNum = 0, int bonusNum = 0)
    {
        // Only the type is cached here; lastAmount is updated inside the queued sequence when the
        // amount is actually displayed.
        lastType = type;
        if (NameAndAmountLabel)
        {
            NameAndAmountLabel.text = GameConfigHandler.Instance.GetResourceName(type) + ": " + amount;
        }
        if (ResourceIcon)
        {
            if(BlurredIcon)
            {
                ResourceIcon.sprite = GameConfigHandler.Instance.GetBlurredResourceSprite(type);
            } else
            {
                ResourceIcon.sprite = GameConfigHandler.Instance.GetResourceSprite(type);
            }
        }
        if (AmountLabel)
        {
            // notificationNum and bonusNum reach the sequence as delta and bonusDelta.
            sequenceRunner.QueueAppend<ResourceType, int, int, int>(UpdateAmountSequence, type, amount, notificationNum, bonusNum);
        }
    }

    private IEnumerator UpdateAmountSequence(ResourceType type, int amount, int delta, int bonusDelta)
    {
        string format = "{0}";

        // -1 means no cap, which gives no '/cap' suffix and an empty progress bar in the instant
        // path.
        int cap = -1;

        if (showAvailableCapacity)
        {
            var profile = App.Instance.Profile;
            cap = profile.Resources.GetCap(type);

            // opal special case
            if (type == ResourceType.EventCurrency1)
            {
                var shopItemTemplates = profile.Shop.GetActiveShopItems();
                var shopItem = shopItemTemplates.FirstOrDefault(s => s.Cost != null && s.Cost.type == type);
                if (shopItem != null)
                {
                    // For EventCurrency1, the cap shown is the cost of the first active shop item
                    // priced in that currency, and it replaces the profile cap when such an item
                    // exists.
                    cap = shopItem.Cost.amount;
                }
            }

            if (cap != -1)
            {
                // With a cap of 50 the format becomes {0}<size=30>/50</size>, so the amount is
                // followed by a smaller /50.
                format = "{0}" + string.Format("<size=30>/{0}</size>", cap);
            }
        }

        // A tally runs only for an increase after something has been shown and only when
        // TallyDuration is positive; decreases, the first display and a zero duration take the
        // instant branch.
        if (lastAmount != 0 && amount > lastAmount && TallyDuration > 0)
        {
            long foregroundCap = cap;
            // The first stage counts from the previous amount to the amount minus the bonus. For
            // example, with amount 150 and bonusDelta 20 it counts 100 to 130, and the bonus stage
            // later covers 130 to 150.
            Tweener tween = AmountLabel.DoCountScore(lastAmount, amount - bonusDelta, TallyDuration, format, true, resourceProgress, foregroundCap).SetDelay(TallyDelay);
            // lastAmount is set before the tween finishes, so any reader during the tally already
            // sees the final total.
            lastAmount = amount;

            if (addedVfxPrefab)
            {
                var addedVfx = (TextExplosion)Instantiate(addedVfxPrefab, transform);
                addedVfx.Setup(delta);
            }

            yield return new WaitForSeconds(TallyDuration);
            if (TallyPop)
            {
                transform.localScale = Vector3.one * 1.25f;
                transform.DOScale(Vector3.one, 0.45f);
            }

            if (bonusDelta > 0)
            {
                yield return new WaitForSeconds(BonusDelay);

                foregroundCap = cap;
                AmountLabel.DoCountScore(amount - bonusDelta, amount, TallyDuration, format, true, resourceProgress, foregroundCap);

                if (bonusActivated)
                {
                    bonusActivated.OnTriggerSequence();
                }

                if (bonusAddedVfxPrefab)
                {
                    var vfx = (TextExplosion)Instantiate(bonusAddedVfxPrefab, transform);
                    // The VFX spawns at bonusAddedVfxSpawnLocation when it is assigned, otherwise
                    // at this symbol.
                    vfx.transform.position = (bonusAddedVfxSpawnLocation ?? transform).transform.position;
                    vfx.transform.localScale = new Vector3(1, 1, 1);
                    vfx.Setup(delta);
                }

                if (bonusFinished)
                {
                    // bonusFinished fires one TallyDuration after the bonus count starts.
                    yield return new WaitForSeconds(TallyDuration);
                    bonusFinished.OnTriggerSequence();
                }
            }
        }
        else
        {
            // In the instant path the bar fills to amount / cap, so 25 of 50 gives 0.5; with no
            // cap it stays at 0.
            AmountLabel.text = string.Format(format, ScoreTracker.GetCommaShortenedScore(amount));
            if (resourceProgress)
            {
                resourceProgress.fillAmount = (cap != -1 ? (float)amount / (float)cap : 0);
            }
            lastAmount = amount;
        }
    }

    public void OnSymbolUpdated()
    {
        if (AutoTrackResource != ResourceType.None)
        {
            Set(AutoTrackResource, 1000000);
        }
    }

    public void OnPoolAwake()
    {
    }

    public void OnPoolSleep()
    {
    }

    GameObject IPoolableGameObject.gameObject { get { return gameObject; } }
}
