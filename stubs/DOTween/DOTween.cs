// Stands in for DOTween's DOTween (DG.Tweening): makes sequences and tweens of any value through a getter and a setter.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(getter, setter, endValue, duration, Blend.Float);
        }

        public static Tweener To(Func<long> getter, Action<long> setter, long endValue, float duration)
        {
            return new ValueTweener<long>(getter, setter, endValue, duration, Blend.Long);
        }

        public static Tweener To(Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration)
        {
            return new ValueTweener<Vector2>(getter, setter, endValue, duration, Blend.Vec2);
        }

        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(getter, setter, endValue, duration, Blend.Vec3);
        }

        // A tween of a value that only has a setter, from a given start value
        public static Tweener To(Action<float> setter, float startValue, float endValue, float duration)
        {
            float value = startValue;
            return To(() => value, x =>
            {
                value = x;
                setter(value);
            }, endValue, duration);
        }

        // A tween of a colour's alpha only
        public static Tweener ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration)
        {
            return new ValueTweener<Color>(getter, setter, new Color(0f, 0f, 0f, endValue), duration, Blend.Alpha);
        }
    }
}
