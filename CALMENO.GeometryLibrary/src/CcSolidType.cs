/*
 * Classifies solids by how they are defined, from blocks and extrusions to faceted or general
 * breps, revolved and ruled solids; Unknown is 0.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Rhino;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    [Serializable]
    public enum CcSolidType
    {
        Unknown = 0,
        Block = 1,
        Extruded = 2,
        ExtrudedProfile = 3,
        FacetedBrep = 4,
        GeneralBrep = 5,
        Revolved = 6,
        RevolvedProfile = 7,
        Ruled = 8,
        MacroElement = 9
    }
}
