/*
 * Selects whether profile radii are applied, ignored or simplified; Apply is 0.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace CALMENO.GeometryLibrary
{
    [Serializable]
    public enum CcProfilesRadiuses
    {
        Apply = 0,
        Ignore = 1,
        Simplify = 2
    }
}
