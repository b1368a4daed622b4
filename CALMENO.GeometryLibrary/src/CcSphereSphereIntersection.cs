/*
 * Results of intersecting two spheres: none, a touching point, a circle, or overlap.
 */
using System.ComponentModel.DataAnnotations;
using Rhino;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    public enum CcSphereSphereIntersection
    {
        None,
        Point,
        Circle,
        Overlap
    }
}
