// Stand-in for DG.Tweening.ShortcutExtensions, the Transform, Material and Component shortcuts (DOTween).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Every snapping argument in this stub is ignored, whereas DOTween rounds the tweened
        /// values to integers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vector(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Float(target, () => target.position.x, x => target.position = WithX(target.position, x), endValue, duration);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Float(target, () => target.position.y, y => target.position = WithY(target.position, y), endValue, duration);

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false) =>
            Float(target, () => target.position.z, z => target.position = WithZ(target.position, z), endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Float(target, () => target.localPosition.x, x => target.localPosition = WithX(target.localPosition, x), endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Float(target, () => target.localPosition.y, y => target.localPosition = WithY(target.localPosition, y), endValue, duration);

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false) =>
            Float(target, () => target.localPosition.z, z => target.localPosition = WithZ(target.localPosition, z), endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            Float(target, () => target.localScale.y, y => target.localScale = WithY(target.localScale, y), endValue, duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotation(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotation(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            DOTween.Register(new ValueTweener<Quaternion>(() => target.rotation, q => target.rotation = q, endValue, duration,
                Quaternion.SlerpUnclamped, (a, b) => a * b), target);

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10,
            float elasticity = 1f, bool snapping = false)
        {
            Vector3 start = default;
            return Offset(target, duration, () => start = target.localPosition,
                t => target.localPosition = start + TweenPaths.Punch(punch, vibrato, elasticity, t));
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10,
            float elasticity = 1f)
        {
            Vector3 start = default;
            return Offset(target, duration, () => start = target.localScale,
                t => target.localScale = start + TweenPaths.Punch(punch, vibrato, elasticity, t));
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10,
            float elasticity = 1f)
        {
            Quaternion start = default;
            return Offset(target, duration, () => start = target.localRotation,
                t => target.localRotation = start * Quaternion.Euler(TweenPaths.Punch(punch, vibrato, elasticity, t)));
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = default;
            Vector3[] path = null;
            return Offset(target, duration, () =>
                {
                    start = target.localPosition;
                    path = TweenPaths.Shake(duration, strength, vibrato, randomness, fadeOut);
                },
                t => target.localPosition = start + TweenPaths.Sample(path, t));
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            Quaternion start = default;
            Vector3[] path = null;
            return Offset(target, duration, () =>
                {
                    start = target.localRotation;
                    path = TweenPaths.Shake(duration, strength, vibrato, randomness, fadeOut);
                },
                t => target.localRotation = start * Quaternion.Euler(TweenPaths.Sample(path, t)));
        }

        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            Vector3 applied = default;
            return Offset(target, duration, null, t =>
            {
                Vector3 current = byValue * t;
                target.position += current - applied;
                applied = current;
            });
        }

        public static Tweener DOBlendablePunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10,
            float elasticity = 1f)
        {
            Vector3 applied = default;
            return Offset(target, duration, null, t =>
            {
                Vector3 current = TweenPaths.Punch(punch, vibrato, elasticity, t);
                Quaternion undone = target.rotation * Quaternion.Inverse(Quaternion.Euler(applied));
                target.rotation = undone * Quaternion.Euler(current);
                applied = current;
            });
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration) =>
            Float(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static int DOKill(this Material target, bool complete = false) => DOTween.Kill(target, complete);

        internal static Tweener Float(object target, Func<float> getter, Action<float> setter, float endValue, float duration) =>
            DOTween.Register(new ValueTweener<float>(getter, setter, endValue, duration, TweenMath.Lerp, (a, b) => a + b), target);

        internal static Tweener Vector(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) =>
            DOTween.Register(new ValueTweener<Vector3>(getter, setter, endValue, duration, TweenMath.Lerp, TweenMath.Add), target);

        internal static Tweener Colour(object target, Func<Color> getter, Action<Color> setter, Color endValue, float duration) =>
            DOTween.Register(new ValueTweener<Color>(getter, setter, endValue, duration, TweenMath.Lerp, TweenMath.Add), target);

        private static Tweener Rotation(Transform target, Func<Quaternion> getter, Action<Quaternion> setter, Vector3 endValue,
            float duration, RotateMode mode)
        {
            Func<Vector3, Vector3, float, Vector3> lerp = TweenMath.Lerp;
            if (mode == RotateMode.Fast)
            {
                lerp = (a, b, t) => Quaternion.SlerpUnclamped(Quaternion.Euler(a), Quaternion.Euler(b), t).eulerAngles;
            }
            return DOTween.Register(new ValueTweener<Vector3>(() => getter().eulerAngles, v => setter(Quaternion.Euler(v)),
                endValue, duration, lerp, TweenMath.Add), target);
        }

        private static Tweener Offset(Transform target, float duration, Action startup, Action<float> apply) =>
            DOTween.Register(new OffsetTweener(duration, startup, apply), target);

        private static Vector3 WithX(Vector3 v, float x) => new Vector3(x, v.y, v.z);

        private static Vector3 WithY(Vector3 v, float y) => new Vector3(v.x, y, v.z);

        private static Vector3 WithZ(Vector3 v, float z) => new Vector3(v.x, v.y, z);
    }
}
