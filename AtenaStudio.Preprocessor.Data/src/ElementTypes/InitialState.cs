using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Specifies the initial state for the REBarGroup elements
    /// </summary>
    public enum InitialState
    {
        /// <summary>
        /// Default comes first and is therefore the zero value of a new field.
        /// </summary>
        [Display(Name = "Default processing")]
        Default,

        [Display(Name = "Only into solid")]
        OnlyIntoSolid,

        [Display(Name = "Only into reinforcement")]
        OnlyIntoReinf
    }
}
