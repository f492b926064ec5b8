// Stands in for DOTween's UpdateType (DG.Tweening): which part of the frame moves a tween.
namespace DG.Tweening
{
    public enum UpdateType
    {
        Normal,
    }
}
