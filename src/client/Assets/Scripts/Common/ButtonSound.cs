/*
 * Plays the configured sound event whenever the Button is clicked. If no Button is assigned it
 * falls back to GetComponent. The listener is removed on destroy so the click no longer calls into
 * this object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(UnityEngine.UI.Button))]
public class ButtonSound : MonoBehaviour
{
    public string Event;
    public Button Button;

    void Start() 
    {
        if(Button == null)
        {
            Button = GetComponent<Button>();
        }

        if(Button)
        {
            Button.onClick.AddListener(PlaySound);   
        }
    }

    void OnDestroy()
    {
        if(Button)
        {
            Button.onClick.RemoveListener(PlaySound);
        }
    }

    void PlaySound()
    {
        App.Instance.Sound.Play(Event);
    }
}
