/*
 * Tells whether a profile's result is treated as a planar area or as a curve only.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace CALMENO.GeometryLibrary
{
    [Serializable]
    public enum CcProfileResultingType
    {
        [Display(Name = "Area  (considered to be planar surface)")]
        Area = 0,

        [Display(Name = "Curve  (considered to be curve only)")]
        Curve = 1
    }
}
