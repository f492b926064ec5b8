// Stands in for the Unity engine: legacy animation. A clip has no curves here, so sampling it moves nothing.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }

        public void SampleAnimation(GameObject go, float time)
        {
        }
    }
}
