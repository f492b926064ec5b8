// Stands in for the Unity engine: colour gradients and animation curves as serialized on scripts.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
        // Unity's default gradient, white from end to end; nothing here sets other keys.
        public Color Evaluate(float time)
        {
            return Color.white;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        // A curve with no keys, as nothing here sets any: Unity evaluates it to 0 everywhere.
        public float Evaluate(float time)
        {
            return 0f;
        }
    }
}
