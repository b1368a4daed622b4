using RennoVex;

namespace AtenaStudio.ObjectModel
{
    /// <summary>
    /// Options for tracking time profile.
    /// </summary>
    public enum TrackingOptions
    {
        /// <summary>
        /// Do not track
        /// </summary>
        None,

        /// <summary>
        /// After each iteration
        /// </summary>
        [DisplayStringAttribute("Each iteration")]
        EachIteration,

        /// <summary>
        /// After each step
        /// </summary>
        [DisplayStringAttribute("Each step")]
        EachStep,
    }
}
