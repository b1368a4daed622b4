/*
 * Selects the space a model works in: 3D, 2D or axisymmetric; Space3D is 0.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Rhino;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    [Serializable]
    public enum CcSpaceMode
    {
        Space3D = 0,
        Space2D = 1,
        Axisymmetric = 2
    }
}
