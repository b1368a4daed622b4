using Rhino.Geometry;

namespace CALMENO.GeometryLibrary.Interfaces
{
    /// <summary>
    /// Common interface for geometries built from regular polygonal shapes- i.e. square, pentagon, hexagon,... with equal sides.
    /// </summary>
    public interface IRegular
    {
        /// <summary>
        /// Gets the circumradius value.
        /// </summary>
        double Circumradius { get; }

        /// <summary>
        /// Gets the number of segments.
        /// </summary>
        int NumSegments { get; }
    }
}
