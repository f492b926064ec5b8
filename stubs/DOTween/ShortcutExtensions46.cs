// Stands in for DOTween's ShortcutExtensions46 (DG.Tweening): tweens of UI objects.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.On(target, DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration));
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return ShortcutExtensions.On(target, new ValueTweener<Color>(() => target.color, x => target.color = x, endValue, duration, Blend.Rgba));
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.On(target, DOTween.To(() => target.fillAmount, x => target.fillAmount = x, endValue, duration));
        }

        /// <summary>
        /// snapping is ignored here and in DOAnchorPosX, while DOTween rounds the values to whole
        /// numbers when it is true.
        /// </summary>
        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.On(target, DOTween.To(() => target.anchoredPosition3D, x => target.anchoredPosition3D = x, endValue, duration));
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.On(target, DOTween.To(() => target.anchoredPosition.x, x =>
            {
                Vector2 position = target.anchoredPosition;
                position.x = x;
                target.anchoredPosition = position;
            }, endValue, duration));
        }

        // The text is written in, character by character, over what was there
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true)
        {
            // richTextEnabled is ignored, so tags come in character by character; DOTween keeps
            // them whole.
            return ShortcutExtensions.On(target, new ValueTweener<string>(() => target.text, x => target.text = x, endValue, duration, Blend.Text));
        }
    }
}
