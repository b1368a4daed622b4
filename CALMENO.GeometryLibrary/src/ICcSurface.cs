/*
 * Contract for surfaces: build SurfaceBOData with optional triangle and selection parts, report
 * bounds, kind and validity flags, and translate by a vector.
 */
namespace CALMENO.GeometryLibrary
{
    public interface ICcSurface
    {
        SurfaceBOData CreateSurfaceBOData(bool createTriasBOData, bool createSelectionBOData);

        CcBoundingBox BoundingBox { get; }

        bool IsParametric { get; }

        bool IsPlanar { get; }

        bool IsValid { get; }

        CcSurfaceType SurfaceType { get; }

        bool Translate(CcVector3d delta);
    }
}
