/*
 * Keeps the player's owned vehicles and drones, the selected vehicle, and each one's per-upgrade
 * level and star records, and applies purchase-style changes to them. Data comes in through
 * PopulateFromTO from a UserProfileTO and goes back out through PopulateToTO, while templates,
 * costs and limits are read from GameConfigHandler. Most mutating methods run the same pipeline:
 * check the template, ownership, the current state and affordability, and return a result code at
 * the first failure. With OpTypes.Real they then spend resources, change the records, fire a
 * command or event-bus event, send analytics and mark the profile dirty. Unlocking a vehicle or
 * drone also unlocks every upgrade option that has no unlock cost.
 */
using System;
using System.Collections.Generic;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using UnityEngine;
using UpgradeItem = com.torvinex.pangolin.model.UpgradeItem;

/// <summary>
/// A profile component built around one PlayerProfile, whose Resources, Stats, Skins, EventBus and
/// MarkDirty are used by the mutations below; Dispose holds nothing to release.
/// </summary>
public class PlayerGarage : IDisposable, IProfileComponent
{
    /// <summary>
    /// Results of UnlockVehicle, which reports any unmet requirement as Error_RequirementNotMet;
    /// CheckVehicleUnlockValidation returns the individual requirement objects.
    /// </summary>
    public enum UnlockVehicleResult
    {
        Success,
        Error_InvalidTemplate,
        Error_CantAffordUnlock,
        Error_AlreadyUnlocked,
        Error_RequirementNotMet,
        Error_RequireOtherVehicle,
        Error_RequirePlayerLevel,
        Error_RequireStatValue
    }

    public enum UnlockVehicleUpgradeResult
    {
        Success,
        Error_InvalidUpgradeType,
        Error_VehicleNotOwned,
        Error_UpgradeFeatureAlreadyUnlocked,
        Error_CantAffordUnlock,
        Error_InvalidTemplate
    }

    /// <summary>
    /// Results of UpgradeVehicle; Error_MaxLevelReached covers both the template maxLevel and the
    /// star-based cap.
    /// </summary>
    public enum UpgradeVehicleResult
    {
        Success,
        Error_InvalidUpgradeType,
        Error_VehicleNotOwned,
        Error_UpgradeFeatureNotUnlocked,
        Error_MaxLevelReached,
        Error_InvalidLevelCostData,
        Error_CantAffordUpgrade,
        Error_InvalidTemplate
    }

    /// <summary>
    /// Results of UpgradeVehicleStars, which checks every upgrade option of the template and
    /// returns the first one that fails.
    /// </summary>
    public enum UpgradeVehicleStarsResult
    {
        Success,
        Error_InvalidTemplate,
        Error_VehicleNotUnlocked,
        Error_UpgradeHasNoStarLimit,
        Error_UpgradeNotUnlocked,
        Error_AlreadyAtMaximumStars
    }

    public enum SetCurrentVehicleResult
    {
        Success,
        Error_InvalidVehicle,
        Error_VehicleNotUnlocked
    }

    public enum UnlockDroneResult
    {
        Success,
        Error_InvalidTemplate,
        Error_CantAffordUnlock,
        Error_AlreadyUnlocked,
        Error_RequirementNotMet,
    }

    public enum UnlockDroneUpgradeResult
    {
        Success,
        Error_InvalidUpgradeType,
        Error_DroneNotOwned,
        Error_UpgradeFeatureAlreadyUnlocked,
        Error_CantAffordUnlock,
        Error_InvalidTemplate
    }

    public enum UpgradeDroneResult
    {
        Success,
        Error_InvalidUpgradeType,
        Error_DroneNotOwned,
        Error_UpgradeFeatureNotUnlocked,
        Error_MaxLevelReached,
        Error_InvalidLevelCostData,
        Error_CantAffordUpgrade,
        Error_InvalidTemplate
    }

    public enum UpgradeDroneStarsResult
    {
        Success,
        Error_InvalidTemplate,
        Error_DroneNotUnlocked,
        Error_UpgradeHasNoStarLimit,
        Error_UpgradeNotUnlocked,
        Error_AlreadyAtMaximumStars
    }

    /// <summary>
    /// Null until PopulateFromTO finds a match or SetCurrentVehicle runs.
    /// GetCurrentVehicleTemplate, SetActiveLivery, SetActiveSkin and GetActiveLivery use it without
    /// a null check, so they require a selected vehicle.
    /// </summary>
    public VehicleProfileTO CurrentVehicle;
    /// <summary>
    /// One entry per owned drone, matched to its template by Template id; UnlockDrone refuses a
    /// second entry for the same template.
    /// </summary>
    public List<DroneProfileTO> Drones = new List<DroneProfileTO>();
    public readonly PlayerProfile Profile;
    /// <summary>
    /// One entry per owned vehicle, matched by Template id. SetCurrentVehicle only accepts an entry
    /// that is contained in this list.
    /// </summary>
    public List<VehicleProfileTO> Vehicles = new List<VehicleProfileTO>();

    /// <summary>
    /// Fired after a paid or free level increment, once the resources are spent and the level is
    /// already raised.
    /// </summary>
    public readonly Command<VehicleTemplate, UpgradeType> OnVehicleUpgraded =
        new Command<VehicleTemplate, UpgradeType>();

    /// <summary>
    /// Fired when a new upgrade item is appended, including the free upgrades that UnlockVehicle
    /// unlocks for a new vehicle.
    /// </summary>
    public readonly Command<VehicleTemplate, UpgradeType> OnVehicleUpgradeUnlocked =
        new Command<VehicleTemplate, UpgradeType>();

