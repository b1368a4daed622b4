/*
 * Pairs geometry for extrusion: 3D items hold a base and a target surface, and 2D items hold a
 * base and a target curve, each with an extrudability value. The geometry is fixed once
 * constructed, but the extrudability can still be changed.
 */
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    public class CcExtrudable3dItem
    {
        public CcExtrudable3dItem(GmSurface baseSurface, GmSurface oppositeSurface, CcExtrudability extrudability, bool isFEMeshExtrusion)
        {
            BaseSurface = baseSurface;
            // The opposite surface argument becomes the target surface.
            TargetSurface = oppositeSurface;
            Extrudability = extrudability;
            IsFEMeshExtrusion = isFEMeshExtrusion;
        }

        public GmSurface BaseSurface { get; private set; }
        public GmSurface TargetSurface { get; private set; }
        /// <summary>
        /// Public setter, so the extrudability can be updated after construction.
        /// </summary>
        public CcExtrudability Extrudability { get; set; }
        public bool IsFEMeshExtrusion { get; private set; }
    }

    public class CcExtrudable2dItem
    {
        public CcExtrudable2dItem(GmSimpleCurve baseCurve, GmSimpleCurve oppositeCurve, CcExtrudability extrudability)
        {
            BaseCurve = baseCurve;
            // The opposite curve argument becomes the target curve.
            TargetCurve = oppositeCurve;
            Extrudability = extrudability;
        }

        public GmSimpleCurve BaseCurve { get; private set; }
        public GmSimpleCurve TargetCurve { get; private set; }
        public CcExtrudability Extrudability { get; set; }
    }
}
