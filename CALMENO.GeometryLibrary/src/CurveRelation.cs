/*
 * Result of testing a curve against another shape: inside, outside or intersecting, with Unknown
 * as 0.
 */
using System;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    [Serializable]
    public enum CurveRelation
    {
        Unknown,
        Inside,
        Outside,
        Intersects
    }
}
