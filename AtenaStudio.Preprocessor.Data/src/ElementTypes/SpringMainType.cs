/*
 * Classifies spring element groups as point, curve or surface springs; None is value 0 and has no
 * Display label.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Spring main elements type
    /// </summary>
    public enum SpringMainType
    {
        None,
        [Display(Name = "Point spring")]
        SpringPointType,
        [Display(Name = "Curve spring")]
        SpringCurveType,
        [Display(Name = "Surface spring")]
        SpringSurfaceType
    }
}
