// Stands in for DOTween's Tween (DG.Tweening): something that plays over the engine's frames, with a delay,
// loops, an ease and start/complete callbacks. Played tweens are moved each frame by TweenManager.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public float timeScale = 1f;

        internal object target;
        internal float duration;
        internal int loops = 1;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool autoKill = true;
        internal bool isIndependentUpdate;
        internal Action onStart;
        internal Action onComplete;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal Sequence sequenceParent;
        internal float sequencedPosition;
        internal float sequencedEndPosition;
        internal float elapsedDelay;
        internal bool startupDone;
        internal bool playedOnce;

        // The loop being played, the position in it, and whether nothing of it has been played yet
        private int cycle;
        private float position;
        private bool fresh = true;

        public float fullPosition
        {
            get { return cycle * duration + position; }
            set { this.Goto(value, isPlaying); }
        }

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        // Captures what the tween starts from, the first time it is played
        internal abstract void Startup();

        // Moves within one loop, from one position to another (from is below 0 when the loop begins)
        internal abstract void ApplyCycle(float from, float to, bool withCallbacks);

        // Sets back what one loop changed, before the next loop starts over
        internal virtual void RewindCycle()
        {
        }

        // A frame's worth of time: the delay first, then the tween itself. True when it is done and should go.
        internal bool Update(float deltaTime)
        {
            if (elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay)
                {
                    return false;
                }
                deltaTime = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            int toCycle = cycle;
            float toPosition = position + deltaTime;
            if (duration <= 0f)
            {
                return GotoCycle(Math.Max(loops - 1, 0), 0f, true);
            }
            while (toPosition >= duration && (loops < 0 || toCycle < loops - 1))
            {
                toPosition -= duration;
                toCycle++;
            }
            return GotoCycle(toCycle, Math.Min(toPosition, duration), true);
        }

        // Jumps to a position counted over all loops. True when it is done and should go.
        internal bool GotoFull(float to, bool withCallbacks)
        {
            if (duration <= 0f)
            {
                return GotoCycle(Math.Max(loops - 1, 0), 0f, withCallbacks);
            }
            if (to < 0f)
            {
                to = 0f;
            }
            if (loops >= 0 && to >= duration * loops)
            {
                return GotoCycle(loops - 1, duration, withCallbacks);
            }
            int toCycle = (int)(to / duration);
            return GotoCycle(toCycle, to - toCycle * duration, withCallbacks);
        }

        // Back to the start as before it was played, not complete: a zero-length tween (whose start is its end) too,
        // so that playing it on reaches its end and its complete callback again
        internal void Rewind()
        {
            GotoFull(0f, false);
            cycle = 0;
            isComplete = false;
        }

        private bool GotoCycle(int toCycle, float toPosition, bool withCallbacks)
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            if (withCallbacks && !playedOnce)
            {
                playedOnce = true;
                Callback(onStart);
                if (!active)
                {
                    return false;
                }
            }
            bool wasComplete = isComplete;
            bool forward = toCycle > cycle || (toCycle == cycle && (toPosition >= position || fresh));
            if (forward)
            {
                float from = fresh ? -1f : position;
                if (toCycle > cycle)
                {
                    ApplyCycle(from, duration, withCallbacks);
                    RewindCycle();
                    from = -1f;
                }
                ApplyCycle(from, toPosition, withCallbacks);
            }
            else
            {
                ApplyCycle(position, toCycle < cycle ? 0f : toPosition, false);
                if (toCycle < cycle && toPosition > 0f)
                {
                    ApplyCycle(0f, toPosition, false);
                }
            }
            cycle = toCycle;
            position = toPosition;
            fresh = toPosition <= 0f && (!forward || !withCallbacks);
            if (!withCallbacks && toCycle == 0 && toPosition <= 0f)
            {
                playedOnce = false;
            }
            isComplete = loops >= 0 && cycle >= loops - 1 && position >= duration;
            if (isComplete)
            {
                isPlaying = false;
                if (!wasComplete)
                {
                    Callback(onComplete);
                }
            }
            return isComplete && autoKill;
        }

        internal static void Callback(Action callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogWarning("An error inside a tween callback was silently taken care of > " + e.Message + "\n\n" + e.StackTrace + "\n\n");
            }
        }
    }
}
