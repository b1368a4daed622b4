/*
 * Exposes the planes that clip a truncated geometry.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary.Interfaces
{
    public interface ITruncated
    {
        IEnumerable<Plane> ClippingPlanes { get; }
    }
}
