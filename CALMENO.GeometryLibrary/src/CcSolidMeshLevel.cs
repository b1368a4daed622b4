/*
 * Flags choosing which mesh data of a solid to build; each value is a power of two, so they
 * combine.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Rhino;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    [Flags]
    [Serializable]
    public enum CcSolidMeshLevel
    {
        VerticesOnly = 1,
        SelectionLines = 2,
        ContourLines = 4,
        SurfaceLines = 8,
        /// <summary>
        /// All is 14 and leaves out VerticesOnly, so All | VerticesOnly is 15.
        /// </summary>
        All = SelectionLines | ContourLines | SurfaceLines
    }
}
