using RennoVex;

namespace AtenaStudio.ObjectModel
{
    /// <summary>
    /// Monitor/plot type on selected nodes, elements or element integration points.
    /// </summary>
    public enum MonitorType
    {
        /// <summary>
        /// Not monitored
        /// </summary>
        None,

        /// <summary>
        /// Monitor (time dependent)
        /// </summary>
        [DisplayStringAttribute("Monitor (time dependent)")]
        MonitorTimeDependent,

        /// <summary>
        /// Plot (time independent)
        /// </summary>
        [DisplayStringAttribute("Plot (time independent)")]
        PlotTimeIndependent,
    }
}
