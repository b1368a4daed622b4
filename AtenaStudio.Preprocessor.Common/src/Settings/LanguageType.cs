/*
 * Language choices whose Display names are plain English text; English is value 0 and so the
 * default.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum describing language options.
    /// </summary>
    public enum LanguageType
    {
        [Display(Name = "English")] English,
        [Display(Name = "German")] German,
        [Display(Name = "Czech")] Czech,
    }
}
