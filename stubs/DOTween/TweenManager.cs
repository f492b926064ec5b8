// Stands in for DOTween's TweenManager (DG.Tweening): keeps the tweens that play on their own (not inside a
// sequence) and moves them each frame, as DOTween's own updater does in Unity.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        public static void Add(Tween tween)
        {
            tweens.Add(tween);
            DOTweenComponent.Ensure();
        }

        public static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        public static void Kill(Tween tween)
        {
            tween.active = false;
            tween.isPlaying = false;
            tweens.Remove(tween);
        }

        // One frame: scaled time for tweens on game time, unscaled for those that ignore the time scale
        public static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.active || !tween.isPlaying)
                {
                    continue;
                }
                var unityObject = tween.target as UnityEngine.Object;
                if (tween.target != null && unityObject == null)
                {
                    Kill(tween);
                    continue;
                }
                float step = (tween.isIndependentUpdate ? unscaledDeltaTime : deltaTime) * tween.timeScale;
                bool done;
                try
                {
                    done = tween.Update(step);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Tween killed: it failed while updating > " + e.Message + "\n\n" + e.StackTrace);
                    done = true;
                }
                if (done)
                {
                    Kill(tween);
                }
            }
        }

        public static void KillAll()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                Kill(tween);
            }
        }

        // Kills the tweens on a target, optionally sending them to their end first
        public static void KillTarget(object target, bool complete)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.target == target)
                {
                    tween.Kill(complete);
                }
            }
        }
    }
}
