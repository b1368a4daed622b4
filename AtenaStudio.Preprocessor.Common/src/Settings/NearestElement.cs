/*
 * Selects which nearest element is used, if any; No is value 0 and so the default.
 */
using AtenaStudio.Preprocessor.Attributes;
using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum denoting elements with nearest position
    /// </summary>
    public enum NearestElement
    {
        /// <summary>
        /// No has no GidImport attribute, unlike Node and IP, whose GidImport names are NODE and
        /// IP.
        /// </summary>
        [Display(Name = "NoE", ResourceType = typeof(Analysis))]
        No,
        [Display(Name = "NodeE", ResourceType = typeof(Analysis))]
        [GidImport(Name = "NODE")]
        Node,
        [Display(Name = "IpE", ResourceType = typeof(Analysis))]
        [GidImport(Name = "IP")]
        IP
    }
}
