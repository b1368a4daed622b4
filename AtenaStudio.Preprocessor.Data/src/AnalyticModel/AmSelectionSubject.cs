/*
 * Lists the geometric entities a selection can target, from a point up to a hexahedron, and each
 * member's display text is looked up by name in the General resource class.
 */
using AtenaStudio.Localization;
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    public enum AmSelectionSubject
    {
        [Display(Name = nameof(General.PointE), ResourceType = typeof(General))]
        Point,
        [Display(Name = nameof(General.LineSegment), ResourceType = typeof(General))]
        Line,
        [Display(Name = nameof(General.QuadSurface), ResourceType = typeof(General))]
        Quad,
        [Display(Name = nameof(General.PlanarSurface), ResourceType = typeof(General))]
        PlanarSurface,
        [Display(Name = nameof(General.Hexahedron), ResourceType = typeof(General))]
        Hexahedron
    }
}
