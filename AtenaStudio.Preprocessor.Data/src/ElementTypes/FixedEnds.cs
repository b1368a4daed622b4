using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    // @apidoc S-02-06-01
    /// <summary>
    /// Specifies the fixed ends for a bar with bond model.
    /// </summary>
    public enum FixedEnds
    {
        /// <summary>
        /// Display names are the labels shown for each choice; this enum carries no solver keyword
        /// attribute.
        /// </summary>
        [Display(Name = "-")]
        NotDefined,

        [Display(Name = "Start")]
        Start,

        [Display(Name = "End")]
        End,

        [Display(Name = "Both")]
        Both,
        /// <summary>
        /// None is declared last, so NotDefined keeps the value zero and stays the default.
        /// </summary>
        [Display(Name = "None")]
        None
    };
}
