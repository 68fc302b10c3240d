// Stand-in for the I2 Localization plugin's LocalizationManager and ScriptLocalization: terms are
// translated for real from the term table Assets/Resources/I2Languages.txt (its header tells the
// format). A term the table lacks comes back as null, as I2 gives it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private const string TermTableResource = "I2Languages";

        private static List<string> languages;
        /// <summary>
        /// The translations of each term, one a language in the order of languages.
        /// </summary>
        private static Dictionary<string, string[]> terms;
        private static string currentLanguage;
        private static bool loaded;

        /// <summary>
        /// Raised when CurrentLanguage changes; each enabled Localize component listens.
        /// </summary>
        public static event Action OnLocalizeEvent;

        /// <summary>
        /// The table's first language until one is set. A language the table does not hold is
        /// refused with a warning and the current one stays.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                LoadTermTable();
                return currentLanguage;
            }
            set
            {
                LoadTermTable();
                if (!languages.Contains(value))
                {
                    Debug.LogWarning("LocalizationManager: no language " + value + " in the term table");
                    return;
                }

                if (value == currentLanguage)
                    return;

                currentLanguage = value;
                if (OnLocalizeEvent != null)
                    OnLocalizeEvent();
            }
        }

        /// <summary>
        /// The table's languages in its column order; no language is disabled, so SkipDisabled
        /// changes nothing.
        /// </summary>
        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            LoadTermTable();
            return new List<string>(languages);
        }

        /// <summary>
        /// The term's translation in the current language; null when the table lacks the term or
        /// its cell in that language is empty.
        /// </summary>
        public static string GetTermTranslation(string Term)
        {
            LoadTermTable();
            string[] translations;
            if (Term == null || !terms.TryGetValue(Term, out translations))
                return null;

            string translation = translations[languages.IndexOf(currentLanguage)];
            return translation.Length == 0 ? null : translation;
        }

        /// <summary>
        /// Reads the table once it is found (until then each call looks again): '#' lines are comments, the first other line is "Term" and the
        /// language names, each next line a term and its translations, tab-separated; "\n" in a
        /// cell is a line break.
        /// </summary>
        private static void LoadTermTable()
        {
            if (loaded)
                return;

            languages = new List<string>();
            terms = new Dictionary<string, string[]>();
            currentLanguage = string.Empty;

            TextAsset table = Resources.Load<TextAsset>(TermTableResource);
            if (table == null)
            {
                Debug.LogError("LocalizationManager: no term table " + TermTableResource + " in Resources");
                return;
            }

            loaded = true;
            foreach (string rawLine in table.text.Split('\n'))
            {
                string line = rawLine.TrimEnd('\r');
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;

                string[] cells = line.Split('\t');
                if (languages.Count == 0)
                {
                    for (int i = 1; i < cells.Length; i++)
                        languages.Add(cells[i]);
                    currentLanguage = languages.Count > 0 ? languages[0] : string.Empty;
                    continue;
                }

                var translations = new string[languages.Count];
                for (int i = 0; i < translations.Length; i++)
                    translations[i] = i + 1 < cells.Length ? cells[i + 1].Replace("\\n", "\n") : string.Empty;
                terms[cells[0]] = translations;
            }
        }
    }

    public static class ScriptLocalization
    {
        /// <summary>
        /// Same as LocalizationManager.GetTermTranslation.
        /// </summary>
        public static string Get(string Term)
        {
            return LocalizationManager.GetTermTranslation(Term);
        }
    }
}
