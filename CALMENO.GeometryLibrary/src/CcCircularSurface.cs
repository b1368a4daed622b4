using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
    #region class CcCircularSurface

    /// <summary>Represents the surface determined by its circle.</summary>
    public class CcCircularSurface : CcSurface
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="CcCircularSurface" /> class. Prevents a default instance of this class from being created.</summary>
        protected CcCircularSurface() : base(CcGlobals.NewFaceId()) { }
        /// <summary>Initializes a new instance of the <see cref="CcCircularSurface" /> class. Prevents a default instance of this class from being created.</summary>
        /// <param name="other">The other.</param>
        /// <param name="copyHoles">Duplicate also hole solids?</param>
        private CcCircularSurface(CcCircularSurface other, bool copyHoles) : base(other, copyHoles) { BaseCurve = SurfaceBrep.OuterBoundary.Edges[other.SurfaceBrep.OuterBoundary.Edges.IndexOf(other.BaseCurve)] as CcCircleCurve; }

        #endregion

        #region Public and internal static methods

        /// <summary>Creates a new instance of the <see cref="CcCircularSurface" /> class.</summary>
        /// <param name="brep">Brep based on which a new circular surface will be created.</param>
        /// <returns>New instance of <see cref="CcCircularSurface" />.</returns>
        internal static CcCircularSurface Create(CcSurfaceBrep brep)
        {
            // Shared checks on the brep's type and validity. A failing brep gives null.
            if (!ValidateBrep(brep, CcSurfaceType.Circular, "Create"))
                return null;

            var surface = new CcCircularSurface();
            // A circular brep has one edge. If that edge is not a circle curve, the as cast leaves
            // BaseCurve null.
            surface.BaseCurve = brep.OuterBoundary.Edges[0] as CcCircleCurve;
            LinkGeometryWithBrep(surface, brep);
            // Area, box, centroid and plane are filled from the circle before the mesh is built.
            if (!surface.UpdateBrep(brep))
                return null;

            if (!CreateMeshAndBOData(surface, CcSurfaceType.Circular, "Create"))
                return null;

            FinishCreatingGeometryFromBrep(surface, brep);
            return surface;
        }
        /// <summary>Creates a new instance of the <see cref="CcCircularSurface" /> class.</summary>
        /// <param name="circle">Circle that is used to create a surface.</param>
        /// <param name="initLog">true if message log should be initialized, false otherwise.</param>
        /// <returns>New instance or null if some problem occurs.</returns>
        private static CcCircularSurface Create(CcCircle circle, bool initLog)
        {
            if (CcMessageLog.Active)
            {
                // Called with false from Create(CcCircularSurface), which has already opened the
                // log under its own name.
                if (initLog)
                    CcMessageLog.Init(0, CcSurfaceType.Circular, "Create");
                CcMessageLog.ValidateCcCircle("circle", circle);
                if (CcMessageLog.HasErrors)
                    return null;
            }
            else
            {
                // With the log off, validity is the only check.
                if (!circle.IsValid)
                    return null;
            }

            // A new circle curve is made, so the new surface shares no edge with the surface it
            // came from.
            var circularSurface = new CcCircularSurface
            {
                BaseCurve = CcCircleCurve.Create(circle)
            };

            circularSurface.CreateGeometry();

            return circularSurface;
        }
        /// <summary>Creates a new instance of the <see cref="CcCircularSurface" /> class.</summary>
        /// <param name="circle">Circle that is used to create a surface.</param>
        /// <returns>New instance of <see cref="CcCircularSurface" />.</returns>
        public static CcCircularSurface Create(CcCircle circle)
        {
            return Create(circle, true);
        }
        /// <summary>Creates a new instance of the <see cref="CcCircularSurface" /> class.</summary>
        /// <param name="circleCurve">Circle curve that is used to create a surface.</param>
        /// <returns>New instance of <see cref="CcCircularSurface" />.</returns>
        public static CcCircularSurface Create(CcCircleCurve circleCurve)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcSurfaceType.Circular, "Create");
                CcMessageLog.ValidateOtherObject("circleCurve", circleCurve);
                if (CcMessageLog.HasErrors)
                    return null;
            }
            else
            {
                if (circleCurve == null || !circleCurve.IsValid)
                    return null;
            }

            var circularSurface = new CcCircularSurface
            {
                BaseCurve = circleCurve
            };

            circularSurface.CreateGeometry();

            return circularSurface;
        }
        /// <summary>Creates a new instance of the <see cref="CcCircularSurface" /> class.</summary>
        /// <param name="circularSurface">Circular surface that is used to create a new one.</param>
        /// <returns>New instance or null if some problem occurs.</returns>
        public static CcCircularSurface Create(CcCircularSurface circularSurface)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcSurfaceType.Circular, "Create");
                CcMessageLog.ValidateOtherObject("circularSurface", circularSurface);
                if (CcMessageLog.HasErrors)
                    return null;
            }
            else
            {
                if (circularSurface == null || !circularSurface.IsValid)
                    return null;
            }

            // Only the circle is reused. Holes and edges of the source surface are not carried
            // over.
            return Create(circularSurface.Circle, false);
        }

        #endregion

        #region Public and internal properties

        /// <summary>Gets or sets the base curve.</summary>
        /// <value>The base curve.</value>
        public CcCircleCurve BaseCurve { get; internal set; }
        /// <summary>Gets the circle of this circular surface.</summary>
        /// <value>The circle.</value>
        public CcCircle Circle => BaseCurve?.Circle ?? CcCircle.Unset;
        /// <summary>Gets the type of this surface.</summary>
        /// <value>The type of the surface.</value>
        public override CcSurfaceType SurfaceType => CcSurfaceType.Circular;
        /// <summary>Gets the type of the T3d face.</summary>
        /// <value>The type of the T3d face.</value>
        public override T3dFaceType T3dFaceType => T3dFaceType.Patch;
        /// <summary>Gets a value indicating whether this surface is a quad.</summary>
        /// <value>true if this surface is a quad, false otherwise.</value>
        public override bool IsQuad => false;
        /// <summary>Gets a value indicating whether this surface is a planar quad.</summary>
        /// <value>true if this surface is a planar quad; otherwise, false.</value>
        public override bool IsPlanarQuad => false;

        #endregion

        #region Public and internal methods

        #region Replace

        #region ReplaceOuterBoundaryEdge

        /// <summary>Replaces the <paramref name="index" />th edge of this surface with a new one.</summary>
        /// <param name="newEdge">New edge (it doesn't cut this surface).</param>
        /// <param name="index">Index of an edge to be replaced.</param>
        /// <param name="orientation">Orientation of a new edge.</param>
        public override bool ReplaceOuterBoundaryEdge(CcSimpleCurve newEdge, int index, bool orientation)
        {
            // Taken before the base call replaces the edge. If newEdge is not a circle curve,
            // BaseCurve becomes null.
            var replaceBase = BaseCurve == SurfaceBrep.OuterBoundary.Edges[index];

            var baseReplaceOuterBoundaryEdge = base.ReplaceOuterBoundaryEdge(newEdge, index, orientation);
            if (baseReplaceOuterBoundaryEdge)
            {
                if (replaceBase)
                    BaseCurve = newEdge as CcCircleCurve;
            }

            return baseReplaceOuterBoundaryEdge;
        }

        /// <summary>
        /// Replaces all edges of an outer boundary of this surface.
        /// </summary>
        /// <param name="newEdges">New edges.</param>
        /// <param name="newOrientations">New orientations.</param>
        /// <returns><c>true</c> if all edges were replaced successfully; otherwise <c>false</c>.</returns>
        public override bool ReplaceAllOuterBoundaryEdges(List<CcSimpleCurve> newEdges, List<bool> newOrientations)
        {
            // The position is read before replacement. BaseCurve is then re-bound to whichever new
            // edge sits at the same index.
            var baseCurveIndex = SurfaceBrep.OuterBoundary.Edges.IndexOf(BaseCurve);

            var baseReplaceAllOuterBoundaryEdges = base.ReplaceAllOuterBoundaryEdges(newEdges, newOrientations);
            if (baseReplaceAllOuterBoundaryEdges && baseCurveIndex >= 0)
                BaseCurve = SurfaceBrep.OuterBoundary.Edges[baseCurveIndex] as CcCircleCurve;

            return baseReplaceAllOuterBoundaryEdges;
        }

        #endregion

        #endregion

        #region CreateBrep

        /// <summary>Creates a new brep.</summary>
        /// <returns>A new instance of <see cref="CcSurfaceBrep" /> class.</returns>
        internal override CcBrep CreateBrep()
        {
            if (BaseCurve == null || !BaseCurve.IsValid)
                return null;

            var brep = new CcSurfaceBrep(this);
            if (!UpdateBrep(brep))
                return null;

            // A circular brep holds one closed edge and a single vertex at its start point.
            brep.SurfaceBrepType = CcSurfaceBrepType.Circle;
            brep.OuterBoundary.Edges.Add(BaseCurve);
            brep.OuterBoundary.EdgesOrientations.Add(true);
            brep.OuterBoundary.Vertices.Add(BaseCurve.VertexAtStart);
            return brep;
        }
        /// <summary>Updates the brep.</summary>
        /// <param name="brep">Brep to be updated.</param>
        /// <returns><c>true</c> if brep is updated, <c>false</c> otherwise.</returns>
        public override bool UpdateBrep(CcBrep brep)
        {
            var surfaceBrep = brep as CcSurfaceBrep;
            // FastMode flags skip the area and bounding box. Centroid, normal and plane are always
            // set, because local frames and the mesh use them.
            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoArea))
            {
                surfaceBrep.Area = Circle.GetArea();
            }

            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox))
            {
                surfaceBrep.BoundingBox = Circle.BoundingBox;
            }
            surfaceBrep.Centroid = Circle.Center;
            // The surface normal is the Z axis of the circle's plane. CreateLCSs relies on this
            // normal through NormalAtCentroid.
            surfaceBrep.NormalAtCentroid = Circle.Plane.ZAxis;
            surfaceBrep.Plane = Circle.Plane;
            return true;
        }

        #endregion

        #region DuplicateSurface

        /// <summary>Duplicates the surface.</summary>
        /// <param name="copyHoles">if set to <c>true</c> [copy holes].</param>
        /// <returns>CcSurface.</returns>
        public override CcSurface DuplicateSurface(bool copyHoles)
        {
            if (!IsValid)
                return null;

            return new CcCircularSurface(this, copyHoles);
        }

        #endregion

        #region Overrided methods

        /// <summary>Gets a value indicating whether this instance is valid.</summary>
        /// <returns>true if this instance is valid; otherwise, false.</returns>
        protected override bool GetIsValid()
        {
            // Both the curve and the circle it carries must be valid.
            if (BaseCurve != null && BaseCurve.IsValid)
                return Circle.IsValid;

            return false;
        }
        /// <summary>Ensures that all properties of this instance are valid.</summary>
        protected override void ValidateObject()
        {
            CcMessageLog.ValidateOtherObject("BaseCurve", BaseCurve);
            if (CcMessageLog.HasErrors)
                return;
            CcMessageLog.ValidateCcCircle("Circle", Circle);
        }

        #region LCS

        /// <summary>Creates LCS for each point where stress
