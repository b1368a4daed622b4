/*
 * Chooses between automatic axis orientation, which has the value 0, and an axis given by a
 * vector.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    public enum AxisDefinition
    {
        [Display(Name = "Automatic")]
        Automatic = 0, // Default
        [Display(Name = "By vector")]
        ByVector = 1
    }
}
