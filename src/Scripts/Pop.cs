using DG.Tweening;
using UnityEngine;

/// <summary>
/// Makes a piece of UI pop: it jumps up in size and eases back to its own.
/// </summary>
public class Pop : MonoBehaviour
{
    public float Scale = 1.25f;
    public float Duration = 0.45f;

    private Tweener tween;

    /// <summary>
    /// Pops; a pop still under way starts again from the top if restart is set, else is left to end.
    /// </summary>
    public void PopBegin(bool restart)
    {
        if (tween != null && tween.IsPlaying())
        {
            if (!restart)
            {
                return;
            }
            tween.Kill();
        }
        transform.localScale = Vector3.one * Scale;
        tween = transform.DOScale(Vector3.one, Duration);
    }
}
