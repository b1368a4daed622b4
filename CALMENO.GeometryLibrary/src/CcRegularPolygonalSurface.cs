/*
 * Builds a regular polygon face from a base plane, a circumradius and a vertex count. The public
 * factories check their arguments and hand them to CreateSurface, which stores the three values
 * and calls CreateGeometry. CreateBrep places the vertices on a circle over BasePlane, joins them
 * with straight edges, passes those edges to CcSurfaceCreator, and then UpdateBrep sets the area
 * from the closed-form formula. The rotate, translate and transform overrides move the base
 * geometry first and then BasePlane, so that BasePlane keeps describing the moved polygon.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Regular polygon inscribed in a circle of radius CircumRadius centered on the BasePlane
    /// origin, with NumberOfVertices corners.
    /// </summary>
    public class CcRegularPolygonalSurface : CcSurface
    {
        #region Constructors & Factories

        private CcRegularPolygonalSurface() : base(CcGlobals.NewFaceId()) { }

        /// <summary>
        /// Copies only the plane, the radius and the count; the base constructor copies everything
        /// else, including holes when copyHoles is set.
        /// </summary>
        private CcRegularPolygonalSurface(
            CcRegularPolygonalSurface surface,
            bool copyHoles)
            : base(surface, copyHoles)
        {
            BasePlane = surface.BasePlane;
            CircumRadius = surface.CircumRadius;
            NumberOfVertices = surface.NumberOfVertices;
        }

        public static CcRegularPolygonalSurface Create(CcPlane plane, double radius, int numberOfVertices)
        {
            if (CcMessageLog.Active)
            {
                // Log checks leave numberOfVertices out, so with the log on its only check is
                // NumberOfVertices > 2 in GetIsValid.
                CcMessageLog.Init(0, CcSurfaceType.Rectangular, nameof(Create), null);
                CcMessageLog.ValidateCcPlane(nameof(plane), plane);
                CcMessageLog.ValidatePositiveDouble(nameof(radius), radius);

                if (CcMessageLog.HasErrors) return null;
            }
            else
            {
                // With the log off, the vertex count goes through the positive-double check, so
                // zero and negative counts stop here, while 1 or 2 pass and are rejected later by
                // GetIsValid.
                if ((!plane.IsValid) ||
                    (!CcSettings.IsValidPositiveDouble(radius)) ||
                    (!CcSettings.IsValidPositiveDouble(numberOfVertices))
                   ) return null;
            }

            return CreateSurface(plane, radius, numberOfVertices);
        }

        public static CcRegularPolygonalSurface Create(CcPoint3d origin, double radius, int numberOfVertices)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcSurfaceType.Rectangular, nameof(Create), null);
                CcMessageLog.ValidateCcPoint3d(nameof(origin), origin);
                CcMessageLog.ValidatePositiveDouble(nameof(radius), radius);

                if (CcMessageLog.HasErrors) return null;
            }
            else
            {
                if ((!origin.IsValid) ||
                    (!CcSettings.IsValidPositiveDouble(radius)) ||
                    (!CcSettings.IsValidPositiveDouble(numberOfVertices))
                   ) return null;
            }

            // The plane keeps the WorldXY axes and moves its origin to the given point, so the
            // polygon lies parallel to world XY.
            CcPlane plane = CcPlane.WorldXY;
            plane.Origin = origin;
            return CreateSurface(plane, radius, numberOfVertices);
        }


        /// <summary>
        /// Does no checks of its own, so callers must already have validated the values; CreateBrep
        /// still returns null if GetIsValid fails.
        /// </summary>
        internal static CcRegularPolygonalSurface CreateSurface(CcPlane plane, double radius, int numberOfVertices)
        {

            CcRegularPolygonalSurface surface = new CcRegularPolygonalSurface()
            {
                BasePlane = plane,
                CircumRadius = radius,
                NumberOfVertices = numberOfVertices
            };

            surface.CreateGeometry();
            return surface;
        }

        #endregion

        #region Public Properties

        public CcPlane BasePlane { get; protected set; }
        public double CircumRadius { get; protected set; }
        public int NumberOfVertices { get; protected set; }

        public override CcSurfaceType SurfaceType => CcSurfaceType.RegularPolygonal;

        public override T3dFaceType T3dFaceType => T3dFaceType.Patch;

        /// <summary>
        /// Only a four-vertex polygon counts as a quad, and because it lies on one plane it is also
        /// a planar quad.
        /// </summary>
        public override bool IsQuad => NumberOfVertices == 4;

        public override bool IsPlanarQuad => NumberOfVertices == 4;

        #endregion

        #region Methods

        internal override CcBrep CreateBrep()
        {
            if (!GetIsValid()) return null;

            // This is the parameter step between vertices; for example, n=5 gives 2π/5, about
            // 1.2566 radians.
            double angle = (2.0f * Math.PI) / NumberOfVertices;
            CcCircle circle = new CcCircle(BasePlane, CircumRadius);
            // Odd counts turn the start by 90 degrees, and multiples of four by half a step plus
            // 180 degrees, to set where the first vertex sits; other even counts are not turned.
            if (NumberOfVertices % 2 != 0)
            {
                circle.Rotate(Math.PI / 2.0, BasePlane.ZAxis);
            }
            else if (NumberOfVertices % 4 == 0)
            {
                // For n=4 the turn is π/4 + π, which is 225 degrees; for n=8 it is π/8 + π.
                circle.Rotate((angle / 2.0) + Math.PI, BasePlane.ZAxis);
            }

            List<CcPoint> points = new List<CcPoint>(NumberOfVertices);

            // Vertices are taken at equal parameter steps of 2π/n along the circle; for n=6 the
            // step is π/3.
            for (int i = 0; i < NumberOfVertices; i++)
            {
                points.Add(CcPoint.Create(circle.PointAt(i * angle)));
            }

            List<CcLineCurve> curves = new List<CcLineCurve>(NumberOfVertices);
            // Joins each pair of neighbouring points, giving n-1 edges before the closing edge is
            // added.
            for (int i = 0; i < NumberOfVertices - 1; i++)
            {
                curves.Add(CcLineCurve.Create(points[i], points[i + 1]));
            }
            // The closing edge joins the last vertex back to the first to finish the loop.
            curves.Add(CcLineCurve.Create(points.Last(), points[0]));

            // A null result means the edges could not be made into a brep, and in that case no
            // brep is returned.
            CcSurfaceBrep brep = CcSurfaceCreator.CreateBrep(curves);

            if (brep == null) return null;

            // Runs after CcSurfaceCreator so that the exact area replaces whatever value the
            // creator computed.
            if (!UpdateBrep(brep)) return null;

            return brep;
        }

        /// <summary>
        /// Sets only the area; the other brep properties stay as CcSurfaceCreator left them.
        /// </summary>
        public override bool UpdateBrep(CcBrep brep)
        {
            CcSurfaceBrep surface = brep as CcSurfaceBrep;
            // Area is n/2·R²·sin(2π/n); for n=4 and R=1 that gives 2, a square with diagonal 2.
            surface.Area = 0.5 * NumberOfVertices * CircumRadius * CircumRadius *
                Math.Sin((2.0f * Math.PI) / NumberOfVertices);

            return true;
        }

        public override CcSurface DuplicateSurface(bool copyHoles)
        {
            if (!IsValid) return null;

            return new CcRegularPolygonalSurface(this, copyHoles);
        }

        protected override bool GetIsValid()
        {
            // Fewer than three vertices cannot form a polygon.
            return BasePlane.IsValid && CcSettings.IsValidPositiveDouble(CircumRadius) &&
                NumberOfVertices > 2;
        }

        protected override void ValidateObject()
        {
        }

        /// <summary>
        /// The base geometry is rotated first; if the plane rotation fails, BasePlane keeps its old
        /// value and can stop matching the rotated geometry.
        /// </summary>
        protected override void RotateObject(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            base.RotateObject(angleRadians, rotationAxis, rotationCenter);

            CcPlane basePlane = BasePlane;

            // The rotation is applied to a local copy of the plane, which is written back only
            // when the rotation succeeds.
            if (!basePlane.Rotate(angleRadians, rotationAxis, rotationCenter))
            {
                return;
            }

            BasePlane = basePlane;
        }

        protected override void TranslateObject(CcVector3d translationVector)
        {
            base.TranslateObject(translationVector);

            CcPlane basePlane = BasePlane;

            // If the translation fails, the early return leaves BasePlane where it was.
            if (!basePlane.Translate(ref translationVector))
            {
                return;
            }

            BasePlane = basePlane;
        }

        protected override void TransformObject(ref CcTMatrix tMatrix)
        {
            Transform(ref tMatrix);

            CcPlane basePlane = BasePlane;

            // The plane is transformed with the same matrix, and the result is assigned back only
            // when the transform succeeds.
            if (!basePlane.Transform(ref tMatrix))
            {
                return;
            }

            BasePlane = basePlane;
        }

        /// <summary>
        /// Uses the base local coordinate systems, with no inset points of its own.
        /// </summary>
        internal override void CreateLCSs(CcShell2dProperties shellProperties)
        {
            base.CreateLCSs(shellProperties);
        }
        #endregion

        #region V1

        /// <summary>
        /// An invalid Plane marks the shell properties invalid and skips the planar V1 check.
        /// </summary>
        internal override void ValidateVectorV1(CcShell2dProperties shellProperties)
        {
            if (!Plane.IsValid)
            {
                shellProperties.IsValid = false;
                return;
            }

            ValidateVectorV1Planar(shellProperties);
        }

        #endregion
    }
}
