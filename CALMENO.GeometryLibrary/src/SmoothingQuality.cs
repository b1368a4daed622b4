/*
 * Smoothing levels from Rawest to Finest, with Reinforcement first at 0.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    [Serializable]
    public enum SmoothingQuality
    {
        Reinforcement,
        Rawest,
        Raw,
        Normal,
        Fine,
        Finest,
    }
}
