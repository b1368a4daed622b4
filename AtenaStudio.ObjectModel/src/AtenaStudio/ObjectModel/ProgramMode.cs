using RennoVex;

namespace AtenaStudio.ObjectModel
{
    /// <summary>
    /// Existing analysis phases.
    /// </summary>
    public enum ProgramMode
    {
        /// <summary>
        /// Do nothing.
        /// </summary>
        None,

        /// <summary>
        /// Preprocessor analysis phase.
        /// </summary>
        [DisplayStringAttribute(ResourceKey = "AnalysisPhase_Preprocessor")]
        Preprocessor,

        /// <summary>
        /// Runtime analysis phase.
        /// </summary>
        [DisplayStringAttribute(ResourceKey = "AnalysisPhase_Runtime")]
        Runtime,

        /// <summary>
        /// Postprocessor analysis phase.
        /// </summary>
        [DisplayStringAttribute(ResourceKey = "AnalysisPhase_Postprocessor")]
        Postprocessor,
        ParametricCalculation
    }
}
