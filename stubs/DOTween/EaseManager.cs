// Stands in for DOTween's easing equations (DG.Tweening): maps a tween's elapsed share to its eased share.
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class EaseManager
    {
        public static float Evaluate(Ease ease, AnimationCurve curve, float t)
        {
            switch (ease)
            {
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InOutQuad:
                    t *= 2f;
                    if (t < 1f)
                    {
                        return 0.5f * t * t;
                    }
                    t -= 1f;
                    return -0.5f * (t * (t - 2f) - 1f);
                case Ease.InOutCubic:
                    t *= 2f;
                    if (t < 1f)
                    {
                        return 0.5f * t * t * t;
                    }
                    t -= 2f;
                    return 0.5f * (t * t * t + 2f);
                case Ease.InQuart:
                    return t * t * t * t;
                case Ease.InExpo:
                    return t == 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
                // The curve is read at the share itself, while DOTween first scales the share by
                // the time of the curve's last key.
                case Ease.INTERNAL_Custom:
                    return curve.Evaluate(t);
            }
            return t;
        }
    }
}
