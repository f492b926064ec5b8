// Stands in for DOTween's LoopType (DG.Tweening): how a looping tween starts its next loop.
namespace DG.Tweening
{
    public enum LoopType
    {
        Restart,
    }
}
