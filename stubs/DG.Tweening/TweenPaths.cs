// Stand-in for DOTween's punch and shake paths (DOTween).
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenPaths
    {
        internal static Vector3 Punch(Vector3 punch, int vibrato, float elasticity, float t)
        {
            double wave = Math.Sin(t * (Math.Max(vibrato, 0) + 1) * Math.PI);
            if (wave < 0)
            {
                wave *= Math.Clamp(elasticity, 0f, 1f);
            }
            return punch * (float)(wave * (1 - t));
        }

        internal static Vector3[] Shake(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int segments = Math.Max(2, (int)Math.Round(vibrato * duration));
            var points = new Vector3[segments + 1];
            // Randomness here only blends each axis between an alternating sign and a random
            // value, whereas DOTween turns each shake point by a random angle of up to that many
            // degrees.
            float mix = Math.Clamp(randomness / 180f, 0f, 1f);
            System.Random random = TweenManager.Random;
            for (int i = 1; i < segments; i++)
            {
                float fade = fadeOut ? 1f - (float)i / segments : 1f;
                float sign = i % 2 == 1 ? 1f : -1f;
                float Axis(float s) => s * fade * ((1f - mix) * sign + mix * (float)(random.NextDouble() * 2 - 1));
                points[i] = new Vector3(Axis(strength.x), Axis(strength.y), Axis(strength.z));
            }
            return points;
        }

        internal static Vector3 Sample(Vector3[] path, float t)
        {
            float f = Math.Clamp(t, 0f, 1f) * (path.Length - 1);
            int i = (int)f;
            if (i >= path.Length - 1)
            {
                return path[path.Length - 1];
            }
            return TweenMath.Lerp(path[i], path[i + 1], f - i);
        }
    }
}
