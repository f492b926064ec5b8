// Stands in for DOTween's punch and shake paths (DG.Tweening): offsets from the start value, through a row of
// waypoints that die down to nothing.
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class Shakes
    {
        private static readonly System.Random random = new System.Random();

        public static Func<Vector3, Vector3, float, Vector3> Punch(Vector3 punch, float duration, int vibrato, float elasticity)
        {
            int count = Math.Max(2, (int)(vibrato * duration));
            var offsets = new Vector3[count];
            for (int i = 0; i < count - 1; i++)
            {
                float strength = 1f - (float)i / count;
                offsets[i] = punch * (i == 0 ? 1f : i % 2 != 0 ? -strength * elasticity : strength);
            }
            return Along(offsets);
        }

        public static Func<Vector3, Vector3, float, Vector3> Shake(float strength, float duration, int vibrato)
        {
            int count = Math.Max(2, (int)(vibrato * duration));
            var offsets = new Vector3[count];
            for (int i = 0; i < count - 1; i++)
            {
                var direction = new Vector3((float)random.NextDouble() * 2f - 1f, (float)random.NextDouble() * 2f - 1f, (float)random.NextDouble() * 2f - 1f);
                offsets[i] = direction * (strength * (1f - (float)i / count));
            }
            return Along(offsets);
        }

        // Start, then each waypoint in turn, in equal shares of the time
        private static Func<Vector3, Vector3, float, Vector3> Along(Vector3[] offsets)
        {
            // DOTween does not split the time equally as this stub does: each later waypoint gets
            // a longer share, in proportion to its place in the row.
            return (start, unused, t) =>
            {
                float at = Math.Min(Math.Max(t, 0f), 1f) * offsets.Length;
                int index = Math.Min((int)at, offsets.Length - 1);
                Vector3 from = index == 0 ? Vector3.zero : offsets[index - 1];
                return start + Blend.Vec3(from, offsets[index], at - index);
            };
        }
    }
}
