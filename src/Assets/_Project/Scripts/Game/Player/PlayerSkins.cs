/*
 * Keeps the player's unlocked skin ids, plus the subset still to be shown as new, and derives
 * livery slots from them. The constructor subscribes to vehicle unlocks and config changes, and
 * Dispose removes both handlers. On load, stored ids are merged with auto-unlock skins and owned
 * vehicles' default skins. On save those derived ids are stripped again, so only explicit unlocks
 * persist. A config change re-runs that save/load round trip against the new config.
 */
using System.Collections.Generic;
using System.Linq;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;

/// <summary>
/// Provides methods to manipulate the player's skin unlocks
/// </summary>
public class PlayerSkins : System.IDisposable, IProfileComponent
{
    PlayerProfile profile;

    List<string> unlockedSkinIds = new List<string>();
    List<string> unlockedUnseenSkinIds = new List<string>();

    public PlayerSkins(PlayerProfile profile)
    {
        this.profile = profile;

        profile.Garage.OnVehicleUnlocked.AddListener(HandleVehicleUnlocked);
        GameConfigHandler.Instance.ConfigChanged += HandleGameConfigChanged;
    }

    /// <summary>
    /// Ids that the current config cannot resolve are dropped here but stay in the list.
    /// </summary>
    public IEnumerable<SkinConfig> UnlockedSkins => unlockedSkinIds.Select(id => GameConfigHandler.Instance.Data.GetSkinConfigById(id)).Where(s => s != null);
    public IEnumerable<SkinConfig> UnseenSkins => unlockedUnseenSkinIds.Select(id => GameConfigHandler.Instance.Data.GetSkinConfigById(id)).Where(s => s != null);

    public void Dispose()
    {
        profile.Garage.OnVehicleUnlocked.RemoveListener(HandleVehicleUnlocked);
        GameConfigHandler.Instance.ConfigChanged -= HandleGameConfigChanged;
    }

    void HandleVehicleUnlocked(VehicleTemplate vehicleTemplate)
    {
        UnlockSkin(vehicleTemplate.defaultSkin, false);
        profile.MarkDirty();
    }

    /// <summary>
    /// Round-trips through a transfer object so auto-unlock and vehicle default skins are
    /// re-derived from the new config.
    /// </summary>
    void HandleGameConfigChanged()
    {
        var userProfileTO = new UserProfileTO();
        PopulateToTO(userProfileTO);
        // PopulateFromTO reads Vehicles to find default skins, so the profile's current vehicles
        // are filled in first.
        userProfileTO.Vehicles = profile.AvailableVehicles.Select(id => new VehicleProfileTO { Template = id }).ToArray();
        PopulateFromTO(userProfileTO);
    }

    public List<LiverySlot> GetUnlockedLiveries()
    {
        int mask = GetUnlockedLiveriesMask();

        List<LiverySlot> liveries = new List<LiverySlot>();
        foreach (var livery in (LiverySlot[])System.Enum.GetValues(typeof(LiverySlot)))
        {
            // Each LiverySlot value is a bit index; with mask 0b0101, slots 0 and 2 are returned.
            if ((mask & (1 << (int)livery)) != 0)
            {
                liveries.Add(livery);
            }
        }
        return liveries;
    }

    public int GetUnlockedLiveriesMask()
    {
        int mask = 0;
        foreach (var s in UnlockedSkins)
        {
            // ORs every unlocked skin's livery bits together; 0b0101 and 0b0010 give 0b0111.
            mask = mask | s.liveries;
        }
        return mask;
    }

    public enum UnlockSkinResult
    {
        Success,
        Error_SkinAlreadyUnlocked,
        Error_InvalidSkin,
    }

    /// <summary>
    /// A non-Real op only validates and returns Success without changing state or firing the event.
    /// MarkDirty is left to the caller.
    /// </summary>
    public UnlockSkinResult UnlockSkin(SkinConfig skin, bool showAsNew, OpTypes op = OpTypes.Real)
    {
        if (skin == null) return UnlockSkinResult.Error_InvalidSkin;

        if (unlockedSkinIds.Contains(skin.id)) return UnlockSkinResult.Error_SkinAlreadyUnlocked;

        if (op == OpTypes.Real)
        {
            unlockedSkinIds.Add(skin.id);
            if (showAsNew)
            {
                unlockedUnseenSkinIds.Add(skin.id);
            }

            profile.EventBus.Fire(new SkinUnlockedEvent() { skinConfig = skin });
        }

        return UnlockSkinResult.Success;
    }

    #region Serialization

    public void PopulateFromTO(UserProfileTO userProfile)
    {
        // Union of saved, auto-unlock and vehicle default skins; Distinct removes overlaps between
        // the three sources.
        unlockedSkinIds = userProfile.UnlockedSkins
            .Concat(GameConfigHandler.Instance.Data.SkinConfigs.Where(sc => sc.autoUnlock).Select(sc => sc.id))
            .Concat(GetVehicleUnlockedSkins(userProfile.Vehicles.Select(v => v.Template)))
            .Distinct()
            .ToList();
        // Unseen ids are taken as stored and are not checked against the unlocked list.
        unlockedUnseenSkinIds = userProfile.UnseenSkins.ToList();
    }


    public void PopulateToTO(UserProfileTO userProfile)
    {
        // Skips ids missing from the config and auto-unlock skins; vehicle default skins are also
        // excluded, since loading re-derives them.
        userProfile.UnlockedSkins = unlockedSkinIds
            .Where(id => {
                SkinConfig skin = GameConfigHandler.Instance.Data.GetSkinConfigById(id);
                return skin != null && !skin.autoUnlock;
            })
            .Except(GetVehicleUnlockedSkins(profile.AvailableVehicles))
            .ToArray();
        userProfile.UnseenSkins = unlockedUnseenSkinIds.ToArray();
    }

    static IEnumerable<string> GetVehicleUnlockedSkins(IEnumerable<string> vehicleIds)
    {
        // Unknown vehicle ids and empty default skin ids are skipped.
        return vehicleIds
            .Select(v => GameConfigHandler.Instance.Data.GetPlayerVehicleDatabaseById(v))
            .Where(pv => pv != null)
            .Select(v => v.defaultSkin_id)
            .Where(s => !string.IsNullOrEmpty(s));
    }

    public bool IsLiveryUnlocked(LiverySlot livery)
    {
        return GetFirstSkinForSlot(livery) != null;
    }

    public SkinConfig GetFirstSkinForSlot(LiverySlot livery)
    {
        // Returns the earliest match in unlock order, or null if no unlocked skin covers the slot.
        return UnlockedSkins.FirstOrDefault(s => (s.liveries & (1 << (int)livery)) != 0);
    }

    public bool IsSkinUnlocked(SkinConfig skin)
    {
        return skin != null && unlockedSkinIds.Contains(skin.id);
    }

    public void SetSeenSkins()
    {
        unlockedUnseenSkinIds.Clear();
        profile.MarkDirty();
    }
    #endregion
}
