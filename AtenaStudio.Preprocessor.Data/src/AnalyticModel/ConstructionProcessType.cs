/*
 * Lists the construction-process actions that can be applied: inactivating, activating, changing
 * the element type with or without a reset, and resetting alone. Display texts come from the
 * Analysis resource class.
 */
using AtenaStudio.Localization;
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    public enum ConstructionProcessType
    {
        [Display(Name = nameof(Analysis.InactivateE), ResourceType = typeof(Analysis))]
        Inactivate,
        [Display(Name = nameof(Analysis.ActivateE), ResourceType = typeof(Analysis))]
        Activate,
        [Display(Name = nameof(Analysis.ChangeElementTypeE), ResourceType = typeof(Analysis))]
        ChangeElementType,
        [Display(Name = nameof(Analysis.ChangeElementTypeResetE), ResourceType = typeof(Analysis))]
        ChangeElementTypeAndReset,
        [Display(Name = nameof(Analysis.ResetE), ResourceType = typeof(Analysis))]
        Reset
    }
}
