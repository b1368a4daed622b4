/*
 * Represents a flat surface bounded by any chain of simple curves. It is built either from an
 * existing surface brep through the internal Create, or from caller-supplied outer curves through
 * the public Create, which stores the curves and calls the inherited CreateGeometry. CreateBrep
 * sorts the curves into an ordered, oriented outer loop. UpdateBrep then traces a polygon along
 * that loop and takes the brep's bounding box, area, centroid, normal and plane from it. Validity
 * depends only on holding more than one outer curve.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CALMENO.GeometryLibrary
{
    [DebuggerDisplay("Planar surface Id = {Id}, " +
        "Edges = {SurfaceBrep.OuterBoundary.Edges.Count}, " +
        "Vertices = {SurfaceBrep.OuterBoundary.Vertices.Count}")]
    public class CcPlanarSurface : CcSurface
    {
        #region Constructors & Factories

        protected CcPlanarSurface() : base(CcGlobals.NewFaceId())
        {
        }

        protected CcPlanarSurface(CcPlanarSurface surface, bool copyHoles)
           : base(surface, copyHoles)
        {
            // The curve list is rebuilt from the outer boundary of the brep that the base
            // constructor set up, not copied from surface.OuterCurves.
            OuterCurves = SurfaceBrep.OuterBoundary.Edges.ToList();
        }

        internal static CcPlanarSurface Create(CcSurfaceBrep brep)
        {
            // A brep that fails validation for a planar surface yields null instead of an
            // exception.
            if (!ValidateBrep(brep, CcSurfaceType.Planar, nameof(Create))) return null;

            CcPlanarSurface surface = new CcPlanarSurface();
            LinkGeometryWithBrep(surface, brep);

            // UpdateBrep fails when the outline polygon traced from the edges is invalid; the
            // half-built surface is then dropped.
            if (!surface.UpdateBrep(brep)) return null;
            // OuterCurves is taken from the brep's edges, so its order matches the boundary loop.
            surface.OuterCurves = brep.OuterBoundary.Edges.ToList();

            if (!CreateMeshAndBOData(surface, CcSurfaceType.Planar, nameof(Create)))
                return null;
            FinishCreatingGeometryFromBrep(surface, brep);
            return surface;
        }

        public static CcPlanarSurface Create(IEnumerable<CcSimpleCurve> outerCurves)
        {
            // Null or empty input yields null; Count() enumerates the sequence once here and again
            // in the loop below.
            if (outerCurves == null || outerCurves.Count() < 1)
            {
                return null;
            }

            foreach (CcSimpleCurve c in outerCurves)
            {
                // One null or invalid curve rejects the whole set.
                if (c == null || !c.IsValid)
                {
                    return null;
                }
            }

            // ToList gives the surface its own list, so later changes to the caller's collection
            // do not reach it; the curve objects themselves are shared.
            CcPlanarSurface surface = new CcPlanarSurface()
            {
                OuterCurves = outerCurves.ToList()
            };

            surface.CreateGeometry();
            return surface;
        }

        #endregion

        #region Public Properties

        public List<CcSimpleCurve> OuterCurves { get; internal set; }

        public override CcSurfaceType SurfaceType => CcSurfaceType.Planar;

        public override T3dFaceType T3dFaceType => T3dFaceType.Patch;

        public override bool IsQuad => false;

        public override bool IsPlanarQuad => false;

        #endregion

        #region Methods

        internal override CcBrep CreateBrep()
        {
            CcSurfaceBrep brep = new CcSurfaceBrep(this);

            List<CcSimpleCurve> edges;
            List<bool> orientations;
            List<CcPoint> vertices;

            // SortCurves returns the edges in loop order, a direction flag per edge and the loop
            // vertices; if any of the three is null, no brep is produced.
            edges = CcCurvesHelper.SortCurves(OuterCurves, out orientations, out vertices);

            if (edges == null || orientations == null || vertices == null) return null;

            brep.OuterBoundary.Edges.AddRange(edges);
            brep.OuterBoundary.EdgesOrientations = orientations;
            brep.OuterBoundary.Vertices.AddRange(vertices);

            if (!UpdateBrep(brep)) return null;

            return brep;
        }

        public override bool UpdateBrep(CcBrep brep)
        {
            CcSurfaceBrep surfaceBrep = brep as CcSurfaceBrep;

            CcPolygon outlinePolyline = new CcPolygon(
                CcSurfaceAnalyzer.CreateOutlinePolyline(
                    surfaceBrep.OuterBoundary.Edges,
                    surfaceBrep.OuterBoundary.EdgesOrientations),
                true);

            if (!outlinePolyline.IsValid)
            {
                return false;
            }

            CcPlane plane = outlinePolyline.Plane;

            surfaceBrep.BoundingBox = outlinePolyline.BoundingBox;

            CcPolygonProperties polylineProperties = new CcPolygonProperties(outlinePolyline);

            surfaceBrep.Area = outlinePolyline.Area;
            // Falls back to the polygon's Center when the internal centroid comes back Unset.
            surfaceBrep.Centroid = polylineProperties.InternalCentroid != CcPoint3d.Unset ?
                polylineProperties.InternalCentroid : outlinePolyline.Center;
            // On a flat surface the plane normal serves as the normal at the centroid.
            surfaceBrep.NormalAtCentroid = plane.Normal;
            surfaceBrep.Plane = plane;

            surfaceBrep.SurfaceBrepType = CcSurfaceBrepType.Planar;
            return true;
        }

        public override CcSurface DuplicateSurface(bool copyHoles)
        {
            if (!IsValid) return null;

            return new CcPlanarSurface(this, copyHoles);
        }

        protected override bool GetIsValid()
        {
            // A null list gives null > 1, which is false, so a surface without curves is invalid.
            return OuterCurves?.Count > 1; // Can't be exactly 1
        }

        protected override void ValidateObject()
        {
        }

        #endregion

        #region V1     

        internal override void ValidateVectorV1(CcShell2dProperties shellProperties)
        {
            // Without a valid plane the shell properties are marked invalid and the planar V1
            // check is skipped.
            if (!Plane.IsValid)
            {
                shellProperties.IsValid = false;
                return;
            }

            ValidateVectorV1Planar(shellProperties);
        }

        public override string ToString()
        {
            StringBuilder boundaryId = new StringBuilder();

            if (OuterCurves != null)
            {
                for (int i = 0; i < OuterCurves.Count; i++)
                {
                    boundaryId.Append($"{OuterCurves[i].Id}");
                    // Puts ", " after every id but the last; ids 5, 7, 9 give "edges=5, 7, 9".
                    if (OuterCurves[i] != OuterCurves[OuterCurves.Count - 1]) boundaryId.Append(", ");
                }
            }

            return string.Format(CultureInfo.InvariantCulture,
                "Planar surface ID={0} (edges={1})", Id, boundaryId.ToString());
        }
        #endregion
    }
}
