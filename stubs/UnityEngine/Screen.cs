// Stand-in for UnityEngine.Screen, Resolution and RefreshRate: a fixed 1920x1080 display (Unity engine, UnityEngine.CoreModule).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct RefreshRate
    {
        public uint numerator;
        public uint denominator;

        public double value => denominator == 0 ? 0.0 : (double)numerator / denominator;

        public override string ToString() => value.ToString(CultureInfo.InvariantCulture);
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public RefreshRate refreshRateRatio { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} x {1} @ {2}Hz", width, height, Math.Round(refreshRateRatio.value, 2));
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;

        /// <summary>
        /// Unlike Unity, which lists the display's supported modes, this always returns these three
        /// sizes, each at 60 Hz.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            Make(1280, 720),
            Make(1600, 900),
            Make(1920, 1080)
        };

        private static Resolution Make(int w, int h)
        {
            return new Resolution { width = w, height = h, refreshRateRatio = new RefreshRate { numerator = 60, denominator = 1 } };
        }
    }
}
