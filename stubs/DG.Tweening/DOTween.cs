// Stand-in for DG.Tweening.DOTween, the static entry point (DOTween).
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            TweenManager.Add(sequence);
            return sequence;
        }

        /// <summary>
        /// Only float, int, Vector2, Vector3 and Color get a To overload in this stub, unlike
        /// DOTween, which also offers To for types such as double, long, Quaternion and Rect.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Register(new ValueTweener<float>(() => getter(), v => setter(v), endValue, duration, TweenMath.Lerp, (a, b) => a + b));

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            Register(new ValueTweener<int>(() => getter(), v => setter(v), endValue, duration, TweenMath.Lerp, (a, b) => a + b));

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            Register(new ValueTweener<Vector2>(() => getter(), v => setter(v), endValue, duration, TweenMath.Lerp, TweenMath.Add));

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Register(new ValueTweener<Vector3>(() => getter(), v => setter(v), endValue, duration, TweenMath.Lerp, TweenMath.Add));

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Register(new ValueTweener<Color>(() => getter(), v => setter(v), endValue, duration, TweenMath.Lerp, TweenMath.Add));

        public static int Kill(object targetOrId, bool complete = false) => TweenManager.Kill(targetOrId, complete);

        internal static T Register<T>(T tween, object target = null) where T : Tween
        {
            tween.target = target;
            TweenManager.Add(tween);
            return tween;
        }
    }
}
