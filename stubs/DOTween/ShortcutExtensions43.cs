// Stands in for DOTween's ShortcutExtensions43 (DG.Tweening): tweens of sprite renderers.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions43
    {
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return ShortcutExtensions.On(target, new ValueTweener<Color>(() => target.color, x => target.color = x, endValue, duration, Blend.Rgba));
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return ShortcutExtensions.On(target, DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration));
        }
    }
}
