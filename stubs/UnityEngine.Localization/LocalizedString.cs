// Stand-in for UnityEngine.Localization.LocalizedString, a reference to a string table entry (Unity Localization).
using System;
using UnityEngine.Localization.Settings;

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedString
    {
        [SerializeField] private string table;
        [SerializeField] private string entry;

        public LocalizedString()
        {
        }

        public LocalizedString(string tableReference, string entryReference)
        {
            table = tableReference;
            entry = entryReference;
        }

        public bool IsEmpty => string.IsNullOrEmpty(table) || string.IsNullOrEmpty(entry);

        /// <summary>
        /// Takes no arguments here, while the package's overloads also accept Smart String
        /// arguments.
        /// </summary>
        public string GetLocalizedString()
        {
            return LocalizationSettings.GetLocalizedString(table, entry);
        }
    }
}
