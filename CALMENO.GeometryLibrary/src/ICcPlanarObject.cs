/*
 * Declares an obsolete contract for objects that expose a CcPlane.
 */
using System;

namespace CALMENO.GeometryLibrary
{
    [Obsolete]
    public interface ICcPlanarObject
    {
        #region Properties
        CcPlane Plane { get; }
        #endregion
    }
}
