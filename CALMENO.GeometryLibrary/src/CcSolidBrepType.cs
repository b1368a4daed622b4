/*
 * Classifies solid boundary representations; the negative values -2 and -1 mark unresolved and
 * invalid states rather than kinds of solid, and Unknown is 0.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Rhino;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    [Serializable]
    public enum CcSolidBrepType
    {
        Unresolved = -2,
        Invalid = -1,
        Unknown = 0,
        Extruded = 1,
        Faceted = 2,
        General = 3,
        Revolved = 4,
        Ruled = 5,
        MacroElement = 6
    }
}
