// Stands in for DOTween's TweenExtensions (DG.Tweening): controls a tween or sequence that is playing.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static void Complete(this Tween t)
        {
            t.Complete(false);
        }

        // Sends it to its end; with callbacks, the sequence's own callbacks and start callbacks on the way fire too
        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (!t.active || t.isComplete || t.loops < 0)
            {
                return;
            }
            t.elapsedDelay = t.delay;
            if (t.GotoFull(t.FullDuration, withCallbacks))
            {
                TweenManager.Kill(t);
            }
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.active)
            {
                return;
            }
            if (complete)
            {
                t.Complete();
            }
            TweenManager.Kill(t);
        }

        public static bool IsPlaying(this Tween t)
        {
            return t.active && t.isPlaying;
        }

        public static bool IsComplete(this Tween t)
        {
            return t.active && t.isComplete;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && !t.isComplete)
            {
                t.isPlaying = true;
            }
            return t;
        }

        // Back to the start, and plays again
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (!t.active)
            {
                return;
            }
            t.elapsedDelay = includeDelay ? 0f : t.delay;
            t.Rewind();
            t.isPlaying = true;
        }

        // Jumps to a position (counted over all loops, without the delay), then pauses or plays from there
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (!t.active)
            {
                return;
            }
            t.elapsedDelay = t.delay;
            t.isPlaying = andPlay;
            if (t.GotoFull(to, false))
            {
                TweenManager.Kill(t);
            }
        }
    }
}