    /// <summary>
    /// Fired near the end of a real UnlockVehicle, after selection and stat updates.
    /// </summary>
    public readonly Command<VehicleTemplate> OnVehicleUnlocked =
        new Command<VehicleTemplate>();

    /// <summary>
    /// Fired by SetCurrentVehicle, and so also by UnlockVehicle for vehicles in the player vehicle
    /// database.
    /// </summary>
    public readonly Command<VehicleProfileTO> OnVehicleSelected =
        new Command<VehicleProfileTO>();

    /// <summary>
    /// Drone counterpart of OnVehicleUpgraded, fired after the level increment.
    /// </summary>
    public readonly Command<DroneTemplate, UpgradeType> OnDroneUpgraded =
        new Command<DroneTemplate, UpgradeType>();

    /// <summary>
    /// Fired for each drone upgrade item appended, including the free ones added by UnlockDrone.
    /// Drone unlock itself is announced on Profile.EventBus instead.
    /// </summary>
    public readonly Command<DroneTemplate, UpgradeType> OnDroneUpgradeUnlocked =
        new Command<DroneTemplate, UpgradeType>();

    public PlayerGarage(PlayerProfile profile)
    {
        this.Profile = profile;
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Replaces both lists with new lists over the loaded elements. The current vehicle is resolved
    /// first by template id, and by stored record id only when no template id was saved. The id
    /// lookup has to happen before the loop below clears every vehicle id, because afterwards
    /// nothing would match. If neither lookup finds a vehicle, CurrentVehicle becomes null.
    /// </summary>
    public void PopulateFromTO(UserProfileTO userProfile)
    {
        this.Vehicles = new List<VehicleProfileTO>(userProfile.Vehicles);
        if (!String.IsNullOrEmpty(userProfile.CurrentVehicleTemplateId))
        {
            this.CurrentVehicle = Vehicles.Find(v => v.Template == userProfile.CurrentVehicleTemplateId);
        } else
        {
            this.CurrentVehicle = Vehicles.Find(v => v.id == userProfile.CurrentVehicleId);
        }

        //Datastore handling
        foreach (VehicleProfileTO vehicle in Vehicles)
        {
            // After this the selected vehicle can only be identified by its template, which is
            // what PopulateToTO writes back.
            vehicle.id = null;
        }
        //ENDDatastore handling

        this.Drones = new List<DroneProfileTO>(userProfile.Drones);

        //Datastore handling
        foreach (DroneProfileTO drone in Drones)
        {
            drone.id = null;
        }
        //ENDDatastore handling
    }

    /// <summary>
    /// Writes only CurrentVehicleTemplateId for the selection, never a record id. A null
    /// CurrentVehicle or a null list leaves the matching field of userProfile as it was. ToArray
    /// copies the list, but the array holds the same profile objects.
    /// </summary>
    public void PopulateToTO(UserProfileTO userProfile)
    {
        if (CurrentVehicle != null)
        {
            userProfile.CurrentVehicleTemplateId = CurrentVehicle.Template;
        }

        if (Vehicles != null)
        {
            userProfile.Vehicles = Vehicles.ToArray();
        }

        if (Drones != null)
        {
            userProfile.Drones = Drones.ToArray();
        }
    }

    /// <summary>
    /// Looks the selected vehicle's template up in the player vehicle database; CurrentVehicle must
    /// be non-null.
    /// </summary>
    public VehicleTemplate GetCurrentVehicleTemplate()
    {
        return GameConfigHandler.Instance.Data.GetPlayerVehicleDatabaseById(CurrentVehicle.Template);
    }

    /// <summary>
    /// Returns 0 both for a null profile and for an upgrade that was never unlocked, so 0 does not
    /// tell these apart from an unlocked upgrade at level 0; IsUpgradeUnlocked does.
    /// </summary>
    public int GetUpgradeLevel(VehicleProfileTO profile, UpgradeType type)
    {
        var result = 0;
        if (profile == null)
        {
            return result;
        }

        var item = ArrayUtils.Find(profile.Upgrades, s => s.upgradeType == type);
        if (item == null)
        {
            return result;
        }

        result = item.level;

        return result;
    }

    /// <summary>
    /// Price of the next level of this upgrade, taken from levelCost at the current level. It
    /// returns null when the template is not found, when the next level would reach the template
    /// maxLevel, or when the type is not an upgrade option. Example: with maxLevel 5, level 3
    /// checks 4 &gt;= 5, which is false, and returns levelCost[3]; level 4 checks 5 &gt;= 5 and
    /// returns null. profile must be non-null, because its Template is read directly.
    /// </summary>
    public Resource GetUpgradeCost(VehicleProfileTO profile, UpgradeType type)
    {
        var currentLevel = GetUpgradeLevel(profile, type);
        var template = GameConfigHandler.Instance.GetVehicleById(profile.Template);
        if (template == null)
        {
            return null;
        }

        var maxLevel = GetUpgradeMaxLevel(template, type);
        if (currentLevel + 1 >= maxLevel)
        {
            return null;
        }

        var item = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
        if (item == null)
        {
            return null;
        }

        var nextItem = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
        if (nextItem == null)
        {
            return null;
        }

        // levelCost is indexed by the current level, so going from level 0 to level 1 costs
        // levelCost[0].
        return item.levelCost[currentLevel];
    }

    /// <summary>
    /// An upgrade counts as unlocked exactly when the vehicle holds an UpgradeItem of that type,
    /// which UnlockVehicleUpgrade appends.
    /// </summary>
    public bool IsUpgradeUnlocked(VehicleProfileTO vehicleTO, UpgradeType type)
    {
        if (vehicleTO == null)
        {
            return false;
        }

        var upgrade = ArrayUtils.Find(vehicleTO.Upgrades, s => s.upgradeType == type);
        if (upgrade == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reads the template's fixed maxLevel and ignores stars; returns 0 for a null template or a
    /// type the template does not offer.
    /// </summary>
    public int GetUpgradeMaxLevel(VehicleTemplate template, UpgradeType type)
    {
        var result = 0;
        if (template == null)
        {
            return result;
        }

        var upgrade = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
        if (upgrade == null)
        {
            return result;
        }

        result = upgrade.maxLevel;

        return result;
    }

    /// <summary>
    /// Buys one level of an unlocked upgrade. The checks run in order: template, upgrade option,
    /// owned vehicle, unlocked item, level cap, cost data, affordability. With an opType other than
    /// OpTypes.Real every check still runs but nothing changes, so the call answers whether the
    /// purchase would succeed.
    /// </summary>
    public UpgradeVehicleResult UpgradeVehicle(VehicleTemplate template, UpgradeType type,
        OpTypes opType = OpTypes.Real)
    {
        if (template == null)
        {
            return UpgradeVehicleResult.Error_InvalidTemplate;
        }

        var upgradeOption = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
        if (upgradeOption == null)
        {
            return UpgradeVehicleResult.Error_InvalidUpgradeType;
        }

        var vehicle = Vehicles.Find(s => s.Template == template.id);
        if (vehicle == null)
        {
            return UpgradeVehicleResult.Error_VehicleNotOwned;
        }

        var upgrade = ArrayUtils.Find(vehicle.Upgrades, s => s.upgradeType == type);
        if (upgrade == null)
        {
            return UpgradeVehicleResult.Error_UpgradeFeatureNotUnlocked;
        }

        // Star-limited options cap the level by current stars: with 2 stars and levelsPerStar 5
        // this gives 2 * 5 - 1 = 9. Options without stars use the template maxLevel.
        var maxLevel = upgradeOption.stars > 0
            ? upgrade.stars * upgradeOption.levelsPerStar - 1
            : upgradeOption.maxLevel;
        // With a cap of 9, any level of 8 or more is rejected, so purchases stop once the level
        // reaches 8.
        if (upgrade.level >= maxLevel - 1)
        {
            return UpgradeVehicleResult.Error_MaxLevelReached;
        }

        // The cost table is indexed by the current level, so it needs more entries than the
        // current level; a missing or null entry is treated as bad data rather than as free.
        if (upgradeOption.levelCost.Length <= upgrade.level)
        {
            return UpgradeVehicleResult.Error_InvalidLevelCostData;
        }

        var levelCost = upgradeOption.levelCost[upgrade.level];
        if (levelCost == null)
        {
            return UpgradeVehicleResult.Error_InvalidLevelCostData;
        }

        // For real operations the shortfall is logged as the cost minus the amount of that
        // resource held. Example: a cost of 100 with 70 held logs 30.
        if (!Profile.Resources.CanAfford(levelCost))
        {
            if (opType == OpTypes.Real)
            {
                PangolinAnalytics.TrackInGameInsufficientPurchase(template.id, levelCost,
                    levelCost.amount - App.Instance.Profile.Resources.Get(levelCost.type));
            }

            return UpgradeVehicleResult.Error_CantAffordUpgrade;
        }

        // Resources are spent before the level increments and before the command fires, so
        // listeners see the new level and the reduced balance. Sound and purchase analytics only
        // run for a positive cost, so free levels play nothing.
        if (opType == OpTypes.Real)
        {
            Profile.Resources.Spend(levelCost);
            upgrade.level++;
            OnVehicleUpgraded.Fire(template, type);
            if (levelCost.amount > 0)
            {
                if (upgradeOption != null && !string.IsNullOrEmpty(upgradeOption.sfx))
                {
                    App.Instance.Sound.Play(upgradeOption.sfx);
                }
                PangolinAnalytics.TrackIGPurchase(template.id, "Vehicle", type, levelCost);
            }
            Profile.MarkDirty();
        }

        return UpgradeVehicleResult.Success;
    }

    /// <summary>
    /// Adds a new upgrade record at level 0 with 1 star. A null unlockCost means the unlock is free
    /// and skips the affordability check. Unlocking an upgrade that is already present is refused
    /// rather than reset.
    /// </summary>
    public UnlockVehicleUpgradeResult UnlockVehicleUpgrade(VehicleTemplate template, UpgradeType type,
        OpTypes opType = OpTypes.Real)
    {
        if (template == null)
        {
            return UnlockVehicleUpgradeResult.Error_InvalidTemplate;
        }

        var upgradeOption = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
        if (upgradeOption == null)
        {
            return UnlockVehicleUpgradeResult.Error_InvalidUpgradeType;
        }

        var vehicle = Vehicles.Find(s => s.Template == template.id);
        if (vehicle == null)
        {
            return UnlockVehicleUpgradeResult.Error_VehicleNotOwned;
        }

        var upgrade = ArrayUtils.Find(vehicle.Upgrades, s => s.upgradeType == type);
        if (upgrade != null)
        {
            return UnlockVehicleUpgradeResult.Error_UpgradeFeatureAlreadyUnlocked;
        }

        var unlockCost = upgradeOption.unlockCost;
        if (unlockCost != null)
        {
            if (!Profile.Resources.CanAfford(unlockCost))
            {
                return UnlockVehicleUpgradeResult.Error_CantAffordUnlock;
            }
        }

        if (opType == OpTypes.Real)
        {
            if (unlockCost != null)
            {
                Profile.Resources.Spend(unlockCost);
            }

            // Array.Resize swaps vehicle.Upgrades for a copy one slot longer, and the new item
            // goes in the last slot. vehicle.Upgrades must already be non-null, because its Length
            // is read first.
            Array.Resize(ref vehicle.Upgrades, vehicle.Upgrades.Length + 1);
            // Starting at 1 star means a star-limited option is first capped at levelsPerStar - 1
            // by UpgradeVehicle.
            vehicle.Upgrades[vehicle.Upgrades.Length - 1] = new UpgradeItem {level = 0, upgradeType = type, stars = 1};
            OnVehicleUpgradeUnlocked.Fire(template, type);
            
            if (unlockCost != null && unlockCost.amount > 0)
            {
                PangolinAnalytics.TrackIGPurchase(template.id, "Vehicle", type, unlockCost);
            }
            Profile.MarkDirty();
        }

        return UnlockVehicleUpgradeResult.Success;
    }

    /// <summary>
    /// Raises the stars of all upgrades together or not at all. Every upgrade option must be
    /// star-limited, unlocked and below its star maximum; the first option that fails decides the
    /// result. An upgrade at 3 stars with a limit of 3 blocks the whole vehicle.
    /// </summary>
    public UpgradeVehicleStarsResult UpgradeVehicleStars(VehicleTemplate template, OpTypes opType = OpTypes.Real)
    {
        if (template == null)
        {
            return UpgradeVehicleStarsResult.Error_InvalidTemplate;
        }

        var vehicle = GameConfigHandler.Instance.GetVehicleIfOwned(this, template);

        if (vehicle == null)
        {
            return UpgradeVehicleStarsResult.Error_VehicleNotUnlocked;
        }

        // Validation finishes over every option before anything changes, so a failure part way
        // through never leaves stars partly raised.
        for (var i = 0; i < template.upgradeOptions.Length; ++i)
        {
            if (template.upgradeOptions[i].stars == 0)
            {
                return UpgradeVehicleStarsResult.Error_UpgradeHasNoStarLimit;
            }

            var upgrade = ArrayUtils.Find(vehicle.Upgrades, s => s.upgradeType == template.upgradeOptions[i].upgradeType);
            if (upgrade == null)
            {
                return UpgradeVehicleStarsResult.Error_UpgradeNotUnlocked;
            }

            if (upgrade.stars >= template.upgradeOptions[i].stars)
            {
                return UpgradeVehicleStarsResult.Error_AlreadyAtMaximumStars;
            }
        }


        // Raises stars on every upgrade item the vehicle holds, and only when opType is
        // OpTypes.Real; other op types only run the checks above.
        for (var i = 0; i < vehicle.Upgrades.Length; ++i)
        {
            if (opType == OpTypes.Real)
            {
                vehicle.Upgrades[i].stars++;
            }
        }

        return UpgradeVehicleStarsResult.Success;
    }

    /// <summary>
    /// Collects every unmet requirement instead of stopping at the first, and returns the
    /// requirement objects themselves so callers can show each one. An empty list means all
    /// configured requirements are met, or none are configured. template must be non-null.
    /// </summary>
    public List<object> CheckVehicleUnlockValidation(VehicleTemplate template)
    {
        List<object> reasons = new List<object>();

        VehicleUnlockRequirementOtherVehicle requireVehicle = template.requireOtherVehicle;
        if (requireVehicle != null)
        {
            if (Vehicles.Find(s => s.Template == requireVehicle.vehicle_id) == null)
            {
                reasons.Add(requireVehicle);
            }
        }

        VehicleUnlockRequirementPlayerLevel requirePlayerLevel = template.requirePlayerLevel;
        if (requirePlayerLevel != null)
        {
            // The comparison is strict: a required level of 10 is met at player level 10.
            if (Profile.Resources.Level < requirePlayerLevel.level)
            {
                reasons.Add(requirePlayerLevel);
            }
        }

        VehicleUnlockRequirementStat requireStat = template.requireStat;
        if (requireStat != null)
        {
            // The stat is read in the Global scope and compared as a float against the configured
            // value.
            float stat = Profile.Stats.Get(requireStat.stat, StatScopeType.Global);
            if (stat < requireStat.value)
            {
                reasons.Add(requireStat);
            }
        }

        return reasons;
    }

    /// <summary>
    /// Checks run in order: null template, already owned, requirements, affordability. A real
    /// unlock then spends the cost, creates and stores the vehicle record, unlocks its free
    /// upgrades, and either selects the vehicle or counts a transformation before firing
    /// OnVehicleUnlocked.
    /// </summary>
    public UnlockVehicleResult UnlockVehicle(VehicleTemplate template, OpTypes opType = OpTypes.Real)
    {
        if (template == null)
        {
            return UnlockVehicleResult.Error_InvalidTemplate;
        }

        if (Vehicles.Find(s => s.Template == template.id) != null)
        {
            return UnlockVehicleResult.Error_AlreadyUnlocked;
        }

        List<object> reasons = CheckVehicleUnlockValidation(template);

        if (reasons.Count > 0)
        {
            return UnlockVehicleResult.Error_RequirementNotMet;
        }

        if (template.unlockCost != null)
        {
            var canAfford = Profile.Resources.CanAfford(template.unlockCost);
            if (!canAfford)
            {
                return UnlockVehicleResult.Error_CantAffordUnlock;
            }
        }

        if (opType == OpTypes.Real)
        {
            if (template.unlockCost != null)
            {
                Profile.Resources.Spend(template.unlockCost);
            }

            // A fresh record starts with the template's default livery. CurrentSkin is set to
            // defaultSkin_id only when the template has a defaultSkin object.
            var to = new VehicleProfileTO();
            to.Template = template.id;
            to.CurrentLivery = template.defaultLivery;
            if (template.defaultSkin != null)
            {
                to.CurrentSkin = template.defaultSkin_id;
            }

            // Added before the upgrade loop because UnlockVehicleUpgrade looks the vehicle up in
            // Vehicles and would return Error_VehicleNotOwned otherwise.
            Vehicles.Add(to);


            for (int i = 0; i < template.upgradeOptions.Length; ++i)
            {
                if (template.upgradeOptions[i].unlockCost == null)
                {
                    // Runs as a real operation for each option with a null unlockCost, so nothing
                    // is spent. Each call appends an item, fires OnVehicleUpgradeUnlocked and
                    // marks the profile dirty; the result is not checked.
                    UnlockVehicleUpgrade(template, template.upgradeOptions[i].upgradeType);
                }
            }

            // A template in the player vehicle database is selected, which fires OnVehicleSelected
            // before OnVehicleUnlocked, and counted in VehiclesUnlocked. A template in the
            // transformation database only counts in TransformationsUnlocked. A template in
            // neither is stored but neither selected nor counted.
            if (GameConfigHandler.Instance.Data.GetPlayerVehicleDatabaseById(template.id) != null)
            {
                SetCurrentVehicle(to);
                Profile.Stats.Add(StatType.VehiclesUnlocked, 1);
            } else if (GameConfigHandler.Instance.Data.GetTransformationVehicleDatabaseById(template.id) != null) {
                Profile.Stats.Add(StatType.TransformationsUnlocked, 1);
            }
            
            OnVehicleUnlocked.Fire(template);

            if (template.unlockCost != null && template.unlockCost.amount > 0)
            {
                PangolinAnalytics.TrackIGPurchase(template.id, "Vehicle", template.unlockCost);
            }
            Profile.MarkDirty();
        }

        return UnlockVehicleResult.Success;
    }

    /// <summary>
    /// Returns the owned record for the template, or null when it is not owned; template must be
    /// non-null.
    /// </summary>
    public VehicleProfileTO GetVehicleTO(VehicleTemplate template)
    {
        return Vehicles.Find(s => s.Template == template.id);
    }

    /// <summary>
    /// A vehicle that is not owned gives a null record here, so the result is Error_InvalidVehicle
    /// rather than Error_VehicleNotUnlocked.
    /// </summary>
    public SetCurrentVehicleResult SetCurrentVehicle(VehicleTemplate vehicle, OpTypes opType = OpTypes.Real)
    {
        return SetCurrentVehicle(GetVehicleTO(vehicle), opType);
    }

    /// <summary>
    /// Only a record held in Vehicles can be selected. A record that looks the same but is not
    /// found by Contains gives Error_VehicleNotUnlocked.
    /// </summary>
    public SetCurrentVehicleResult SetCurrentVehicle(VehicleProfileTO vehicle, OpTypes opType = OpTypes.Real)
    {
        if (vehicle == null)
        {
            return SetCurrentVehicleResult.Error_InvalidVehicle;
        }

        if (!Vehicles.Contains(vehicle))
        {
            return SetCurrentVehicleResult.Error_VehicleNotUnlocked;
        }

        if (opType == OpTypes.Real)
        {
            CurrentVehicle = vehicle;
            OnVehicleSelected.Fire(CurrentVehicle);
            Profile.MarkDirty();
        }

        return SetCurrentVehicleResult.Success;
    }

    /// <summary>
    /// A drone's star level is read from the upgrade for the template's first option, since
    /// UpgradeDroneStars raises all upgrades together. It returns 0 for a null template, no
    /// options, an unowned drone, no upgrade items, or when that first upgrade is not unlocked.
    /// </summary>
    public int GetStarLevel(DroneTemplate template)
    {
        int stars = 0;
        if (template != null && template.upgradeOptions.Length > 0)
        {
            var drone = this.Drones.Find(d => d.Template == template.id);
            if (drone != null && drone.Upgrades.Length > 0)
            {
                UpgradeType starType = template.upgradeOptions[0].upgradeType;
                var upgradeItem = ArrayUtils.Find(drone.Upgrades, u => u.upgradeType == starType);
                if (upgradeItem != null)
                {
                    stars = upgradeItem.stars;
                }
            }
        }

        return stars;
    }

    /// <summary>
    /// Stars of one drone upgrade, or 0 when the profile is null or the upgrade is not unlocked.
    /// </summary>
    public int GetStarLevel(DroneProfileTO profile, UpgradeType type)
    {
        var result = 0;
        if (profile == null)
        {
            return result;
        }

        var item = ArrayUtils.Find(profile.Upgrades, s => s.upgradeType == type);
        if (item == null)
        {
            return result;
        }

        result = item.stars;

        return result;
    }


    /// <summary>
    /// Same as the vehicle overload: 0 means either level 0 or not unlocked.
    /// </summary>
    public int GetUpgradeLevel(DroneProfileTO profile, UpgradeType type)
    {
        var result = 0;
        if (profile == null)
        {
            return result;
        }

        var item = ArrayUtils.Find(profile.Upgrades, s => s.upgradeType == type);
        if (item == null)
        {
            return result;
        }

        result = item.level;

        return result;
    }

    /// <summary>
    /// Next-level price for a drone upgrade, with the same null cases and indexing as the vehicle
    /// version. Example: maxLevel 4 at level 2 checks 3 &gt;= 4 and returns levelCost[2]. profile
    /// must be non-null.
    /// </summary>
    public Resource GetUpgradeCost(DroneProfileTO profile, UpgradeType type)
    {
        var currentLevel = GetUpgradeLevel(profile, type);
        var template = GameConfigHandler.Instance.GetDroneById(profile.Template);
        if (template == null)
        {
            return null;
        }

        var maxLevel = GetUpgradeMaxLevel(template, type);
        if (currentLevel + 1 >= maxLevel)
        {
            return null;
        }

        var item = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
        if (item == null)
        {
            return null;
        }

        return item.levelCost[currentLevel];
    }

    /// <summary>
    /// Unlocked means the drone holds an UpgradeItem of this type.
    /// </summary>
    public bool IsUpgradeUnlocked(DroneProfileTO droneTO, UpgradeType type)
    {
        if (droneTO == null)
        {
            return false;
        }

        var upgrade = ArrayUtils.Find(droneTO.Upgrades, s => s.upgradeType == type);
        if (upgrade == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The template's fixed maxLevel, or 0 for a null template or a type it does not offer; stars
    /// are ignored.
    /// </summary>
    public int GetUpgradeMaxLevel(DroneTemplate template, UpgradeType type)
    {
        var result = 0;
        if (template == null)
        {
            return result;
        }

        var upgrade = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
        if (upgrade == null)
        {
            return result;
        }

        result = upgrade.maxLevel;

        return result;
    }

    /// <summary>
    /// Drone counterpart of UpgradeVehicle, with the same checks, dry-run behaviour and side
    /// effects.
    /// </summary>
    public UpgradeDroneResult UpgradeDrone(DroneTemplate template, UpgradeType type, OpTypes opType = OpTypes.Real)
    {
        if (template == null)
        {
            return UpgradeDroneResult.Error_InvalidTemplate;
        }

        var upgradeOption = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
        if (upgradeOption == null)
        {
            return UpgradeDroneResult.Error_InvalidUpgradeType;
        }

        var drone = Drones.Find(s => s.Template == template.id);
        if (drone == null)
        {
            return UpgradeDroneResult.Error_DroneNotOwned;
        }

        var upgrade = ArrayUtils.Find(drone.Upgrades, s => s.upgradeType == type);
        if (upgrade == null)
        {
            return UpgradeDroneResult.Error_UpgradeFeatureNotUnlocked;
        }

        // The same cap formula: 2 stars with levelsPerStar 5 gives 9.
        var maxLevel = upgradeOption.stars > 0
            ? upgrade.stars * upgradeOption.levelsPerStar - 1
            : upgradeOption.maxLevel;
        // Here the level is compared to the cap itself, so with a cap of 9 purchases are refused
        // from level 9 on.
        if (upgrade.level >= maxLevel)
        {
            return UpgradeDroneResult.Error_MaxLevelReached;
        }

        if (upgradeOption.levelCost.Length <= upgrade.level)
        {
            return UpgradeDroneResult.Error_InvalidLevelCostData;
        }

        var levelCost = upgradeOption.levelCost[upgrade.level];
        if (levelCost == null)
        {
            return UpgradeDroneResult.Error_InvalidLevelCostData;
        }

        // For real operations the shortfall, cost minus amount held, is logged before failing.
        if (!Profile.Resources.CanAfford(levelCost))
        {
            if (opType == OpTypes.Real)
            {
                PangolinAnalytics.TrackInGameInsufficientPurchase(template.id, levelCost,
                    levelCost.amount - App.Instance.Profile.Resources.Get(levelCost.type));
            }

            return UpgradeDroneResult.Error_CantAffordUpgrade;
        }

        if (opType == OpTypes.Real)
        {
            Profile.Resources.Spend(levelCost);
            upgrade.level++;
            OnDroneUpgraded.Fire(template, type);
            if (levelCost.amount > 0)
            {
                if (upgradeOption != null && !string.IsNullOrEmpty(upgradeOption.sfx))
                {
                    App.Instance.Sound.Play(upgradeOption.sfx);
                }
                // The level is reported after the increment, so it is the level just reached.
                PangolinAnalytics.TrackIGPurchase(template.id, "Drone", type, upgrade.level, levelCost);
            }
            Profile.MarkDirty();
        }

        return UpgradeDroneResult.Success;
    }

    /// <summary>
    /// Appends a level-0, 1-star drone upgrade record. Unlike the vehicle version, a failed
    /// affordability check during a real operation is logged to analytics as a shortfall.
    /// </summary>
    public UnlockDroneUpgradeResult UnlockDroneUpgrade(DroneTemplate template, UpgradeType type,
        OpTypes opType = OpTypes.Real)
    {
        if (template == null)
        {
            return UnlockDroneUpgradeResult.Error_InvalidTemplate;
        }

        var upgradeOption = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
        if (upgradeOption == null)
        {
            return UnlockDroneUpgradeResult.Error_InvalidUpgradeType;
        }

        var drone = Drones.Find(s => s.Template == template.id);
        if (drone == null)
        {
            return UnlockDroneUpgradeResult.Error_DroneNotOwned;
        }

        var upgrade = ArrayUtils.Find(drone.Upgrades, s => s.upgradeType == type);
        if (upgrade != null)
        {
            return UnlockDroneUpgradeResult.Error_UpgradeFeatureAlreadyUnlocked;
        }

        var unlockCost = upgradeOption.unlockCost;
        if (unlockCost != null)
        {
            if (!Profile.Resources.CanAfford(unlockCost))
            {
                if (opType == OpTypes.Real)
                {
                    PangolinAnalytics.TrackInGameInsufficientPurchase(template.id, unlockCost,
                        unlockCost.amount - App.Instance.Profile.Resources.Get(unlockCost.type));
                }

                return UnlockDroneUpgradeResult.Error_CantAffordUnlock;
            }
        }

        if (opType == OpTypes.Real)
        {
            if (unlockCost != null)
            {
                Profile.Resources.Spend(unlockCost);
            }

            // drone.Upgrades must be non-null, because its Length is read before the resize.
            Array.Resize(ref drone.Upgrades, drone.Upgrades.Length + 1);
            drone.Upgrades[drone.Upgrades.Length - 1] = new UpgradeItem {level = 0, upgradeType = type, stars = 1};
            // Both stats grow by 1 for every upgrade item added, including the free ones
            // UnlockDrone adds. A drone with three free options adds 3 to each.
            Profile.Stats.Add(StatType.DronesUnlocked, 1); 
            Profile.Stats.Add(StatType.DronesStars, 1); 

            
            OnDroneUpgradeUnlocked.Fire(template, type);
            if (unlockCost != null && unlockCost.amount > 0)
            {
                PangolinAnalytics.TrackIGPurchase(template.id, "Drone", type, unlockCost);
            }
            Profile.MarkDirty();
        }

        return UnlockDroneUpgradeResult.Success;
    }

    /// <summary>
    /// Uses the same requirement types and rules as the vehicle check. The other-vehicle
    /// requirement is checked against owned Vehicles, not Drones.
    /// </summary>
    public List<object> CheckDroneUnlockValidation(DroneTemplate template)
    {
        List<object> reasons = new List<object>();

        VehicleUnlockRequirementOtherVehicle requireVehicle = template.requireOtherVehicle;
        if (requireVehicle != null)
        {
            if (Vehicles.Find(s => s.Template == requireVehicle.vehicle_id) == null)
            {
                reasons.Add(requireVehicle);
            }
        }

        VehicleUnlockRequirementPlayerLevel requirePlayerLevel = template.requirePlayerLevel;
        if (requirePlayerLevel != null)
        {
            if (Profile.Resources.Level < requirePlayerLevel.level)
            {
                reasons.Add(requirePlayerLevel);
            }
        }

        VehicleUnlockRequirementStat requireStat = template.requireStat;
        if (requireStat != null)
        {
            float stat = Profile.Stats.Get(requireStat.stat, StatScopeType.Global);
            if (stat < requireStat.value)
            {
                reasons.Add(requireStat);
            }
        }

        return reasons;
    }

    /// <summary>
    /// Same check order as UnlockVehicle, but the cost is read from the template's unlock_cost
    /// field. A real unlock never changes the current vehicle; it is announced with a
    /// DroneUnlockedEvent on the profile event bus.
    /// </summary>
    public UnlockDroneResult UnlockDrone(DroneTemplate template, OpTypes opType = OpTypes.Real)
    {
        if (template == null)
        {
            return UnlockDroneResult.Error_InvalidTemplate;
        }

        if (Drones.Find(s => s.Template == template.id) != null)
        {
            return UnlockDroneResult.Error_AlreadyUnlocked;
        }

        List<object> reasons = CheckDroneUnlockValidation(template);

        if (reasons.Count > 0)
        {
            return UnlockDroneResult.Error_RequirementNotMet;
        }

        if (template.unlock_cost != null)
        {
            var canAfford = Profile.Resources.CanAfford(template.unlock_cost);
            if (!canAfford)
            {
                return UnlockDroneResult.Error_CantAffordUnlock;
            }
        }

        if (opType == OpTypes.Real)
        {
            if (template.unlock_cost != null)
            {
                Profile.Resources.Spend(template.unlock_cost);
            }

            var to = new DroneProfileTO();
            to.Template = template.id;
            // Stored before the loop because UnlockDroneUpgrade looks the drone up in Drones.
            Drones.Add(to);

            for (int i = 0; i < template.upgradeOptions.Length; ++i)
            {
                if (template.upgradeOptions[i].unlockCost == null)
                {
                    // Free options are unlocked one by one, and each call fires its command, adds
                    // stats and marks the profile dirty.
                    UnlockDroneUpgrade(template, template.upgradeOptions[i].upgradeType, OpTypes.Real);
                }
            }

            Profile.EventBus.Fire(new DroneUnlockedEvent
            {
                DroneTemplate = template
            });

            if (template.unlock_cost != null && template.unlock_cost.amount > 0)
            {
                PangolinAnalytics.TrackIGPurchase(template.id, "Drone", template.unlock_cost);
            }
            
            Profile.MarkDirty();
        }

        return UnlockDroneResult.Success;
    }

    /// <summary>
    /// Validation is all-or-nothing across every option, as in UpgradeVehicleStars. A real call
    /// then raises every upgrade item's stars and announces the highest resulting count.
    /// </summary>
    public UpgradeDroneStarsResult UpgradeDroneStars(DroneTemplate template, OpTypes opType = OpTypes.Real)
    {
        if (template == null)
        {
            return UpgradeDroneStarsResult.Error_InvalidTemplate;
        }

        var drone = GameConfigHandler.Instance.GetDroneIfOwned(this, template);

        if (drone == null)
        {
            return UpgradeDroneStarsResult.Error_DroneNotUnlocked;
        }

        for (var i = 0; i < template.upgradeOptions.Length; ++i)
        {
            if (template.upgradeOptions[i].stars == 0)
            {
                return UpgradeDroneStarsResult.Error_UpgradeHasNoStarLimit;
            }

            var upgrade = ArrayUtils.Find(drone.Upgrades, s => s.upgradeType == template.upgradeOptions[i].upgradeType);
            if (upgrade == null)
            {
                return UpgradeDroneStarsResult.Error_UpgradeNotUnlocked;
            }

            if (upgrade.stars >= template.upgradeOptions[i].stars)
            {
                return UpgradeDroneStarsResult.Error_AlreadyAtMaximumStars;
            }
        }

        if (opType == OpTypes.Real)
        {
            // Starting at -1 lets the first item always win. Items at 2 and 2 stars become 3 and
            // 3, and the event reports 3. With no upgrade items the event would carry -1.
            int stars = -1;
            for (var i = 0; i < drone.Upgrades.Length; ++i)
            {
                UpgradeItem item = drone.Upgrades[i];
                item.stars++;
                if (item.stars > stars)
                {
                    stars = item.stars;
                }
            }

            Profile.EventBus.Fire(new DroneRankedUpEvent
            {
                DroneTemplate = template,
                stars = stars
            });
            // DronesStars grows by 1 per rank-up, however many upgrade items were raised.
            Profile.Stats.Add(StatType.DronesStars, 1); 
        }

        return UpgradeDroneStarsResult.Success;
    }

    /// <summary>
    /// Needs a current vehicle, and does nothing when the slot is already active. It keeps the
    /// current skin if that skin is valid for the new slot; otherwise it takes the first skin
    /// Profile.Skins offers for the slot. If no skin fits, only the Default slot still changes, by
    /// restoring the template's default livery and skin. Any other slot without a skin is left
    /// unchanged.
    /// </summary>
    public void SetActiveLivery(LiverySlot livery)
    {
        if (livery != CurrentVehicle.CurrentLivery)
        {
            SkinConfig currentSkin = GameConfigHandler.Instance.Data.GetSkinConfigById(CurrentVehicle.CurrentSkin);
            SkinConfig validSkinForSlot;
            if (currentSkin != null && VehicleSpriteUtil.IsLiveryValid(currentSkin, livery))
            {
                validSkinForSlot = currentSkin;
            } else {
                validSkinForSlot = Profile.Skins.GetFirstSkinForSlot(livery);
            }

            if (validSkinForSlot != null)
            {
                CurrentVehicle.CurrentLivery = livery;
                CurrentVehicle.CurrentSkin = validSkinForSlot.id;
                Profile.EventBus.Fire(new CurrentVehicleSkinChanged());
            } else if (livery == LiverySlot.Default)
            {
                // GetCurrentVehicleTemplate must find the template here, because its defaults are
                // read directly.
                VehicleTemplate vehicle = GetCurrentVehicleTemplate();
                CurrentVehicle.CurrentLivery = vehicle.defaultLivery;
                CurrentVehicle.CurrentSkin = vehicle.defaultSkin_id;
                Profile.EventBus.Fire(new CurrentVehicleSkinChanged());
            }
        }
    }

    /// <summary>
    /// Changes the skin only when Profile.Skins reports it unlocked and its id differs from the
    /// current one. A null skin stands for a null id and, if accepted, clears the skin. An event is
    /// fired only on a real change.
    /// </summary>
    public void SetActiveSkin(SkinConfig skin)
    {
        string currentSkinName = skin != null ? skin.id : null;
        if (Profile.Skins.IsSkinUnlocked(skin) && currentSkinName != CurrentVehicle.CurrentSkin)
        {
            if (skin != null)
            {
                CurrentVehicle.CurrentSkin = skin.id;
            } else
            {
                CurrentVehicle.CurrentSkin = null;
            }
            Profile.EventBus.Fire(new CurrentVehicleSkinChanged());
        }
    }

    /// <summary>
    /// Returns null with no selected vehicle. If the stored skin id does not resolve to a config,
    /// it falls back to the template's defaultSkin.
    /// </summary>
    public SkinConfig GetActiveSkin()
    {
        SkinConfig result = null;
        if (CurrentVehicle != null)
        {
            result = GameConfigHandler.Instance.Data.GetSkinConfigById(CurrentVehicle.CurrentSkin);
            if (result == null)
            {
                result = GetCurrentVehicleTemplate().defaultSkin;
            }
        }

        return result;
    }

    /// <summary>
    /// A stored Default slot is turned into the template's defaultLivery. If the template is not
    /// found, Default is returned as is.
    /// </summary>
    public LiverySlot GetActiveLivery()
    {
        LiverySlot livery = CurrentVehicle.CurrentLivery;
        if (livery == LiverySlot.Default)
        {
            VehicleTemplate vehicle = GetCurrentVehicleTemplate();
            if (vehicle != null)
            {
                livery = vehicle.defaultLivery;
            }
        }
        return livery;
    }
}
