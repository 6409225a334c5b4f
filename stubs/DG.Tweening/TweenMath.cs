// Stand-in for the value arithmetic DOTween's plugins do (DOTween).
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenMath
    {
        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;

        internal static int Lerp(int a, int b, float t) =>
            (int)Math.Round(a + (b - a) * (double)t, MidpointRounding.AwayFromZero);

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) => Vector2.LerpUnclamped(a, b, t);

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => Vector3.LerpUnclamped(a, b, t);

        internal static Color Lerp(Color a, Color b, float t) => Color.LerpUnclamped(a, b, t);

        internal static Vector2 Add(Vector2 a, Vector2 b) => a + b;

        internal static Vector3 Add(Vector3 a, Vector3 b) => a + b;

        internal static Color Add(Color a, Color b) => a + b;
    }
}
