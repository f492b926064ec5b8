/*
 * Extension methods that scale reward and resource amounts by the multiplier for their currency
 * type in a player-level template. They also gather a chest's rewards from its own list plus
 * config items that carry its id. The AtCurrentLevel variants take the level from the App's
 * profile when one exists and otherwise return the raw amount. The shop helpers resolve a shop
 * item's chest, either directly or through its in-app purchase template, and report its currency
 * total.
 */
using System.Linq;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using UnityEngine;
using System.Collections.Generic;

public static class RewardUtil
{
    /// <summary>
    /// Returns the raw amount when there is no App or no profile; otherwise it scales using the
    /// profile's LevelConfig template.
    /// </summary>
    public static int GetModifiedRewardAmountAtCurrentLevel(this CurrencyReward reward)
    {
        int playerAmount = reward.Currency.amount;
        if (App.Instance != null && App.Instance.Profile != null)
        {
            playerAmount = reward.GetModifiedRewardAmount(App.Instance.Profile.Resources.LevelConfig);
        }
        return playerAmount;
    }

    public static int GetModifiedRewardAmount(this CurrencyReward reward, int playerLevel)
    {
        // Load Player Specific Reward Level
        PlayerLevelTemplate currentLevel = GameConfigHandler.Instance.GetPlayerLevel(playerLevel);
        int playerAmount = reward.GetModifiedRewardAmount(currentLevel);
        return playerAmount;
    }
    /// <summary>
    /// Only rewards flagged to scale are multiplied, and only for the four listed currency types;
    /// any other type keeps the raw amount. Example: 100 soft currency with
    /// RewardScaleSoftCurrency1 of 1.25 gives 125. RoundToInt rounds halves to even, so 2.5 becomes
    /// 2.
    /// </summary>
    public static int GetModifiedRewardAmount(this CurrencyReward reward, PlayerLevelTemplate levelTemplate)
    {
        int playerAmount = reward.Currency.amount;
        if (reward.ScalesWithPlayerLevel)
        {
            switch (reward.Currency.type)
            {
                case ResourceType.SoftCurrency1:
                    playerAmount = Mathf.RoundToInt(playerAmount*levelTemplate.RewardScaleSoftCurrency1);
                    break;
                case ResourceType.PremiumCurrency:
                    playerAmount = Mathf.RoundToInt(playerAmount*levelTemplate.RewardScalePremium);
                    break;
                case ResourceType.Xp:
                    playerAmount = Mathf.RoundToInt(playerAmount*levelTemplate.RewardScaleXp);
                    break;
                case ResourceType.EventCurrency1:
                    playerAmount = Mathf.RoundToInt(playerAmount*levelTemplate.RewardScaleEventCurrency1);
                    break;
            }
        }

        return playerAmount;
    }

    public static int GetModifiedCurrencyAmountAtCurrentLevel(this Resource resource)
    {
        PlayerProfile profile = App.HasProfile ? App.Instance.Profile : null;
        return resource.GetModifiedCurrencyAmountAtCurrentLevel(profile);
    }

    public static int GetModifiedCurrencyAmountAtCurrentLevel(this Resource resource, PlayerProfile profile)
    {
        if (resource == null)
        {
            return 0;
        }
        if (profile != null)
            return resource.GetModifiedCurrencyAmount(profile.Resources.Level);
        return resource.amount;
    }

    /// <summary>
    /// Unlike the reward overloads, this scales with no flag check; a null resource gives 0.
    /// </summary>
    public static int GetModifiedCurrencyAmount(this Resource resource, int playerLevel)
    {
        if(resource == null)
            return 0;

        int playerAmount = resource.amount;
        PlayerLevelTemplate currentLevel = GameConfigHandler.Instance.GetPlayerLevel(playerLevel);
        switch(resource.type)
        {
            case ResourceType.SoftCurrency1:
                playerAmount = Mathf.RoundToInt(playerAmount*currentLevel.RewardScaleSoftCurrency1);
                break;
            case ResourceType.PremiumCurrency:
                playerAmount = Mathf.RoundToInt(playerAmount*currentLevel.RewardScalePremium);
                break;
            case ResourceType.Xp:
                playerAmount = Mathf.RoundToInt(playerAmount*currentLevel.RewardScaleXp);
                break;
            case ResourceType.EventCurrency1:
                playerAmount = Mathf.RoundToInt(playerAmount*currentLevel.RewardScaleEventCurrency1);
                break;
        }

        return playerAmount;
    }

    public static int GetTotalBoxItems(this ChestTemplate chest)
    {
        // Sums quantity over both the chest's own rewards and the config items linked to it.
        return chest.GetRewards().Sum(r => r.quantity);
    }
    
    public static ChestTemplate GetChest(this ShopItemTemplate shopItem)
    {
        InAppPurchaseChestTemplate iap = App.Instance.Profile.Shop.GetIapChestTemplate(shopItem);
        // A chest set directly on the shop item takes precedence over the in-app purchase
        // template's chest; returns null when neither exists.
        if (shopItem.Chest != null)
        {
            return shopItem.Chest;
        }
        if (iap != null)
        {
            return iap.chest;
        }
        return null;
    }
    
    public static int GetChestCurrencyAmount(this ShopItemTemplate shopItem)
    {
        int totalAmount = 0;
        int currencyRewards = 0;
        ChestTemplate chest = shopItem.GetChest();
        if(chest == null)
            return totalAmount;

        foreach(Reward r in chest.GetRewards())
        {
            CurrencyReward currencyReward = r as CurrencyReward;
            if(currencyReward != null)
            {
                // MaxSoftCurrency2 rewards are skipped and do not count toward the reward tally.
                if(currencyReward.Currency.type == ResourceType.MaxSoftCurrency2)
                    continue;

                totalAmount += currencyReward.GetModifiedRewardAmountAtCurrentLevel();
                currencyRewards++;
            }
        }

        // An amount is reported only when exactly one currency reward counted. Zero or several
        // give 0; for example, a chest with both coins and gems returns 0.
        return (currencyRewards == 1) ? totalAmount : 0;
    }
    
    public static IEnumerable<Reward> GetRewards(this ChestTemplate chest)
    {
        // Config items whose chest_id equals the chest's id are appended after the chest's own
        // Rewards list.
        return chest.Rewards.Concat(chest.GetDb<GameConfig>().ChestTemplateItems.Where(item => item.chest_id == chest.id));
    }
}
