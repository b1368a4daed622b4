using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Represents the CcEllipticSurface class.
    /// </summary>
    public class CcEllipticSurface : CcSurface
    {
        #region Constructors

        #region Parameterless

        /// <summary>
        /// Prevents a default instance of the <see cref="CcEllipticSurface" /> class from being created. Used in cloning and de-serialization.
        /// </summary>
        protected CcEllipticSurface()
            : base(CcGlobals.NewFaceId(), [])
        {
        }

        #endregion

        #region Internal

        /// <summary>
        /// Initializes a new instance of the <see cref="CcEllipticSurface" /> class. Only use internally, i.e. from the <see cref="CcBrep" /> class.
        /// </summary>
        /// <param name="ellipseCurve">An ellipse curve.</param>
        /// <param name="id">The id.</param>
        /// <param name="parentSolidsIds">The parent solids ids.</param>
        internal CcEllipticSurface(CcEllipseCurve ellipseCurve, int id, params CcGeometryBase[] parentSolidsIds)
            : this(ellipseCurve, id, parentSolidsIds != null ? parentSolidsIds.ToList() : null)
        {
        }

        internal CcEllipticSurface(CcEllipseCurve ellipseCurve, int id, IEnumerable<CcGeometryBase>? parentSolidsIds = null)
            : base(id, parentSolidsIds)
        {
            // An invalid curve is not stored, leaving the base curve null and the surface invalid.
            BaseCurve = ellipseCurve.IsValid ? ellipseCurve : null;
            BaseCurve?.CreateGeometry();
        }

        private CcEllipticSurface(CcEllipticSurface other, bool copyHoles)
            : base(other, copyHoles)
        {
            // The copy's outer boundary edges are matched to the source's by position, so the base
            // curve is found at the same index it held in the source brep.
            BaseCurve = SurfaceBrep.OuterBoundary.Edges[other.SurfaceBrep.OuterBoundary.Edges.IndexOf(other.BaseCurve)] as CcEllipseCurve;
        }

        #endregion

        #region Create from brep

        /// <summary>
        /// Creates an elliptic surface from a brep.
        /// </summary>
        /// <param name="brep">The brep.</param>
        /// <returns>A CcEllipticSurface.</returns>
        internal new static CcEllipticSurface? Create(CcSurfaceBrep brep)
        {
            if (!ValidateBrep(brep, CcSurfaceType.Elliptic, nameof(Create)))
            {
                return null;
            }

            // The parameterless constructor takes a fresh face id; the brep is linked afterwards.
            var surface = new CcEllipticSurface();
            LinkGeometryWithBrep(surface, brep);

            // A brep of elliptic type has its ellipse as the first outer boundary edge; a
            // different curve type yields a null base curve.
            surface.BaseCurve = brep.OuterBoundary.Edges[0] as CcEllipseCurve;

            if (!CreateMeshAndBOData(surface, CcSurfaceType.Elliptic, nameof(Create)))
            {
                return null;
            }

            // calculate area and bounding box
            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox) ||
                !CcGlobals.FastMode.HasFlag(CcFastMode.NoArea))
            {
                brep.CalculateAreaAndBBFromMesh(); /* by mesh vertices */
            }

            // properties
            FinishCreatingGeometryFromBrep(surface, brep);

            // result
            return surface;
        }

        #endregion

        #region Create from ellipse

        /// <summary>
        /// Creates an elliptic surface from an ellipse.
        /// </summary>
        /// <param name="ellipse">An ellipse.</param>
        /// <param name="initLog">If true, do reset the cumulative message log.</param>
        /// <returns>A CcEllipticSurface.</returns>
        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Not yet in use")]
        private static CcEllipticSurface? Create(CcEllipse ellipse, bool initLog)
        {
            // With the log active, validation goes through it and any logged error aborts
            // creation; otherwise only IsValid is checked.
            if (CcMessageLog.Active)
            {
                // Nested calls pass false so the log started by the caller is kept.
                if (initLog) CcMessageLog.Init(0, CcSurfaceType.Elliptic, nameof(Create));
                CcMessageLog.ValidateCcEllipse(nameof(ellipse), ellipse);
                if (CcMessageLog.HasErrors) { return null; }
            }
            else if (!ellipse.IsValid)
            {
                return null;
            }

            var surface = new CcEllipticSurface()
            {
                BaseCurve = CcEllipseCurve.Create(ellipse)
            };
            surface.CreateGeometry();

            return surface;
        }

        /// <summary>
        /// Creates an elliptic surface from an ellipse.
        /// </summary>
        /// <param name="ellipse">An ellipse.</param>
        /// <returns>A CcEllipticSurface.</returns>
        public static CcEllipticSurface? Create(CcEllipse ellipse)
        {
            return Create(ellipse, true);
        }
        #endregion

        #region Create from CcEllipseCurve

        /// <summary>
        /// Creates an elliptic surface from an ellipse curve.
        /// </summary>
        /// <param name="ellipseCurve">An ellipse curve.</param>
        /// <returns>A CcEllipticSurface.</returns>
        public static CcEllipticSurface? Create(CcEllipseCurve? ellipseCurve)
        {
            if (CcMessageLog.Active)
            {
                // Each public factory resets the log before validating.
                CcMessageLog.Init(0, CcSurfaceType.Elliptic, nameof(Create));
                CcMessageLog.ValidateOtherObject(nameof(ellipseCurve), ellipseCurve);
                if (CcMessageLog.HasErrors) { return null; }
            }
            else if (ellipseCurve == null || !ellipseCurve.IsValid)
            {
                return null;
            }

            var surface = new CcEllipticSurface()
            {
                BaseCurve = ellipseCurve
            };
            surface.CreateGeometry();

            return surface;
        }
        #endregion

        #region Create from CcEllipticSurface

        /// <summary>
        /// Creates an elliptic surface from an existing (valid) elliptic surface.
        /// </summary>
        /// <param name="ellipticSurface">An elliptic surface.</param>
        /// <returns>A CcEllipticSurface.</returns>
        public static new CcEllipticSurface? Create(CcEllipticSurface? ellipticSurface)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcSurfaceType.Elliptic, nameof(Create));
                CcMessageLog.ValidateOtherObject(nameof(ellipticSurface), ellipticSurface);
                if (CcMessageLog.HasErrors) { return null; }
            }
            else if (ellipticSurface == null || !ellipticSurface.IsValid)
            {
                return null;
            }

            // Only the ellipse is copied, so the new surface gets its own base curve and no holes,
            // unlike DuplicateSurface.
            return Create(ellipticSurface.Ellipse, false);
        }
        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// The base curve of the elliptic surface, i.e. a CcEllipseCurve.
        /// </summary>
        public CcEllipseCurve BaseCurve { get; internal set; } = null!;

        /// <summary>
        /// The ellipse of the elliptic surface.
        /// </summary>
        public CcEllipse Ellipse => BaseCurve == null ? CcEllipse.Unset : BaseCurve.Ellipse;

        /// <summary>
        /// Gets the surface type, i.e. CcSurfaceType.Elliptic.
        /// </summary>
        public override CcSurfaceType SurfaceType => CcSurfaceType.Elliptic;

        /// <summary>
        ///  Gets the T-Splines type, i.e. 0 (Quad), 1 (Ngon), or 2 (Patch).
        /// </summary>
        public override T3dFaceType T3dFaceType => T3dFaceType.Patch;

        /// <summary>
        /// Gets a value indicating whether this surface is a quad, i.e. false.
        /// </summary>
        public override bool IsQuad => false;

        /// <summary>
        /// Gets a value indicating whether this surface is a planar quad, i.e. false.
        /// </summary>
        public override bool IsPlanarQuad => false;

        #endregion

        #region Methods

        /// <summary>
        /// Replaces the outer boundary edge at the specified index with the new edge.
        /// </summary>
        /// <param name="newEdge">The edge to be used to replace an existing outer boundary edge.</param>
        /// <param name="index">The index in the list of outer boundary edges.</param>
        /// <param name="orientation">The orientation of the new edge.</param>
        /// <returns>
        /// True if one outer boundary edge has been replaced.
        /// </returns>
        public override bool ReplaceOuterBoundaryEdge(CcSimpleCurve newEdge, int index, bool orientation)
        {
            // This must be read before the base call, because afterwards the list holds the new
            // edge and the comparison with the old base curve would fail.
            bool isBaseCurveEdge = BaseCurve == SurfaceBrep.OuterBoundary.Edges[index];
            bool ok = base.ReplaceOuterBoundaryEdge(newEdge, index, orientation);
            if (ok)
            {
                // A replacement that is not an ellipse curve leaves the base curve null, which
                // makes the surface invalid through GetIsValid.
                if (isBaseCurveEdge) BaseCurve = newEdge as CcEllipseCurve;
            }
            return ok;
        }

        /// <summary>
        /// Replaces all outer boundary edges with new edges.
        /// </summary>
        /// <param name="newEdges">The new edges.</param>
        /// <param name="newOrientations">The new orientations.</param>
        /// <returns>
        /// True if at least one outer boundary edge has been replaced.
        /// </returns>
        public override bool ReplaceAllOuterBoundaryEdges(List<CcSimpleCurve> newEdges, List<bool> newOrientations)
        {
            int isBaseCurveEdgeIndex = SurfaceBrep.OuterBoundary.Edges.IndexOf(BaseCurve);
            bool ok = base.ReplaceAllOuterBoundaryEdges(newEdges, newOrientations);
            if (ok && isBaseCurveEdgeIndex >= 0)
            {
                // The index was taken before replacement, so the new base curve is whatever edge
                // now sits at the old base curve's position; if the base curve was not an outer
                // edge the index is -1.
                BaseCurve = SurfaceBrep.OuterBoundary.Edges[isBaseCurveEdgeIndex] as CcEllipseCurve;
            }
            // The result of the base call is returned.
            return ok;
        }

        #region CreateBrep and UpdateBrep

        /// <summary>
        /// Creates the brep for an elliptic surface.
        /// </summary>
        /// <returns>
        /// A CcBrep.
        /// </returns>
        internal override CcBrep? CreateBrep()
        {
            if (BaseCurve == null || !BaseCurve.IsValid) { return null; }

            var brep = new CcSurfaceBrep(this)
            {
                SurfaceBrepType = CcSurfaceBrepType.Ellipse
            };
            // Area, bounding box, centroid and plane are derived from the ellipse itself rather
            // than from a mesh.
            if (!UpdateBrep(brep)) { return null; }

            // The single ellipse edge forms the whole outer boundary, oriented forward, with its
            // start and end vertices.
            brep.OuterBoundary.Edges.Add(BaseCurve);
            brep.OuterBoundary.EdgesOrientations.Add(true);
            brep.OuterBoundary.Vertices.Add(BaseCurve.VertexAtStart);
            brep.OuterBoundary.Vertices.Add(BaseCurve.VertexAtEnd);

            return brep;
        }

        /// <summary>
        /// Updates the brep.
        /// </summary>
        /// <param name="brep">The brep.</param>
        /// <returns>True if valid.</returns>
        public override bool UpdateBrep(CcBrep brep)
        {
            var surfaceBrep = brep as CcSurfaceBrep;

            // general properties
            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoArea))
            {
                // Area and bounding box are skipped in the matching fast modes, leaving whatever
                // values the brep held before.
                surfaceBrep!.Area = Ellipse.GetArea();
            }

            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox))
            {
                surfaceBrep!.BoundingBox = Ellipse.GetBoundingBox(true);
            }

            // surface properties
            surfaceBrep!.Centroid = Ellipse.Center;
            // The normal at the centroid is the plane's z-axis, since the surface is flat.
            surfaceBrep.NormalAtCentroid = Ellipse.Plane.ZAxis;
            surfaceBrep.Plane = Ellipse.Plane;

            return true;
        }

        #endregion

        /// <summary>
        /// Duplicates this elliptic surface (including the parent brep).
        /// </summary>
        /// <param name="copyHoles">
        /// Gets a value indicating whether the holes (inner boundaries) of this surface are to be copied.
        /// Holes are always copied if the surface brep is already assigned to a solid.
        /// </param>
        /// <returns>
        /// A new CcEllipticSurface.
        /// </returns>
        public override CcSurface? DuplicateSurface(bool copyHoles)
        {
            return IsValid ? new CcEllipticSurface(this, copyHoles) : null;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// Logs a message if invalid.
        /// </summary>
        /// <returns>
        /// True if this instance is valid.
        /// </returns>
        protected override bool GetIsValid()
        {
            return BaseCurve != null && BaseCurve.IsValid && Ellipse.IsValid;
        }

        /// <summary>
        /// Validates the object.
        /// </summary>
        protected override void ValidateObject()
        {
            CcMessageLog.ValidateOtherObject(nameof(BaseCurve), BaseCurve);
            // The ellipse is checked only once the base curve passed, since the ellipse is read
            // from it.
            if (CcMessageLog.HasErrors) { return; }

            CcMessageLog.ValidateCcEllipse(nameof(Ellipse), Ellipse);
        }

        #region LCS

        /// <summary>
        /// Creates the LCSs for a 2D shell based upon a specific elliptic surface.
        /// </summary>
        /// <param name="shellProperties">The shell properties.</param>
        internal override void CreateLCSs(CcShell2dProperties shellProperties)
        {
            if (!shellProperties.IsValid) shellProperties.LCSs = null;
            else
            {
                // The four extra systems sit at 90 percent of each semi-axis, inside the boundary;
                // with semi-axes 10 and 4 they lie at (9,0), (0,3.6), (-9,0) and (0,-3.6) in the
                // ellipse plane.
                double fac = 0.9;

                // A reversed shell flips the local z-axis so the systems follow the shell
                // orientation, not the stored normal.
                var zAxis = shellProperties.OrientationReversed ? -NormalAtCentroid : NormalAtCentroid;
                CcOrthonormalXYZ axes1 = CcOrthonormalXYZ.CreateFromZX(zAxis, shellProperties.VectorV1);
                // Without a valid frame no system can be built, so the list is cleared rather than
                // left empty.
                if (!axes1.IsValid)
                {
                    shellProperties.LCSs = null;
                    return;
                }

                // These points are in ellipse-plane coordinates and are mapped to world space by
                // Plane.PointToWorld below.
                var p1 = new CcPoint3d(fac * Ellipse.SemiaxisX, 0, 0);
                var p2 = new CcPoint3d(0, fac * Ellipse.SemiaxisY, 0);
                var p3 = new CcPoint3d(-fac * Ellipse.SemiaxisX, 0, 0);
                var p4 = new CcPoint3d(0, -fac * Ellipse.SemiaxisY, 0);

                // All five systems share the same axes and differ only in origin.
                var cs1 = CcCoordinateSystem.Create(Centroid, axes1);
                var cs2 = CcCoordinateSystem.Create(Plane.PointToWorld(p1), axes1);
                var cs3 = CcCoordinateSystem.Create(Plane.PointToWorld(p2), axes1);
                var cs4 = CcCoordinateSystem.Create(Plane.PointToWorld(p3), axes1);
                var cs5 = CcCoordinateSystem.Create(Plane.PointToWorld(p4), axes1);

                // Invalid systems are skipped, so the list may hold fewer than five entries and
                // positions do not map to fixed points.
                shellProperties.LCSs = new List<CcCoordinateSystem>(5);
                if (cs1 != null && cs1.IsValid) { shellProperties.LCSs.Add(cs1); }
                if (cs2 != null && cs2.IsValid) { shellProperties.LCSs.Add(cs2); }
                if (cs3 != null && cs3.IsValid) { shellProperties.LCSs.Add(cs3); }
                if (cs4 != null && cs4.IsValid) { shellProperties.LCSs.Add(cs4); }
                if (cs5 != null && cs5.IsValid) { shellProperties.LCSs.Add(cs5); }
            }
        }

        /// <summary>
        /// Validates the VectorV1 of the shell properties.
        /// </summary>
        /// <param name="shellProperties">The shell properties.</param>
        internal override void ValidateVectorV1(CcShell2dProperties shellProperties)
        {
            // A flat surface uses the planar check; an invalid plane marks the shell properties
            // invalid.
            if (Plane.IsValid) ValidateVectorV1Planar(shellProperties);
            else shellProperties.IsValid = false;
        }

        #endregion

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // This reads BaseCurve.Id, which is left empty when the base curve is null.
            return string.Format(CultureInfo.InvariantCulture, "Elliptic surface {0}  (BaseCurve={1})", Id, BaseCurve?.Id);
        }
        #endregion
    }
}
