// Stands in for the Unity engine: random numbers.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random source = new System.Random();

        // An int from min up to, not including, max.
        public static int Range(int min, int max)
        {
            return max <= min ? min : source.Next(min, max);
        }

        // A float from min up to and including max.
        public static float Range(float min, float max)
        {
            return min + (float)source.NextDouble() * (max - min);
        }

        public static float value
        {
            get { return (float)source.NextDouble(); }
        }
    }
}
