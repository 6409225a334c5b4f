// Stand-in for DG.Tweening.Sequence, a timeline of nested tweens and callbacks (DOTween).
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            internal float time;
            internal int order;
            internal Tween tween;
            internal TweenCallback callback;
            internal bool fired;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastInsertTime;
        private float lastTime;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal void AddTween(float time, Tween tween)
        {
            if (tween == null || tween == this || tween.sequenceParent != null || !tween.active)
            {
                return;
            }
            TweenManager.Remove(tween);
            tween.sequenceParent = this;
            if (target == null)
            {
                target = tween.target;
            }
            float start = time + tween.delay;
            items.Add(new Item { time = start, order = items.Count, tween = tween });
            lastInsertTime = time;
            float end = start + tween.FullDuration;
            if (end > duration)
            {
                duration = end;
            }
        }

        internal void AddCallback(float time, TweenCallback callback)
        {
            items.Add(new Item { time = time, order = items.Count, callback = callback });
            lastInsertTime = time;
            if (time > duration)
            {
                duration = time;
            }
        }

        internal void AddInterval(float interval)
        {
            lastInsertTime = duration;
            duration += interval;
        }

        internal float LastInsertTime => lastInsertTime;

        internal override void Startup()
        {
            items.Sort((a, b) => a.time != b.time ? a.time.CompareTo(b.time) : a.order.CompareTo(b.order));
        }

        internal override void Render(int loopIndex, float loopTime, bool raise)
        {
            float p;
            if (float.IsInfinity(duration))
            {
                p = loopTime;
            }
            else
            {
                p = EasedLoopFraction(loopIndex, loopTime) * duration;
            }
            float from = lastTime;
            lastTime = p;
            if (p >= from)
            {
                for (int i = 0; i < items.Count && active; i++)
                {
                    Item item = items[i];
                    if (p < item.time)
                    {
                        continue;
                    }
                    if (item.callback != null)
                    {
                        if (!item.fired)
                        {
                            item.fired = true;
                            if (raise)
                            {
                                Raise(item.callback);
                            }
                        }
                    }
                    else if (!item.tween.isComplete)
                    {
                        item.tween.GoTo(p - item.time, raise);
                    }
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    Item item = items[i];
                    if (item.callback != null)
                    {
                        if (p < item.time)
                        {
                            item.fired = false;
                        }
                    }
                    else if (item.tween.startupDone && p < item.time + item.tween.FullDuration && from > item.time)
                    {
                        item.tween.GoTo(p - item.time, false);
                        item.tween.isComplete = false;
                    }
                }
            }
        }

        internal override void BeginLoop(int loopIndex)
        {
            if (loopType != LoopType.Restart && loopType != LoopType.Incremental)
            {
                return;
            }
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Item item = items[i];
                item.fired = false;
                item.tween?.Rewind();
            }
            lastTime = 0f;
        }

        internal override bool HasDestroyedTarget()
        {
            if (base.HasDestroyedTarget())
            {
                return true;
            }
            foreach (Item item in items)
            {
                if (item.tween != null && item.tween.HasDestroyedTarget())
                {
                    return true;
                }
            }
            return false;
        }

        internal override void KillNested()
        {
            foreach (Item item in items)
            {
                if (item.tween != null && item.tween.active)
                {
                    item.tween.active = false;
                    item.tween.KillNested();
                    Raise(item.tween.onKill);
                }
            }
        }
    }
}
