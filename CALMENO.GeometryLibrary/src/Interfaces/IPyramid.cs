using Rhino.Geometry;

namespace CALMENO.GeometryLibrary.Interfaces
{
    /// <summary> Common interface for geometries built on pyramid-like shapes. </summary>
    public interface IPyramid
    {
        /// <summary>
        /// Gets the apex point.
        /// </summary>
        Point3d Apex { get; }
    }
}
