/*
 * Chooses which pair of horizontal positions, from left, middle and right, a rotation fix uses;
 * each GidImport name ends in the initials of its pair.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using System.ComponentModel.DataAnnotations;


namespace AtenaStudio.Preprocessor.Settings
{
    public enum FixRotationHorizontally
    {
        /// <summary>
        /// LeftRight is value 0 and so the default.
        /// </summary>
        [Display(Name = "LeftRightE", ResourceType = typeof(Analysis))]
        [GidImport(Name = "FIX_ROTATION_LR")]
        LeftRight,
        [Display(Name = "LeftMiddleE", ResourceType = typeof(Analysis))]
        [GidImport(Name = "FIX_ROTATION_LM")]
        LeftMiddle,
        [Display(Name = "MiddleRightE", ResourceType = typeof(Analysis))]
        [GidImport(Name = "FIX_ROTATION_MR")]
        MiddleRight
    }
}
