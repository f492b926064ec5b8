// Stands in for DOTween's TweenerCore (DG.Tweening): a Tweener over one value that it reads and writes
// through a getter and a setter, stepping between start and end with a blend function.
using System;

namespace DG.Tweening
{
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> blend;
        private T startValue;
        private T endValue;
        private bool startValueSet;

        public ValueTweener(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> blend)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.blend = blend;
            TweenManager.Add(this);
        }

        /// <summary>
        /// Unlike DOTween, which also rewinds the tween when its start value changes, this stub
        /// only stores the new value and duration.
        /// </summary>
        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1f)
        {
            startValue = (T)newStartValue;
            startValueSet = true;
            if (newDuration > 0f)
            {
                duration = newDuration;
            }
            return this;
        }

        internal override void SetFrom()
        {
            if (TargetGone())
            {
                return;
            }
            T from = endValue;
            endValue = getter();
            startValue = from;
            startValueSet = true;
            setter(startValue);
        }

        internal override void Startup()
        {
            if (!startValueSet && !TargetGone())
            {
                startValue = getter();
            }
        }

        internal override void ApplyCycle(float from, float to, bool withCallbacks)
        {
            if (TargetGone())
            {
                return;
            }
            float share = duration > 0f ? to / duration : 1f;
            setter(blend(startValue, endValue, EaseManager.Evaluate(ease, easeCurve, share)));
        }

        private bool TargetGone()
        {
            var unityObject = target as UnityEngine.Object;
            return target != null && unityObject == null;
        }
    }
}
