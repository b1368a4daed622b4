/*
 * Names the six pairings of curve, surface and solid for intersection, each with a Display name
 * for showing in the interface.
 */
namespace AtenaStudio.Preprocessor.Enums
{
    using System.ComponentModel.DataAnnotations;

    public enum GeometryIntersectPairs
    {
        [Display(Name = "Curve x Curve")]
        CurveVsCurve,
        [Display(Name = "Curve x Surface")]
        CurveVsSurface,
        [Display(Name = "Curve x Solid")]
        CurveVsSolid,
        [Display(Name = "Surface x Surface")]
        SurfaceVsSurface,
        [Display(Name = "Surface x Solid")]
        SurfaceVsSolid,
        [Display(Name = "Solid x Solid")]
        SolidVsSolid,
    }
}
