// Stand-in for UnityEngine.QualitySettings, keeping the selected level (Unity engine, UnityEngine.CoreModule).
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int level;

        static QualitySettings()
        {
            EngineHost.Resetting += () => level = 0;
        }

        public static int GetQualityLevel() => level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
    }
}
