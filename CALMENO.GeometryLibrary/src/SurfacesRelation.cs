/*
 * Outcomes of comparing two surfaces, from duplicates and overlaps to touching at an edge or
 * vertex, or being separate.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    [Serializable]
    public enum SurfacesRelation
    {
        Unknown,
        Invalid,
        Duplicate,
        EdgeConnected,
        Inside,
        Intersect,
        Overlap,
        Parallel,
        Separate,
        VertexConnected
    }
}
