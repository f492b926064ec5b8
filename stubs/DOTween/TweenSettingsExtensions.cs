// Stands in for DOTween's TweenSettingsExtensions (DG.Tweening): the chained settings of a tween or sequence.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// SetLoops&lt;T&gt;
        /// </summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t.sequenceParent == null)
            {
                t.delay = delay;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            // The loop type is ignored in this stub, unlike DOTween, where Yoyo and Incremental
            // loops play back or build on the last one.
            return t.SetLoops(loops);
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.ease = Ease.INTERNAL_Custom;
            t.easeCurve = animCurve;
            return t;
        }

        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate) where T : Tween
        {
            // The update type is ignored here, unlike DOTween, which then moves the tween in that
            // part of the frame.
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnStart<T>(this T t, Action action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, Action action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T From<T>(this T t) where T : Tweener
        {
            t.SetFrom();
            return t;
        }

        // Adds a tween at the end of the sequence
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Insert(s.duration, t);
            return s;
        }

        // Adds a tween starting with the one added last
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Insert(s.lastInsertPosition, t);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, Action callback)
        {
            s.InsertCallback(atPosition, callback, false);
            return s;
        }

        // A callback at the very start, before anything else there
        public static Sequence PrependCallback(this Sequence s, Action callback)
        {
            s.InsertCallback(0f, callback, true);
            return s;
        }
    }
}
