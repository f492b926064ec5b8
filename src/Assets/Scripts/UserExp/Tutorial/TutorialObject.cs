using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A piece of UI that a tutorial phase can point at by its ID: brought to the front (or a copy of it) and scaled
/// up, with a placeholder left in its place, while the phase is shown.
/// </summary>
public class TutorialObject : MonoBehaviour, IPointerClickHandler
{
    public string TutorialObjectID;
    public bool ShouldClone;
    public float Scale = 1f;
    public GameObject PlaceholderPrefab;
    public UnityEvent Clicked = new UnityEvent();

    public void OnPointerClick(PointerEventData eventData)
    {
        Clicked.Invoke();
    }
}
