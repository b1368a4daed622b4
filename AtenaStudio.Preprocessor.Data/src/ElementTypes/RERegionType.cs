using System.ComponentModel.DataAnnotations;
using AtenaStudio.Preprocessor.Ifc;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Enumeration of 2D reinforcement element group sub types
    /// @apidoc S-02-02-15 - Enumeration of 2D reinforcement element group sub types
    /// @apidoc  Enumeration of 2D reinforcement element group sub types
    /// </summary>
    public enum RERegionType
    {
        /// <summary>
        /// None carries neither a label nor an Ifc attribute.
        /// </summary>
        None,
        [Display(Name = "Discrete reinforcement")]
        [Ifc]
        DiscreteReinforcement,
        [Display(Name = "Smeared reinforcement")]
        [Ifc]
        SmearedReinforcement
    }
}
