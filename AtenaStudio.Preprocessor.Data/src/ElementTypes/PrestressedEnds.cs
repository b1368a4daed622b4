using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    // @apidoc S-02-06-03
    /// <summary>
    /// Specifies the prestressed ends for a tendon.
    /// </summary>
    public enum PrestressedEnds
    {
        /// <summary>
        /// Same choice set as FixedEnds but without a None member.
        /// </summary>
        [Display(Name = "-")]
        NotDefined,

        [Display(Name = "Start")]
        Start,

        [Display(Name = "End")]
        End,

        [Display(Name = "Both")]
        Both
    }
}
