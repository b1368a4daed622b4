using RennoVex;

namespace AtenaStudio.ObjectModel
{
    /// <summary>
    /// Entities which can be selected in viewport.
    /// </summary>
    public enum EntitiesToSelect
    {
        /// <summary>
        /// Select nothing
        /// </summary>
        None,

        /// <summary>
        /// Select nodes
        /// </summary>
        [DisplayStringAttribute("Nodes")]
        Nodes,

        /// <summary>
        /// Select elements
        /// </summary>
        [DisplayStringAttribute("Elements")]
        Elements,

        /// <summary>
        /// Select element integration points
        /// </summary>
        [DisplayStringAttribute("Element IPs")]
        ElementIps,
    }
}
