/*
 * Shows purchase information or unlock requirements for the vehicle or drone focused in a garage
 * selector, depending on PurchasePanelType. Start draws the current focus and then redraws on each
 * focus event from that selector. Each Set hides the panel for owned items, and for empty drone
 * slots. Otherwise it runs a dry-run unlock with OpTypes.Fake to choose between the purchase view
 * and a list of unmet requirements, then fills in cost and button details, plus reward details for
 * vehicles. The vehicle button performs the real unlock in BuyVehicle, while the drone button
 * opens the shop.
 */
#pragma warning disable 649

using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using UnityEngine;
using UnityEngine.UI;

#pragma warning restore 649

public class PurchasePanel : MonoBehaviour
{
	public enum PurchasePanelTypes
	{
		Vehicles,
		Drones,
	}
	/// <summary>
	/// Chooses which selector Start and OnDestroy hook into.
	/// </summary>
	public PurchasePanelTypes PurchasePanelType;

	public GameObject PurchaseRoot;
	public GameObject OwnedRoot;
	public Text UnlockRequirementText;
	public ResourceSymbol CostSymbol;
	public ResourceSymbol ResourceSymbol;
	public ButtonSymbol ButtonSymbol;
	public VehicleSelector VehicleSelector;
	public DroneSelector DroneSelector;
	public Text CashMultiplier;
	public Text NewCarPoints;
	public Image NewCarSprite;

	public Pop Pop;

	protected void Start()
	{
		switch (PurchasePanelType)
		{
			case PurchasePanelTypes.Vehicles:
				// Draws the current focus once, then follows later focus events.
				Set(VehicleSelector.FocusedVehicle);
				VehicleSelector.OnVehicleFocused.AddListener(Set);
                break;
			case PurchasePanelTypes.Drones:
				Set(DroneSelector.Slot, DroneSelector.FocusedDrone);
				DroneSelector.OnDroneFocused.AddListener(Set);
				break;
		}
	}

	protected void OnDestroy()
	{
		switch (PurchasePanelType)
		{
			case PurchasePanelTypes.Vehicles:
				VehicleSelector.OnVehicleFocused.RemoveListener(Set);
				break;

			case PurchasePanelTypes.Drones:
				break;
		}
	}

