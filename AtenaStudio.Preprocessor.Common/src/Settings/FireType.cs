/*
 * Fire types. Each member has a localized Display name and gives the same string to both its Inp
 * and its GidImport attribute.
 */
using AtenaStudio.Preprocessor.Attributes;
using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum denoting fire type
    /// </summary>
    public enum FireType
    {
        /// <summary>
        /// Generic is value 0 and so the default.
        /// </summary>
        [Display(Name = "GenericE", ResourceType = typeof(Analysis))]
        [Inp(Name = "GENERIC")]
        [GidImport(Name = "GENERIC")]
        Generic,
        [Display(Name = "NominalHCE", ResourceType = typeof(Analysis))]
        [Inp(Name = "NOMINAL_HC")]
        [GidImport(Name = "NOMINAL_HC")]
        NominalHC,
        [Display(Name = "ModifiedHCE", ResourceType = typeof(Analysis))]
        [Inp(Name = "MODIFIED_HC")]
        [GidImport(Name = "MODIFIED_HC")]
        ModifiedHC,
        /// <summary>
        /// Its Inp and GidImport text, Fire_Curve_ETK, is mixed case, unlike the upper-case text of
        /// the other members, so a case-sensitive comparison with FIRE_CURVE_ETK finds no match.
        /// </summary>
        [Display(Name = "FireCurveETKE", ResourceType = typeof(Analysis))]
        [Inp(Name = "Fire_Curve_ETK")]
        [GidImport(Name = "Fire_Curve_ETK")]
        FireCurveETK,
        [Display(Name = "UserCurveE", ResourceType = typeof(Analysis))]
        [Inp(Name = "USER_CURVE")]
        [GidImport(Name = "USER_CURVE")]
        UserCurve
    }
}
