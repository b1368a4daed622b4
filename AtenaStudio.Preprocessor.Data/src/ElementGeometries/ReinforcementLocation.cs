/*
 * Says whether reinforcement lies at the top, the bottom or both, with matching display names.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementGeometries
{
    public enum ReinforcementLocation
    {
        [Display(Name = "Top")]
        Top,
        [Display(Name = "Bottom")]
        Bottom,
        [Display(Name = "Both")]
        Both,
    }
}
