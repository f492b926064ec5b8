using DG.Tweening;
using UnityEngine.UI;

namespace com.torvinex.pangolin.util
{
    /// <summary>
    /// Tweens that count a number up in a text, as the results screens tally a race
    /// </summary>
    public static class TextCountTweens
    {
        /// <summary>
        /// Counts a score, shortened as scores are shown
        /// </summary>
        public static Tweener DoCountScoreExtra(this Text text, long from, long to, float duration)
        {
            long value = from;
            return DOTween.To(() => value, v =>
            {
                value = v;
                text.text = ScoreTracker.GetCommaShortenedScore(v);
            }, to, duration);
        }

        /// <summary>
        /// Counts a score, shortened and written in the given format, filling the progress image towards its cap
        /// (left empty when there is no cap, -1)
        /// </summary>
        public static Tweener DoCountScore(this Text text, long from, long to, float duration, string format, bool addCommas, Image progress, long progressCap)
        {
            long value = from;
            return DOTween.To(() => value, v =>
            {
                value = v;
                text.text = string.Format(format, ScoreTracker.GetCommaShortenedScore(v, addCommas));
                if (progress)
                {
                    progress.fillAmount = progressCap != -1 ? (float)v / progressCap : 0;
                }
            }, to, duration);
        }

        /// <summary>
        /// Counts a number written in the given format
        /// </summary>
        public static Tweener DoCountText(this Text text, int from, int to, float duration, string format)
        {
            float value = from;
            return DOTween.To(() => value, v =>
            {
                value = v;
                text.text = string.Format(format, v);
            }, to, duration);
        }
    }
}
