using System;

namespace Pangolin.Utility
{
    /// <summary>
    /// Orders dotted version strings ("1.20.1.4082") part by part, as numbers.
    /// A missing or unreadable part counts as 0.
    /// </summary>
    public static class VersionCompare
    {
        /// <summary>
        /// Less than zero when a is older than b, zero when they are the same version, more than zero when a is newer.
        /// </summary>
        public static int Compare(string a, string b)
        {
            int[] partsA = a.ParseVersion();
            int[] partsB = b.ParseVersion();
            int length = Math.Max(partsA.Length, partsB.Length);
            for (int i = 0; i < length; i++)
            {
                int partA = i < partsA.Length ? partsA[i] : 0;
                int partB = i < partsB.Length ? partsB[i] : 0;
                if (partA != partB)
                {
                    return partA.CompareTo(partB);
                }
            }
            return 0;
        }

        public static int[] ParseVersion(this string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                return new int[0];
            }

            string[] parts = version.Split('.');
            int[] result = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                int.TryParse(parts[i], out result[i]);
            }
            return result;
        }
    }
}
