/*
 * Methods for choosing where a curve is divided, each with a display label; None, 0, means no
 * subdivision.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Rhino;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Numbers are explicit so stored values stay stable; new methods go after Length, 7, to keep
    /// existing numbers.
    /// </summary>
    [Serializable]
    public enum CcSubdivisionMethod_Curves
    {
        [Display(Name = "None")]
        None = 0,
        [Display(Name = "Number of divisions")]
        Divisions = 1,
        [Display(Name = "Near point")]
        NearPoint = 2,
        [Display(Name = "Normalized parameter")]
        NormalizedParameter = 3,
        [Display(Name = "Parameter")]
        Parameter = 4,
        [Display(Name = "Relative length")]
        RelativeLength = 5,
        [Display(Name = "Step length")]
        StepLength = 6,
        [Display(Name = "Length")]
        Length = 7
    }
}
