// Stands in for DOTween's Tweener (DG.Tweening): a tween that moves one value from a start to an end.
namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        // Sets the value it starts from (instead of the one the target has when it starts), and optionally a new duration
        public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1f);

        // Turns it around: the target takes the end value at once and moves back to the value it had
        internal abstract void SetFrom();
    }
}
