using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The badge on a menu button that says there is something new to do there, with how many things when known.
/// </summary>
public class RoosterSymbol : MonoBehaviour
{
    public Text Count;

    public void Setup(bool active, int count = 0)
    {
        gameObject.SetActive(active);
        Count.gameObject.SetActive(count > 0);
        Count.text = count.ToString();
    }
}
