/*
 * Classifies surfaces by definition, such as circular, extruded, NURBS, planar or revolved, and
 * also lists Hole and Trim; Unknown is 0.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Rhino;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    [Serializable]
    public enum CcSurfaceType
    {
        Unknown = 0,
        Circular = 1,
        Elliptic = 2,
        Extruded = 3,
        Nurbs = 4,
        Planar = 5,
        Polygonal = 6,
        Profile = 7,
        Rectangular = 8,
        RegularPolygonal = 9,
        Revolved = 10,
        Ruled = 11,
        Hole = 12,
        Trim = 13,
        MacroElement = 14
    }
}
