using Rhino.Geometry;

namespace CALMENO.GeometryLibrary.Interfaces
{
    /// <summary>
    /// Common interface for geometries of cylindrical shape.
    /// </summary>
    public interface ICylinder
    {
        /// <summary>
        /// Gets the maximum radius.
        /// </summary>
        double MaxRadius { get; }
    }
}
