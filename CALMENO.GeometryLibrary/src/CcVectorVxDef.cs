/*
 * Enumerates options for a vector definition, each paired with a Display name; the explicit values
 * 0 to 11 keep each option's number fixed when members are reordered or inserted.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// None is 0, so an unset field reads as None.
    /// </summary>
    [Serializable]
    public enum CcVectorVxDef
    {
        [Display(Name = "None")] None = 0,
        [Display(Name = "ATENA Default")] AtenaDefault = 1,
        [Display(Name = "Element Type")] ElementType = 2,
        [Display(Name = "User-defined")] UserDefined = 3,
        [Display(Name = "LCS")] Lcs = 4,
        /// <summary>
        /// The member name holds the Greek letter λ, which C# allows in identifiers; code matching
        /// members by name must use that same character.
        /// </summary>
        [Display(Name = "Vλ0 Uλ0")] Vλ0_Uλ0 = 5,
        [Display(Name = "LCS 2")] Lcs2 = 6,
        [Display(Name = "VA VB UA UB")] VAVB_UAUB = 7,
        [Display(Name = "Contradirected with ZX coordinate system Z")] ContrdirectedWithZxCoordinateSystemZ = 8,
        [Display(Name = "Contradirected with ZX coordinate system X")] ContrdirectedWithZxCoordinateSystemX = 9,
        [Display(Name = "Walls in more than 2 planes")] WallsInMoreThan2Planes = 10,
        [Display(Name = "Walls in 2 or less planes and shell 2D vector is not set")] WallsIn2OrLessPlanesAndShell2dVectorIsNotSet = 11
    }
}
