// Stands in for DOTween's tween plugins (DG.Tweening): how each kind of value steps from a start to an end.
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class Blend
    {
        public static float Float(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        public static long Long(long a, long b, float t)
        {
            return (long)Math.Round(a + (b - a) * (double)t);
        }

        public static Vector2 Vec2(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(Float(a.x, b.x, t), Float(a.y, b.y, t));
        }

        public static Vector3 Vec3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Float(a.x, b.x, t), Float(a.y, b.y, t), Float(a.z, b.z, t));
        }

        public static Color Rgba(Color a, Color b, float t)
        {
            return new Color(Float(a.r, b.r, t), Float(a.g, b.g, t), Float(a.b, b.b, t), Float(a.a, b.a, t));
        }

        // Only the alpha moves, to the end colour's alpha
        public static Color Alpha(Color a, Color b, float t)
        {
            return new Color(a.r, a.g, a.b, Float(a.a, b.a, t));
        }

        // Euler angles, each turning the short way round
        public static Vector3 Euler(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + ShortTurn(a.x, b.x) * t, a.y + ShortTurn(a.y, b.y) * t, a.z + ShortTurn(a.z, b.z) * t);
        }

        // The text is written over the start text, character by character
        public static string Text(string a, string b, float t)
        {
            a = a ?? string.Empty;
            int length = (int)Math.Round(b.Length * Math.Min(Math.Max(t, 0f), 1f));
            return b.Substring(0, length) + (length < a.Length ? a.Substring(length) : string.Empty);
        }

        private static float ShortTurn(float from, float to)
        {
            float turn = (to - from) % 360f;
            if (turn > 180f)
            {
                turn -= 360f;
            }
            else if (turn < -180f)
            {
                turn += 360f;
            }
            return turn;
        }
    }
}
