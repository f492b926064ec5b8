/*
 * Works out how much of a chest's skin and drone rewards the player already holds, and whether a
 * chest or a single reward could still be granted. It does this by querying the profile's garage,
 * skins and buffs. It keeps only the profile reference, so the profile transfer-object methods and
 * Dispose have empty bodies.
 */
using System;
using System.Linq;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using UnityEngine;

public class PlayerRewardCounter : IDisposable, IProfileComponent, IRewardCounter
{
    private PlayerProfile profile;

    public PlayerRewardCounter(PlayerProfile playerProfile)
    {
        this.profile = playerProfile;
    }

    public void PopulateFromTO(UserProfileTO userProfile)
    {
    }

    public void PopulateToTO(UserProfileTO userProfile)
    {
    }

    public void Dispose()
    {
    }

    public int GetNumberOfChestItemsConsumed(ChestTemplate chest)
    {
        // Per skin id, the count is capped by that id's summed quantity; e.g. two rewards for one
        // id with quantities 1 and 2 and one unlocked entry give min(1, 3) = 1.
        int numSkinsConsumed = RewardUtil.GetRewards(chest)
            .OfType<SkinReward>()
            .GroupBy(s => s.Skin_id)
            .Sum(g => Mathf.Min(CountUnlockedSkins(g.Key), g.Sum(r => r.quantity)));

        // For drones, the owned count is the highest upgrade star level, capped the same way.
        int numDronesConsumed = RewardUtil.GetRewards(chest)
            .OfType<DroneReward>()
            .GroupBy(s => s.Drone_id)
            .Sum(g => Mathf.Min(CountUnlockedDrones(g.Key), g.Sum(r => r.quantity)));
        return numSkinsConsumed + numDronesConsumed;
    }

    public bool CanConsumeChest(ChestTemplate chest)
    {
        switch (chest.chestType)
        {
            case ChestType.All:
                // Every reward must be applicable, so an empty reward list yields true here.
                return RewardUtil.GetRewards(chest).All(r => CouldApplyReward(r));
            case ChestType.Gacha_Any:
            case ChestType.Gacha_Box:
                // One applicable reward is enough, so an empty list yields false; any other chest
                // type is never consumable.
                return RewardUtil.GetRewards(chest).Any(r => CouldApplyReward(r));
        }
        return false;
    }

    public bool CouldApplyReward(Reward reward)
    {
        var droneReward = reward as DroneReward;
        if (droneReward != null)
        {
            // The dry-run upgrade counts a not-yet-unlocked drone as applicable, since granting it
            // would unlock it.
            var fakeDroneConsume = profile.Garage.UpgradeDroneStars(droneReward.Drone, OpTypes.Fake);
            if (fakeDroneConsume != PlayerGarage.UpgradeDroneStarsResult.Error_DroneNotUnlocked
                && fakeDroneConsume != PlayerGarage.UpgradeDroneStarsResult.Success
            )
            {
                return false;
            }
        }
        else
        {
            var skinReward = reward as SkinReward;;
            if (skinReward != null)
            {
                var fakeUnlockSkin = profile.Skins.UnlockSkin(skinReward.Skin, false, OpTypes.Fake);
                if (fakeUnlockSkin != PlayerSkins.UnlockSkinResult.Success)
                {
                    return false;
                }
            }
            else
            {
                var buffReward = reward as PlayerBuffReward;
                if (buffReward != null)
                {
                    var possibleBuff = buffReward.PlayerBuff;
                    int existingBonus = profile.Buffs.GetPermanentBonusForResource(ResourceType.SoftCurrency1);
                    // A buff whose permanent cash bonus does not exceed the existing SoftCurrency1
                    // bonus is rejected; a zero bonus passes.
                    if (possibleBuff != null && possibleBuff.PermanentCashBonusPercent > 0 && possibleBuff.PermanentCashBonusPercent <= existingBonus)
                    {
                        return false;
                    }
                }
            }
        }

        // Rewards of any other type, including null, count as applicable.
        return true;
    }

    public int GetNumRewards(Reward reward)
    {
        if (reward is SkinReward)
        {
            return CountUnlockedSkins(((SkinReward)reward).Skin_id);
        }
        else if (reward is DroneReward)
        {
            return CountUnlockedDrones(((DroneReward)reward).Drone_id);
        }
        return 0;
    }

    private int CountUnlockedDrones(string droneRewardDroneId)
    {
        // Only the first garage entry with a matching template is considered.
        DroneProfileTO drone =
            profile.Garage.Drones.Find((d) => d.Template == droneRewardDroneId);

        if (drone != null && drone.Upgrades != null && drone.Upgrades.Length > 0)
        {
            var droneStars = drone.Upgrades.Max(du => du.stars);
            return droneStars;
        }

        return 0;
    }


    private int CountUnlockedSkins(string skinRewardSkinId)
    {
        // Ordinal match, so repeated entries for one id each add to the count.
        return profile.Skins.UnlockedSkins.Count((us) => string.Equals(us.id, skinRewardSkinId, StringComparison.Ordinal));
    }
}
