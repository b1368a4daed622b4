/*
 * Chooses which pair of vertical positions, from bottom, middle and top, a rotation fix uses; each
 * GidImport name ends in the initials of its pair.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Settings
{
    public enum FixRotationVertically
    {
        /// <summary>
        /// BottomTop is value 0 and so the default.
        /// </summary>
        [Display(Name = "BottomTopE", ResourceType = typeof(Analysis))]
        [GidImport(Name = "FIX_ROTATION_BT")]
        BottomTop,
        [Display(Name = "BottomMiddleE", ResourceType = typeof(Analysis))]
        [GidImport(Name = "FIX_ROTATION_BM")]
        BottomMiddle,
        [Display(Name = "MiddleTopE", ResourceType = typeof(Analysis))]
        [GidImport(Name = "FIX_ROTATION_MT")]
        MiddleTop
    }
}
