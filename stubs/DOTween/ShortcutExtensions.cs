// Stands in for DOTween's ShortcutExtensions (DG.Tweening): tweens of transforms and cameras, made from the
// object itself, and killing the tweens of an object.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return On(target, DOTween.To(() => target.orthographicSize, x => target.orthographicSize = x, endValue, duration));
        }

        /// <summary>
        /// In this stub snapping is ignored, here and in DOLocalMove, DOPunchPosition and
        /// DOShakePosition, while DOTween rounds the tweened values to whole numbers when it is
        /// set.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return On(target, DOTween.To(() => target.position, x => target.position = x, endValue, duration));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return On(target, DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration));
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return On(target, new ValueTweener<Vector3>(() => target.rotation.eulerAngles, x => target.rotation = Quaternion.Euler(x), endValue, duration, Blend.Euler));
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return On(target, new ValueTweener<Vector3>(() => target.localRotation.eulerAngles, x => target.localRotation = Quaternion.Euler(x), endValue, duration, Blend.Euler));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return On(target, DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Punches: a jolt along the vector that swings back and forth, dying down, and ends where it began
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            return On(target, new ValueTweener<Vector3>(() => target.localPosition, x => target.localPosition = x, Vector3.zero, duration, Shakes.Punch(punch, duration, vibrato, elasticity)));
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return On(target, new ValueTweener<Vector3>(() => target.localScale, x => target.localScale = x, Vector3.zero, duration, Shakes.Punch(punch, duration, vibrato, elasticity)));
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return On(target, new ValueTweener<Vector3>(() => target.localRotation.eulerAngles, x => target.localRotation = Quaternion.Euler(x), Vector3.zero, duration, Shakes.Punch(punch, duration, vibrato, elasticity)));
        }

        // Shakes: random jolts of the given strength, dying down, that end where they began
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false)
        {
            // randomness is ignored in this stub, here and in the other shakes, while DOTween uses
            // it to vary the direction of each jolt.
            return On(target, new ValueTweener<Vector3>(() => target.localPosition, x => target.localPosition = x, Vector3.zero, duration, Shakes.Shake(strength, duration, vibrato)));
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f)
        {
            return On(target, new ValueTweener<Vector3>(() => target.localScale, x => target.localScale = x, Vector3.zero, duration, Shakes.Shake(strength, duration, vibrato)));
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f)
        {
            return On(target, new ValueTweener<Vector3>(() => target.localRotation.eulerAngles, x => target.localRotation = Quaternion.Euler(x), Vector3.zero, duration, Shakes.Shake(strength, duration, vibrato)));
        }

        // Kills every tween made from this object; with complete, they first jump to their end
        public static void DOKill(this Component target, bool complete = false)
        {
            TweenManager.KillTarget(target, complete);
        }

        internal static Tweener On(object target, Tweener tween)
        {
            tween.target = target;
            return tween;
        }
    }
}
