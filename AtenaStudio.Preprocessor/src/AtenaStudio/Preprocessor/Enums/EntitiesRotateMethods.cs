/*
 * Input methods for rotating entities. Unlike the circular arc methods, the Display names here are
 * literal English text and not localization resource keys.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Enums
{
    /// <summary>
    /// Entities rotation input method
    /// </summary>
    public enum EntitiesRotateMethods
    {
        [Display(Name = "Axis start, axis end, angle")]
        AxisStartAxisEndAngle = 0,
        [Display(Name = "Center, start, angle")]
        CenterStartAngle = 1,
        [Display(Name = "Start, end, radius")]
        StartEndRadius = 2,
        [Display(Name = "Start, interior, end")]
        StartInteriorEnd = 3,
        [Display(Name = "Start, end, interior")]
        StartEndInterior = 4,
    }
}
