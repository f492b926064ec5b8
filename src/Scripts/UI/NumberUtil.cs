using UnityEngine;

/// <summary>
/// Bonuses written for the UI in the player's language: "+20%".
/// </summary>
public static class NumberUtil
{
    public static string TranBonusPercent(int percent)
    {
        return Lang.Tran("bonus-percent", "Percent", (percent > 0 ? "+" : "") + percent, "[Percent]%");
    }

    /// <summary>
    /// A rate multiplier as the bonus it gives (1.2 is "+20%"); null when it gives none.
    /// </summary>
    public static string TranMultiplierAsBonusPercent(float multiplier)
    {
        int percent = Mathf.RoundToInt((multiplier - 1f) * 100f);
        return percent == 0 ? null : TranBonusPercent(percent);
    }
}
