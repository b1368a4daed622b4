/*
 * Lists the domain idealisations an element group can take. Each has a Display label and a
 * separate Inp keyword, and the two are spelled differently for several members, such as
 * PlaneStress against PLANE_STRESS.
 */
using System.ComponentModel.DataAnnotations;
using AtenaStudio.Preprocessor.Attributes;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Specifies the type of domain idealisation for the element group.
    /// </summary>
    public enum IdealisationType
    {
        [Display(Name = "None")]
        [Inp(Name = "None")]
        None,

        /// <summary>
        /// The identifier is spelled out because a C# name cannot begin with a digit, while both
        /// attribute names keep the short "1D" form; THREE_D follows the same pattern.
        /// </summary>
        [Display(Name = "1D")]
        [Inp(Name = "1D")]
        ONE_D,

        [Display(Name = "PlaneStress")]
        [Inp(Name = "PLANE_STRESS")]
        PLANE_STRESS,

        [Display(Name = "PlaneStrain")]
        [Inp(Name = "PLANE_STRAIN")]
        PLANE_STRAIN,

        [Display(Name = "Axisymmetric")]
        [Inp(Name = "AXISYMMETRIC")]
        AXISYMMETRIC,

        [Display(Name = "3D")]
        [Inp(Name = "3D")]
        THREE_D,

        [Display(Name = "Shell")]
        [Inp(Name = "SHELL")]
        SHELL,

        [Display(Name = "Beam_3D")]
        [Inp(Name = "BEAM_3D")]
        BEAM_3D,

        [Display(Name = "Membrane _axi")]
        [Inp(Name = "MEMBRANE_AXI")]
        MEMBRANE_AXI
    }
}
