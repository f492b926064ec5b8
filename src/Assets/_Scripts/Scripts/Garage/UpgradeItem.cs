/*
 * Draws one row of an upgrade list and carries out its purchase for a vehicle (chosen by profile
 * or by template), a drone, or the player. Each Set overload stores its target, queries the garage
 * or profile with OpTypes.Fake for unlock and upgrade results, and from those picks the button
 * type, the cost shown, the fill bars and the requirement text. The button calls VehicleAction,
 * DroneAction or PlayerAction, which repeat the matching query with OpTypes.Real, open a
 * can't-afford dialog on a cost failure, and fire the shared refresh command. That command,
 * registered through RegisterRefreshRequest, calls RefreshRequested, which reruns the Set overload
 * chosen by which target fields are set, so a Set call must come before any refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using UI;
using com.torvinex.unityui;
using UpgradeOption = com.torvinex.pangolin.config.UpgradeItem;
namespace UI
{
#pragma warning disable 0108

public class UpgradeItem : MonoBehaviour
{
	/// <summary>
	/// One stage bar of the rating display. SetFill draws the fillers before the active one full,
	/// the active one partial, the following ones up to the star rating empty, and hides the rest
	/// behind LockedRoot.
	/// </summary>
	[System.Serializable]
	public class FillerItem
	{
		public Image Filler;
		/// <summary>
		/// Optional: SetFill writes the rounded count of filled entries here, and the stage size
		/// into FillerCounterMax, only when they are assigned.
		/// </summary>
		public Text FillerCounter;
		public Text FillerCounterMax;
		/// <summary>
		/// Both roots are optional. SetFill switches FillerRoot on and LockedRoot off for reachable
		/// stages, and the reverse above the star rating.
		/// </summary>
		public GameObject FillerRoot;
		public GameObject LockedRoot;
		/// <summary>
		/// Only ShowUpgradeVfx turns this on; SetFill never touches it.
		/// </summary>
		public GameObject UnlockVfxRoot;
	}

	public Text Name;
	public Image ItemIcon;
	public Image ItemLockedIcon;
	public ResourceSymbol ResourceSymbol;
	public ButtonSymbol ButtonSymbol;
	public RoosterSymbol RoosterSymbol;
	public ButtonSymbol UnclickableButtonSymbol;
	public UITextSymbol UnclickableTextSymbol;
	public Button HelpActionButton;
	public ButtonSymbol ShopButton;
	public GameObject MaxLevel;
	public GameObject UpgradeSlider;
	public Text RequirementText;
	/// <summary>
	/// Clamps FillerIndex into the array, so an index past the end reuses the last filler:
	/// FillerIndex 7 with 5 fillers gives Fillers[4]. An empty Fillers array leaves no valid index.
	/// </summary>
	public FillerItem ActiveFiller { get { return Fillers[Mathf.Clamp(FillerIndex, 0, Fillers.Length - 1)]; } }
	/// <summary>
	/// Only the drone Set assigns this, as level divided by MaxEntriesPerStage. Vehicle and player
	/// rows keep 0, so their progress always uses the first filler.
	/// </summary>
	public int FillerIndex { get; private set; }
	/// <summary>
	/// The last star rating passed to SetFill; ShowUpgradeVfx reads it.
	/// </summary>
	public int StarRating { get; private set; }
	/// <summary>
	/// Levels per filler stage. When zero, CalculateFill spreads a single fill over the whole max
	/// level and the drone Set leaves FillerIndex untouched.
	/// </summary>
	public int MaxEntriesPerStage;
	public int Order { get; set; }
	/// <summary>
	/// Which of the target fields are non-null decides the overload RefreshRequested reruns:
	/// vehicle profile before vehicle template, before drone template.
	/// </summary>
	public VehicleProfileTO VehicleProfile { get; private set; }
	public VehicleTemplate VehicleTemplate { get; private set; }
	public DroneProfileTO DroneProfile { get; private set; }
	public DroneTemplate DroneTemplate { get; private set; }
	public UpgradeOption UpgradeOption { get; private set; }
	/// <summary>
	/// Chosen by the last Set from the dry-run results and read by the action methods. When neither
	/// unlock nor upgrade applies it keeps its earlier value, and the button is then hidden.
	/// </summary>
	public ButtonTypes ButtonType { get; private set; }
	/// <summary>
	/// Used only by the drone Set, which passes it the garage star level.
	/// </summary>
	[SerializeField] private UnlockedStarSprite unlockedStar;
	public FillerItem[] Fillers;

	public enum ButtonTypes
	{
		None,
		Unlock,
		Upgrade
	}

	private bool IsDroneUpgradeUpdate;

	/// <summary>
	/// Supplied by the owning list; the help button fires it with the current option.
	/// </summary>
	private Command<UpgradeOption> OnHelpRequested;
	/// <summary>
	/// Shared command: this row both listens to it and fires it after an action, so every row
	/// registered to the same command redraws.
	/// </summary>
	private Command OnRefreshRequested;

	protected void Awake()
	{
		// Wired once per instance. The handler reads UpgradeOption at click time, so it follows
		// later Set calls.
		HelpActionButton.onClick.AddListener(OnHelpClick);
	}

	protected void OnDestroy()
	{
		// Unsubscribes, so a destroyed row is no longer called when the shared command fires.
		if (OnRefreshRequested != null)
		{
			OnRefreshRequested.RemoveListener(RefreshRequested);
		}
	}

	void OnHelpClick()
	{
		OnHelpRequested.Fire(UpgradeOption);
	}

	public void RegisterHelpRequest(Command<UpgradeOption> onHelpRequested)
	{
		OnHelpRequested = onHelpRequested;
	}

	public void RegisterRefreshRequest(Command onRefreshRequested)
	{
		// A null command is ignored, and any earlier registration stays in place.
		if (onRefreshRequested == null)
		{
			return;
		}

		OnRefreshRequested = onRefreshRequested;
		// Subscribes RefreshRequested, so a fire from any row redraws this one; OnDestroy removes
		// it.
		OnRefreshRequested.AddListener(RefreshRequested);
	}

	/// <summary>
	/// Redraws only this row, without firing the shared command.
	/// </summary>
	public void Refresh()
	{
		RefreshRequested();
	}

	/// <summary>
	/// Replays the last configuration with fresh data. The template overload stores the owned
	/// profile it finds, so an owned vehicle is redrawn through the profile overload and an unowned
	/// one through the template overload. The final branch is the player path, which needs only
	/// UpgradeOption.
	/// </summary>
	void RefreshRequested()
	{
		if (VehicleProfile != null)
		{
			Set(VehicleProfile, UpgradeOption);
		}
		else if (VehicleTemplate != null)
		{
			Set(VehicleTemplate, UpgradeOption);
		}
		else if (DroneTemplate != null)
		{
			Set(DroneTemplate, UpgradeOption);
		}
		else
		{
			Set(UpgradeOption);
		}
	}

	/// <summary>
	/// Lays out the fillers around FillerIndex. Example: 5 fillers, FillerIndex 1, starRating 3,
	/// amount 0.5 and MaxEntriesPerStage 4 give filler 0 full; filler 1 half, with counters "2" and
	/// "/4"; fillers 2 and 3 empty but shown; and filler 4 hidden with its lock shown.
	/// </summary>
	internal void SetFill(float amount, int starRating)
	{
		StarRating = starRating;
		// Fillers below the active one are drawn full and unlocked.
		for (int i = 0; i < FillerIndex; i++)
		{
			Fillers[i].Filler.fillAmount = 1f;

			if (Fillers[i].FillerRoot)
			{
				Fillers[i].FillerRoot.SetActive(true);
			}

			if (Fillers[i].LockedRoot)
			{
				Fillers[i].LockedRoot.SetActive(false);
			}
		}

		// The active filler takes the partial amount and is shown unlocked.
		ActiveFiller.Filler.fillAmount = amount;

		if (ActiveFiller.FillerCounter)
		{
			// An amount of 0.75 with 4 entries per stage gives 3.
			ActiveFiller.FillerCounter.text = Mathf.RoundToInt(amount * MaxEntriesPerStage).ToString();
		}
		if (ActiveFiller.FillerCounterMax)
		{
			ActiveFiller.FillerCounterMax.text = "/" + MaxEntriesPerStage.ToString();
		}

		if (ActiveFiller.FillerRoot)
		{
			ActiveFiller.FillerRoot.SetActive(true);
		}

		if (ActiveFiller.LockedRoot)
		{
			ActiveFiller.LockedRoot.SetActive(false);
		}

		// Fillers after the active one, up to the star rating, are shown empty. The bound is
		// clipped to the last index, so a star rating beyond the array stays in range.
		for (int i = FillerIndex + 1; i <= Mathf.Min(starRating, Fillers.Length - 1); i++)
		{
			Fillers[i].Filler.fillAmount = 0f;

			if (Fillers[i].FillerRoot)
			{
				Fillers[i].FillerRoot.SetActive(true);
			}

			if (Fillers[i].LockedRoot)
			{
				Fillers[i].LockedRoot.SetActive(false);
			}
		}

		// Every filler above the star rating is hidden and shows its lock; with starRating 0 that
		// is all but Fillers[0].
		for (int i = starRating + 1; i < Fillers.Length; i++)
		{
			if (Fillers[i].FillerRoot)
			{
				Fillers[i].FillerRoot.SetActive(false);
			}

			if (Fillers[i].LockedRoot)
			{
				Fillers[i].LockedRoot.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Turns on the unlock effect of the filler just below StarRating; for example, StarRating 2
	/// lights Fillers[1]. It does nothing once StarRating reaches the last index, and it never
	/// switches the effect off.
	/// </summary>
	public void ShowUpgradeVfx()
	{
		if (StarRating < Fillers.Length - 1 && !Fillers[StarRating - 1].UnlockVfxRoot.activeSelf)
		{
			Fillers[StarRating - 1].UnlockVfxRoot.SetActive(true);
		}
	}
	
	// Vehicle
	internal void Set(VehicleProfileTO vehicle, UpgradeOption upgradeOption)
	{
		// Vehicle overload keyed by a profile: the template is looked up from the profile's
		// Template id.
		VehicleProfile = vehicle;
		UpgradeOption = upgradeOption;
		VehicleTemplate = GameConfigHandler.Instance.GetVehicleById(VehicleProfile.Template);

		Name.text = Lang.Tran(UpgradeOption.locString);
		// Current and max level are read before the dry runs; CalculateFill uses them for the bar.
		int currentLevel = App.Instance.Profile.Garage.GetUpgradeLevel(VehicleProfile, UpgradeOption.upgradeType);
		int maxLevel = App.Instance.Profile.Garage.GetUpgradeMaxLevel(VehicleTemplate, UpgradeOption.upgradeType);

		// Both checks run with OpTypes.Fake, and only their result codes are used here;
		// VehicleAction repeats them with OpTypes.Real on click.
		PlayerGarage.UnlockVehicleUpgradeResult unlockResult =
			App.Instance.Profile.Garage.UnlockVehicleUpgrade(VehicleTemplate, UpgradeOption.upgradeType, OpTypes.Fake);
		PlayerGarage.UpgradeVehicleResult upgradeResult =
			App.Instance.Profile.Garage.UpgradeVehicle(VehicleTemplate, UpgradeOption.upgradeType, OpTypes.Fake);

		Resource upgradeCostResource = null;

		// The icon is left untouched when no path is configured. When loading fails, the main icon
		// is hidden while the locked icon keeps whatever sprite it had.
		if (ItemIcon != null && !string.IsNullOrEmpty(upgradeOption.icon))
		{
			Sprite iconSprite = ResourceCache.Load<Sprite>(upgradeOption.icon);
			if (iconSprite != null)
			{
				ItemIcon.sprite = iconSprite;
				ItemLockedIcon.sprite = iconSprite;
			}
			ItemIcon.enabled = iconSprite != null;
		}

		// An available unlock, affordable or not, shows the unlock cost with an empty bar.
		bool isUnlock = unlockResult == PlayerGarage.UnlockVehicleUpgradeResult.Success ||
						unlockResult == PlayerGarage.UnlockVehicleUpgradeResult.Error_CantAffordUnlock;
		if (isUnlock)
		{
			// The unlock cost comes straight from the option config, while the upgrade cost below
			// is asked of the garage.
			upgradeCostResource = UpgradeOption.unlockCost;
			ButtonType = ButtonTypes.Unlock;
			SetFill(0, 0);
		}

		// Runs after the unlock check, so when both apply, the upgrade cost, button type and fill
		// overwrite the unlock ones.
		bool isUpgrade = upgradeResult == PlayerGarage.UpgradeVehicleResult.Success ||
						 upgradeResult == PlayerGarage.UpgradeVehicleResult.Error_CantAffordUpgrade;

		if (isUpgrade)
		{
			upgradeCostResource = App.Instance.Profile.Garage.GetUpgradeCost(vehicle, UpgradeOption.upgradeType);
			ButtonType = ButtonTypes.Upgrade;
			CalculateFill(currentLevel, maxLevel, 0);
		}

		// Passed true only when a dry run succeeded outright, not when it failed on cost.
		if (RoosterSymbol)
		{
			RoosterSymbol.Setup(unlockResult == PlayerGarage.UnlockVehicleUpgradeResult.Success
										|| upgradeResult == PlayerGarage.UpgradeVehicleResult.Success);
		}

		// With no cost chosen, ResourceSymbol keeps what it showed before.
		if (upgradeCostResource != null)
		{
			ResourceSymbol.Set(upgradeCostResource.type, upgradeCostResource.amount);
		}

		ButtonSymbol.SetOnClick(VehicleAction);
		ButtonSymbol.gameObject.SetActive(isUpgrade || isUnlock);
		// Shown only when the unlock dry run reports that the vehicle is not owned.
		UnclickableButtonSymbol.gameObject.SetActive(unlockResult == PlayerGarage.UnlockVehicleUpgradeResult.Error_VehicleNotOwned);

		// At max level the bar is forced full and the label shows the maxed text; otherwise the
		// label is hidden.
		if (upgradeResult == PlayerGarage.UpgradeVehicleResult.Error_MaxLevelReached)
		{
			RequirementText.text = Lang.Tran("garage-maxed", "MAX LEVEL");
			RequirementText.enabled = true;
			SetFill(1, 0);
		}
		else
		{
			RequirementText.enabled = false;
		}
	}
            
	/// <summary>
	/// Fill for the level bar. With MaxEntriesPerStage 0, level 2 of 10 gives (2+1)/10 = 0.3. With
	/// 4 entries per stage, level 5 gives (5 % 4 + 1)/4 = 0.5 and level 7 gives (3+1)/4 = 1.
	/// </summary>
	void CalculateFill(int level, int maxLevel, int starRating)
	{
		if (MaxEntriesPerStage == 0)
		{
			SetFill((float)(level + 1) / maxLevel, starRating);
		}
		else
		{
			SetFill((level % MaxEntriesPerStage + 1) / (float)MaxEntriesPerStage, starRating);
		}
	}

	// Player
	internal void Set(UpgradeOption upgradeOption)
	{
		// Player overload: the same flow as the vehicle one, but it queries App.Instance.Profile
		// against the global PlayerUpgradeSet config, which PlayerAction reads again on click.
		UpgradeOption = upgradeOption;

		PlayerUpgrades playerUpgradeConfig = GameConfigHandler.Instance.Data.GlobalConfig.PlayerUpgradeSet;

		Name.text = Lang.Tran(UpgradeOption.locString);
		int currentLevel = App.Instance.Profile.GetUpgradeLevel(UpgradeOption.upgradeType);
		int maxLevel = App.Instance.Profile.GetUpgradeMaxLevel(playerUpgradeConfig, UpgradeOption.upgradeType);

		// Dry runs with OpTypes.Fake; PlayerAction repeats them with OpTypes.Real.
		PlayerProfile.UnlockUpgradeResult unlockResult =
			App.Instance.Profile.UnlockUpgrade(playerUpgradeConfig, UpgradeOption.upgradeType, OpTypes.Fake);
		PlayerProfile.UpgradeResult upgradeResult =
			App.Instance.Profile.Upgrade(playerUpgradeConfig, UpgradeOption.upgradeType, OpTypes.Fake);

		Resource upgradeCostResource = null;

		if (ItemIcon != null && !string.IsNullOrEmpty(upgradeOption.icon))
		{
			Sprite iconSprite = ResourceCache.Load<Sprite>(upgradeOption.icon);
			if (iconSprite != null)
			{
				ItemIcon.sprite = iconSprite;
				ItemLockedIcon.sprite = iconSprite;
			}
			ItemIcon.enabled = iconSprite != null;
		}

		bool isUnlock = unlockResult == PlayerProfile.UnlockUpgradeResult.Success ||
						unlockResult == PlayerProfile.UnlockUpgradeResult.Error_CantAffordUnlock;
		if (isUnlock)
		{
			upgradeCostResource = UpgradeOption.unlockCost;
			ButtonType = ButtonTypes.Unlock;
			SetFill(0, 0);
		}

		bool isUpgrade = upgradeResult == PlayerProfile.UpgradeResult.Success ||
						 upgradeResult == PlayerProfile.UpgradeResult.Error_CantAffordUpgrade;

		if (isUpgrade)
		{
			// The upgrade cost is computed by the profile from the player upgrade config.
			upgradeCostResource = App.Instance.Profile.GetUpgradeCost(playerUpgradeConfig, UpgradeOption.upgradeType);
			ButtonType = ButtonTypes.Upgrade;
			CalculateFill(currentLevel, maxLevel, 0);
		}

		if (RoosterSymbol)
		{
			RoosterSymbol.Setup(unlockResult == PlayerProfile.UnlockUpgradeResult.Success
										|| upgradeResult == PlayerProfile.UpgradeResult.Success);
		}

		if (upgradeCostResource != null)
		{
			ResourceSymbol.Set(upgradeCostResource.type, upgradeCostResource.amount);
		}

		ButtonSymbol.SetOnClick(PlayerAction);
		ButtonSymbol.gameObject.SetActive(isUpgrade || isUnlock);
		// Here the unclickable button depends on the unlock result reporting Error_NotOwned.
		UnclickableButtonSymbol.gameObject.SetActive(unlockResult == PlayerProfile.UnlockUpgradeResult.Error_NotOwned);

		if (upgradeResult == PlayerProfile.UpgradeResult.Error_MaxLevelReached)
		{
			RequirementText.text = Lang.Tran("garage-maxed", "MAX LEVEL");
			RequirementText.enabled = true;
			SetFill(1, 0);
		}
		else
		{
			RequirementText.enabled = false;
		}

	}

	// Drone
	internal void Set(DroneTemplate drone, UpgradeOption upgradeOption)
	{ 
		// Drone overload: stores the result of the owned-drone lookup in DroneProfile and passes
		// it on to the level and cost lookups.
		PlayerGarage garage = App.Instance.Profile.Garage;

		DroneProfileTO playerDrone = GameConfigHandler.Instance.GetDroneIfOwned(garage, drone);
		IsDroneUpgradeUpdate = DroneProfile == null;
		DroneProfile = playerDrone;
		DroneTemplate = drone;
		UpgradeOption = upgradeOption;

		Name.text = Lang.Tran(UpgradeOption.locString);
		int currentLevel = garage.GetUpgradeLevel(DroneProfile, UpgradeOption.upgradeType);
		int maxLevel = garage.GetUpgradeMaxLevel(drone, UpgradeOption.upgradeType);
		// The garage star level drives the unlockedStar display and how many fillers SetFill
		// leaves unlocked.
		int starRating = garage.GetStarLevel(drone);

		if (unlockedStar)
		{
			unlockedStar.Setup(starRating);
		}

		// Selects the stage filler: level 5 with 4 entries per stage gives index 1. With
		// MaxEntriesPerStage 0, FillerIndex keeps its previous value.
		if (MaxEntriesPerStage > 0)
			FillerIndex = currentLevel / MaxEntriesPerStage;

		// Three dry runs: owning the drone, unlocking this upgrade, and upgrading it. The first
		// only feeds the requirement branch below.
		PlayerGarage.UnlockDroneResult dronenUnlockResult = garage.UnlockDrone(drone, OpTypes.Fake);
		PlayerGarage.UnlockDroneUpgradeResult unlockResult = garage.UnlockDroneUpgrade(drone, UpgradeOption.upgradeType, OpTypes.Fake);
		PlayerGarage.UpgradeDroneResult upgradeResult = garage.UpgradeDrone(drone, UpgradeOption.upgradeType, OpTypes.Fake);

		Resource upgradeCostResource = null;

		if (ShopButton != null)
		{
			// Reassigned on every Set; opens the shop menu on the drones page.
			ShopButton.SetOnClick(() => { App.Instance.OpenShopMenu("drones"); });
		}

		if (ItemIcon != null && !string.IsNullOrEmpty(upgradeOption.icon))
		{
			Sprite iconSprite = ResourceCache.Load<Sprite>(upgradeOption.icon);
			if (iconSprite != null)
			{
				ItemIcon.sprite = iconSprite;
				ItemLockedIcon.sprite = iconSprite;
			}
			ItemIcon.enabled = iconSprite != null;
		}

		bool isUnlock = unlockResult == PlayerGarage.UnlockDroneUpgradeResult.Success ||
						unlockResult == PlayerGarage.UnlockDroneUpgradeResult.Error_CantAffordUnlock;
		if (isUnlock)
		{
			upgradeCostResource = UpgradeOption.unlockCost;
			ButtonType = ButtonTypes.Unlock;
			// Drone fills pass the star rating, so the unlocked fillers match the drone's stars.
			SetFill(0, starRating);
		}

		bool isUpgrade = upgradeResult == PlayerGarage.UpgradeDroneResult.Success ||
						 upgradeResult == PlayerGarage.UpgradeDroneResult.Error_CantAffordUpgrade;

		if (isUpgrade)
		{
			upgradeCostResource = garage.GetUpgradeCost(playerDrone, UpgradeOption.upgradeType);
			ButtonType = ButtonTypes.Upgrade;
			CalculateFill(currentLevel, maxLevel, starRating);
		}

		if (RoosterSymbol)
		{
			RoosterSymbol.Setup(unlockResult == PlayerGarage.UnlockDroneUpgradeResult.Success
										|| upgradeResult == PlayerGarage.UpgradeDroneResult.Success);
		}

		if (upgradeCostResource != null)
		{
			ResourceSymbol.Set(upgradeCostResource.type, upgradeCostResource.amount);
		}

		ButtonSymbol.SetOnClick(DroneAction);
		ButtonSymbol.gameObject.SetActive(isUpgrade || isUnlock);
		UnclickableButtonSymbol.gameObject.SetActive( upgradeResult == PlayerGarage.UpgradeDroneResult.Error_DroneNotOwned);

		// Display branches in priority order: not owned, then max level, then unmet unlock
		// requirements, then the normal state.
		if (upgradeResult == PlayerGarage.UpgradeDroneResult.Error_DroneNotOwned)
		{
			RequirementText.text = Lang.Tran("drones-locked", "Unlock this UAV in the <color=#fa9c00>shop</color>!"); ;
			UpgradeSlider.SetActive(false);
			ShopButton.gameObject.SetActive(true);
            GameObjectUtils.SetActiveIfExists(this.MaxLevel, false);

        }
		else if (upgradeResult == PlayerGarage.UpgradeDroneResult.Error_MaxLevelReached)
		{
			SetFill(1, starRating);
			RequirementText.enabled = false;
			UpgradeSlider.SetActive(true);
			// Compares the garage max level with the option's own maxLevel. While the garage cap
			// is below it, the shop button stays and the MAX marker is hidden.
			bool maxedOut = maxLevel >= UpgradeOption.maxLevel;
			GameObjectUtils.SetActiveIfExists(ShopButton, !maxedOut);
            GameObjectUtils.SetActiveIfExists(this.MaxLevel, maxedOut);
        }
		else if (dronenUnlockResult == PlayerGarage.UnlockDroneResult.Error_RequirementNotMet)
		{
			GameObjectUtils.SetActiveIfExists(this.MaxLevel, false);
            // Each requirement adds one line. An entry matching none of the three known types adds
            // nothing but its separating newline. Example: another vehicle and level 10 give
            // "Unlock X first", then "Reach level 10" on the next line.
            var requirements = garage.CheckDroneUnlockValidation(drone);
			RequirementText.text = string.Empty;

			for (int i = 0; i < requirements.Count; i++)
			{
				if (i != 0)
				{
					RequirementText.text += "\n";
				}

				VehicleUnlockRequirementOtherVehicle otherVehicleRequirement = requirements[i] as VehicleUnlockRequirementOtherVehicle;
				if (otherVehicleRequirement != null)
				{
					RequirementText.text += string.Format(Lang.Tran("garage-unlockfirst", "Unlock {0} first"), string.Format("<color=#fa9c00>{0}</color>", Lang.Tran(otherVehicleRequirement.vehicle.name)));
				}

				VehicleUnlockRequirementPlayerLevel playerLevelRequirement = requirements[i] as VehicleUnlockRequirementPlayerLevel;
				if (playerLevelRequirement != null)
				{
					RequirementText.text += string.Format(Lang.Tran("garage-reachlevel", "Reach level {0}"), string.Format("<color=#fa9c00>{0}</color>", playerLevelRequirement.level));
				}

				VehicleUnlockRequirementStat statRequirement = requirements[i] as VehicleUnlockRequirementStat;
				if (statRequirement != null)
				{
					// Stat requirements are not passed through Lang.Tran; they show the stat name
					// and its required value.
					RequirementText.text += string.Format("<color=#fa9c00>{0}</color> at <color=#fa9c00>{1}</color>", statRequirement.stat.ToString(), statRequirement.value);
				}
			}

			RequirementText.enabled = true;
			UpgradeSlider.SetActive(false);
			ShopButton.gameObject.SetActive(true);
		}
		else
		{
			RequirementText.enabled = false;
			UpgradeSlider.SetActive(true);
			ShopButton.gameObject.SetActive(false);
            GameObjectUtils.SetActiveIfExists(this.MaxLevel, false);
        }
	}

	//Vehicle
	internal void Set(VehicleTemplate vehicle, UpgradeOption upgradeOption)
	{
		// Template overload. If the owned lookup returns a profile, later refreshes go through the
		// profile overload; otherwise they rerun this one, which looks the profile up again.
		PlayerGarage garage = App.Instance.Profile.Garage;
		VehicleProfileTO profile = GameConfigHandler.Instance.GetVehicleIfOwned(garage, vehicle);
		VehicleProfile = profile;
		VehicleTemplate = vehicle;
		UpgradeOption = upgradeOption;

		Name.text = Lang.Tran(UpgradeOption.locString);
		int currentLevel = App.Instance.Profile.Garage.GetUpgradeLevel(VehicleProfile, UpgradeOption.upgradeType);
		int maxLevel = App.Instance.Profile.Garage.GetUpgradeMaxLevel(vehicle, UpgradeOption.upgradeType);

		// The vehicle unlock dry run only feeds the requirement branch below.
		PlayerGarage.UnlockVehicleResult vehicleUnlockResult =
			App.Instance.Profile.Garage.UnlockVehicle(vehicle, OpTypes.Fake);
		PlayerGarage.UnlockVehicleUpgradeResult unlockResult =
			App.Instance.Profile.Garage.UnlockVehicleUpgrade(vehicle, UpgradeOption.upgradeType, OpTypes.Fake);
		PlayerGarage.UpgradeVehicleResult upgradeResult =
			App.Instance.Profile.Garage.UpgradeVehicle(vehicle, UpgradeOption.upgradeType, OpTypes.Fake);

		Resource upgradeCostResource = null;

		if (ItemIcon != null && !string.IsNullOrEmpty(upgradeOption.icon))
		{
			Sprite iconSprite = ResourceCache.Load<Sprite>(upgradeOption.icon);
			if (iconSprite != null)
			{
				ItemIcon.sprite = iconSprite;
				ItemLockedIcon.sprite = iconSprite;
			}
			ItemIcon.enabled = iconSprite != null;
		}

		bool isUnlock = unlockResult == PlayerGarage.UnlockVehicleUpgradeResult.Success ||
						unlockResult == PlayerGarage.UnlockVehicleUpgradeResult.Error_CantAffordUnlock;
		if (isUnlock)
		{
			upgradeCostResource = UpgradeOption.unlockCost;
			ButtonType = ButtonTypes.Unlock;
			SetFill(0, 0);
		}

		bool isUpgrade = upgradeResult == PlayerGarage.UpgradeVehicleResult.Success ||
						 upgradeResult == PlayerGarage.UpgradeVehicleResult.Error_CantAffordUpgrade;

		if (isUpgrade)
		{
			// The cost comes from the stored profile, not the template.
			upgradeCostResource = App.Instance.Profile.Garage.GetUpgradeCost(profile, UpgradeOption.upgradeType);
			ButtonType = ButtonTypes.Upgrade;
			CalculateFill(currentLevel, maxLevel, 0);
		}

		if (RoosterSymbol)
		{
			RoosterSymbol.Setup(unlockResult == PlayerGarage.UnlockVehicleUpgradeResult.Success
										|| upgradeResult == PlayerGarage.UpgradeVehicleResult.Success);
		}

		if (upgradeCostResource != null)
		{
			ResourceSymbol.Set(upgradeCostResource.type, upgradeCostResource.amount);
		}

		ButtonSymbol.SetOnClick(VehicleAction);
		ButtonSymbol.gameObject.SetActive(isUpgrade || isUnlock);
		// Unlike the profile overload, this checks the upgrade result for not-owned.
		UnclickableButtonSymbol.gameObject.SetActive(upgradeResult == PlayerGarage.UpgradeVehicleResult.Error_VehicleNotOwned);
		// Max level takes priority over unmet requirements. None of these branches touches
		// ShopButton, which this overload never uses.
		if (upgradeResult == PlayerGarage.UpgradeVehicleResult.Error_MaxLevelReached)
		{
			SetFill(1, 0);
			RequirementText.text = Lang.Tran("garage-maxed", "MAX LEVEL");
			RequirementText.enabled = true;
			UpgradeSlider.SetActive(true);
		}
		else if (vehicleUnlockResult == PlayerGarage.UnlockVehicleResult.Error_RequirementNotMet)
		{
			List<object> requirements = App.Instance.Profile.Garage.CheckVehicleUnlockValidation(vehicle);
			RequirementText.text = string.Empty;

			for (int i = 0; i < requirements.Count; i++)
			{
				if (i != 0)
				{
					RequirementText.text += "\n";
				}

				VehicleUnlockRequirementOtherVehicle otherVehicleRequirement = requirements[i] as VehicleUnlockRequirementOtherVehicle;
				if (otherVehicleRequirement != null)
				{
					RequirementText.text += string.Format(Lang.Tran("garage-unlockfirst", "Unlock {0} first"), string.Format("<color=#fa9c00>{0}</color>", Lang.Tran(otherVehicleRequirement.vehicle.name)));
				}

				VehicleUnlockRequirementPlayerLevel playerLevelRequirement = requirements[i] as VehicleUnlockRequirementPlayerLevel;
				if (playerLevelRequirement != null)
				{
					RequirementText.text += string.Format(Lang.Tran("garage-reachlevel", "Reach level {0}"), string.Format("<color=#fa9c00>{0}</color>", playerLevelRequirement.level));
				}

				VehicleUnlockRequirementStat statRequirement = requirements[i] as VehicleUnlockRequirementStat;
				if (statRequirement != null)
				{
					RequirementText.text += string.Format("<color=#fa9c00>{0}</color> at <color=#fa9c00>{1}</color>", statRequirement.stat.ToString(), statRequirement.value);
				}
			}

			RequirementText.enabled = true;
			UpgradeSlider.SetActive(false);
		}
		else
		{
			RequirementText.enabled = false;
			UpgradeSlider.SetActive(true);
		}
	}

	/// <summary>
	/// Applies the action chosen by the last Set for real. An unaffordable result opens the shop
	/// dialog with the vehicle id, and other failures add no message. ButtonTypes.None performs
	/// nothing but still refreshes.
	/// </summary>
	public void VehicleAction()
	{
		switch (ButtonType)
		{
			case ButtonTypes.Unlock:
			{
				PlayerGarage.UnlockVehicleUpgradeResult unlockResult =
							App.Instance.Profile.Garage.UnlockVehicleUpgrade(
							VehicleTemplate, UpgradeOption.upgradeType, OpTypes.Real);

				if (unlockResult == PlayerGarage.UnlockVehicleUpgradeResult.Error_CantAffordUnlock)
				{
					ShowCantAffordDialog(VehicleTemplate.id);
				}

				break;
			}
			case ButtonTypes.Upgrade:
			{
				PlayerGarage.UpgradeVehicleResult upgradeResult =
					App.Instance.Profile.Garage.UpgradeVehicle(VehicleTemplate, UpgradeOption.upgradeType, OpTypes.Real);

				if (upgradeResult == PlayerGarage.UpgradeVehicleResult.Error_CantAffordUpgrade)
				{
					ShowCantAffordDialog(VehicleTemplate.id);
				}

				break;
			}
		}

		// Refresh runs after any outcome, so every row sharing the command recomputes its buttons
		// and costs.
		if (OnRefreshRequested != null)
		{
			OnRefreshRequested.Fire();
		}
	}

	/// <summary>
	/// Drone counterpart of VehicleAction, using DroneTemplate and its id for the dialog.
	/// </summary>
	public void DroneAction()
	{
		switch (ButtonType)
		{
			case ButtonTypes.Unlock:
				{
					PlayerGarage.UnlockDroneUpgradeResult unlockResult =
						App.Instance.Profile.Garage.UnlockDroneUpgrade(DroneTemplate, UpgradeOption.upgradeType, OpTypes.Real);

					if (unlockResult == PlayerGarage.UnlockDroneUpgradeResult.Error_CantAffordUnlock)
					{
						ShowCantAffordDialog(DroneTemplate.id);
					}

					break;
				}
			case ButtonTypes.Upgrade:
				{
					PlayerGarage.UpgradeDroneResult upgradeResult =
						App.Instance.Profile.Garage.UpgradeDrone(DroneTemplate, UpgradeOption.upgradeType, OpTypes.Real);

					if (upgradeResult == PlayerGarage.UpgradeDroneResult.Error_CantAffordUpgrade)
					{
						ShowCantAffordDialog(DroneTemplate.id);
					}

					break;
				}
		}

		if (OnRefreshRequested != null)
		{
			OnRefreshRequested.Fire();
		}
	}

	/// <summary>
	/// Builds a can't-afford dialog with a go-to-shop button and queues it through
	/// ConfirmDialog.AppendSequence. The lambda captures the id and hands it to OpenShopMenu.
	/// </summary>
	private void ShowCantAffordDialog(string itemIdForReporting)
	{
		System.Action dialogCallback = () => { App.Instance.OpenShopMenu(itemIdForReporting); };
		var dialog = new ConfirmDialog.Parameters(Lang.Tran("shop-cantafford-message", "You can't afford this item."), Lang.Tran("shop-cantafford-goshopbutton", "Go to shop"), dialogCallback, null);
		ConfirmDialog.AppendSequence(dialog);
	}

	/// <summary>
	/// Player counterpart of the other actions: it reads PlayerUpgradeSet again at click time and
	/// reports that config's id in the dialog.
	/// </summary>
	public void PlayerAction()
	{
		PlayerUpgrades playerUpgradeConfig = GameConfigHandler.Instance.Data.GlobalConfig.PlayerUpgradeSet;

		switch (ButtonType)
		{
			case ButtonTypes.Unlock:
			{
				PlayerProfile.UnlockUpgradeResult unlockResult =
							App.Instance.Profile.UnlockUpgrade(playerUpgradeConfig, UpgradeOption.upgradeType, OpTypes.Real);

				if (unlockResult == PlayerProfile.UnlockUpgradeResult.Error_CantAffordUnlock)
				{
						ShowCantAffordDialog(playerUpgradeConfig.id);
                       
				}

				break;
			}
			case ButtonTypes.Upgrade:
			{
				PlayerProfile.UpgradeResult unlockResult =
							App.Instance.Profile.Upgrade(playerUpgradeConfig, UpgradeOption.upgradeType, OpTypes.Real);

				if (unlockResult == PlayerProfile.UpgradeResult.Error_CantAffordUpgrade)
				{
						ShowCantAffordDialog(playerUpgradeConfig.id);                      
				}

				break;
			}
		}

		if (OnRefreshRequested != null)
		{
			OnRefreshRequested.Fire();
		}
	}

}
}
