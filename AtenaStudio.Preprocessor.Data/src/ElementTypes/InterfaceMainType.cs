/*
 * Distinguishes 2D and 3D interface element groups; None, value 0, carries no Display label.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Interface main elements type
    /// </summary>
    public enum InterfaceMainType
    {
        None,
        [Display(Name = "2D interface")]
        Interface2D,
        [Display(Name = "3D interface")]
        Interface3D
    }
}
