// Stand-in for UnityEngine.Localization.Settings.LocalizationSettings, the selected locale and string lookup (Unity Localization).
using System;

namespace UnityEngine.Localization.Settings
{
    public static class LocalizationSettings
    {
        private static LocalesProvider availableLocales;
        private static Locale selectedLocale;

        public static event Action<Locale> SelectedLocaleChanged;

        static LocalizationSettings()
        {
            EngineHost.Resetting += Reset;
        }

        public static LocalesProvider AvailableLocales => availableLocales ??= LocalesProvider.Load();

        public static Locale SelectedLocale
        {
            get
            {
                if (selectedLocale != null) return selectedLocale;
                // With no locale set, this stub falls back to "en" or else the first available
                // locale, where Unity asks its startup locale selectors.
                return AvailableLocales.GetLocale("en") ?? AvailableLocales.Locales[0];
            }
            set
            {
                Locale before = SelectedLocale;
                selectedLocale = value;
                Locale after = SelectedLocale;
                if (after != before)
                {
                    SelectedLocaleChanged?.Invoke(after);
                }
            }
        }

        internal static string GetLocalizedString(string table, string entry)
        {
            Locale locale = SelectedLocale;
            if (table != null && entry != null
                && locale.tables.TryGetValue(table, out var entries)
                && entries.TryGetValue(entry, out string value))
            {
                return value;
            }
            return $"No translation found for '{entry}' in {table}";
        }

        private static void Reset()
        {
            availableLocales = null;
            selectedLocale = null;
            SelectedLocaleChanged = null;
        }
    }
}
