/*
 * Ways of combining several values into one. Every member except No gives one upper-case string to
 * both its Inp and its GidImport attribute.
 */
using AtenaStudio.Preprocessor.Attributes;
using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum denoting mathematical operation
    /// </summary>
    public enum MathOperation
    {
        /// <summary>
        /// No is the only member without a GidImport attribute; it is value 0 and so the default.
        /// </summary>
        [Display(Name = "NoE", ResourceType = typeof(Analysis))]
        [Inp(Name = "")]
        No,
        [Display(Name = "MaximumE", ResourceType = typeof(Analysis))]
        [Inp(Name = "MAXIMUM")]
        [GidImport(Name = "MAXIMUM")]
        Maximum,
        [Display(Name = "MinimumE", ResourceType = typeof(Analysis))]
        [Inp(Name = "MINIMUM")]
        [GidImport(Name = "MINIMUM")]
        Minimum,
        [Display(Name = "SummationE", ResourceType = typeof(Analysis))]
        [Inp(Name = "SUMMATION")]
        [GidImport(Name = "SUMMATION")]
        Summation,
        [Display(Name = "AverageE", ResourceType = typeof(Analysis))]
        [Inp(Name = "AVERAGE")]
        [GidImport(Name = "AVERAGE")]
        Average,
    }
}
