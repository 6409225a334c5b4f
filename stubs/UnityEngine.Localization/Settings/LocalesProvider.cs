// Stand-in for UnityEngine.Localization.Settings.LocalesProvider, the locales found in data/strings (Unity Localization).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();

        public Locale GetLocale(LocaleIdentifier id)
        {
            if (string.IsNullOrEmpty(id.Code)) return null;
            return Locales.Find(l => l.Identifier.Code == id.Code);
        }

        /// <summary>
        /// Reads locales from JSON files instead of loading Locale assets as the Localization
        /// package does. With no files, a single English locale is made.
        /// </summary>
        internal static LocalesProvider Load()
        {
            var provider = new LocalesProvider();
            string dataPath = Application.dataPath;
            string folder = dataPath == null ? null : Path.Combine(dataPath, "strings");
            if (folder != null && Directory.Exists(folder))
            {
                var files = new List<string>(Directory.GetFiles(folder, "*.json"));
                // Puts en first and orders the rest by ordinal code, so de, en and fr load as en,
                // de, fr.
                files.Sort((a, b) => string.CompareOrdinal(SortKey(a), SortKey(b)));
                foreach (string file in files)
                {
                    provider.Locales.Add(LoadLocale(Path.GetFileNameWithoutExtension(file), file));
                }
            }
            if (provider.Locales.Count == 0)
            {
                provider.Locales.Add(CreateLocale("en", "English"));
            }
            return provider;
        }

        private static string SortKey(string file)
        {
            string code = Path.GetFileNameWithoutExtension(file);
            return code == "en" ? "" : code;
        }

        private static Locale LoadLocale(string code, string file)
        {
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using JsonDocument document = JsonDocument.Parse(File.ReadAllText(file), options);
            JsonElement root = document.RootElement;
            string name = root.TryGetProperty("name", out JsonElement nameElement) ? nameElement.GetString() : code;
            Locale locale = CreateLocale(code, name);
            if (root.TryGetProperty("tables", out JsonElement tables))
            {
                foreach (JsonProperty table in tables.EnumerateObject())
                {
                    var entries = new Dictionary<string, string>();
                    foreach (JsonProperty entry in table.Value.EnumerateObject())
                    {
                        entries[entry.Name] = entry.Value.GetString();
                    }
                    locale.tables[table.Name] = entries;
                }
            }
            return locale;
        }

        private static Locale CreateLocale(string code, string name)
        {
            Locale locale = ScriptableObject.CreateInstance<Locale>();
            locale.Identifier = new LocaleIdentifier(code);
            locale.LocaleName = name;
            locale.name = $"{name} ({code})";
            return locale;
        }
    }
}
