namespace AtenaStudio.ObjectModel
{
    /// <summary>
    /// Atena analysis module which defines the algorithm for solving the equilibrium/evolution equations.
    /// </summary>
    public enum AtenaModule
    {
        /// <summary>
        /// Module for static analysis.
        /// </summary>
        Statics,

        /// <summary>
        /// Module for dynamic analysis.
        /// </summary>
        Dynamics,

        /// <summary>
        /// Module for transport analysis.
        /// </summary>
        Transport,

        /// <summary>
        /// Module for creep analysis.
        /// </summary>
        Creep,
    }
}
