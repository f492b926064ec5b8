// Stands in for the Unity engine: 2D colliders, which hold their bounds, and ray casts against them. Trigger
// contacts are checked by the frame loop; nothing moves by physics.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector2 s = Size;
                // Only the scale is applied to the size here, so a rotated box keeps its unrotated
                // extent, unlike Unity, whose bounds enclose the rotated shape.
                return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(s.x * scale.x), Math.Abs(s.y * scale.y), 0f));
            }
        }

        internal virtual Vector2 Size
        {
            get { return Vector2.zero; }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 Size
        {
            get { return size; }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public Vector2 point { get; internal set; }

        public float distance { get; internal set; }

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public static class Physics2D
    {
        // Every enabled collider on an active object of the layers asked for that the ray meets, nearest first.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            foreach (Object found in Scene.FindAll(typeof(Collider2D)))
            {
                var c = (Collider2D)found;
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                float near = 0f, far = distance;
                if (!Slab(origin.x, dir.x, b.min.x, b.max.x, ref near, ref far) || !Slab(origin.y, dir.y, b.min.y, b.max.y, ref near, ref far)) continue;
                hits.Add(new RaycastHit2D { collider = c, point = origin + dir * near, distance = near });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        private static bool Slab(float origin, float dir, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(dir) < 1e-9f) return origin >= min && origin <= max;
            float t1 = (min - origin) / dir, t2 = (max - origin) / dir;
            if (t1 > t2) (t1, t2) = (t2, t1);
            near = Math.Max(near, t1);
            far = Math.Min(far, t2);
            return near <= far;
        }
    }

    public struct LayerMask
    {
        private static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        // Unity's built-in layers; any other name gets the next free user layer.
        public static int NameToLayer(string layerName)
        {
            int index = names.IndexOf(layerName);
            if (index >= 0) return index;
            if (names.Count >= 32) return -1;
            // Unity returns -1 for a name not set up in the project; here the first new name
            // becomes layer 8, the list's ninth entry.
            names.Add(layerName);
            return names.Count - 1;
        }
    }
}
