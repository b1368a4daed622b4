/*
 * Exposes the radius and center of the sphere behind a sphere-shaped geometry.
 */
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary.Interfaces
{
    public interface ISphere
    {
        double SphereRadius { get; }
        Point3d SphereCenter { get; }
    }
}
