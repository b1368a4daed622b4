/*
 * Shape used for a point, a circle or a square; Unset, 0, means none is chosen.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Rhino;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    [Serializable]
    public enum PointShape
    {
        Unset,
        Circle,
        Square
    }
}