/// will be evaluated (inner, mid, outer).</summary>
        internal override void CreateLCSs(CcShell2dProperties shellProperties)
        {
            // Invalid shell properties leave LCSs null rather than an empty list.
            if (shellProperties.IsValid)
            {
                // Off-centre points sit at 90% of the radius, inside the edge. For a radius of 2
                // they are 1.8 from the centre.
                var percentageValue = 0.9;

                // A reversed orientation flips the local Z axis. All five frames share one set of
                // axes, with X taken from VectorV1.
                var unitZWorldCoordinates = shellProperties.OrientationReversed ? -NormalAtCentroid : NormalAtCentroid;
                var unitXWorldCoordinates = shellProperties.VectorV1;

                var orthoNormalXYZ = CcOrthonormalXYZ.CreateFromZX(unitZWorldCoordinates, unitXWorldCoordinates);
                if (!orthoNormalXYZ.IsValid)
                {
                    shellProperties.LCSs = null;
                    return;
                }

                // The points are in the circle plane's local coordinates on its X and Y axes, and
                // PointToWorld below moves them into world space.
                var innerPoint = new CcPoint3d(percentageValue * Circle.Radius, 0, 0);
                var rightMidPoint = new CcPoint3d(0, percentageValue * Circle.Radius, 0);
                var outerPoint = new CcPoint3d(-percentageValue * Circle.Radius, 0, 0);
                var bottomMidPoint = new CcPoint3d(0, -percentageValue * Circle.Radius, 0);

                // create coordinate systems for every point in circular surface
                var zeroPointCS = CcCoordinateSystem.Create(Centroid, orthoNormalXYZ);
                var innerPointCS = CcCoordinateSystem.Create(Plane.PointToWorld(innerPoint), orthoNormalXYZ);
                var rightMidPointCS = CcCoordinateSystem.Create(Plane.PointToWorld(rightMidPoint), orthoNormalXYZ);
                var outerPointCS = CcCoordinateSystem.Create(Plane.PointToWorld(outerPoint), orthoNormalXYZ);
                var bottomMidPointCS = CcCoordinateSystem.Create(Plane.PointToWorld(bottomMidPoint), orthoNormalXYZ);

                // Frames that fail are left out, so the list can hold fewer than five. Its order
                // is centre, +X, +Y, −X, −Y.
                shellProperties.LCSs = new List<CcCoordinateSystem>(5);
                if (zeroPointCS != null && zeroPointCS.IsValid)
                {
                    shellProperties.LCSs.Add(zeroPointCS);
                }
                if (innerPointCS != null && innerPointCS.IsValid)
                {
                    shellProperties.LCSs.Add(innerPointCS);
                }
                if (rightMidPointCS != null && rightMidPointCS.IsValid)
                {
                    shellProperties.LCSs.Add(rightMidPointCS);
                }
                if (outerPointCS != null && outerPointCS.IsValid)
                {
                    shellProperties.LCSs.Add(outerPointCS);
                }
                if (bottomMidPointCS != null && bottomMidPointCS.IsValid)
                {
                    shellProperties.LCSs.Add(bottomMidPointCS);
                }
            }
            else
            {
                shellProperties.LCSs = null;
            }
        }

        #endregion

        #region vectorV1

        /// <summary>Validates the vector v1.</summary>
        /// <param name="shellProperties">The shell properties.</param>
        internal override void ValidateVectorV1(CcShell2dProperties shellProperties)
        {
            // VectorV1 is checked against the circle's plane. Without a valid plane the shell
            // properties are marked invalid.
            if (Plane.IsValid)
                ValidateVectorV1Planar(shellProperties);
            else
                shellProperties.IsValid = false;
        }

        #endregion

        /// <summary>Returns a <see cref="String" /> that represents this instance.</summary>
        /// <returns>A <see cref="String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Circular surface {0}  ({1})", Id, BaseCurve.Id);
        }

        #endregion

        #endregion
    }

    #endregion
}
