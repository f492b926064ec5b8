/*
 * Shows the player's currency totals in the main-menu resource bar and keeps them in step with
 * events on the current profile's event bus. Start copies the totals from the profile into the
 * four amount properties and the symbols, then listens for profile loads and reset events, which
 * re-read everything, and for update events, which apply deltas to the cached amounts without
 * reading the profile. The event-currency symbol is hidden at start and later shown or hidden
 * through animation sequences. Each frame, Update gates interaction by UI state and refreshes the
 * key recharge timer and its bonus text.
 */
using com.torvinex.pangolin;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using UnityEngine;
using UnityEngine.UI;

public class ResourcesPanel : BaseDialog
{
    #region Public Fields

    /// <summary>
    /// Displayed running totals; between resets they change only through update-event deltas and
    /// can differ from the profile's stored values.
    /// </summary>
    public int PremiumCurrencyAmount { get; private set; }
    public int SoftCurrency1Amount { get; private set; }
    public int SoftCurrency2Amount { get; private set; }
    public int EventCurrency1Amount { get; private set;  }

    #endregion

    #region MonoBehaviour Methods

    protected override void Start()
    {
        base.Start();

        // Store Profile
        this.Profile = App.Instance.Profile;

        // Subscribe to Profile
        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<LoadEvent>(this.onProfileLoad, this.gameObject);

        // Subscribe to Update/Reset UICurrencyEvent
        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<UpdateUICurrencyEvent>(this.onUpdateUICurrency, this.gameObject);
        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<ResetUICurrencyEvent>(this.onResetUICurrency, this.gameObject);
        // Fill the symbols straight away instead of waiting for the first reset or load event.
        this.onResetUICurrency(new ResetUICurrencyEvent());
        // Called before its listener is added, so the panel starts hidden; if the symbol is active
        // in the scene this plays the hide sequence.
        this.onSetEventCurrencyVis(new SetEventCurrency1VisibilityEvent() { wantVisible =false });

        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<SetEventCurrency1VisibilityEvent>(this.onSetEventCurrencyVis, this.gameObject);

        this.AddClickHandler(this.PremiumCurrencySymbol);
        this.AddClickHandler(this.SoftCurrency1Symbol);
        this.AddClickHandler(this.SoftCurrency2Symbol);
        this.AddClickHandler(this.EventCurrency1Symbol);
    }

