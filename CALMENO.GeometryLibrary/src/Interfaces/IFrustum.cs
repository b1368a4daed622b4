using Rhino.Geometry;

namespace CALMENO.GeometryLibrary.Interfaces
{
    /// <summary>
    /// Common interface for geometries having its upper face being down-scaled. Height of part between faces
    /// must be continuously changing value.
    /// </summary>
    public interface IFrustum
    {
        /// <summary>
        /// Gets the height of the part with changing radius.
        /// </summary>
        double FrustumHeight { get; }

        /// <summary>
        /// Gets the top plane.
        /// </summary>
        Plane TopPlane { get; }
    }
}
