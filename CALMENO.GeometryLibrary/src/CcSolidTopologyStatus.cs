/*
 * Records whether a solid's topology was checked; NotTested is 0.
 */
using System;

namespace CALMENO.GeometryLibrary
{
    [Serializable]
    public enum CcSolidTopologyStatus
    {
        NotTested = 0,
        Invalid = 1,
        Valid = 2
    }
}
