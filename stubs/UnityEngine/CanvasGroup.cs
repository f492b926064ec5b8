// Stands in for the Unity engine: the alpha and interactivity of a UI subtree, held as set.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;
    }
}
