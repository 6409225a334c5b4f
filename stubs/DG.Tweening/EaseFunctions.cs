// Stand-in for DOTween's easing equations (DOTween).
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class EaseFunctions
    {
        private const double HalfPi = Math.PI / 2;

        internal static float Evaluate(Ease ease, AnimationCurve curve, float t, float overshoot)
        {
            if (curve != null)
            {
                return curve.Evaluate(t);
            }
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            return (float)Compute(ease, t, overshoot);
        }

        private static double Compute(Ease ease, double t, double s)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1 - Math.Cos(t * HalfPi);
                case Ease.OutSine:
                    return Math.Sin(t * HalfPi);
                case Ease.InOutSine:
                    return -(Math.Cos(Math.PI * t) - 1) / 2;
                case Ease.InQuad:
                    return In(t, 2);
                case Ease.OutQuad:
                case Ease.Unset:
                    return Out(t, 2);
                case Ease.InOutQuad:
                    return InOut(t, 2);
                case Ease.InCubic:
                    return In(t, 3);
                case Ease.OutCubic:
                    return Out(t, 3);
                case Ease.InOutCubic:
                    return InOut(t, 3);
                case Ease.InQuart:
                    return In(t, 4);
                case Ease.OutQuart:
                    return Out(t, 4);
                case Ease.InOutQuart:
                    return InOut(t, 4);
                case Ease.InQuint:
                    return In(t, 5);
                case Ease.OutQuint:
                    return Out(t, 5);
                case Ease.InOutQuint:
                    return InOut(t, 5);
                case Ease.InExpo:
                    return Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo:
                    return 1 - Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    return t < 0.5 ? Math.Pow(2, 20 * t - 10) / 2 : (2 - Math.Pow(2, -20 * t + 10)) / 2;
                case Ease.InCirc:
                    return 1 - Math.Sqrt(1 - t * t);
                case Ease.OutCirc:
                    return Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc:
                    return t < 0.5
                        ? (1 - Math.Sqrt(1 - 4 * t * t)) / 2
                        : (Math.Sqrt(1 - Math.Pow(-2 * t + 2, 2)) + 1) / 2;
                case Ease.InElastic:
                    // Elastic eases here use fixed constants and ignore s, whereas DOTween shapes
                    // them with the tween's amplitude and period.
                    return -Math.Pow(2, 10 * t - 10) * Math.Sin((10 * t - 10.75) * (2 * Math.PI / 3));
                case Ease.OutElastic:
                    return Math.Pow(2, -10 * t) * Math.Sin((10 * t - 0.75) * (2 * Math.PI / 3)) + 1;
                case Ease.InOutElastic:
                    return t < 0.5
                        ? -(Math.Pow(2, 20 * t - 10) * Math.Sin((20 * t - 11.125) * (2 * Math.PI / 4.5))) / 2
                        : Math.Pow(2, -20 * t + 10) * Math.Sin((20 * t - 11.125) * (2 * Math.PI / 4.5)) / 2 + 1;
                case Ease.InBack:
                    return (s + 1) * t * t * t - s * t * t;
                case Ease.OutBack:
                    return 1 + (s + 1) * Math.Pow(t - 1, 3) + s * Math.Pow(t - 1, 2);
                case Ease.InOutBack:
                {
                    double s2 = s * 1.525;
                    return t < 0.5
                        ? Math.Pow(2 * t, 2) * ((s2 + 1) * 2 * t - s2) / 2
                        : (Math.Pow(2 * t - 2, 2) * ((s2 + 1) * (t * 2 - 2) + s2) + 2) / 2;
                }
                case Ease.InBounce:
                    return 1 - OutBounce(1 - t);
                case Ease.OutBounce:
                    return OutBounce(t);
                case Ease.InOutBounce:
                    return t < 0.5 ? (1 - OutBounce(1 - 2 * t)) / 2 : (1 + OutBounce(2 * t - 1)) / 2;
                default:
                    return t;
            }
        }

        private static double In(double t, int power) => Math.Pow(t, power);

        private static double Out(double t, int power) => 1 - Math.Pow(1 - t, power);

        private static double InOut(double t, int power) =>
            t < 0.5 ? Math.Pow(2, power - 1) * Math.Pow(t, power) : 1 - Math.Pow(-2 * t + 2, power) / 2;

        private static double OutBounce(double t)
        {
            const double n = 7.5625;
            const double d = 2.75;
            if (t < 1 / d)
            {
                return n * t * t;
            }
            if (t < 2 / d)
            {
                t -= 1.5 / d;
                return n * t * t + 0.75;
            }
            if (t < 2.5 / d)
            {
                t -= 2.25 / d;
                return n * t * t + 0.9375;
            }
            t -= 2.625 / d;
            return n * t * t + 0.984375;
        }
    }
}
