// Stand-in for the value arithmetic DOTween's plugins do (DOTween).
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenMath
    {
        private const float Deg2Rad = (float)(Math.PI / 180.0);
        private const float Rad2Deg = (float)(180.0 / Math.PI);

        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;

        internal static int Lerp(int a, int b, float t) =>
            (int)Math.Round(a + (b - a) * (double)t, MidpointRounding.AwayFromZero);

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) =>
            new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) =>
            new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);

        internal static Color Lerp(Color a, Color b, float t) =>
            new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        internal static Vector2 Add(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

        internal static Vector3 Add(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        internal static Vector3 Sub(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        internal static Vector3 Scale(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        internal static Color Add(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);

        internal static Quaternion Euler(Vector3 degrees)
        {
            double hx = degrees.x * Deg2Rad * 0.5, hy = degrees.y * Deg2Rad * 0.5, hz = degrees.z * Deg2Rad * 0.5;
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);
            return new Quaternion(
                (float)(sx * cy * cz + cx * sy * sz),
                (float)(cx * sy * cz - sx * cy * sz),
                (float)(cx * cy * sz - sx * sy * cz),
                (float)(cx * cy * cz + sx * sy * sz));
        }

        internal static Vector3 ToEuler(Quaternion q)
        {
            q = Normalize(q);
            double x = q.x, y = q.y, z = q.z, w = q.w;
            double r12 = 2 * (y * z - x * w);
            double ex, ey, ez;
            if (Math.Abs(r12) < 0.9999999)
            {
                ex = Math.Asin(-r12);
                ey = Math.Atan2(2 * (x * z + y * w), 1 - 2 * (x * x + y * y));
                ez = Math.Atan2(2 * (x * y + z * w), 1 - 2 * (x * x + z * z));
            }
            else
            {
                ex = r12 < 0 ? Math.PI / 2 : -Math.PI / 2;
                ey = Math.Atan2(-2 * (x * z - y * w), 1 - 2 * (y * y + z * z));
                ez = 0;
            }
            return new Vector3(Wrap((float)(ex * Rad2Deg)), Wrap((float)(ey * Rad2Deg)), Wrap((float)(ez * Rad2Deg)));
        }

        internal static Quaternion Multiply(Quaternion a, Quaternion b)
        {
            a = Normalize(a);
            b = Normalize(b);
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        internal static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            a = Normalize(a);
            b = Normalize(b);
            double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0)
            {
                dot = -dot;
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            double wa, wb;
            if (dot > 0.9995)
            {
                wa = 1 - t;
                wb = t;
            }
            else
            {
                double theta = Math.Acos(dot);
                double sin = Math.Sin(theta);
                wa = Math.Sin((1 - t) * theta) / sin;
                wb = Math.Sin(t * theta) / sin;
            }
            return Normalize(new Quaternion(
                (float)(wa * a.x + wb * b.x),
                (float)(wa * a.y + wb * b.y),
                (float)(wa * a.z + wb * b.z),
                (float)(wa * a.w + wb * b.w)));
        }

        private static Quaternion Normalize(Quaternion q)
        {
            double m = Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (m < 1e-12)
            {
                return new Quaternion(0, 0, 0, 1);
            }
            return new Quaternion((float)(q.x / m), (float)(q.y / m), (float)(q.z / m), (float)(q.w / m));
        }

        private static float Wrap(float degrees)
        {
            degrees %= 360f;
            if (degrees < 0f)
            {
                degrees += 360f;
            }
            return degrees >= 360f ? 0f : degrees;
        }
    }
}
