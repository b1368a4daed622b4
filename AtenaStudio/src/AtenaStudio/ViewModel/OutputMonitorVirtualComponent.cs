using RennoVex;

namespace AtenaStudio.ViewModel
{
    /// <summary>
    /// Defines an output monitor component, which is not added to output monitor.
    /// </summary>
    internal class OutputMonitorVirtualComponent : OutputMonitorComponent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OutputMonitorVirtualComponent"/> class.
        /// </summary>
        /// <param name="name">
        /// Name of the monitor component.
        /// </param>
        public OutputMonitorVirtualComponent(string name)
            : base(name, "[-]", null)
        {
        }
    }
}
