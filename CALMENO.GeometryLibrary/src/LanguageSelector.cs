/*
 * Maps three-letter codes to culture names and builds their CultureInfo objects once, in the
 * static constructor, skipping any name that fails to construct. Default is the ENU culture when
 * it was built, and the invariant culture otherwise. SetLanguage picks the culture for a supported
 * code or falls back to Default, then pushes it into CcCommon and CcErrors. Current stays null
 * until SetLanguage is called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CALMENO.GeometryLibrary.Localization;

namespace CALMENO.GeometryLibrary
{
    public static class LanguageSelector
    {
        #region Variables
        static LanguageSelector()
        {
            ArgumentBase = "/lang:";
            SupportedLanguageCodes = new SortedList<string, string>
            {
                { "CSY", "cs-CZ" },
                { "DEU", "de-DE" },
                { "ENU", "en-US" }
            };

            // Must run after SupportedLanguageCodes is assigned, because it enumerates that list.
            GetSupportedLanguages();
        }

        public static readonly string ArgumentBase;

        public static CultureInfo Current { get; private set; }
        public static CultureInfo Default { get; private set; }
        public static SortedList<string, string> SupportedLanguageCodes { get; set; }
        public static SortedList<string, CultureInfo> SupportedLanguages { get; set; }
        #endregion

        #region Language components

        private static void GetSupportedLanguages()
        {
            SupportedLanguages = new SortedList<string, CultureInfo>();

            foreach (var entry in SupportedLanguageCodes)
            {
                CultureInfo ci = null;
                try
                {
                    ci = new CultureInfo(entry.Value);
                }
                catch
                {
                    // ignored
                }

                // A culture name that threw is dropped, so SupportedLanguages can hold fewer keys
                // than SupportedLanguageCodes.
                if (ci is null) continue;

                SupportedLanguages.Add(entry.Key, ci);
            }

            if (SupportedLanguages.ContainsKey("ENU"))
            {
                Default = SupportedLanguages["ENU"];
            }
            else
            {
                Default = CultureInfo.InvariantCulture;
            }
        }

        private static void SetCurrentCulture()
        {
            CcCommon.Culture = Current;
            CcErrors.Culture = Current;
        }

        public static void SetLanguage(string code)
        {
            if (IsSupported(code))
            {
                Current = SupportedLanguages[code];
            }
            else
            {
                Current = Default;
            }

            SetCurrentCulture();
        }

        /// <summary>
        /// Only specific installed Win32 cultures count as installed. The indexer throws
        /// KeyNotFoundException when the code is not a key of SupportedLanguages, so it needs a
        /// code whose culture was built.
        /// </summary>
        public static bool IsInstalled(string code)
        {
            var culturesAll = CultureInfo.GetCultures(CultureTypes.InstalledWin32Cultures).Where(c => !c.IsNeutralCulture);
            var culture = SupportedLanguages[code];

            return culturesAll.Contains(culture);
        }
        
        public static bool IsSupported(string code)
        {
            // Key lookups are case-sensitive, so "enu" is not supported and SetLanguage falls back
            // to Default.
            if (string.IsNullOrWhiteSpace(code)) return false;
            if (!SupportedLanguageCodes.ContainsKey(code)) return false;
            if (!IsInstalled(code)) return false;

            return true;
        }
        #endregion
    }
}
