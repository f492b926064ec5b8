/*
 * Game-config handle built on ConfigHandle<GameConfig>, reached through a lazily created static
 * Instance. Incoming config bytes are deserialized and checked with
 * AppConfig.IsConfigCompatibleWithApp before Save or Set is passed to the base, so an incompatible
 * config is dropped with a warning. The cache is treated as expired whenever the app version
 * changed. The rest are lookups over Data for vehicles, drones, mission ranks, player levels and
 * league rooms. Resource and event sprites can be overridden at run time, with callbacks to notify
 * the UI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pangolin.Utility;
using com.torvinex.logger;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using raksha;

public class GameConfigHandler : ConfigHandle<GameConfig>
{
    public GameConfigHandler(RakshaRoot root, RakshaRoot bakedRoot) : base(root, bakedRoot) {
        var kvp = new StringKeyStringValuePair();
    }

    #region GetResource
    /// <summary>
    /// Keys for event sprites; these have no asset fallback, so GetEventSprite returns null until
    /// SetEventSprite has supplied one.
    /// </summary>
    public enum EventSprite
    {
        PickupCurrency1,
        PickupCurrency2,
        PickupCurrency3
    }

    /// <summary>
    /// Overrides set at run time; GetResourceSprite falls back to a Resources icon for types not
    /// listed here.
    /// </summary>
    private Dictionary<ResourceType, Sprite> resourceSprites = new Dictionary<ResourceType, Sprite>();
    private Dictionary<EventSprite, Sprite> eventSprites = new Dictionary<EventSprite, Sprite>();

    /// <summary>
    /// Set to empty delegates so that the setters can invoke them without a null check; assigning
    /// null would make SetResourceSprite or SetEventSprite throw.
    /// </summary>
    public System.Action OnResourceSpriteChanged = delegate { };
    public System.Action OnEventSpriteChanged = delegate { };

    #endregion

    private static GameConfigHandler _instance;

    protected override bool IsCacheExpired()
    {
        // Expiry follows the app version, not elapsed time.
        return App.Instance.DidAppVersionChange();
    }

    public static GameConfigHandler Instance
    {
        get
        {
            // Created on first read with DefaultRoot as both root and baked root; the setter can
            // swap it, and setting null causes a fresh instance on the next read.
            if (_instance == null)
            {
                _instance = new GameConfigHandler(RakshaItem.DefaultRoot, RakshaItem.DefaultRoot);
            }

            return _instance;
        }

        set
        {
            _instance = value;
        }
    }

    public override string GetBakedResourcePath()
    {
        return "config/" + Name;
    }

    /// <summary>
    /// Built once from Data on the first GetPlayerLevel call; nothing in this class clears it when
    /// Data changes.
    /// </summary>
    private Dictionary<int, com.torvinex.pangolin.config.PlayerLevelTemplate> _playerLevels;

    /// <summary>
    /// Five types have fixed display keys; every other type falls back to its enum name.
    /// </summary>
    public string GetResourceName(ResourceType type)
    {
        if (type == ResourceType.PremiumCurrency)
        {
            return "DIAMONDS";
        }
        else if (type == ResourceType.SoftCurrency1)
        {
            return "CASH";
        }
        else if (type == ResourceType.SoftCurrency2)
        {
            return "KEYS";
        }
        else if (type == ResourceType.Level)
        {
            return "LEVEL";
        }
        else if (type == ResourceType.Xp)
        {
            return "XP";
        }

        return type.ToString();
    }

    public void SetEventSprite(EventSprite spriteType, Sprite sprite)
    {
        this.eventSprites[spriteType] = sprite;
        this.OnEventSpriteChanged();
    }

    public Sprite GetEventSprite(EventSprite spriteType)
    {
        Sprite sprite;
        if (this.eventSprites.TryGetValue(spriteType, out sprite))
        {
            return sprite;
        }

        return null;
    }

    public void SetResourceSprite(ResourceType type, Sprite sprite)
    {
        resourceSprites[type] = sprite;
        this.OnResourceSpriteChanged();
    }

    public Sprite GetResourceSprite(ResourceType type)
    {
        Sprite sprite;
        if (resourceSprites.TryGetValue(type, out sprite))
        {
            return sprite;
        }

        // Fallback path is "Icons/" plus the enum name, e.g. ResourceType.Xp gives "Icons/Xp".
        return ResourceCache.Load<Sprite>("Icons/" + type.ToString());
    }

    public Sprite GetBlurredResourceSprite(ResourceType type)
    {
        // No override map here; always loads from Icons/Blurred.
        return ResourceCache.Load<Sprite>("Icons/Blurred/" + type.ToString());
    }

    public VehicleProfileTO GetVehicleIfOwned(PlayerGarage garage, VehicleTemplate template)
    {
        // Null when the garage has no vehicle with this template id.
        var profile = garage.Vehicles.Find((VehicleProfileTO v) =>
        {
            return v.Template == template.id;
        });
        return profile;
    }

    public VehicleTemplate GetVehicleById(string id)
    {
        // The first non-null match wins in this order, so an id present in several databases
        // resolves to the player vehicle first; null if none match.
        return Data.GetPlayerVehicleDatabaseById(id) ??
               Data.GetNpcVehicleDatabaseById(id) ??
               Data.GetRivalVehicleDatabaseById(id) ??
               Data.GetTransformationVehicleDatabaseById(id) ??
               Data.GetLeagueBossVehicleDatabaseById(id) ?? 
               Data.GetBossVehicleDatabaseById(id);
    }

    public DroneProfileTO GetDroneIfOwned(PlayerGarage garage, DroneTemplate template)
    {
        // A null template returns null before the garage is searched.
        if (template == null)
        {
            return null;
        }
        DroneProfileTO profile = garage.Drones.Find((DroneProfileTO d) =>
        {
            return d.Template == template.id;
        });
        return profile;
    }

    public DroneTemplate GetDroneById(string id)
    {
        return Data.GetDroneDatabaseById(id);
    }

    internal MissionRankTemplate GetNextMissionRank(MissionRankTemplate missionRank)
    {
        int currentRankIndex = ArrayUtils.IndexOf(Data.MissionRankDatabase, missionRank);
        if (currentRankIndex < 0) return null;
        // Wraps around: with 5 ranks the last, index 4, gives (4 + 1) % 5 = 0, the first rank; an
        // unknown rank gives null.
        return Data.MissionRankDatabase[(currentRankIndex + 1) % Data.MissionRankDatabase.Length];
    }

    public int GetNumUpgradeLevels(VehicleTemplate template, int index)
    {
        if (template.weaponSystem != null)
        {
            // index must be a valid hardpoint index; a template with no weapon system reports 0
            // levels.
            return template.weaponSystem.weaponHardpoints[index].weaponProgression.weaponLevels.Length;
        }
        return 0;

    }

    public PlayerLevelTemplate GetPlayerLevel(int level)
    {
        if (_playerLevels == null)
        {
            _playerLevels = new Dictionary<int, PlayerLevelTemplate>();
            foreach (var pl in Data.PlayerLevelDatabase)
            {
                // If two entries share a Level, the later one wins.
                _playerLevels[pl.Level] = pl;
            }
        }

        PlayerLevelTemplate plc;
        _playerLevels.TryGetValue(level, out plc);
        return plc;
    }

    public GlobalConfig GlobalConfig
    {
        get { return Data.GlobalConfig; }
    }

    public com.torvinex.pangolin.config.BalanceConstants BalanceConstants
    {
        get { return Data.GlobalConfig.BalanceConstants; }
    }

    public com.torvinex.pangolin.config.VideoAdConstants VideoAdConstants
    {
        get { return Data.GlobalConfig.VideoAdConstants; }
    }

    public LeagueRoomTemplate GetLeagueRoom(int tier)
    {
        // league room is sorted by tier, but to be consistent just search it
        var leagueRoom = ArrayUtils.Find(Data.LeagueRoomDatabase, (LeagueRoomTemplate r) => r.Tier == tier);
        return leagueRoom;
    }

    public LeagueRoomTemplate GetLeagueRoom(PlayerProfile profile)
    {
        return GetLeagueRoom(profile.LeagueTier);
    }

    public LeagueRoomEntryTemplate GetLeagueRoomEntry(PlayerProfile profile)
    {
        var room = Instance.GetLeagueRoom(profile.LeagueTier);
        // Clamps an out-of-range position to the last entry: with 5 entries, position 7 returns
        // index 4. A negative position is not handled.
        if (room.Entries.Length <= profile.LeaguePosition)
        {
            // shouldnt happen but just an off by 1 error, protect against out of bounds
            return room.Entries[room.Entries.Length - 1];
        }
        var entry = room.Entries[profile.LeaguePosition];
        return entry;
    }

    public override void Save(byte[] bytes)
    {
        // Deserialized only to check compatibility; the original bytes are what get saved.
        var conf = bytes.FromBytes<GameConfig>();
        if (AppConfig.IsConfigCompatibleWithApp(conf))
        {
            base.Save(bytes);
        }
        else
        {
            Logger.WarnCh("config", "Not saving gameconfig ", conf.version, conf.version.ParseVersion(), " as it's not compatible with ", "1.20.1.4082", "1.20.1.4082".ParseVersion());
        }
    }

    public override void Set(byte[] bytes)
    {
        var conf = bytes.FromBytes<GameConfig>();
        // Same compatibility gate as Save, applied before the base applies the bytes.
        if (AppConfig.IsConfigCompatibleWithApp(conf))
        {
            base.Set(bytes);
        }
        else
        {
            Logger.WarnCh("config", "Dropping gameconfig ", conf.version, conf.version.ParseVersion(), " as it's not compatible with ", "1.20.1.4082", "1.20.1.4082".ParseVersion());
        }
    }
}
