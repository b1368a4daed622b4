/*
 * Chooses whether a fire boundary lies on a curve or a surface; Curve is value 0 and so the
 * default.
 */
using AtenaStudio.Localization;
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum denoting fire boundary type
    /// </summary>
    public enum FireBoundaryType
    {
        [Display(Name = "CurveE", ResourceType = typeof(Analysis))]
        Curve,

        [Display(Name = "SurfaceE", ResourceType = typeof(Analysis))]
        Surface
    }
}
