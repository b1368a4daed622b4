using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum describing options for deletion of old files when a new analysis is to be launched.
    /// </summary>
    public enum OldResultsDeletion
    {
        /// <summary>
        /// Ask is the first member and therefore the default, so unless the setting is changed the
        /// user is asked before old results are deleted.
        /// </summary>
        [Display(Name = "AskE", ResourceType = typeof(Analysis))] Ask,
        [Display(Name = "DeleteE", ResourceType = typeof(Analysis))] Delete,
        [Display(Name = "KeepE", ResourceType = typeof(Analysis))] Keep
    }
}
