// Stand-in for DG.Tweening.Tweener, a tween that drives one value (DOTween).
using System;

namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        internal virtual void SetStartValue(object value, bool applyNow)
        {
        }

        /// <summary>
        /// DOTween's ChangeStartValue also rewinds the tween and can take a new duration. Here only
        /// the stored start value changes, and on a tweener that does not override SetStartValue
        /// nothing happens.
        /// </summary>
        public Tweener ChangeStartValue(object newStartValue)
        {
            SetStartValue(newStartValue, false);
            return this;
        }
    }

    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T, T> add;
        private readonly T endInput;
        private T start;
        private T end;
        private bool startSet;

        internal ValueTweener(Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter;
            this.setter = setter;
            this.lerp = lerp;
            this.add = add;
            endInput = endValue;
            this.duration = duration;
        }

        internal override void SetStartValue(object value, bool applyNow)
        {
            start = (T)value;
            startSet = true;
            if (applyNow)
            {
                setter(start);
            }
        }

        internal override void Startup()
        {
            if (!startSet)
            {
                start = getter();
            }
            end = isRelative ? add(start, endInput) : endInput;
        }

        internal override void Render(int loopIndex, float loopTime, bool raise)
        {
            float t = EasedLoopFraction(loopIndex, loopTime);
            if (loopType == LoopType.Incremental)
            {
                t += loopIndex;
            }
            setter(lerp(start, end, t));
        }
    }

    internal sealed class OffsetTweener : Tweener
    {
        private readonly Action startup;
        private readonly Action<float> apply;

        internal OffsetTweener(float duration, Action startup, Action<float> apply)
        {
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
        }

        internal override void Startup()
        {
            startup?.Invoke();
        }

        internal override void Render(int loopIndex, float loopTime, bool raise)
        {
            apply(EasedLoopFraction(loopIndex, loopTime));
        }
    }
}
