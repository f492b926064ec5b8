/*
 * Builds a scrollable list of upgrade entries for vehicles, drones or pickups, depending on
 * UpgradePanelType. Each time the component is enabled, Refresh waits one frame, clears
 * UpgradeItems and calls the matching Set overload. That overload instantiates UpgradeItem prefabs
 * under Content, and Refresh then sorts them by Order and reorders the siblings to match. Every
 * created item is wired to two shared commands. OnHelpRequest types the item's translated
 * description into HelpLabel, and OnRefreshRequest is fired after profile saves and after drone
 * updates. For drone panels, unlock and rank-up events queue drones, and one sequence-runner job
 * then scrolls to each drone's item, refreshes it and may play an effect; while that job is
 * pending, contentRefreshPaused keeps save-triggered refreshes from firing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UpgradeItem = UI.UpgradeItem;

public class UpgradePanel : IMonoBehaviour
{
    [Header("Drone Unlock Animation Options")]
    public float automaticScrollTime = 0.3f;
    public Ease automaticScrollEase = Ease.InOutSine;

    /// <summary>
    /// Chooses which data Refresh loads and which listeners Start and OnDestroy handle;
    /// Set(PlayerUpgrades) also compares it with each option's category to filter options.
    /// </summary>
    public enum UpgradePanelTypes
    {
        Vehicles,
        Drones,
		Pickups
    }

    public UpgradeItem UpgradeItemPrefab;
	public Transform Content;
    public ScrollRect ScrollRect;

	public UpgradePanelTypes UpgradePanelType;

    public VehicleSelector VehicleSelector;
    public DroneSelector DroneSelector;

    [SerializeField]
    private ShopItem loneShopItem;

    [SerializeField]
    private RoosterSymbol paintRooster;

    public Pop Pop;

    public Text HelpLabel;
    public Pop HelpPop;

    /// <summary>
    /// Handed to every item created here; Start routes it to OnHelpRequested, so any item's help
    /// request updates the one shared HelpLabel.
    /// </summary>
    public readonly Command<com.torvinex.pangolin.config.UpgradeItem> OnHelpRequest = new Command<com.torvinex.pangolin.config.UpgradeItem>();
    /// <summary>
    /// Shared refresh signal registered on every created item; fired by OnSave and at the end of
    /// PerformContentUpdates.
    /// </summary>
    public readonly Command OnRefreshRequest = new Command();

    /// <summary>
    /// Drones waiting for a scroll-and-refresh animation; EnqueueContentUpdates skips null and
    /// duplicate drones, and the list is emptied once PerformContentUpdates has walked it.
    /// </summary>
    private List<DroneTemplate> dronesRequiringDisplayUpdates = new List<DroneTemplate>();
    /// <summary>
    /// Cleared only at the start of Refresh, so every Set call made during one Refresh appends to
    /// the same list before the sort.
    /// </summary>
    public readonly List<UpgradeItem> UpgradeItems = new List<UpgradeItem>();

    /// <summary>
    /// True from the moment a drone update job is queued until that job ends; it keeps a second job
    /// from being queued and makes OnSave skip its refresh.
    /// </summary>
    private bool contentRefreshPaused = false;

	protected override void Start()
	{
		base.Start();
	    // Drone panels listen for profile events registered against this GameObject; vehicle
	    // panels rebuild whenever the selector focuses another vehicle.
	    switch (UpgradePanelType)
	    {
            case UpgradePanelTypes.Drones:
                App.Instance.ProfileUtil.CurrentProfileBus.AddListener<DroneUnlockedEvent>(OnDroneUnlocked, this.gameObject);
                App.Instance.ProfileUtil.CurrentProfileBus.AddListener<DroneRankedUpEvent>(OnDroneRankedUp, this.gameObject);
                break;
            case UpgradePanelTypes.Vehicles:
                VehicleSelector.OnVehicleFocused.AddListener(Set);
                break;
        }
		
		OnHelpRequest.AddListener(OnHelpRequested);

        // Unity object truthiness: false when the field is unassigned or the object is destroyed.
        if (loneShopItem)
        {
            var playerShop = App.Instance.Profile.Shop;
            var droneShopItem = playerShop.GetActiveShopItems().FirstOrDefault(s => s.IsDroneMenuItem);
            loneShopItem.gameObject.SetActive(droneShopItem != null);
            if (droneShopItem != null)
            {
                loneShopItem.Setup(droneShopItem, playerShop, "dronemenu");
            }
        }

        // Every panel kind refreshes its items after a profile save, unless a drone update job is
        // pending.
        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<SaveEvent>(OnSave, this.gameObject);
	}

    protected override void OnEnable()
    {
        base.OnEnable();
        // Refresh is a coroutine that yields first, so the list is rebuilt on the next frame
        // rather than inside OnEnable.
        StartCoroutine(Refresh());
        if(paintRooster)
        {
            App.Instance.ProfileUtil.CurrentProfileBus.AddListener<SkinUnlockedEvent>(HandleSkinUnlocked, this.gameObject);
            SetupPaintRooster();
        }
    }

    private void SetupPaintRooster()
    {
        if(paintRooster)
        {
            // For example, three unseen skins give Setup(true, 3), and none give Setup(false, 0).
            var unseenSkins = App.Instance.Profile.Skins.UnseenSkins.Count();
            paintRooster.Setup(unseenSkins > 0, unseenSkins);
        }
    }

    private void HandleSkinUnlocked(SkinUnlockedEvent skinUnlockedEvent)
    {
        SetupPaintRooster();
    }

    private IEnumerator Refresh()
    {
		yield return null;
		// Clearing here rather than in each Set call lets the Pickups case add transformation
		// vehicle items after the player upgrade items, all into one list for sorting.
		UpgradeItems.Clear ();
        switch (UpgradePanelType)
        {
            case UpgradePanelTypes.Vehicles:
                Set(VehicleSelector.FocusedVehicle);
                break;
			case UpgradePanelTypes.Drones:
                // add drones needing upgrades at the top
                Set(GameConfigHandler.Instance.Data.DroneDatabase, true);
                break;
			case UpgradePanelTypes.Pickups:	
                // Passing true destroys existing children first; the transformation call below
                // passes false, so its items are added next to these.
                Set(GameConfigHandler.Instance.Data.GlobalConfig.PlayerUpgradeSet, true);

                if (FeatureFlags.Transformations)
                {
                    Set(GameConfigHandler.Instance.Data.TransformationVehicleDatabase, false);
                }
                break;
			
        }
		UpgradeItems.Sort ((UpgradeItem a, UpgradeItem b) => a.Order.CompareTo (b.Order));
		// Walking from last to first and moving each item to first sibling leaves the items at the
		// top of Content in ascending Order. For example, Orders 0, 1 and 5 end up as siblings 0,
		// 1 and 2.
		for (int i = UpgradeItems.Count-1; i >= 0; i--) {
			UpgradeItems [i].transform.SetAsFirstSibling ();
		}
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
		// Only the vehicle selector listener is removed here; the profile bus listeners were
		// registered against this GameObject.
		switch (UpgradePanelType) {
		case UpgradePanelTypes.Vehicles:
			VehicleSelector.OnVehicleFocused.RemoveListener (Set);
			break;
		}
    }

    private void OnDroneUnlocked (DroneUnlockedEvent evt)
    {
        EnqueueContentUpdates(evt.DroneTemplate);
    }

    private void OnDroneRankedUp (DroneRankedUpEvent evt)
    {
        EnqueueContentUpdates(evt.DroneTemplate);
    }

    /// <summary>
    /// Adds the drone, then queues at most one PerformContentUpdates job. Events that arrive while
    /// that job is pending only extend the list, which the job still reads because its loop
    /// rechecks Count.
    /// </summary>
    private void EnqueueContentUpdates (DroneTemplate drone)
    {
        if (drone != null && !dronesRequiringDisplayUpdates.Contains(drone))
        {
            dronesRequiringDisplayUpdates.Add(drone);
        }
        if(contentRefreshPaused)
        {
            return;
        }
        contentRefreshPaused = true;


        
        App.Instance.SequenceRunner.QueueAppend(PerformContentUpdates);
    }

    private IEnumerator PerformContentUpdates()
    {
        // Count is read on every pass, so drones added during earlier animations are also shown
        // before the list is cleared.
        for (int i=0; i < dronesRequiringDisplayUpdates.Count; i++)
        {
            DroneTemplate drone = dronesRequiringDisplayUpdates[i];
			yield return ShowDroneDisplayUpdate (drone);
        }
        // Order matters here: the list is emptied and a single refresh fired before the flag is
        // released, so OnSave stays silent until this point.
        dronesRequiringDisplayUpdates.Clear();
        OnRefreshRequest.Fire();
        contentRefreshPaused = false;
    }

	private IEnumerator ShowDroneDisplayUpdate(DroneTemplate drone)
	{
		UpgradeItem upgradeItem = null;
		// The loop does not stop at the first match, so when a drone has several upgrade options,
		// the last matching item is the one used.
		for(int i = 0; i < UpgradeItems.Count; i++)
		{
			if(UpgradeItems[i].DroneTemplate.id == drone.id)
			{
				upgradeItem = UpgradeItems[i];
			}
		}
		// A drone with no item in this list gets no scroll and no refresh.
		if (upgradeItem == null)
		{
			yield break;
		}
		ScrollToItem(upgradeItem, automaticScrollTime);
		yield return new WaitForSeconds (automaticScrollTime + 0.1f); // used to allow the automatic scroll to finish before showing the upgrade panel			
		upgradeItem.Refresh();
        // The effect plays only when the refreshed item now shows an upgrade button.
        if(upgradeItem.ButtonType == UpgradeItem.ButtonTypes.Upgrade)
        {
		    upgradeItem.ShowUpgradeVfx();
        }
	}

    private void OnSave(SaveEvent obj)
    {
        if (contentRefreshPaused)
        {
            return;
        }
        OnRefreshRequest.Fire();
    } 

    /// <summary>
    /// Called from the selector's focus event and from Refresh; a vehicle the garage does not own
    /// hides the whole panel instead of listing upgrades.
    /// </summary>
    public void Set(VehicleTemplate vehicle)
    {
        var garage = App.Instance.Profile.Garage;

        var ownedVehicle = GameConfigHandler.Instance.GetVehicleIfOwned(garage, vehicle);
        if(ownedVehicle != null)
        {
            Set(ownedVehicle);
            return;
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds Content from the template's upgrade options in their listed order, and as a side
    /// effect makes this the garage's current vehicle.
    /// </summary>
    public void Set(VehicleProfileTO vehicle)
    {
        gameObject.SetActive(true);
		Content.gameObject.DestroyChildren();

        var vehicleTemplate = GameConfigHandler.Instance.GetVehicleById(vehicle.Template);
        var index = 0;
		foreach (var q in vehicleTemplate.upgradeOptions)
        {
            var upgradeItem = Instantiate(UpgradeItemPrefab);
			upgradeItem.transform.SetParent(Content, false);

            upgradeItem.RegisterHelpRequest(OnHelpRequest);
            upgradeItem.RegisterRefreshRequest(OnRefreshRequest);
            upgradeItem.Set(vehicle, q);

			upgradeItem.Order = index++;

			UpgradeItems.Add(upgradeItem);
        }

        App.Instance.Profile.Garage.SetCurrentVehicle(vehicle, OpTypes.Real);

        if (Pop)
        {
            Pop.PopBegin(true);
        }
    }

    /// <summary>
    /// The index restarts for each vehicle, so items from different vehicles share Order values 0,
    /// 1, 2 and so on. A vehicle still locked by a player-level requirement gives its items that
    /// level instead; for example, level 15 sorts them after the low positions.
    /// </summary>
    public void Set(VehicleTemplate[] vehicleUpgrades, bool clear = true)
    {
        gameObject.SetActive(true);
        if(clear)
        {
            Content.gameObject.DestroyChildren();
        }
        foreach(var vehicle in vehicleUpgrades)
        {
            var index = 0;
            foreach (var upgrade in vehicle.upgradeOptions)
            {
                var upgradeItem = Instantiate(UpgradeItemPrefab);
                upgradeItem.transform.SetParent(Content, false);

                upgradeItem.RegisterHelpRequest(OnHelpRequest);
                upgradeItem.RegisterRefreshRequest(OnRefreshRequest);
                upgradeItem.Set(vehicle, upgrade);

                // default to the position within the vehicle's upgrade options
				upgradeItem.Order = index++;

                UpgradeItems.Add(upgradeItem);

                // adjust order if this item is not unlocked
                var requirements = App.Instance.Profile.Garage.CheckVehicleUnlockValidation(vehicle);
                // Any requirement other than player level leaves the position-based Order
                // unchanged.
                if(requirements.Count > 0)
                {
                    // check level requirement
                    var levelReq = requirements.Find(s => s is VehicleUnlockRequirementPlayerLevel);
                    if(levelReq != null)
                    {
                        upgradeItem.Order = (levelReq as VehicleUnlockRequirementPlayerLevel).level;
                    }
                }
            }
        }
        // The pop animation runs only on a clearing call, so appending calls do not replay it.
        if (clear && Pop)
        {
            Pop.PopBegin(true);
        }
    }

    /// <summary>
    /// Owned drones come first, then all the others, each group in input order. Order counts across
    /// all drones, so item n of the combined list gets Order n unless a level requirement replaces
    /// it.
    /// </summary>
    public void Set(DroneTemplate[] drones, bool clear = true)
    {
        gameObject.SetActive(true);
        if (clear)
        {
            Content.gameObject.DestroyChildren();
        }

        // get drones the player owns
        var unlocked = ArrayUtils.FindAll(drones, (s) =>
        {
            return App.Instance.Profile.Garage.Drones.Find(d => d.Template == s.id) != null;
        });

        // select the drones the player doesn't own
        var sortedDrones = ArrayUtils.FindAll(drones, (s) =>
        {
            // Because this picks every input drone missing from the owned subset, the two lists
            // together cover the whole input.
            return !ArrayUtils.Contains(unlocked, s);
        });    

        var orderedList = new List<DroneTemplate>();
        orderedList.AddRange(unlocked);
        orderedList.AddRange(sortedDrones);

        var order = 0;
        foreach(var drone in orderedList)
        {
            foreach(var q in drone.upgradeOptions)
            {
                var upgradeItem = Instantiate(UpgradeItemPrefab);
                upgradeItem.transform.SetParent(Content, false);

                upgradeItem.RegisterHelpRequest(OnHelpRequest);
                upgradeItem.RegisterRefreshRequest(OnRefreshRequest);
                upgradeItem.Set(drone, q);

                upgradeItem.Order = order++;

                // adjust order if this item is not unlocked
                var requirements = App.Instance.Profile.Garage.CheckDroneUnlockValidation(drone);
                if(requirements.Count > 0)
                {
                    // check level requirement
                    var levelReq = requirements.Find(s => s is VehicleUnlockRequirementPlayerLevel);
                    if(levelReq != null)
                    {
                        upgradeItem.Order = (levelReq as VehicleUnlockRequirementPlayerLevel).level;
                    }
                }

                UpgradeItems.Add(upgradeItem);
            }
        }
        if (clear && Pop)
        {
            Pop.PopBegin(true);
        }
    }

    public void Set(PlayerUpgrades playerUpgrades, bool clear = true)
    {
        gameObject.SetActive(true);
        if (clear)
        {
            Content.gameObject.DestroyChildren();
        }
        for (var i = 0; i < playerUpgrades.upgradeOptions.Length; i++)
        {
            var q = playerUpgrades.upgradeOptions[i];
            // Skips options whose category belongs to a different panel kind, and keeps options in
            // any other category. Since && binds tighter than ||, the bracketing of the three
            // clauses does not change the result.
            if ((q.upgradeCategory == UpgradeCategoryType.Vehicles &&
                UpgradePanelType != UpgradePanelTypes.Vehicles)
                || (q.upgradeCategory == UpgradeCategoryType.Drones &&
                    UpgradePanelType != UpgradePanelTypes.Drones ||
                    (q.upgradeCategory == UpgradeCategoryType.Pickups &&
						UpgradePanelType != UpgradePanelTypes.Pickups)))
            {
                continue;
            }

            var upgradeItem = Instantiate(UpgradeItemPrefab);
            upgradeItem.transform.SetParent(Content, false);

            upgradeItem.RegisterHelpRequest(OnHelpRequest);
            upgradeItem.RegisterRefreshRequest(OnRefreshRequest);
            upgradeItem.Set(q);
			// Order starts as the index in the full option array, so skipped options leave gaps;
			// only relative order matters to the sort in Refresh.
			upgradeItem.Order = i;

            // adjust order if this item is not unlocked
            var requirements = App.Instance.Profile.CheckUnlockValidation(GameConfigHandler.Instance.Data.GlobalConfig.PlayerUpgradeSet, q.upgradeType);
            if(requirements.Count > 0)
            {
                // check level requirement
                var levelReq = requirements.Find(s => s is VehicleUnlockRequirementPlayerLevel);
                if(levelReq != null)
                {
                    upgradeItem.Order = (levelReq as VehicleUnlockRequirementPlayerLevel).level;
                }
            }

            UpgradeItems.Add(upgradeItem);
        }
        
        if (clear && Pop)
        {
            Pop.PopBegin(true);
        }
    }

	/// <summary>
	/// Restarts the typing effect: the running tween is killed and the text blanked, then DOText
	/// types the translated description over 0.85 s. A null item or an empty description leaves the
	/// label untouched.
	/// </summary>
	void OnHelpRequested(com.torvinex.pangolin.config.UpgradeItem upgradeItem)
    {
        if (HelpLabel != null)
        {
            if (upgradeItem != null && !string.IsNullOrEmpty(upgradeItem.locDesc))
            {
                HelpLabel.DOKill();
                HelpLabel.text = string.Empty;
                HelpLabel.DOText(Lang.Tran(upgradeItem.locDesc), 0.85f).SetEase(Ease.InOutQuad);

                if(HelpPop != null)
                {
                    HelpPop.PopBegin(true);
                }
            }
        }
    }

    /// <summary>
    /// Maps the item's bottom edge to a 0–1 position along Content's world-space height.
    /// top_Content holds corner 0 (bottom-left) y and bot_Content holds corner 1 (top-left) y.
    /// Example: Content spans y 0 to 1000 and the item's bottom is at 250, which gives 0.25, in
    /// line with verticalNormalizedPosition where 0 is the bottom.
    /// </summary>
    private void ScrollToItem (UpgradeItem item, float duration = 0)
    {
        var rt_Content = Content as RectTransform;
        var rt_Item = item.transform as RectTransform;
        var rt_Viewport = ScrollRect.viewport.transform as RectTransform;

        var cornersContent = new Vector3[4];
        rt_Content.GetWorldCorners(cornersContent); // [botleft, topleft, topright, botright]

        var cornersItem = new Vector3[4];
        rt_Item.GetWorldCorners(cornersItem);  // [botleft, topleft, topright, botright]

        var cornersViewport = new Vector3[4];
        rt_Viewport.GetWorldCorners(cornersViewport);  // [botleft, topleft, topright, botright]

        var top_Content = cornersContent[0].y;
        var bot_Content = cornersContent[1].y;
        var len_Content = bot_Content - top_Content;

        var len_Viewport = cornersViewport[1].y - cornersViewport[0].y;

        var top_Item = cornersItem[0].y;

        // Zero or negative heights end the call without scrolling, which also avoids dividing by
        // zero below.
        if (len_Content <= 0 || len_Viewport <= 0) return;

        var targetPosition = Mathf.Clamp01((top_Item - top_Content) / len_Content);

        // A duration of zero jumps straight there; otherwise the scroll tweens from the current
        // position using automaticScrollEase.
        if (duration == 0)
        {
            ScrollRect.verticalNormalizedPosition = targetPosition;
        }
        else
        {
            DOTween.To(x =>
            {
                ScrollRect.verticalNormalizedPosition = x;
            }, ScrollRect.verticalNormalizedPosition, targetPosition, duration).SetEase(automaticScrollEase);
        }
    }
}
