// Stand-in for UnityEngine.Localization.LocaleIdentifier, a locale code (Unity Localization).
using System;
using System.Globalization;

namespace UnityEngine.Localization
{
    [Serializable]
    public struct LocaleIdentifier
    {
        [SerializeField] private string m_Code;

        public LocaleIdentifier(string code)
        {
            m_Code = code;
        }

        public LocaleIdentifier(CultureInfo culture) : this(culture?.Name)
        {
        }

        public LocaleIdentifier(SystemLanguage systemLanguage) : this(CodeFor(systemLanguage))
        {
        }

        public string Code => m_Code;

        public CultureInfo CultureInfo
        {
            get
            {
                if (string.IsNullOrEmpty(m_Code)) return null;
                try
                {
                    return CultureInfo.GetCultureInfo(m_Code);
                }
                catch (CultureNotFoundException)
                {
                    return null;
                }
            }
        }

        public static implicit operator LocaleIdentifier(string code) => new LocaleIdentifier(code);
        public static implicit operator LocaleIdentifier(CultureInfo culture) => new LocaleIdentifier(culture);
        public static implicit operator LocaleIdentifier(SystemLanguage systemLanguage) => new LocaleIdentifier(systemLanguage);

        public override string ToString() => m_Code;

        /// <summary>
        /// Matches the enum name against the English names of neutral cultures, so a language with
        /// no such name gives a null code. The Localization package uses a fixed code for each
        /// language.
        /// </summary>
        private static string CodeFor(SystemLanguage systemLanguage)
        {
            string language = systemLanguage.ToString();
            switch (language)
            {
                case "ChineseSimplified": return "zh-Hans";
                case "ChineseTraditional": return "zh-Hant";
                case "Unknown": return null;
            }
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
            {
                if (culture.EnglishName == language) return culture.Name;
            }
            return null;
        }
    }
}
