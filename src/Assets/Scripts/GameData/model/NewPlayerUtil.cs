using System;
using System.Collections.Generic;
using System.IO;
using com.torvinex.logger;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using UnityEngine;

/// <summary>
/// Starts a player from scratch: the profile a new player begins with, and wiping the saved one.
/// </summary>
public static class NewPlayerUtil
{
    /// <summary>
    /// A new player's profile: a new local id, at level 1 (the resource and the global stat) of the first league tier
    /// and the first mission rank, holding the first level's rewards. The starting vehicle is unlocked by the profile's
    /// post-load checks, and the jobs come as the job charger fills them.
    /// </summary>
    public static UserProfileTO CreateFreshProfileTo(GameConfigHandler config)
    {
        var resources = new List<Resource> { new Resource { type = ResourceType.Level, amount = 1 } };
        foreach (Resource reward in config.GetPlayerLevel(1).Rewards)
        {
            resources.Add(new Resource { type = reward.type, amount = reward.amount });
        }

        var profile = new UserProfileTO
        {
            LocalClide = Guid.NewGuid().ToString(),
            Version = config.Data.GlobalConfig.SaveVersion,
            LeagueTier = 1,
            MissionRank = config.Data.MissionRankDatabase[0].id,
            Resources = resources.ToArray(),
            Stats = new[] { new StatEntryTO { Stat = StatType.Level, Amount = 1 } }
        };
        Logger.InfoCh("save", "New player profile", profile.LocalClide);
        return profile;
    }

    /// <summary>
    /// Deletes every saved copy of the profile; with restart, the app then starts again and begins a new game.
    /// </summary>
    public static void DeleteProfile(bool restart)
    {
        foreach (string path in new[] { PlayerProfileUtil.UserProfilePath, PlayerProfileUtil.UserProfileTempPath, PlayerProfileUtil.UserProfileBackupPath, PlayerProfileUtil.UserProfileBackup2Path })
        {
            File.Delete(Application.persistentDataPath + path);
        }

        if (restart)
        {
            App.Instance.Restart();
        }
    }
}
