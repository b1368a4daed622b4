using RennoVex;

namespace AtenaStudio.ObjectModel
{
    /// <summary>
    /// Analysis step state (stopped, analysing, etc.).
    /// </summary>
    public enum AnalysisStepState
    {
        /// <summary>
        /// None
        /// </summary>
        [DisplayStringAttribute("")]
        None,

        /// <summary>
        /// Analysing
        /// </summary>
        [DisplayStringAttribute("... Analysing ...")]
        Analysing,

        /// <summary>
        /// Analysed
        /// </summary>
        [DisplayStringAttribute("Analysed")]
        Analysed,

        /// <summary>
        /// Analysed & Saved
        /// </summary>
        [DisplayStringAttribute("Analysed & Saved")]
        AnalysedAndSaved,

        /// <summary>
        /// Interrupted
        /// </summary>
        [DisplayStringAttribute("Interrupted")]
        Interrupted,

        /// <summary>
        /// Interrupted & Saved
        /// </summary>
        [DisplayStringAttribute("Interrupted & Saved")]
        InterruptedAndSaved,
    }
}
