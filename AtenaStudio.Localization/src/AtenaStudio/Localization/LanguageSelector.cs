using System;
using System.Collections.Generic;
using System.Globalization;

namespace AtenaStudio.Localization
{
    /// <summary>
    /// Chooses the language of the program's texts: every resource class of this library takes
    /// the same culture, so texts never mix languages.
    /// </summary>
    public static class LanguageSelector
    {
        static LanguageSelector()
        {
            // Prefix for a language command-line argument, e.g. "/lang:ENU"; the pre-processor also takes
            // "/lang ENU", the form its /help prints.
            ArgumentBase = "/lang:";
            SupportedLanguageCodes = new SortedList<string, string>
            {
                { "CSY", "cs-CZ" },
                { "DEU", "de-DE" },
                { "ENU", "en-US" }
            };
        }

        public static readonly string ArgumentBase;

        public static SortedList<string, string> SupportedLanguageCodes { get; private set; }

        public static CultureInfo Current { get; private set; }

        /// <summary>
        /// Raised after the language has been set, so texts computed earlier can be refreshed.
        /// </summary>
        public static event EventHandler Changed;

        /// <summary>
        /// An unknown or empty code selects English.
        /// </summary>
        public static void SetLanguage(string code)
        {
            string name;
            if (string.IsNullOrWhiteSpace(code) || !SupportedLanguageCodes.TryGetValue(code, out name))
            {
                name = SupportedLanguageCodes["ENU"];
            }
            Current = new CultureInfo(name);

            Analysis.Culture = Current;
            Collections.Culture = Current;
            Commands.Culture = Current;
            ElementTypes.Culture = Current;
            FEMeshParameters.Culture = Current;
            General.Culture = Current;
            Geometry.Culture = Current;
            Layout.Culture = Current;
            Materials.Culture = Current;
            MenuItems.Culture = Current;
            Messages.Culture = Current;
            Validation.Culture = Current;

            Changed?.Invoke(null, EventArgs.Empty);
        }
    }
}
