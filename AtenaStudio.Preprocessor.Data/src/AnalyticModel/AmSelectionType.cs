/*
 * Enumerates the selection methods on offer: nearest node, inside a quad or a box, and distance
 * from a point, a line or a plane. Display texts are looked up by name in the Analysis resource
 * class.
 */
using AtenaStudio.Localization;
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    public enum AmSelectionType
    {
        [Display(Name = nameof(Analysis.NearestNode), ResourceType = typeof(Analysis))]
        NearestNode,
        [Display(Name = nameof(Analysis.InsideQuad), ResourceType = typeof(Analysis))]
        InsideQuad,
        [Display(Name = nameof(Analysis.InsideBox), ResourceType = typeof(Analysis))]
        InsideBox,
        [Display(Name = nameof(Analysis.DistanceFromPoint), ResourceType = typeof(Analysis))]
        DistanceFromPoint,
        [Display(Name = nameof(Analysis.DistanceFromLine), ResourceType = typeof(Analysis))]
        DistanceFromLine,
        [Display(Name = nameof(Analysis.DistanceFromPlane), ResourceType = typeof(Analysis))]
        DistanceFromPlane,
    }
}
