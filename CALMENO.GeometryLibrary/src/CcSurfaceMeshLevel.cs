/*
 * Declares surface mesh levels as power-of-two flags that combine with bitwise OR, None being the
 * empty set.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Rhino;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// All is 2 | 4 | 8 | 16 | 32 | 64 = 126. It excludes VerticesOnly (1) and None (0).
    /// </summary>
    [Flags]
    [Serializable]
    public enum CcSurfaceMeshLevel
    {
        /// <summary>
        /// HasFlag(None) is true for every value, so check for None with equality.
        /// </summary>
        None = 0,
        VerticesOnly = 1,
        Triangles = 2,
        MeshLines = 4,
        SurfaceLines = 8,
        ContourLines = 16,
        SelectionLines = 32,
        ControlLines = 64,
        All = Triangles | MeshLines | SurfaceLines | ContourLines | SelectionLines | ControlLines
    }
}
