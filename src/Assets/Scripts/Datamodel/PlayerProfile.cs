/*
 * Holds one player's saved state and the rules that change it: profile fields, a set of
 * IProfileComponent parts built in the constructor, upgrade unlocking and levelling, chest and
 * reward granting, shop purchases and league promotion. Loading goes through PopulateFromTO, which
 * validates the transfer object, copies its own fields, hands the object to each component in
 * Components order, then rebuilds counters and the music and version stats. PopulateToTO mirrors
 * this for saving. Mutating methods call MarkDirty, which flags App.Instance.ProfileUtil for
 * saving or sending and only saves at once when forced. Eight long accumulators in counters are
 * derived from resources, stats and league tier; resource and stat listeners patch them step by
 * step, and CheckCounters recomputes them from scratch and logs an error when accum1 to accum5
 * disagree.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using TorviNex.Logger;
using com.torvinex.eventbus;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using UnityEngine;
using Util;
using Logger = TorviNex.Logger.Logger;
using System.Linq;
using RenviDex;
using Coroutine = UnityEngine.Coroutine;
using UpgradeItem = com.torvinex.pangolin.model.UpgradeItem;
using ConfigUpgradeItem = com.torvinex.pangolin.config.UpgradeItem;

/// <summary>
/// The constructor subscribes to the static FenbeNo event, so Dispose must run when the profile is
/// dropped; otherwise that static event keeps a reference to this instance and keeps calling it.
/// </summary>
public class PlayerProfile : IDisposable, IPlayerProfile {
	/// <summary>
	/// GetServerOrLocalClide prefers ServerClide and falls back to LocalClide; LocalClide also
	/// feeds the hash in InitAccum8, so changing it changes accum8.
	/// </summary>
	public string LocalClide;
	public string ServerClide;
	public string Name;
	/// <summary>
	/// Kept in step with Name by SetNameAndProfileImage, regenerated on load when the save has
	/// none, and saved as SanitisedName.
	/// </summary>
	private string sanitizedName;
	public string ProfileImage; // avatar
	public int LeaguePosition = 0;
	public bool LeagueBossKilled = false;
	/// <summary>
	/// IsDataValidToLoad rejects saves whose Version is below GlobalConfig.MinimumSaveVersion.
	/// </summary>
	public int Version;
	public ulong SendId;
	public DateTime RegistrationTime;
	public readonly PlayerGarage Garage;
	public readonly PlayerStats Stats;
	public readonly PlayerMissions Missions;
	public readonly PlayerSkins Skins;
	public readonly PlayerAds Videos;
	public readonly PlayerBuffs Buffs;
	public readonly PlayerShop Shop;
	public readonly PlayerSubscriptions Subscriptions;
	public readonly PlayerRewardCounter RewardCounter;
	public readonly PlayerAlliance Alliance;
    /// <summary>
    /// Fired by Upgrade after the level has been raised and the cost spent; OnPlayerUpgradeUnlocked
    /// is fired by UnlockUpgrade after the new entry is added.
    /// </summary>
    public readonly Command<PlayerUpgrades, UpgradeType> OnPlayerUpgraded = new Command<PlayerUpgrades, UpgradeType>();
	public readonly Command<PlayerUpgrades, UpgradeType> OnPlayerUpgradeUnlocked = new Command<PlayerUpgrades, UpgradeType>();
	
	/// <summary>
	/// Holds one entry per unlocked UpgradeType. UnlockUpgrade creates it at level 0 with one star
	/// and refuses a second entry for the same type; every lookup takes the first match.
	/// </summary>
	public List<UpgradeItem> ItemUpgrades = new List<UpgradeItem>();
	/// <summary>
	/// Stores DeeplinkReward ids, not the scheme refs passed to AwardDeepLinkReward; an id is added
	/// only after its chest was awarded successfully.
	/// </summary>
	public List<string> RedeemedDeepLinkRewards = new List<string>();
	/// <summary>
	/// Ids are added only by CheckTutorials for once-only tutorials, and CheckTutorials skips ids
	/// already present, so entries stay unique.
	/// </summary>
	public List<string> CompletedTutorials = new List<string>();
	/// <summary>
	/// PostLoadProfileChecks adds the starting vehicle and every vehicle whose unlock validation
	/// passes, checking Contains first so ids are not repeated.
	/// </summary>
	public List<string> AvailableVehicles = new List<string>();
	public List<string> CompletedOnboardingFlows = new List<string>();
	/// <summary>
	/// SetDeeplinkRef writes this only while it is null or empty, so the first ref received is
	/// kept.
	/// </summary>
	public String DeeplinkRef;
	/// <summary>
	/// Changed through StartMaintenanceMode and StopMaintenanceMode, which notify App only when the
	/// value actually flips.
	/// </summary>
	public bool IsInMaintenanceMode;
	public bool RequireNewName = false;

	/// <summary>
	/// A tier of 0 is treated as unset: load and PostLoadProfileChecks raise it to 1 and pass the
	/// change to AddTierDelta so the counters follow.
	/// </summary>
	public int LeagueTier { get; private set; }
	public PlayerResources Resources { get; private set; }
	public PlayerEvents Events { get; private set; }
	public EventBus EventBus { get; private set; }

	// all components
	private List<IProfileComponent> Components = new List<IProfileComponent>();
	/// <summary>
	/// Replaced wholesale on load, either by a deep copy of the saved counters or by a fresh
	/// computation from the loaded values.
	/// </summary>
	private UserCounters counters = new UserCounters();
	
	/// <summary>
	/// Resources is built and registered first because CounterResourceChange has to be attached to
	/// its Changed command before the internal listener is added. Stats.InitListeners runs only
	/// after every component exists.
	/// </summary>
	public PlayerProfile() {
		EventBus = new EventBus();
		// set up components
		Components.Add(Resources = new PlayerResources(this));
		// Added before AddInternalChangedListener, as the following comment requires.
		Resources.Changed.Add(CounterResourceChange);
		// this must be after the counter stuff
		Resources.AddInternalChangedListener();
		
		Components.Add(Garage = new PlayerGarage(this));
		Components.Add(Stats = new PlayerStats(this));
		Components.Add(Missions = new PlayerMissions(this));
		Components.Add(Events = new PlayerEvents(this));
		Components.Add(Videos = new PlayerAds(this));
		Components.Add(Buffs = new PlayerBuffs(this));
		Components.Add(Skins = new PlayerSkins(this));
		Components.Add(Shop = new PlayerShop(this));
		Components.Add(RewardCounter = new PlayerRewardCounter(this));
		Components.Add(Subscriptions = new PlayerSubscriptions(this));
		Components.Add(Alliance = new PlayerAlliance(this));
		// Every StatUpdate on this profile's bus reaches CounterStatChange, but only global
		// HighScore updates change the counters.
		EventBus.AddListener<StatUpdate>(CounterStatChange);
		
		Stats.InitListeners();
		
		FenbeNo.OnAppleMusicStateChanged += HandleAppleMusicStateChanged;
	}

	/// <summary>
	/// Detaches the static handler first, then disposes each component in Components order.
	/// </summary>
	public void Dispose() {
		FenbeNo.OnAppleMusicStateChanged -= HandleAppleMusicStateChanged;
		foreach (IProfileComponent component in Components) {
			component.Dispose();
		}
	}

	/// <summary>
	/// Called at the end of PopulateFromTO. It records whether the app runs on iPhone and whether
	/// music playback is set up as 1 or 0 stats, then may grant the music gift.
	/// </summary>
	private void InitMusicStats() {
		Stats.Set(StatType.IsIosPlatform, Application.platform == RuntimePlatform.IPhonePlayer ? 1 : 0);
		Stats.Set(StatType.AppleMusicSub, IsMusicSetup() ? 1 : 0);
		CheckMusicGift();
	}
	
	/// <summary>
	/// True for exactly two status values; any other status, including unknown ones, counts as not
	/// set up.
	/// </summary>
	private bool IsMusicSetup() {
		return FenbeNo.AppleMusicStatus == eAppleMusicStatus.APPLE_MUSIC_CAN_PLAY_FROM_CATALOG ||
			   FenbeNo.AppleMusicStatus == eAppleMusicStatus.APPLE_MUSIC_CAN_ADD_TO_CLOUD_MUSIC_LIBRARY;
	}
	
	/// <summary>
	/// Grants the configured sync reward chest at most once per profile. The claimed stat is set
	/// only when AwardChest returns Success, so a failed award, for example a chest with no
	/// rewards, is retried on the next status change or load. The chest is also counted in purchase
	/// stats.
	/// </summary>
	private void CheckMusicGift() {
		Logger.LogCh("music status", "checking music gift status. claimed stat: ", Stats.Get(StatType.AppleMusicGiftClaimed, StatScopeType.Global), FenbeNo.AppleMusicStatus.ToString("g"));
		if (Stats.Get(StatType.AppleMusicGiftClaimed, StatScopeType.Global) == 0 &&
		    IsMusicSetup() &&
		    GameConfigHandler.Instance.Data.MusicConfig != null &&
		    GameConfigHandler.Instance.Data.MusicConfig.AppleMusicSyncReward != null) {
			AwardChestResult awardResult = AwardChest(GameConfigHandler.Instance.Data.MusicConfig.AppleMusicSyncReward, "AppleMusic", true);
			if (awardResult == AwardChestResult.Success) {
				PangolinAnalytics.TrackAppleMusicSync();
				Stats.Set(StatType.AppleMusicGiftClaimed, 1);
			}
		}
	}
		
	/// <summary>
	/// The event arguments are ignored; the handler reads the current status from FenbeNo again
	/// through IsMusicSetup.
	/// </summary>
	private void HandleAppleMusicStateChanged(eIOSMusicLibraryStatus iosMusicStatus,
		eAppleMusicStatus appleMusicStatus,
		eStoreCountryCodeState storeCountryCodeState,
		string musicStoreCountry)
	{
		Stats.Set(StatType.AppleMusicSub, IsMusicSetup() ? 1 : 0);
		CheckMusicGift();
	}
	
	/// <summary>
	/// Returns ServerClide unless it is null or empty, otherwise LocalClide, which may itself be
	/// null or empty.
	/// </summary>
	public string GetServerOrLocalClide() {
		string str = this.ServerClide;
		if (string.IsNullOrEmpty(str)) {
			str = this.LocalClide;
		}
		return str;
	}

	/// <summary>
	/// Matches on flow id, so repeat calls change nothing and do not mark the profile dirty.
	/// </summary>
	public void CompleteOnboardingFlow(OnboardingFlowTemplate onboardingFlow) {
		if (CompletedOnboardingFlows.Contains(onboardingFlow.id)) {
			return;
		}
		
		CompletedOnboardingFlows.Add(onboardingFlow.id);
		MarkDirty();
	}
	
	/// <summary>
	/// Returns false and leaves every field untouched when validation fails. Otherwise it copies
	/// its own fields, lets each component read the same object, restores or rebuilds counters,
	/// then sets up accum8, the music stats and the version stats, in that order. The lists are
	/// rebuilt from the object's arrays, but the UpgradeItem entries are the same objects.
	/// </summary>
	public bool PopulateFromTO(UserProfileTO userProfile) {
		if (!IsDataValidToLoad(userProfile)) {
			Logger.ErrorCh("save", ErrorCodes.CannotLoadSave, "ProfileTO invalid.");
			return false;
		}
		LocalClide = userProfile.LocalClide;
		ServerClide = userProfile.ServerClide;
		Version = userProfile.Version;
		SendId = userProfile.SendId;
		Name = userProfile.Name;

		// regenerate the sanitized name if the save has none
		sanitizedName = userProfile.SanitisedName;
		// A null or empty saved name triggers sanitising with the current NameConfig.
		if (string.IsNullOrEmpty(userProfile.SanitisedName)) {
			var sanitizer = new NameSanitizer(GameConfigHandler.Instance.Data.NameConfig);
			sanitizedName = sanitizer.Sanitize(Name);
		}

		RequireNewName = userProfile.RequireNewName;
		IsInMaintenanceMode = userProfile.IsInMaintenanceMode;
		ItemUpgrades = new List<UpgradeItem>(userProfile.ItemUpgrades);
		CompletedTutorials = new List<string>(userProfile.CompletedTutorials);
		AvailableVehicles = new List<string>(userProfile.AvailableVehicles);
		CompletedOnboardingFlows = new List<string>(userProfile.CompletedOnboardingFlows);
		RedeemedDeepLinkRewards = new List<string>(userProfile.RedeemedDeepLinkRewards);
		DeeplinkRef = userProfile.DeeplinkRef;
		ProfileImage = userProfile.ProfileImage;
		LeagueTier = userProfile.LeagueTier;
		// AddTierDelta here patches whatever counters the profile holds at this moment; the
		// counter block further down then replaces them from the save or rebuilds them.
		if (LeagueTier == 0) {
			LeagueTier = 1;
			AddTierDelta(1);
		}
		LeaguePosition = userProfile.LeaguePosition;
		LeagueBossKilled = userProfile.LeagueBossKilled;

		// Components load after the profile's own fields, so they can read Name, LeagueTier and
		// the other fields already set.
		foreach (IProfileComponent component in Components) {
			component.PopulateFromTO(userProfile);
		}

		// Saved counters are deep-copied so the profile does not share them with the transfer
		// object; without saved counters they are computed from the loaded resources and stats.
		if (userProfile.Counters != null) {
			counters = (UserCounters)userProfile.Counters.DeepCopy();
		} else {
            SetupCounters();
		}
		// accum8 is always recomputed on load, so any accum8 carried in the save is overwritten.
		InitAccum8(counters);
		InitMusicStats();
		InitVersionStats();

		return true;
	}
	
	/// <summary>
	/// Parses the hard-coded version string into parts. ElementAtOrDefault yields 0 for missing
	/// parts, so a three-part string would leave the build stat at 0.
	/// </summary>
	private void InitVersionStats() {
		var versionParts = Pangolin.Utility.VersionCompare.ParseVersion("1.20.1.4082");
		Stats.Set(StatType.ClientVersionMajor, versionParts.ElementAtOrDefault(0));
		Stats.Set(StatType.ClientVersionMinor, versionParts.ElementAtOrDefault(1));
		Stats.Set(StatType.ClientVersionBugfix, versionParts.ElementAtOrDefault(2));
		Stats.Set(StatType.ClientVersionBuild, versionParts.ElementAtOrDefault(3));
	}
	
	/// <summary>
	/// Builds a new transfer object each call. RegistrationDateTs comes from DeviceSettings, not
	/// from RegistrationTime, and LastSaveSecs is stamped with the current UTC time in Unix
	/// seconds. Components write after the profile's own fields, so a component that sets the same
	/// field wins.
	/// </summary>
	public UserProfileTO PopulateToTO() {
		UserProfileTO userProfile = new UserProfileTO();
		userProfile.ServerClide = this.ServerClide;
		userProfile.LocalClide = this.LocalClide;
		userProfile.Version = this.Version;
		userProfile.Name = this.Name;
		userProfile.SanitisedName = this.sanitizedName;
		userProfile.ProfileImage = this.ProfileImage;
		userProfile.RegistrationDateTs = DeviceSettings.RegistrationTimestamp;
		userProfile.SendId = this.SendId;
		userProfile.ItemUpgrades = this.ItemUpgrades.ToArray();
		userProfile.CompletedTutorials = CompletedTutorials.ToArray();
		userProfile.AvailableVehicles = AvailableVehicles.ToArray();
		userProfile.CompletedOnboardingFlows = CompletedOnboardingFlows.ToArray();
		userProfile.RedeemedDeepLinkRewards = RedeemedDeepLinkRewards.ToArray();
		userProfile.DeeplinkRef = DeeplinkRef;

		userProfile.LeagueTier = LeagueTier;
		userProfile.LeaguePosition = this.LeaguePosition;
		userProfile.LeagueBossKilled = LeagueBossKilled;
		userProfile.LastSaveSecs = DateUtils.DateTimeToUnixSecs(DateTime.UtcNow);
		userProfile.RequireNewName = RequireNewName;
		userProfile.IsInMaintenanceMode = IsInMaintenanceMode;

		// The deep copy keeps later counter changes out of the returned object.
		userProfile.Counters = (UserCounters)counters.DeepCopy();

		foreach (IProfileComponent component in Components) {
			component.PopulateToTO(userProfile);
		}

		return userProfile;
	}

	public void MarkDirty() {
		MarkDirty(false, false);
	}

	/// <summary>
	/// NeedsSaving is always set. NeedsSending is only ever raised here and never cleared. With
	/// forceSave the save and send happen immediately instead of waiting for the flags to be picked
	/// up.
	/// </summary>
	public void MarkDirty(bool forceSave, bool needsSendingSoon) {
		App.Instance.ProfileUtil.NeedsSaving = true;
		if (!App.Instance.ProfileUtil.NeedsSending && needsSendingSoon) {
			App.Instance.ProfileUtil.NeedsSending = needsSendingSoon;
		}
		if (forceSave) {
			App.Instance.ProfileUtil.SaveAndSend();
		}
	}

	/// <summary>
	/// Counts a beaten high score only when newScore is strictly greater: with a stored high of
	/// 100, a score of 100 changes nothing and 101 adds one to HighScoresBeaten. The predicate
	/// passed to Set is true only when newScore exceeds the current value.
	/// </summary>
	public void UpdateScoreStats(long newScore) {
		if (newScore > Stats.Get(StatType.HighScore, StatScopeType.Global)) {
			Stats.Add(StatType.HighScoresBeaten, 1);
		}

		Stats.Set(StatType.HighScore, newScore, current => newScore > current);
	}

	/// <summary>
	/// A name change is detected by string equality; only then is the sanitised name rebuilt and
	/// NameChanges incremented. The image, analytics, dirty flag and PlayerDetailsChangedEvent
	/// happen on every call, even when nothing changed.
	/// </summary>
	public void SetNameAndProfileImage(string name, string profileImage) {
		if (Name != name) {
			Name = name;
			var sanitizer = new NameSanitizer(GameConfigHandler.Instance.Data.NameConfig);
			sanitizedName = sanitizer.Sanitize(name);
			Stats.Add(StatType.NameChanges, 1);
		}
		ProfileImage = profileImage;
		PangolinAnalytics.TrackUserProperties();
		MarkDirty();
        EventBus.Fire(new PlayerDetailsChangedEvent{PlayerProfile=this});
	}

	/// <summary>
	/// Returns early when already stopped, so App.UpdateMaintenanceMode runs only on a real change.
	/// </summary>
	public void StopMaintenanceMode() {
		if (!IsInMaintenanceMode) {
			return;
		}
		IsInMaintenanceMode = false;
		App.Instance.UpdateMaintenanceMode();
	}

	public void StartMaintenanceMode() {
		if (IsInMaintenanceMode) {
			return;
		}
		IsInMaintenanceMode = true;
		App.Instance.UpdateMaintenanceMode();
	}

	/// <summary>
	/// For each tutorial not yet completed, compares the global value of its stat against Amount
	/// using its Test. A Test value not handled by the switch leaves start false. Tutorials that
	/// are not OnceOnly fire TutorialStartedEvent again on every call while the condition holds.
	/// </summary>
	public void CheckTutorials() {
		foreach (TutorialTemplate tutorial in GameConfigHandler.Instance.Data.TutorialDatabase) {
			if (CompletedTutorials.Contains(tutorial.id))
				continue; // already done

			long toCheck = Stats.Get(tutorial.Stat, StatScopeType.Global);

			bool start = false;
			switch (tutorial.Test) {
				case EqualityType.EqualTo:
					start = toCheck == tutorial.Amount;
					break;

				case EqualityType.LessThan:
					start = toCheck < tutorial.Amount;
					break;

				case EqualityType.GreaterThan:
					start = toCheck > tutorial.Amount;
					break;

				case EqualityType.LessThanOrEqual:
					start = toCheck <= tutorial.Amount;
					break;

				case EqualityType.GreaterThanOrEqual:
					start = toCheck >= tutorial.Amount;
					break;

				case EqualityType.NotEqual:
					start = toCheck != tutorial.Amount;
					break;
			}

			if (start) {
				EventBus.Fire(new TutorialStartedEvent{TutorialTemplate=tutorial});
				if (tutorial.OnceOnly) {
					CompletedTutorials.Add(tutorial.id);
				}
			}
		}
	}

	/// <summary>
	/// Runs after a profile is loaded. It unlocks the starting vehicle and makes it available, adds
	/// availability for vehicles that now pass validation, unlocks free vehicles, vehicle upgrades,
	/// drone upgrades and player upgrades, repairs a zero tier, copies currency amounts into stats
	/// and finally checks the counters.
	/// </summary>
	public void PostLoadProfileChecks() {
		Garage.UnlockVehicle(GameConfigHandler.Instance.Data.GlobalConfig.StartingVehicle);
		if (!AvailableVehicles.Contains(GameConfigHandler.Instance.Data.GlobalConfig.StartingVehicle.id)) {
			AvailableVehicles.Add(GameConfigHandler.Instance.Data.GlobalConfig.StartingVehicle.id);
		}
		
		// vehicle availability check
		foreach (var vehicle in GameConfigHandler.Instance.Data.PlayerVehicleDatabase) {
			// A null or empty list of failures counts as passing; the availability event fires
			// only the first time a vehicle id is added.
			var failedValidations = Garage.CheckVehicleUnlockValidation(vehicle);
			if (failedValidations == null || failedValidations.Count == 0) {
				if (!AvailableVehicles.Contains(vehicle.id)) {
					AvailableVehicles.Add(vehicle.id);
					// This event goes to ProfileUtil.CurrentProfileBus, not to this profile's own
					// EventBus.
					App.Instance.ProfileUtil.CurrentProfileBus.Fire(new VehicleAvailableEvent{VehicleTemplate = vehicle});
				}
			}

			// Vehicles with no unlock cost are unlocked whether or not their validation passed.
			if (vehicle.unlockCost == null) {
				Garage.UnlockVehicle(vehicle);
			}
		}
		foreach (var vehicle in GameConfigHandler.Instance.Data.TransformationVehicleDatabase) {
			var failedValidations = Garage.CheckVehicleUnlockValidation(vehicle);
			if (failedValidations == null || failedValidations.Count == 0) {
				if (!AvailableVehicles.Contains(vehicle.id)) {
					AvailableVehicles.Add(vehicle.id);
					App.Instance.ProfileUtil.CurrentProfileBus.Fire(new VehicleAvailableEvent{VehicleTemplate = vehicle});
				}
			}

			if (vehicle.unlockCost == null) {
				Garage.UnlockVehicle(vehicle);
			}
		}

		// check upgrades
		foreach (VehicleProfileTO vp in Garage.Vehicles) {
			// The template lookup is dereferenced without a null check; load validation has
			// already rejected saves whose vehicle templates are unknown.
			VehicleTemplate template = GameConfigHandler.Instance.GetVehicleById(vp.Template);

			foreach (ConfigUpgradeItem item in template.upgradeOptions) {
				if (item.unlockCost == null) {
					Garage.UnlockVehicleUpgrade(template, item.upgradeType);
				}
			}
		}
		foreach (DroneProfileTO dp in Garage.Drones) {
			DroneTemplate template = GameConfigHandler.Instance.GetDroneById(dp.Template);
			
			foreach (ConfigUpgradeItem item in template.upgradeOptions) {
				if (item.unlockCost == null) {
					Garage.UnlockDroneUpgrade(template, item.upgradeType);
				}
			}
		}
		foreach (ConfigUpgradeItem item in GameConfigHandler.Instance.Data.GlobalConfig.PlayerUpgradeSet.upgradeOptions) {
			if (item.unlockCost == null) {
				// UnlockUpgrade skips types whose requirements fail or that are already unlocked,
				// so repeated calls add nothing new.
				UnlockUpgrade(GameConfigHandler.Instance.Data.GlobalConfig.PlayerUpgradeSet, item.upgradeType);
			}
		}
		
		if (LeagueTier == 0) {
			LeagueTier = 1;
			AddTierDelta(1);
		}
		// Mirrors current resource amounts into stats so that stat-based checks, such as tutorial
		// tests, see the loaded balances.
		Stats.Set(StatType.SoftCurrency1Amount, Resources.Get(ResourceType.SoftCurrency1));
		Stats.Set(StatType.SoftCurrency2Amount, Resources.Get(ResourceType.SoftCurrency2));
		Stats.Set(StatType.PremiumCurrencyAmount, Resources.Get(ResourceType.PremiumCurrency));
		Stats.Set(StatType.SoftCurrency2MaxAmount, Resources.Get(ResourceType.MaxSoftCurrency2));
		Stats.Set(StatType.EventCurrency1Amount, Resources.Get(ResourceType.EventCurrency1));
		Stats.Set(StatType.PickupCurrency1Amount, Resources.Get(ResourceType.PickupCurrency1));
		CheckCounters("PostLoadProfileChecks");
	}

	/// <summary>
	/// Checks, in order, for a null object, a version below the configured minimum and any vehicle
	/// whose template id is unknown; the first failure is logged and returns false.
	/// </summary>
	private bool IsDataValidToLoad(UserProfileTO userProfile) {
		if (userProfile == null) {
			Logger.WarnCh("save", "Failed to load save. UserProfileTO was null.");
			return false;
		}

		if (userProfile.Version < GameConfigHandler.Instance.Data.GlobalConfig.MinimumSaveVersion) {
			Logger.WarnCh("save", $"Failed to load save. Version was {userProfile.Version} but config minimum is {GameConfigHandler.Instance.Data.GlobalConfig.MinimumSaveVersion}");
			return false;
		}

		foreach (var vehicle in userProfile.Vehicles) {
			if (GameConfigHandler.Instance.GetVehicleById(vehicle.Template) == null) {
				Logger.WarnCh("save", "Trying to load an invalid save: you have a vehicle that doesn't exist: " + vehicle.Template);
				return false;
			}
		}

		return true;
	}

	public enum AwardDeepLinkRewardResult {
		Success,
		Failed_InvalidRefID,
		Failed_InvalidDeepLink,
		Failed_InvalidDeepLinkReward,
		Failed_DeepLinkAlreadyAwarded,
	}
	/// <summary>
	/// Looks the reward up by scheme ref, then refuses rewards without a chest or already redeemed,
	/// by DeeplinkReward id. With op other than Real it only runs these checks and returns Success.
	/// With Real the id is recorded only when the chest award succeeds, but the method returns
	/// Success whatever AwardChest returned.
	/// </summary>
	public AwardDeepLinkRewardResult AwardDeepLinkReward(string refID, OpTypes op = OpTypes.Real) {
		if (string.IsNullOrEmpty(refID)) {
			return AwardDeepLinkRewardResult.Failed_InvalidRefID;
		}
		
		DeeplinkReward dr = ArrayUtils.Find(GameConfigHandler.Instance.Data.DeeplinkRewards, s => s.schemeRef == refID);
		if (dr == null) {
			return AwardDeepLinkRewardResult.Failed_InvalidDeepLink;
		}

		if (dr.reward == null) {
			return AwardDeepLinkRewardResult.Failed_InvalidDeepLinkReward;
		}

		if (RedeemedDeepLinkRewards.Contains(dr.id)) {
			return AwardDeepLinkRewardResult.Failed_DeepLinkAlreadyAwarded;
		}

		if (op == OpTypes.Real) {
			AwardChestResult chestOpened = AwardChest(dr.reward, "DeepLink", true);

			if (chestOpened == AwardChestResult.Success) {
				RedeemedDeepLinkRewards.Add(dr.id);
			}
			MarkDirty();
		}
		
		return AwardDeepLinkRewardResult.Success;
	}
	
	/// <summary>
	/// The first non-empty ref is kept and later refs are ignored.
	/// </summary>
	public void SetDeeplinkRef(string refId) {
		if (string.IsNullOrEmpty(DeeplinkRef)) {
			DeeplinkRef = refId;
		}
	}

	/// <summary>
	/// Returns null when the template has no option for type; otherwise returns the failed
	/// requirement objects, so an empty list means every requirement passed. Example: player level
	/// 3 against a required level of 5 puts the level requirement in the list. The stat value is
	/// compared as a float.
	/// </summary>
	public List<object> CheckUnlockValidation(PlayerUpgrades template, UpgradeType type) {
		List<object> failedRequirements = new List<object>();
		
		ConfigUpgradeItem item = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
		if (item == null) {
			return null;
		}

		VehicleUnlockRequirementOtherVehicle requireVehicle = item.requireOtherVehicle;
		if (requireVehicle != null &&
		    Garage.Vehicles.Find(s => s.Template == requireVehicle.vehicle_id) == null) {
			failedRequirements.Add(requireVehicle);
		}

		VehicleUnlockRequirementPlayerLevel requirePlayerLevel = item.requirePlayerLevel;
		if (requirePlayerLevel != null && Resources.Level < requirePlayerLevel.level) {
			failedRequirements.Add(requirePlayerLevel);
		}

		VehicleUnlockRequirementStat requireStat = item.requireStat;
		if (requireStat != null) {
			float statValue = Stats.Get(requireStat.stat, StatScopeType.Global);
			if (statValue < requireStat.value) {
				failedRequirements.Add(requireStat);
			}
		}

		return failedRequirements;
	}

	/// <summary>
	/// An upgrade that is not unlocked reports level 0, the same level a freshly unlocked one
	/// starts at; use IsUpgradeUnlocked to tell them apart.
	/// </summary>
	public int GetUpgradeLevel(UpgradeType type) {
		int level = 0;

		UpgradeItem upgradeItem = ItemUpgrades.Find(s => s.upgradeType == type);
		if (upgradeItem == null) {
			return level;
		}
		level = upgradeItem.level;
		return level;
	}

	/// <summary>
	/// Returns null when no further level can be bought. With maxLevel 5, level 4 gives 4 + 1 &gt;=
	/// 5 and null, while level 3 returns levelCost[3], so the cost array is indexed by the current
	/// level.
	/// </summary>
	public Resource GetUpgradeCost(PlayerUpgrades template, UpgradeType type) {
		int level = GetUpgradeLevel(type);
		int maxLevel = GetUpgradeMaxLevel(template, type);
		if (level + 1 >= maxLevel) {
			return null;
		}
		
		ConfigUpgradeItem item = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
		if (item == null) {
			return null;
		}

		ConfigUpgradeItem upgradeItem = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
		if (upgradeItem == null) {
			return null;
		}
		return item.levelCost[level];
	}

	/// <summary>
	/// Returns 0 for a null template or a type the template does not offer.
	/// </summary>
	public int GetUpgradeMaxLevel(PlayerUpgrades template, UpgradeType type) {
		int level = 0;
		if (template == null) {
			return level;
		}
		
		ConfigUpgradeItem item = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
		if (item == null) {
			return level;
		}

		ConfigUpgradeItem upgradeItem = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
		if (upgradeItem == null) {
			return level;
		}
		level = item.maxLevel;
		return level;
	}

	public bool IsUpgradeUnlocked(UpgradeType type) {
		UpgradeItem upgradeItem = ItemUpgrades.Find(s => s.upgradeType == type);
		if (upgradeItem == null) {
			return false;
		}
		return true;
	}

	public enum UpgradeResult {
		Success,
		Error_InvalidUpgradeType,
		Error_UpgradeFeatureNotUnlocked,
		Error_MaxLevelReached,
		Error_InvalidLevelCostData,
		Error_CantAffordUpgrade,
		Error_InvalidTemplate,
	}
	/// <summary>
	/// Checks template, option, unlock, level cap, cost data and affordability in that order and
	/// returns the first failure. With opType other than Real it stops after these checks without
	/// spending or levelling. An unaffordable Real attempt reports the shortfall to analytics.
	/// </summary>
	public UpgradeResult Upgrade(PlayerUpgrades template, UpgradeType type, OpTypes opType = OpTypes.Real) {
		if (template == null) {
			return UpgradeResult.Error_InvalidTemplate;
		}
		
		ConfigUpgradeItem item = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
		if (item == null) {
			return UpgradeResult.Error_InvalidUpgradeType;
		}

		UpgradeItem upgradeItem = ItemUpgrades.Find(s => s.upgradeType == type);
		if (upgradeItem == null) {
			return UpgradeResult.Error_UpgradeFeatureNotUnlocked;
		}

		// With stars the cap grows with owned stars: 1 star and levelsPerStar 5 gives a cap of 4,
		// and the check below then refuses once level reaches 3. Without stars it uses maxLevel,
		// so maxLevel 5 refuses at level 4.
		int levelCap = item.stars > 0 ? (upgradeItem.stars * item.levelsPerStar) - 1 : item.maxLevel;
		if (upgradeItem.level >= levelCap - 1) {
			return UpgradeResult.Error_MaxLevelReached;
		}

		// Guards the array index used next: a level equal to or past the cost array length is
		// treated as bad data rather than max level.
		if (item.levelCost.Length <= upgradeItem.level) {
			return UpgradeResult.Error_InvalidLevelCostData;
		}

		Resource upgradeCost = item.levelCost[upgradeItem.level];
		if (upgradeCost == null) {
			return UpgradeResult.Error_InvalidLevelCostData;
		}

		if (!Resources.CanAfford(upgradeCost)) {
			if (opType == OpTypes.Real) {
				// Shortfall example: a cost of 50 with 30 owned reports 20.
				PangolinAnalytics.TrackInGameInsufficientPurchase(template.id, upgradeCost, upgradeCost.amount - App.Instance.Profile.Resources.Get(upgradeCost.type));
			}
			return UpgradeResult.Error_CantAffordUpgrade;
		}

		if (opType == OpTypes.Real) {
			Resources.Spend(upgradeCost);
			upgradeItem.level += 1;
			OnPlayerUpgraded.Fire(template, type);
			// Zero-cost levels are applied and saved, but play no sound and send no purchase
			// tracking.
			if (upgradeCost.amount > 0) {
				if (item != null && !string.IsNullOrEmpty(item.sfx)) {
					App.Instance.Sound.Play(item.sfx);
				}
				PangolinAnalytics.TrackIGPurchase(template.id, "Pickup", type, upgradeCost);
			}
			MarkDirty();
		}

		return UpgradeResult.Success;
	}

	public enum UpgradeStarsResult {
		Success,
		Error_InvalidTemplate,
		Error_InvalidUpgradeType,
		Error_UpgradeHasNoStarLimit,
		Error_UpgradeNotUnlocked,
		Error_AlreadyAtMaximumStars,
	}
	/// <summary>
	/// Raises the owned star count by one up to item.stars, which in turn raises the level cap used
	/// by Upgrade. It costs nothing, and options with zero stars cannot take stars.
	/// </summary>
	public UpgradeStarsResult UpgradeStars(PlayerUpgrades template, UpgradeType type, OpTypes opType = OpTypes.Real) {
		if (template == null) {
			return UpgradeStarsResult.Error_InvalidTemplate;
		}
		
		ConfigUpgradeItem item = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
		if (item == null) {
			return UpgradeStarsResult.Error_InvalidUpgradeType;
		}

		if (item.stars == 0) {
			return UpgradeStarsResult.Error_UpgradeHasNoStarLimit;
		}
		
		UpgradeItem upgradeItem = ItemUpgrades.Find(s => s.upgradeType == type);
		if (upgradeItem == null) {
			return UpgradeStarsResult.Error_UpgradeNotUnlocked;
		}

		if (upgradeItem.stars >= item.stars) {
			return UpgradeStarsResult.Error_AlreadyAtMaximumStars;
		}

		if (opType == OpTypes.Real) {
			upgradeItem.stars += 1;
		}
		return UpgradeStarsResult.Success;
	}

	public enum UnlockUpgradeResult {
		Success,
		Error_InvalidUpgradeType,
		Error_NotOwned,
		Error_UpgradeFeatureAlreadyUnlocked,
		Error_CantAffordUnlock,
		Error_InvalidTemplate,
		Error_RequirementNotMet,
	}
	/// <summary>
	/// Requirements are checked before the already-unlocked test, so an unlocked upgrade whose
	/// requirements now fail returns Error_RequirementNotMet. A null unlock cost means free. With
	/// opType other than Real only the checks run.
	/// </summary>
	public UnlockUpgradeResult UnlockUpgrade(PlayerUpgrades template, UpgradeType type, OpTypes opType = OpTypes.Real) {
		if (template == null) {
			return UnlockUpgradeResult.Error_InvalidTemplate;
		}
		
		ConfigUpgradeItem item = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
		if (item == null) {
			return UnlockUpgradeResult.Error_InvalidUpgradeType;
		}
		
		// Not null here because the option was found above, and CheckUnlockValidation returns null
		// only when the option is missing.
		List<object> failures = CheckUnlockValidation(template, type);
		if (failures.Count > 0) {
			return UnlockUpgradeResult.Error_RequirementNotMet;
		}

		UpgradeItem upgradeItem = ItemUpgrades.Find(s => s.upgradeType == type);
		if (upgradeItem != null) {
			return UnlockUpgradeResult.Error_UpgradeFeatureAlreadyUnlocked;
		}

		Resource unlockCost = item.unlockCost;
		if (unlockCost != null && !Resources.CanAfford(unlockCost)) {
			return UnlockUpgradeResult.Error_CantAffordUnlock;
		}

		if (opType == OpTypes.Real) {
			if (unlockCost != null) {
				Resources.Spend(unlockCost);
			}
			ItemUpgrades.Add(new UpgradeItem {level = 0, upgradeType = type, stars = 1});
			OnPlayerUpgradeUnlocked.Fire(template, type);
			MarkDirty();
		}
		
		return UnlockUpgradeResult.Success;
	}
	
	/// <summary>
	/// Rewards come from the room of the current tier, before LeagueTier changes. The tier delta is
	/// passed to AddTierDelta so the counters follow: promoting from tier 2 to 4 passes +2.
	/// </summary>
	public void LeaguePromotion(int toTier) {
		LeagueRoomTemplate room = GameConfigHandler.Instance.GetLeagueRoom(LeagueTier);
		foreach (Resource reward in room.Rewards) {
			Resources.Add(reward, false, false, true);
		}
		int tierDelta = (toTier - LeagueTier);
		LeagueTier = toTier;
		AddTierDelta(tierDelta);
		LeagueBossKilled = false;
		Stats.Add(StatType.LeaguePromotions, 1);
		MarkDirty();
		EventBus.Fire(new LeaguePromotionEvent{League = toTier});
	}

	public enum AwardChestResult {
		Success,
		Error_InvalidChest,
		Error_NoRewards,
	}
	/// <summary>
	/// All applies every reward, each quantity times. Gacha_Any picks one reward weighted by
	/// Weighting times quantity. Gacha_Box picks one weighted by what is left uncollected and
	/// applies it once. Other chest types are rejected, and a pick that returns null ends in
	/// Error_NoRewards.
	/// </summary>
	public AwardChestResult AwardChest(ChestTemplate chest, String source, bool addToPurchaseStats = false, bool userInitiated=false) {
		if (chest == null) {
			return AwardChestResult.Error_InvalidChest;
		}
		
		List<Reward> validRewards = new List<Reward>();
		var rewards = RewardUtil.GetRewards(chest);
		switch (chest.chestType) {
			case ChestType.All: {
				validRewards.AddRange(rewards);
				break;
			}
			case ChestType.Gacha_Any: {
                Reward reward = GameSessionModel.SelectWeighted(rewards, r => r.Weighting * r.quantity);
                if (reward != null) {
                    validRewards.Add(reward);                    
                }
                break;
            }
            case ChestType.Gacha_Box: {
                    Reward reward = GameSessionModel.SelectWeighted(rewards, candidate =>
                    {
                        var numRewardCollected = RewardCounter.GetNumRewards(candidate);
                        // Remaining-stock weight: Weighting 2, quantity 3 and 1 already collected
                        // gives 4; with 3 collected Mathf.Max gives 0, so that reward cannot be
                        // picked.
                        return candidate.Weighting * Mathf.Max(0, candidate.quantity - numRewardCollected);
                    });
                    if (reward != null) {
                        validRewards.Add(reward);
                    }
                    break;
            }
			default: {
				return AwardChestResult.Error_InvalidChest;
			}
		}

		if (validRewards.Count == 0) {
			return AwardChestResult.Error_NoRewards;
		}

		// Fired before any reward is applied, so listeners see the profile as it was before the
		// chest.
		EventBus.Fire(new ChestAwardingEvent {
			ChestTemplate = chest,
			Rewards = validRewards.ToArray(),
			UserInitiated = userInitiated
		});

		var rewardBoxCountUpdated = false;
        for(var i = 0; i < validRewards.Count; i++) {
			var reward = validRewards[i];

			// work out if this is a reward that will update the box number (ignoring it being boxed)
			var oldNumberOfRewards = RewardCounter.GetNumRewards(reward);
			if(chest.chestType == ChestType.All) {
                ApplyReward(reward, source: source, addToPurchaseStats: addToPurchaseStats);
            }
			else {
	            ApplySingleReward(reward, source: source, addToPurchaseStats: addToPurchaseStats);
			}
			
			// if we haven't detected a box count change yet, check this one and see if it changed
			if (rewardBoxCountUpdated)
				continue;
			var newNumberOfRewards = RewardCounter.GetNumRewards(reward);
			if (oldNumberOfRewards != newNumberOfRewards) {
				rewardBoxCountUpdated = true;
			}
        }

		// Fired at most once per chest, however many rewards changed their counts.
		if (rewardBoxCountUpdated) {
			EventBus.Fire(new BoxedGachaCountUpdatedEvent {
			});
		}
		
		MarkDirty();

		return AwardChestResult.Success;
	}

	/// <summary>
	/// A quantity of zero or less applies nothing.
	/// </summary>
	internal void ApplyReward(Reward reward, String source, bool addToPurchaseStats = false) {
		for (int i = 0; i < reward.quantity; ++i) {
			ApplySingleReward(reward, source, addToPurchaseStats);
		}
	}
	
	/// <summary>
	/// Dispatches on the reward's runtime type and applies one unit of it. rewardTypeName and
	/// rewardQuantity are filled in along the way only for analytics. Currency amounts are first
	/// adjusted for the current level through RewardUtil.
	/// </summary>
	internal void ApplySingleReward(Reward reward, String source, bool addToPurchaseStats = false) {
		var rewardTypeName = "Reward";
		long rewardQuantity = reward.quantity;
		if (reward is CurrencyReward) {
			var currencyReward = (CurrencyReward)reward;
			Logger.InfoCh("reward", "PlayerProfile.ApplySingleReward currency ", currencyReward.Currency);
			if (currencyReward.Currency != null) {
				var modifiedAmount = RewardUtil.GetModifiedRewardAmountAtCurrentLevel(currencyReward);
				ApplyResource(currencyReward.Currency.type, modifiedAmount, addToPurchaseStats, false, true);
				rewardTypeName = currencyReward.Currency.type.ToString();
				rewardQuantity = modifiedAmount;
				// Raising the soft currency 2 cap also grants soft currency 2: the larger of the
				// gap to the cap and the reward amount. Example: cap 100, current 80 and reward 10
				// gives 20; reward 50 gives 50; at or above the cap the gap is 0, so the reward
				// amount is used.
				if (currencyReward.Currency.type == ResourceType.MaxSoftCurrency2) {
					var softCurrency2Delta = 0;
					if (Resources.Get(ResourceType.SoftCurrency2) < Resources.GetCap(ResourceType.SoftCurrency2)) {
						softCurrency2Delta = Resources.GetCap(ResourceType.SoftCurrency2) -
											 Resources.Get(ResourceType.SoftCurrency2);
					}
					if (softCurrency2Delta < modifiedAmount) {
						softCurrency2Delta = modifiedAmount;
					}
					ApplyResource(ResourceType.SoftCurrency2, softCurrency2Delta, addToPurchaseStats, true, true);
					rewardQuantity = softCurrency2Delta;
				}
			}
		} else if (reward is PlayerBuffReward) {
			var buffReward = (PlayerBuffReward)reward;
			Logger.InfoCh("reward", "PlayerProfile.ApplySingleReward buff ", buffReward.PlayerBuff_id);
			Buffs.AddBuff(buffReward.PlayerBuff);
			rewardTypeName = buffReward.PlayerBuff.Id;
		} else if (reward is DroneReward) {
			var droneReward = (DroneReward)reward;
			var unlockResult = Garage.UnlockDrone(droneReward.Drone);
			Logger.InfoCh("reward", "PlayerProfile.ApplySingleReward getting drone", droneReward.Drone_id, "from database", droneReward.GetDb<GameConfig>().GetHashCode(), ": ", droneReward.Drone.GetHashCode());
			switch (unlockResult) {
				// A drone that is already owned gains a star instead; failures are only logged and
				// do not stop the reward.
				case PlayerGarage.UnlockDroneResult.Success:
					break;
				case PlayerGarage.UnlockDroneResult.Error_AlreadyUnlocked:
					var upgradeResult = Garage.UpgradeDroneStars(droneReward.Drone);
					if (upgradeResult != PlayerGarage.UpgradeDroneStarsResult.Success) {
						Logger.WarnCh("Gacha", "Error upgrading drone " + droneReward.Drone_id);
					}
					break;
				default:
					Logger.WarnCh("Gacha", "Error unlocking drone " + droneReward.Drone_id + " " + unlockResult);
					break;
			}
			rewardTypeName = droneReward.Drone.id;
		} else if (reward is SkinReward) {
			var skinReward = (SkinReward)reward;
			Logger.InfoCh("reward", "PlayerProfile.ApplySingleReward skin ", skinReward.Skin_id);
			Skins.UnlockSkin(skinReward.Skin, true);
			rewardTypeName = skinReward.Skin.id;
		} else if(reward is SubscriptionReward) {
			var subscriptionReward = (SubscriptionReward)reward;
			Logger.InfoCh("reward", "PlayerProfile.ApplySingleReward subscription ", subscriptionReward.subscriptionConfig_id, subscriptionReward.orderId);
			Subscriptions.AddSubscription(subscriptionReward);
			rewardTypeName = subscriptionReward.subscriptionConfig.id;
		} else if (reward is StatReward) {
			var statReward = (StatReward)reward;
			// Stat rewards for StatType.None change nothing and are not marked dirty, but are
			// still tracked. An award type not handled by the switch marks the profile dirty
			// without changing any stat.
			if (statReward.stat != StatType.None) {
				switch (statReward.awardType) {
					case StatAwardType.Set: { 
						Stats.Set(statReward.stat, statReward.amount);
						break;
					}
					case StatAwardType.Add: {
						Stats.Add(statReward.stat, statReward.amount);
						break;
					}
				}
				MarkDirty();
			}
			
			rewardTypeName = statReward.stat.ToString();
			rewardQuantity = statReward.amount;
		}

		// Analytics are sent only when this instance is the app's current profile.
		if (this == App.Instance.Profile) {
			PangolinAnalytics.TrackReward(reward, source, rewardTypeName, rewardQuantity);	
		}
	}

	/// <summary>
	/// Applies each type in the collection as a separate call, so each resource fires its own
	/// change and counter update.
	/// </summary>
	internal void ApplyResources(ResourcesCollection resources, bool addToPurchaseStats, bool autoUpdateUI, bool applyPermanentBuffModifiers) {
		foreach (KeyValuePair<ResourceType, int> pair in resources.ResourcesByType) {
			ApplyResource(pair.Key, pair.Value, addToPurchaseStats, autoUpdateUI, applyPermanentBuffModifiers);
		}
	}

	/// <summary>
	/// Purchase stats cover only premium, soft 1, soft 2 and event currency; other types are just
	/// added.
	/// </summary>
	internal void ApplyResource(ResourceType type, int amount, bool addToPurchaseStats, bool autoUpdateUI, bool applyPermanentBuffModifiers) {
		Resources.Add(type, amount, autoUpdateUI, applyPermanentBuffModifiers);
		if (addToPurchaseStats) {
			switch (type) {
				case ResourceType.PremiumCurrency:
					Stats.Add(StatType.PremiumCurrencyBought, amount);
					break;
				case ResourceType.SoftCurrency1:
					Stats.Add(StatType.SoftCurrency1Bought, amount);
					break;
				case ResourceType.SoftCurrency2:
					Stats.Add(StatType.SoftCurrency2Bought, amount);
					break;
				case ResourceType.EventCurrency1:
					Stats.Add(StatType.EventCurrency1Bought, amount);
					break;
			}
		}
	}

	internal enum BuyResult {
		Unknown,
		Success,
		AppleMusicRequest,
		Error_CannotAfford
	}
	/// <summary>
	/// The music upsell item short-circuits before any cost check. Otherwise the cost is checked,
	/// and with op Real spent before the chest is awarded or the in-app purchase started. An item
	/// with neither a Chest nor an IAP chest template still spends its cost and returns Success.
	/// Non-Real calls only check affordability.
	/// </summary>
	internal BuyResult BuyShopItem(ShopItemTemplate itemTemplate, OpTypes op, string trafficSource) {
		if (itemTemplate.IsAppleMusicUpsell) {
			FenbeNo.RequestAppleMusicAuthOrUpsell();
			return BuyResult.AppleMusicRequest;
		}
		if (!Resources.CanAfford(itemTemplate.Cost))
			return BuyResult.Error_CannotAfford;

		if (op == OpTypes.Real) {
			Resources.Spend(itemTemplate.Cost);
			// Reads the shop of App.Instance.Profile, not of this instance.
			var iapChestTemplate = App.Instance.Profile.Shop.GetIapChestTemplate(itemTemplate);
			if (itemTemplate.Chest != null) {
				AwardChest(itemTemplate.Chest, "ShopItem", true, true);
				PangolinAnalytics.TrackIGPurchase(itemTemplate);
			} else if (iapChestTemplate != null) {
				PangolinIAP.StartPurchase(iapChestTemplate, trafficSource);
			}
		}
		
		return BuyResult.Success;
	}

	/// <summary>
	/// Each reward is applied its full quantity with source "Server" and counted in purchase stats;
	/// a single MarkDirty covers the whole batch.
	/// </summary>
	internal void ApplyServerRewards(Reward[] rewards) {
		for (int i = 0; i < rewards.Length; i++) {
			var reward = rewards[i];
			ApplyReward(reward, "Server", true);
		}
		MarkDirty();
	}

	/// <summary>
	/// Called on load when the save carried no counters.
	/// </summary>
	private void SetupCounters() {
		Logger.Info("Counter setup");
		// basically just the same thing as if this was a counter stat change or counter resource change at no change.
		SetCounters(counters);
	}

	/// <summary>
	/// Fills counters from the current resources, stats and tier. The ^ operator binds looser than
	/// + and -, so accum2 is (xp * cap + tier) ^ premium: xp 10, cap 100, tier 1 and premium 5 give
	/// 1001 ^ 5 = 1004. accum5 likewise is (premium * highScore - tier) ^ softCurrency1.
	/// </summary>
	private void SetCounters(UserCounters counters) {
		// don't call this outside of PlayerProfile please.
		var softCurrency1 = (long)Resources.Get(ResourceType.SoftCurrency1);
		var softCurrency2 = (long)Resources.Get(ResourceType.SoftCurrency2);
		var softCurrency2Cap = (long)Resources.Get(ResourceType.MaxSoftCurrency2);
		var level = (long)Resources.Get(ResourceType.Level);
		var xp = (long) Resources.Get(ResourceType.Xp);
		var premiumCurrency = (long) Resources.Get(ResourceType.PremiumCurrency);
		var pickupCurrency1 = (long)Resources.Get(ResourceType.PickupCurrency1);
		var eventCurrency1 = (long)Resources.Get(ResourceType.EventCurrency1);
		var highScore = Stats.Get(StatType.HighScore, StatScopeType.Global);
		var leagueTier = (long)LeagueTier;
		counters.accum1 = softCurrency1 * highScore - softCurrency2 * level;
		counters.accum2 = xp * softCurrency2Cap + leagueTier ^ premiumCurrency;
		counters.accum3 = highScore * (level + softCurrency2) - softCurrency1 * softCurrency2Cap;
		counters.accum4 = xp * leagueTier - highScore * level;
		counters.accum5 = premiumCurrency * highScore - leagueTier ^ softCurrency1;
		counters.accum6 = pickupCurrency1 * leagueTier - eventCurrency1 * level;
		counters.accum7 = eventCurrency1 * (xp + premiumCurrency) - softCurrency1;
		// accum8 does not follow from the values above; InitAccum8 sets it from the high score and
		// a hash.
		InitAccum8(counters);
	}

	/// <summary>
	/// Sets accum8 to highScore * 7, XORed with eight bytes of an MD5 digest. On Android the digest
	/// first takes in each file named in GlobalConfig.Table, read from inside the application
	/// package; then it takes LocalClide as UTF-8. Any exception leaves accum8 at highScore * 7.
	/// </summary>
	private void InitAccum8(UserCounters counters) {
		var highScore = Stats.Get(StatType.HighScore, StatScopeType.Global);
		counters.accum8 = highScore * 7;
		try {
			using (var crypt = new MD5CryptoServiceProvider()) {
				if (Application.platform == RuntimePlatform.Android) {
					foreach (var x in GameConfigHandler.Instance.Data.GlobalConfig.Table) {
						var loc = "jar:file://" + Application.dataPath + "!/" + x;
						try {
							var result = new WWW(loc);
							var t = DateTime.Now;
							// Busy-waits on the calling thread up to three seconds per file; a
							// file that does not finish or comes back empty is left out of the
							// hash.
							while (!result.isDone && DateTime.Now < t.AddSeconds(3)) {
							}
							if (result.isDone && result.bytes != null && result.bytes.Length > 0) {
								crypt.TransformBlock(result.bytes, 0, result.bytes.Length, result.bytes, 0);
							}
						}
						catch (Exception) {
						}
					}
				}
				// A null LocalClide makes GetBytes throw, which the outer catch absorbs, leaving
				// accum8 at highScore * 7.
				var bytes = Encoding.UTF8.GetBytes(LocalClide);
				crypt.TransformFinalBlock(bytes, 0, bytes.Length);
				var hash = crypt.Hash;
				var extractBytes = new byte[8];
				// Takes bytes 4 to 11 of the 16-byte digest and reads them as a little-endian long
				// on any platform.
				Array.Copy(hash, 4, extractBytes, 0, 8);
				if (!BitConverter.IsLittleEndian) {
					Array.Reverse(extractBytes);
				}
				var result2 = BitConverter.ToInt64(extractBytes, 0);
				counters.accum8 ^= result2;
			}
		}
		catch (Exception) {
		}
	}

	/// <summary>
	/// Calls to this method are removed from builds that do not define DEVELOPMENT_BUILD.
	/// </summary>
	[Conditional("DEVELOPMENT_BUILD")]
	private static void CounterLog(params object[] parameters) {
		Logger.LogCh("count", parameters);
		Console.WriteLine("COUNTERS" + "\t" + Logger.GetStringOf(parameters));
	}

	[Conditional("DEVELOPMENT_BUILD")]
	private static void CounterLogCh(string ch, params object[] parameters) {
		Logger.LogCh(ch, parameters);
		Console.WriteLine(ch + "\t" + Logger.GetStringOf(parameters));
	}

	// change those counters
	private void CounterStatChange(StatUpdate update) {
		// Only a global HighScore change updates counters. Each term that multiplies the high
		// score is shifted by the change: a rise from 100 to 150 adds 50 * softCurrency1 to
		// accum1. Other stats leave check false and skip CheckCounters.
		bool check = false;
		if ((update.TrackingScope == StatScopeType.Global)) {
			check = true;
			switch (update.StatType) {
				case StatType.HighScore: {
					var deltaAmount = update.NewAmount - update.OldAmount;
					var level = Resources.Get(ResourceType.Level);
					var softCurrency1 = Resources.Get(ResourceType.SoftCurrency1);
					// change values
					counters.accum1 += softCurrency1 * deltaAmount;
					counters.accum3 += deltaAmount * (level + Resources.Get(ResourceType.SoftCurrency2));
					counters.accum4 -= deltaAmount * level;
					// Undoes the XOR mask with softCurrency1, adds premium * delta, and masks
					// again, matching the (premium * highScore - tier) ^ softCurrency1 form.
					counters.accum5 = softCurrency1 ^ (counters.accum5 ^ softCurrency1) + Resources.Get(ResourceType.PremiumCurrency) * deltaAmount;
					// XOR cancels the old highScore * 7 term and inserts the new one, keeping the
					// hash part of accum8.
					counters.accum8 = counters.accum8 ^ (update.OldAmount * 7) ^ (update.NewAmount * 7);
					break;
				}
				default: {
					check = false;
					break;
				}
			}
		} else {
			check = false;
		}
		if (check) {
			CheckCounters(update.StatType + "-" + update.TrackingScope);
		}
	}
	/// <summary>
	/// Patches each accumulator term that contains the changed resource by delta times the other
	/// factors, read from current resources and stats. Unlisted types return without a check.
	/// </summary>
	private void CounterResourceChange(ResourceType type, int newValueIn, int deltaIn) {
		long newValue = newValueIn;
		long delta = deltaIn;
		bool check = true;
		switch (type) {
			case ResourceType.SoftCurrency1: {
				var highScore = Stats.Get(StatType.HighScore, StatScopeType.Global);
				counters.accum1 += delta * highScore;
				counters.accum3 -= Resources.Get(ResourceType.MaxSoftCurrency2) * delta;
				// Because - binds tighter than ^, this is accum5 ^ (newValue - delta) ^ newValue,
				// which swaps the mask from the old softCurrency1 to the new one.
				counters.accum5 = counters.accum5 ^ newValue - delta ^ newValue;
				counters.accum7 -= delta;
				break;
			}
			case ResourceType.SoftCurrency2: {
				counters.accum1 -= delta * Resources.Get(ResourceType.Level);
				counters.accum3 += Stats.Get(StatType.HighScore, StatScopeType.Global) * delta;
				break;
			}
			case ResourceType.MaxSoftCurrency2: {
				var premiumCurrency = Resources.Get(ResourceType.PremiumCurrency);
				// Unmasks accum2 with premium currency, adds xp * delta for the cap change, and
				// masks again.
				counters.accum2 = (counters.accum2 ^ premiumCurrency) + Resources.Get(ResourceType.Xp) * delta ^ premiumCurrency;
				counters.accum3 -= Resources.Get(ResourceType.SoftCurrency1) * delta;
				break;
			}
			case ResourceType.Level: {
				var highScore = Stats.Get(StatType.HighScore, StatScopeType.Global);
				counters.accum1 -= Resources.Get(ResourceType.SoftCurrency2) * delta;
				counters.accum3 += highScore * delta;
				counters.accum4 -= highScore * delta;
				counters.accum6 -= Resources.Get(ResourceType.EventCurrency1) * delta;
				break;
			}
			case ResourceType.Xp: {
				var premiumCurrency = Resources.Get(ResourceType.PremiumCurrency);
				counters.accum2 = premiumCurrency ^ (counters.accum2 ^ premiumCurrency) + Resources.Get(ResourceType.MaxSoftCurrency2) * delta;
				counters.accum4 += delta * LeagueTier;
				counters.accum7 += delta * Resources.Get(ResourceType.EventCurrency1);
				break;
			}
			case ResourceType.PremiumCurrency: {
				var softCurrency1 = Resources.Get(ResourceType.SoftCurrency1);
				// Swaps accum2's mask from the old premium amount to the new one, as done for
				// softCurrency1 in accum5.
				counters.accum2 = counters.accum2 ^ newValue - delta ^ newValue;
				counters.accum5 = (counters.accum5 ^ softCurrency1) + Stats.Get(StatType.HighScore, StatScopeType.Global) * delta ^ softCurrency1;
				counters.accum7 += delta * Resources.Get(ResourceType.EventCurrency1);
				break;
			}
			case ResourceType.EventCurrency1: {
				counters.accum6 -= delta * Resources.Get(ResourceType.Level);
				counters.accum7 += delta * (Resources.Get(ResourceType.Xp) + Resources.Get(ResourceType.PremiumCurrency));
				break;
			}
			case ResourceType.PickupCurrency1: {
				counters.accum6 += delta * LeagueTier;
				break;
			}
			default: {
				check = false;
				break;
			}
		}
		if (check) {
			CheckCounters(type);
		}
	}
	/// <summary>
	/// Applies a tier change of tierDelta to each accumulator that contains the tier. accum2 and
	/// accum5 are unmasked, shifted and masked again, matching SetCounters: tier is added inside
	/// accum2 and subtracted inside accum5.
	/// </summary>
	private void AddTierDelta(int tierDelta) {
		var premiumCurrency = Resources.Get(ResourceType.PremiumCurrency);
		var softCurrency1 = Resources.Get(ResourceType.SoftCurrency1);
		counters.accum2 = premiumCurrency ^ (premiumCurrency ^ counters.accum2) + tierDelta;
		counters.accum4 += Resources.Get(ResourceType.Xp) * tierDelta;
		counters.accum5 = softCurrency1 ^ (counters.accum5 ^ softCurrency1) - tierDelta;
		counters.accum6 += tierDelta * Resources.Get(ResourceType.PickupCurrency1);
		CheckCounters("tier");
	}

	/// <summary>
	/// Compiled in only for the editor; calls are removed from player builds.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public void ResetCounters() {
		SetupCounters();
	}

	/// <summary>
	/// Recomputes a fresh set from the current values and compares only accum1 to accum5 with the
	/// tracked counters; accum6 to accum8 are not compared. A mismatch is logged with type as
	/// context and nothing is changed.
	/// </summary>
	public void CheckCounters(object type) {
		// the check
		var test = new UserCounters();
		SetCounters(test);
		if (test.accum1 != counters.accum1 ||
			test.accum2 != counters.accum2 ||
			test.accum3 != counters.accum3 ||
			test.accum4 != counters.accum4 ||
			test.accum5 != counters.accum5) {
			Logger.ErrorCh("count", 27, "Counter check fail on ", type,
				"\n\tref1=", test.accum1, " prof1=", counters.accum1,
				"\n\tref2=", test.accum2, " prof2=", counters.accum2,
				"\n\tref3=", test.accum3, " prof3=", counters.accum3,
				"\n\tref4=", test.accum4, " prof4=", counters.accum4,
				"\n\tref5=", test.accum5, " prof5=", counters.accum5);
		}
	}

	/// <summary>
	/// False for a null or empty array. A reward counts as having no effect only when it is a
	/// subscription whose config is already active; any other reward counts as having an effect.
	/// </summary>
	public bool WouldHaveAnyEffect(Reward[] rewards) {
		return rewards != null && rewards.Any(r => {
			var hasEffect = true;
			var subscriptionReward = r as SubscriptionReward;
			if (subscriptionReward != null && Subscriptions.IsSubscriptionConfigActive(subscriptionReward.subscriptionConfig_id)) {
				hasEffect = false;
			}
			return hasEffect;
		});
	}

	/// <summary>
	/// Both Name and ServerClide must be non-empty.
	/// </summary>
	public bool IsReadyToSendToServer() {
		return !string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(ServerClide);
	}

	/// <summary>
	/// Writes the permanent buff bonus into the parameters object it is given before passing it on,
	/// so the caller's object is changed.
	/// </summary>
	public Coroutine ProcessReward(RewardEffects rewardEffects, RewardEffects.RewardEffectParameters rewardEffectParameters) {
		rewardEffectParameters.BonusAmount = Buffs.GetPermanentBonusResourceAmount(rewardEffectParameters.ResourceType, rewardEffectParameters.Amount);
		return rewardEffects.AddResource(rewardEffectParameters);
	}
}