    private void AddClickHandler(ResourceSymbol currencySymbol)
    {
        // The symbol may have no ButtonSymbol component; Unity's bool conversion then skips
        // wiring, leaving that currency not clickable.
        ButtonSymbol symbol = currencySymbol.GetComponent<ButtonSymbol>();

        if (symbol)
            symbol.SetOnClick(() => App.Instance.OpenShopMenu("resource_button"));
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// A new profile replaces the cached one, so every total is re-read from it, discarding deltas
    /// applied to the old one.
    /// </summary>
    private void onProfileLoad(LoadEvent e)
    {
        // Store Profile
        this.Profile = App.Instance.Profile;

        // Reset UI Currency
        this.onResetUICurrency(new ResetUICurrencyEvent());
    }

    private void onSetEventCurrencyVis(SetEventCurrency1VisibilityEvent @event)
    {
        // Sequences only play on a real change: showing an already active symbol, or hiding an
        // inactive one, does nothing.
        if (@event.wantVisible)
        {
            if (!EventCurrency1Symbol.gameObject.activeSelf)
            {
                EventCurrency1Symbol.gameObject.SetActive(true);

                this.ShowEventCurrency.OnTriggerSequence();
            }
        } else {
            if (EventCurrency1Symbol.gameObject.activeSelf) {

                // This branch does not deactivate the object itself; what happens to it is left to
                // the hide sequence.
                this.HideEventCurrency.OnTriggerSequence();
            }
        }
    }

    /// <summary>
    /// Sets each amount to the profile's stored value and clears the notification and bonus numbers
    /// on every symbol.
    /// </summary>
    private void onResetUICurrency(ResetUICurrencyEvent @event)
    {
        // Premium Currency
        this.PremiumCurrencyAmount = this.Profile.Resources.Get(ResourceType.PremiumCurrency);
        this.PremiumCurrencySymbol.Set(ResourceType.PremiumCurrency, PremiumCurrencyAmount,
            notificationNum: 0, bonusNum: 0);

        // Soft Currency 1 - Coins
        this.SoftCurrency1Amount = this.Profile.Resources.Get(ResourceType.SoftCurrency1);
        this.SoftCurrency1Symbol.Set(ResourceType.SoftCurrency1, SoftCurrency1Amount,
            notificationNum: 0, bonusNum: 0);

        // Soft Currency 2 - Keys
        this.SoftCurrency2Amount = this.Profile.Resources.Get(ResourceType.SoftCurrency2);
        this.SoftCurrency2Symbol.Set(ResourceType.SoftCurrency2, SoftCurrency2Amount,
            notificationNum: 0, bonusNum: 0);

        //Event Currency1
        this.EventCurrency1Amount = this.Profile.Resources.Get(ResourceType.EventCurrency1);
        this.EventCurrency1Symbol.Set(ResourceType.EventCurrency1, this.EventCurrency1Amount,
              notificationNum: 0, bonusNum: 0);
    }

    private void onUpdateUICurrency(UpdateUICurrencyEvent @event)
    {
        // The cached amount moves by the sum, while the symbol gets both parts separately: amount
        // 100, delta 50, bonusDelta 10 gives 160, shown with notification 50 and bonus 10.
        var delta = @event.delta + @event.bonusDelta;

        // Resource types not listed here are ignored.
        switch (@event.resourceType)
        {
            case ResourceType.PremiumCurrency:
            {
                this.PremiumCurrencyAmount += delta;
                this.PremiumCurrencySymbol.Set(@event.resourceType, this.PremiumCurrencyAmount, 
                    notificationNum: @event.delta, bonusNum: @event.bonusDelta);
                break;
            }
            case ResourceType.SoftCurrency1:
            {
                this.SoftCurrency1Amount += delta;
                this.SoftCurrency1Symbol.Set(@event.resourceType, this.SoftCurrency1Amount,
                    notificationNum: @event.delta, bonusNum: @event.bonusDelta);
                break;
            }
            case ResourceType.SoftCurrency2:
            {
                this.SoftCurrency2Amount += delta;

                // When the flag is off, keys are clamped to the profile's cap: amount 4, delta 3,
                // cap 5 gives min(7, 5) = 5. When on, the total may go past the cap.
                if (!FeatureFlags.FuelSoftCap)
                {
                    this.SoftCurrency2Amount = Mathf.Min(this.SoftCurrency2Amount,
                        this.Profile.Resources.GetCap(ResourceType.SoftCurrency2));
                }

                this.SoftCurrency2Symbol.Set(@event.resourceType, this.SoftCurrency2Amount,
                    notificationNum: @event.delta, bonusNum: @event.bonusDelta);
                break;
            }
            case ResourceType.EventCurrency1:
            {
                this.EventCurrency1Amount += delta;
                this.EventCurrency1Symbol.Set(@event.resourceType, this.EventCurrency1Amount,
                    notificationNum: @event.delta, bonusNum: @event.bonusDelta);
                break;
            }
        }
    }

    /// <summary>
    /// Runs every frame, so the interactable state and both texts follow the live app state without
    /// events.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // Disable CanvasGroup interactions while active menu -- don't do this in Awake cause Start sets it up
        CanvasGroup.interactable = !App.Instance.IsGameActive && (
            App.Instance.RootUI.ActiveUIState == UIStates.MainMenu ||
            App.Instance.RootUI.ActiveUIState == UIStates.Garage ||
            App.Instance.RootUI.ActiveUIState == UIStates.Drones ||
            App.Instance.RootUI.ActiveUIState == UIStates.Pickups);

        // Recharge State Text - Normal
        if (this.Profile.Resources.Get(ResourceType.SoftCurrency2) < this.Profile.Resources.GetCap(ResourceType.SoftCurrency2))
        {
            // The timer reads the profile's stored keys, not the cached SoftCurrency2Amount, and
            // shows only while that stored value is below the cap.
            var timeUntilNextKey = this.Profile.Resources.GetTimeUntilNextKey();

            this.KeyRechargeTimeText.gameObject.SetActive(true);
            this.KeyRechargeTimeText.text = DateUtils.CreateFriendlyTimeSpanString(timeUntilNextKey, string.Empty, false);
        }
        else
        {
            this.KeyRechargeTimeText.gameObject.SetActive(false);
        }

        // Multiplier
        if (this.KeyRechargeMultiplierText)
        {
            // The bonus label is hidden whenever the helper returns null for the current
            // multiplier.
            float multiplier = this.Profile.Buffs.GetKeyRechargeRateMultiplier(ServerTime.Instance.GetCurrentTime());
            var bonusString = NumberUtil.TranMultiplierAsBonusPercent(multiplier);
            this.KeyRechargeMultiplierText.gameObject.SetActive(bonusString != null);

            if (bonusString != null)
            {
                this.KeyRechargeMultiplierText.text = bonusString;
            }
        }
    }

    #endregion

    #region Serialized Fields

    [SerializeField]
    private Text KeyRechargeTimeText;

    [SerializeField]
    private Text KeyRechargeMultiplierText;

    [SerializeField]
    private ResourceSymbol PremiumCurrencySymbol;

    [SerializeField]
    private ResourceSymbol SoftCurrency1Symbol;

    [SerializeField]
    private ResourceSymbol SoftCurrency2Symbol;

    [SerializeField]
    private ResourceSymbol EventCurrency1Symbol;

    [SerializeField]
    private UIAnimSequence ShowEventCurrency;

    [SerializeField]
    private UIAnimSequence HideEventCurrency;

    #endregion

    #region Private Fields

    /// <summary>
    /// Set in Start and on each LoadEvent; the reset, update and Update methods all read it.
    /// </summary>
    private PlayerProfile Profile;

    #endregion
}
