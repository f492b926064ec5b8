using System.Text.RegularExpressions;
using com.torvinex.pangolin.config;

namespace Util
{
    /// <summary>
    /// Stars out the words of the name config in player names (letter for letter, in any case), each where its mode
    /// allows: anywhere, at the start of a word, at its end, or as a whole word.
    /// </summary>
    public class NameSanitizer
    {
        private const string WordBoundaryBefore = @"(?<![\p{L}\p{N}])";
        private const string WordBoundaryAfter = @"(?![\p{L}\p{N}])";

        private readonly Regex[] patterns;

        public NameSanitizer(NameConfig config)
        {
            SanitizedWord[] words = config.SanitizedWords;
            patterns = new Regex[words.Length];
            for (int i = 0; i < words.Length; i++)
            {
                WordSanitizationMode mode = words[i].mode;
                string before = mode == WordSanitizationMode.StartOfWordOnly || mode == WordSanitizationMode.WholeWordOnly ? WordBoundaryBefore : string.Empty;
                string after = mode == WordSanitizationMode.EndOfWordOnly || mode == WordSanitizationMode.WholeWordOnly ? WordBoundaryAfter : string.Empty;
                patterns[i] = new Regex(before + Regex.Escape(words[i].word) + after, RegexOptions.IgnoreCase);
            }
        }

        public string Sanitize(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            foreach (Regex pattern in patterns)
            {
                name = pattern.Replace(name, match => new string('*', match.Length));
            }
            return name;
        }
    }
}