	private void Set(VehicleTemplate focusedVehicle)
	{
		var owned = GameConfigHandler.Instance.GetVehicleIfOwned(App.Instance.Profile.Garage, focusedVehicle);

		// Owned vehicles need no purchase panel.
		if (owned != null)
		{
			gameObject.SetActive(false);
			return;
		}

		// The Fake operation asks whether the unlock would succeed, without changing the profile.
		var result = App.Instance.Profile.Garage.UnlockVehicle(VehicleSelector.FocusedVehicle, OpTypes.Fake);

		// Lacking funds still counts as buyable, so the price and button show and BuyVehicle
		// handles the shortfall.
		if (result == PlayerGarage.UnlockVehicleResult.Success || result == PlayerGarage.UnlockVehicleResult.Error_CantAffordUnlock)
		{
			PurchaseRoot.SetActive(true);
			OwnedRoot.SetActive(false);
		}
		else
		{
			PurchaseRoot.SetActive(false);
			OwnedRoot.SetActive(true);

			var unmetRequirements = App.Instance.Profile.Garage.CheckVehicleUnlockValidation(VehicleSelector.FocusedVehicle);
			UnlockRequirementText.text = string.Empty;
			// Each unmet requirement adds one line, with newlines between them, and its value is
			// wrapped in an orange rich-text colour tag.
			for (var i = 0; i < unmetRequirements.Count; ++i)
			{
				if (i != 0)
				{
					UnlockRequirementText.text += "\n";
				}

				if (unmetRequirements[i] is VehicleUnlockRequirementOtherVehicle)
				{
					var u = (VehicleUnlockRequirementOtherVehicle) unmetRequirements[i];
					UnlockRequirementText.text += string.Format(Lang.Tran("garage-unlockfirst", "Unlock {0} first"),
						string.Format("<color=#fa9c00>{0}</color>", Lang.Tran(u.vehicle.name)));
				}

				if (unmetRequirements[i] is VehicleUnlockRequirementPlayerLevel)
				{
					var u = (VehicleUnlockRequirementPlayerLevel) unmetRequirements[i];
					UnlockRequirementText.text += string.Format(Lang.Tran("garage-reachlevel", "Reach level {0}"),
						string.Format("<color=#fa9c00>{0}</color>", u.level));
				}

				if (unmetRequirements[i] is VehicleUnlockRequirementStat)
				{
					var u = (VehicleUnlockRequirementStat)unmetRequirements[i];
					// Stat requirements are formatted directly as "<stat> at <value>" without a
					// translation lookup.
					UnlockRequirementText.text += string.Format("<color=#fa9c00>{0}</color> at <color=#fa9c00>{1}</color>",
						u.stat.ToString(), u.value);
				}
			}

			// The prerequisite vehicle, or null when none is required.
			var tier = VehicleSelector.FocusedVehicle.requireOtherVehicle != null ? VehicleSelector.FocusedVehicle.requireOtherVehicle.vehicle : null;

			// The unlock cost shows in the requirements view only when the prerequisite is already
			// owned and a cost exists.
			var showUnlockFromTier = CostSymbol != null &&
			                         focusedVehicle.unlockCost != null &&
			                         tier != null &&
			                         GameConfigHandler.Instance.GetVehicleIfOwned(App.Instance.Profile.Garage, tier) != null;

			if (CostSymbol != null)
			{
				GameObjectUtils.SetActiveIfExists(CostSymbol.gameObject, showUnlockFromTier);
			}

			if (showUnlockFromTier)
			{
				CostSymbol.Set(focusedVehicle.unlockCost.type, focusedVehicle.unlockCost.amount);
			}
		}

		gameObject.SetActive(true);

		if (ResourceSymbol)
		{
			ResourceSymbol.Set(focusedVehicle.unlockCost.type, focusedVehicle.unlockCost.amount);
		}

		ButtonSymbol.SetOnClick(BuyVehicle);

		// Both the multiplier and the reward preview come from the vehicle's level.
		CashMultiplier.text = Lang.Tran("times-number", "Number", focusedVehicle.level.ToString(), "x[Number]");

		// The reward preview shows the flagship NPC vehicle of the same level, with its points
		// value and sprite.
		var flagshipNpc = ArrayUtils.Find(GameConfigHandler.Instance.Data.NpcVehicleDatabase,
				(s) => { return s.level == focusedVehicle.level && s.tierFlagship; });
		NewCarPoints.text = Lang.Tran("number-points", "Number",
			StringUtils.AddCommasToNumber(flagshipNpc.pointsValue),
			"[Number]pts");

		// The sprite is taken from the SpriteRenderer on the NPC's prefab.
		NewCarSprite.sprite = ResourceCache.Load<SpriteRenderer>(flagshipNpc.prefab).sprite;

		if (Pop)
		{
			Pop.PopBegin(true);
		}
	}

