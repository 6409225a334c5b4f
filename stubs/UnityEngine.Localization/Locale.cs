// Stand-in for UnityEngine.Localization.Locale, a language with its string tables (Unity Localization).
using System.Collections.Generic;

namespace UnityEngine.Localization
{
    public class Locale : ScriptableObject
    {
        internal Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();

        public LocaleIdentifier Identifier { get; set; }
        public string LocaleName { get; set; }
    }
}
