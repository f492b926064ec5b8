/*
 * Popup text that plays its child animation when enabled and destroys itself once it ends.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace com.torvinex.pangolin.ui
{
public class TextExplosion : MonoBehaviour 
{
    [SerializeField] Text text = null;

    void OnEnable()
    {
        UIAnimSequence animation = this.GetComponentInChildren<UIAnimSequence>();
        // The component must have a UIAnimSequence in its children; completion destroys the whole
        // object.
        animation.OnTriggerSequence().OnComplete(() => Destroy(this.gameObject));
    }

    public void Setup(int increment)
    {
        // This format gives a plus sign to positive numbers and zero: 5 gives "+5", 0 gives "+0"
        // and -3 gives "-3".
        text.text = increment.ToString("+0;-#");
    }
}
}
