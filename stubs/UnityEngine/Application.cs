// Stand-in for UnityEngine.Application and SystemLanguage (Unity engine, UnityEngine.CoreModule).
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Hindi, Unknown
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// These three are fixed strings, unlike Unity, which reads them from the project's Player
        /// Settings.
        /// </summary>
        public static string version => "1.0";
        public static string companyName => "DefaultCompany";
        public static string productName => "Game";
        // The player log, as Unity's Linux player keeps it: Player.log in the persistent data folder.
        public static string consoleLogPath => Path.Combine(persistentDataPath, "Player.log");
        /// <summary>
        /// Always true here; in the Unity Editor it is false outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;

        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                while (!culture.IsNeutralCulture && !Equals(culture, CultureInfo.InvariantCulture)) culture = culture.Parent;
                if (culture.Name == "zh-Hans") return SystemLanguage.ChineseSimplified;
                if (culture.Name == "zh-Hant") return SystemLanguage.ChineseTraditional;
                return Enum.TryParse(culture.EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }

        public static string dataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (!string.IsNullOrEmpty(env)) return env;
                return FindDataFolder(Directory.GetCurrentDirectory()) ?? FindDataFolder(AppContext.BaseDirectory)
                    ?? Path.Combine(Directory.GetCurrentDirectory(), "data");
            }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                // Defaults to a temporary folder, unlike Unity's fixed per-user folder for the
                // company and product.
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), companyName, productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit() => EngineHost.Quit();

        /// <summary>
        /// Does nothing, unlike Unity, which opens the URL with the system's default handler.
        /// </summary>
        public static void OpenURL(string url) { }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers == null) return;
            foreach (LogCallback handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
            }
        }

        private static string FindDataFolder(string start)
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "data");
                if (Directory.Exists(candidate)) return candidate;
            }
            return null;
        }
    }
}