	private void Set(int slot, DroneTemplate focusedDrone)
	{
		// A null drone is an empty slot in the selector, so there is nothing to buy.
		if (focusedDrone == null)
		{
			gameObject.SetActive(false);
			return;
		}

		var owned = GameConfigHandler.Instance.GetDroneIfOwned(App.Instance.Profile.Garage, focusedDrone);

		if (owned != null)
		{
			gameObject.SetActive(false);
			return;
		}

		// The same dry-run check as for vehicles decides between the purchase and requirements
		// views.
		var result = App.Instance.Profile.Garage.UnlockDrone(DroneSelector.FocusedDrone, OpTypes.Fake);

		if (result == PlayerGarage.UnlockDroneResult.Success || result == PlayerGarage.UnlockDroneResult.Error_CantAffordUnlock)
		{
			PurchaseRoot.SetActive(true);
			OwnedRoot.SetActive(false);
		}
		else
		{
			PurchaseRoot.SetActive(false);
			OwnedRoot.SetActive(true);

			var unmetRequirements = App.Instance.Profile.Garage.CheckDroneUnlockValidation(DroneSelector.FocusedDrone);
			UnlockRequirementText.text = string.Empty;
			for (var i = 0; i < unmetRequirements.Count; ++i)
			{
				if (i != 0)
				{
					UnlockRequirementText.text += "\n";
				}

				if (unmetRequirements[i] is VehicleUnlockRequirementOtherVehicle)
				{
					var u = (VehicleUnlockRequirementOtherVehicle) unmetRequirements[i];
					UnlockRequirementText.text += string.Format(Lang.Tran("garage-unlockfirst", "Unlock {0} first"),
						string.Format("<color=#fa9c00>{0}</color>", Lang.Tran(u.vehicle.name)));
				}

				if (unmetRequirements[i] is VehicleUnlockRequirementPlayerLevel)
				{
					var u = (VehicleUnlockRequirementPlayerLevel) unmetRequirements[i];
					UnlockRequirementText.text += string.Format(Lang.Tran("garage-reachlevel", "Reach level {0}"),
						string.Format("<color=#fa9c00>{0}</color>", u.level));
				}

				if (unmetRequirements[i] is VehicleUnlockRequirementStat)
				{
					var u = (VehicleUnlockRequirementStat)unmetRequirements[i];
					UnlockRequirementText.text += string.Format("<color=#fa9c00>{0}</color> at <color=#fa9c00>{1}</color>",
						u.stat.ToString(), u.value);
				}
			}
		}

		gameObject.SetActive(true);

		// The price is shown only when the drone has an unlock cost.
		if (focusedDrone.unlock_cost != null && ResourceSymbol)
		{
			ResourceSymbol.Set(focusedDrone.unlock_cost.type, focusedDrone.unlock_cost.amount);
		}

		// Drones are bought through the shop, which is opened with this panel's source tag.
		ButtonSymbol.SetOnClick(() => { App.Instance.OpenShopMenu("garage_purchase_panel"); });

		if (Pop)
		{
			Pop.PopBegin(true);
		}
	}

	private void BuyVehicle()
	{
		// The Real operation performs the unlock on the profile.
		var result = App.Instance.Profile.Garage.UnlockVehicle(VehicleSelector.FocusedVehicle, OpTypes.Real);

		switch (result)
		{
			case PlayerGarage.UnlockVehicleResult.Success:
				break;
			case PlayerGarage.UnlockVehicleResult.Error_InvalidTemplate:
				break;
			case PlayerGarage.UnlockVehicleResult.Error_CantAffordUnlock:
				// The id is copied to a local, so the shop action keeps it even if focus changes
				// later.
				var itemIdForReporting = VehicleSelector.FocusedVehicle.id;
				System.Action goShopAction = () => { App.Instance.OpenShopMenu(itemIdForReporting); };
				ConfirmDialog.AppendSequence(
					new ConfirmDialog.Parameters(Lang.Tran("shop-cantafford-message", "You can't afford this item."),
						Lang.Tran("shop-cantafford-goshopbutton", "Go to shop"),
						goShopAction));
				break;
			case PlayerGarage.UnlockVehicleResult.Error_RequireOtherVehicle:
				break;
		}

		// Refires the focus event, so this panel and other listeners redraw. After a successful
		// unlock, Set finds the vehicle owned and hides the panel.
		VehicleSelector.OnVehicleFocused.Fire(VehicleSelector.FocusedVehicle);
	}

	[System.Obsolete("We just send you to the shop now")]
	private void BuyDrone()
	{
		// Performs a real drone unlock, then refires the focus event so listeners redraw.
		var result = App.Instance.Profile.Garage.UnlockDrone(DroneSelector.FocusedDrone, OpTypes.Real);

		switch (result)
		{
			case PlayerGarage.UnlockDroneResult.Success:
				break;
			case PlayerGarage.UnlockDroneResult.Error_InvalidTemplate:
				break;
			case PlayerGarage.UnlockDroneResult.Error_CantAffordUnlock:
				break;
		}

		DroneSelector.OnDroneFocused.Fire(DroneSelector.Slot, DroneSelector.FocusedDrone);
	}
}
