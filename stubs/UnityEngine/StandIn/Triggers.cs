// Stands in for the Unity engine: 2D trigger contacts. Each frame, two enabled colliders on active objects, one
// of them a trigger, whose bounds begin to overlap send OnTriggerEnter2D to both objects. Nothing is simulated.
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    internal static class Triggers
    {
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static void Check()
        {
            var colliders = new List<Collider2D>();
            foreach (Object found in Scene.FindAll(typeof(Collider2D)))
            {
                var c = (Collider2D)found;
                if (c.enabled) colliders.Add(c);
            }
            var now = new HashSet<(Collider2D, Collider2D)>();
            var begun = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Contacts come from bounds overlap alone, unlike Unity, which also needs a
                    // Rigidbody2D on one of the two and follows the layer collision matrix.
                    if (!(a.isTrigger || b.isTrigger) || !a.bounds.Intersects(b.bounds)) continue;
                    if (a.gameObject == b.gameObject) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) begun.Add((a, b));
                }
            }
            touching = now;
            foreach (var (a, b) in begun)
            {
                if (a.isActiveAndEnabled && b.isActiveAndEnabled) Send(a.gameObject, b);
                if (a.isActiveAndEnabled && b.isActiveAndEnabled) Send(b.gameObject, a);
            }
        }

        private static void Send(GameObject go, Collider2D other)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Messages.Send(mb, "OnTriggerEnter2D", other, true);
            }
        }

        public static void Clear()
        {
            touching.Clear();
        }
    }
}
