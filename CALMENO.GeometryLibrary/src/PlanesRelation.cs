/*
 * Outcomes of comparing two planes; each tolerance-based relation has a ZeroTolerance counterpart
 * compared with zero tolerance, plus Unknown and Invalid.
 */
using System;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    [Serializable]
    public enum PlanesRelation
    {
        Unknown,
        Invalid,
        Equal,
        Intersect,
        Inverse,
        InverseOverlap,
        InverseParallel,
        Overlap,
        Parallel,
        ZeroToleranceEqual,
        ZeroToleranceInverse,
        ZeroToleranceInverseOverlap,
        ZeroToleranceInverseParallel,
        ZeroToleranceOverlap,
        ZeroToleranceParallel
    }
}
