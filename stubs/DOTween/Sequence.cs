// Stands in for DOTween's Sequence (DG.Tweening): tweens and callbacks laid out on one timeline and played as one tween.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private class Item
        {
            public float Position;
            public Tween Tween;
            public Action Callback;
        }

        private List<Item> items = new List<Item>();
        internal float lastInsertPosition;

        internal Sequence()
        {
            TweenManager.Add(this);
        }

        internal void Insert(float atPosition, Tween tween)
        {
            TweenManager.Remove(tween);
            atPosition += tween.delay;
            lastInsertPosition = atPosition;
            tween.sequenceParent = this;
            tween.autoKill = false;
            tween.delay = tween.elapsedDelay = 0f;
            if (tween.loops < 0)
            {
                tween.loops = 1;
            }
            tween.sequencedPosition = atPosition;
            tween.sequencedEndPosition = atPosition + tween.FullDuration;
            duration = Math.Max(duration, tween.sequencedEndPosition);
            items.Add(new Item { Position = atPosition, Tween = tween });
        }

        internal void InsertCallback(float atPosition, Action callback, bool first)
        {
            duration = Math.Max(duration, atPosition);
            var item = new Item { Position = atPosition, Callback = callback };
            if (first)
            {
                items.Insert(0, item);
            }
            else
            {
                items.Add(item);
            }
        }

        internal override void Startup()
        {
            items = items.OrderBy(item => item.Position).ToList();
        }

        internal override void ApplyCycle(float from, float to, bool withCallbacks)
        {
            if (to >= from)
            {
                for (int i = 0; i < items.Count && active; i++)
                {
                    Item item = items[i];
                    if (item.Callback != null)
                    {
                        if (withCallbacks && from < item.Position && item.Position <= to)
                        {
                            Callback(item.Callback);
                        }
                    }
                    else if (item.Position <= to && from <= item.Tween.sequencedEndPosition)
                    {
                        item.Tween.GotoFull(to - item.Position, withCallbacks);
                    }
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    Item item = items[i];
                    if (item.Tween != null && item.Position <= from && to <= item.Tween.sequencedEndPosition)
                    {
                        item.Tween.GotoFull(to - item.Position, false);
                    }
                }
            }
        }

        internal override void RewindCycle()
        {
            ApplyCycle(duration, 0f, false);
        }
    }
}
