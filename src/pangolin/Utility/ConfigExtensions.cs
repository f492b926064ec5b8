using System;
using com.torvinex.pangolin.config;

namespace pangolin.Utility
{
    /// <summary>
    /// Config values written for the UI.
    /// </summary>
    public static class ConfigExtensions
    {
        /// <summary>
        /// The mission's target amount as the player reads it.
        /// </summary>
        public static string GetAmountAsText(this MissionTemplate template)
        {
            return GetAmountAsText(template, template.Amount);
        }

        /// <summary>
        /// An amount of the mission's stat as the player reads it: time racing (kept in milliseconds) as a time span,
        /// any other stat as a number with commas.
        /// </summary>
        public static string GetAmountAsText(this MissionTemplate template, long amount)
        {
            if (template.Stat == StatType.TimeRacing)
            {
                return DateUtils.CreateFriendlyTimeSpanString(TimeSpan.FromMilliseconds(amount));
            }
            return StringUtils.AddCommasToNumber(amount);
        }
    }
}
