/*
 * Rounds each point coordinate to five decimal places, so 1.234567 becomes 1.23457.
 */
using CALMENO.GeometryLibrary;
using System;

namespace AtenaStudio.Preprocessor.Ifc.Shared
{
    public static class RhinoExtensions
    {
        public static CcPoint3d Round(this CcPoint3d point)
        {
            return new CcPoint3d(Math.Round(point.X, 5), Math.Round(point.Y, 5), Math.Round(point.Z, 5));
        }
    }
}
