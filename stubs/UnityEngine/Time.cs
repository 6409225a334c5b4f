// Stand-in for UnityEngine.Time, advanced one frame at a time by EngineHost.Step (Unity engine, UnityEngine.CoreModule).
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeDouble;
        internal static double unscaledTimeDouble;

        public static float time => (float)timeDouble;
        public static float deltaTime { get; private set; }
        public static float unscaledTime => (float)unscaledTimeDouble;
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Equals unscaledTime here and moves only when Advance runs, whereas Unity reads the real
        /// clock, which also moves during a frame.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaledTimeDouble;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(double frameSeconds)
        {
            frameCount++;
            double scaled = frameSeconds * timeScale;
            unscaledDeltaTime = (float)frameSeconds;
            deltaTime = (float)scaled;
            unscaledTimeDouble += frameSeconds;
            timeDouble += scaled;
        }

        internal static void Clear()
        {
            timeDouble = 0;
            unscaledTimeDouble = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
