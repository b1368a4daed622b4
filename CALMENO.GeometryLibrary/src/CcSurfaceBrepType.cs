/*
 * Classifies surface boundary representations, including conic and ruled variants, shells and
 * sub-shells; -2 and -1 mark unresolved and invalid states rather than surface kinds, and Unknown
 * is 0.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Rhino;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    [Serializable]
    public enum CcSurfaceBrepType
    {
        Unresolved = -2,
        Invalid = -1,
        Unknown = 0,
        Circle = 1,
        Conic0v2 = 2,
        Conic1v0 = 3,
        Conic2v1 = 4,
        Ellipse = 5,
        Extruded = 6,
        Nurbs = 7,
        Planar = 8,
        Polygon = 9,
        Rectangle = 10,
        RegularPolygon = 11,
        Revolved = 12,
        Ruled01 = 13,
        Ruled02 = 14,
        Ruled12 = 15,
        Ruled13 = 16,
        SubShell = 17,
        Shell = 18,
        MacroElement = 19
    }
}
