/*
 * Names the ways geometry is projected: onto closest points, or along a vector given as start and
 * end points, as a direction, or as a surface normal.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Rhino;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    [Serializable]
    public enum CcProjectingMethods
    {
        [Display(Name = "Closest points")]
        ClosestPoints = 0,
        [Display(Name = "By vector - start & end")]
        ByVector_StartEnd = 1,
        [Display(Name = "By vector - direction")]
        ByVector_Direction = 2,
        [Display(Name = "By vector - surface normal")]
        ByVector_SurfaceNormal = 3
    }
}
