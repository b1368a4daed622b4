/*
 * Describes a circular tube section by outer radius and wall thickness, and turns it into a planar
 * ring surface. The constructors tighten the base validity so the wall must lie strictly between
 * zero and the radius. CreateEdges builds the outer and inner circles as two half arcs each,
 * placing them first by Position and then by the caller's matrix. CreateSurface makes one planar
 * surface per circle and cuts the inner one out of the outer, gathering message-log errors for
 * that batch.
 */
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Hollow circle definition.
    /// </summary>
    public sealed class CcCircleHollowProfile : CcCircleProfile
    {
        public CcCircleHollowProfile(CcProfileResultingType resultingType, double radius, double wallThickness, string name = null) :
            base(resultingType, radius, name)
        {
            WallThickness = wallThickness;
            // Validity also needs 0 < wall < radius: for radius 50, a wall of 5 passes with hole
            // radius 45, while a wall of 50 leaves no hole and fails.
            IsValid = IsValid && (wallThickness > 0) && (wallThickness < radius);
        }

        public CcCircleHollowProfile(CcProfileResultingType resultingType, CcPlane position, double radius, double wallThickness, string name = null) :
            base(resultingType, position, radius, name)
        {
            WallThickness = wallThickness;
            IsValid = IsValid && (wallThickness > 0) && (wallThickness < radius);
        }

        public override CcProfileType ProfileType { get { return CcProfileType.CircleHollow; } }

        /// <summary>
        /// Wall thickness.
        /// </summary>
        public double WallThickness { get; private set; }
        public double HoleRadius
        {
            // Positive whenever the profile is valid, because validity requires the wall to be
            // thinner than the radius.
            get { return Radius - WallThickness; }
        }

        internal override CcProfile CreateDerived(CcPlane plane, double scale)
        {
            CcPlane contextPlane = GetDerivedPlane(plane);
            // Radius and wall are scaled by the same factor, so the ring keeps its proportions:
            // scale 2 turns radius 50 and wall 5 into 100 and 10, with hole radius 90.
            double radius = Radius * scale;
            double wallThickness = WallThickness * scale;
            return new CcCircleHollowProfile(ResultingType, contextPlane, radius, wallThickness, Name);
        }

        public override List<CcSimpleCurve> CreateEdges(ref CcTMatrix tMatrix, out CcPlane profilePlane)
        {
            profilePlane = CcPlane.WorldXY;

            CcCircle circle = new CcCircle(Radius);
            CcPoint3d[] allCorners = circle.QuarterPoints;

            CcCircle hole = new CcCircle(HoleRadius);
            CcPoint3d[] holeCorners = hole.QuarterPoints;

            // Position is applied before tMatrix, so the ring is first set in the profile's own
            // plane and then moved by the caller; profilePlane goes through the same two steps and
            // stays aligned with the points.
            if (Position != CcPlane.WorldXY)
            {
                CcTMatrix transfMatrix = CcTMatrix.CreateOrthonormalFromXY(Position.Origin, Position.XAxis, Position.YAxis);
                // A pure translation only shifts the points, so it is applied as a vector move
                // instead of a matrix product.
                if (transfMatrix.IsPureTranslation)
                {
                    CcVector3d v = transfMatrix.TranslationVector;
                    allCorners = allCorners.TranslatePoints(ref v).ToArray();
                    holeCorners = holeCorners.TranslatePoints(ref v).ToArray();
                    profilePlane.Translate(ref v);
                }
                else
                {
                    allCorners = allCorners.TransformPoints(ref transfMatrix).ToArray();
                    holeCorners = holeCorners.TransformPoints(ref transfMatrix).ToArray();
                    profilePlane.Transform(ref transfMatrix);
                }
            }

            if (tMatrix != CcTMatrix.Identity)
            {
                if (tMatrix.IsPureTranslation)
                {
                    CcVector3d v = tMatrix.TranslationVector;
                    allCorners = allCorners.TranslatePoints(ref v).ToArray();
                    holeCorners = holeCorners.TranslatePoints(ref v).ToArray();
                    profilePlane.Translate(ref v);
                }
                else
                {
                    allCorners = allCorners.TransformPoints(ref tMatrix).ToArray();
                    holeCorners = holeCorners.TransformPoints(ref tMatrix).ToArray();
                    profilePlane.Transform(ref tMatrix);
                }
            }

            // Quarter points 0-1-2 and 2-3-0 give two three-point arcs, each a half circle. The
            // second arc's ends are then replaced by the first arc's vertex objects, so the halves
            // share vertices and close into one loop.
            var outer1 = CcCircularArcCurve.Create(allCorners[0], allCorners[1], allCorners[2]);
            var outer2 = CcCircularArcCurve.Create(allCorners[2], allCorners[3], allCorners[0]);
            outer2.ReplaceStartPoint(outer1.VertexAtEnd, true, 0);  //Union points
            outer2.ReplaceEndPoint(outer1.VertexAtStart, true, 0);  //Union points

            var inner1 = CcCircularArcCurve.Create(holeCorners[0], holeCorners[1], holeCorners[2]);
            var inner2 = CcCircularArcCurve.Create(holeCorners[2], holeCorners[3], holeCorners[0]);
            inner2.ReplaceStartPoint(inner1.VertexAtEnd, true, 0);  //Union points
            inner2.ReplaceEndPoint(inner1.VertexAtStart, true, 0);  //Union points

            // The order matters: CreateSurface takes items 0 and 1 as the outer boundary and items
            // 2 and 3 as the hole.
            return new List<CcSimpleCurve>() { outer1, outer2, inner1, inner2 };
        }

        /// <summary>
        /// Creates the planar ring surface of this profile: the outer circle with the inner circle as a hole.
        /// Located using the given transformation matrix.
        /// </summary>
        public override CcSurface CreateSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;

            CcPlane profilePlane = CcPlane.WorldXY;
            // The list holds both circles, and the out argument replaces the WorldXY value set
            // above.
            List<CcSimpleCurve> outerEdges = CreateEdges(ref tMatrix, out profilePlane);

            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            CcPlanarSurface profileSurface = CcPlanarSurface.Create(new CcSimpleCurve[] { outerEdges[0], outerEdges[1] });
            CcPlanarSurface boreSurface = CcPlanarSurface.Create(new CcSimpleCurve[] { outerEdges[2], outerEdges[3] });
            bool addedHole = false;

            // If either planar surface fails, addedHole stays false, and the method reports the
            // batch errors and returns null.
            if ((profileSurface != null) && (boreSurface != null))
            {
                profileSurface.ProfilePlane = profilePlane;
                addedHole = profileSurface.AddHoleSurfaceAndUpdateMesh(boreSurface, CcSurfaceMeshLevel.All);
            }

            CcMessageLog.EndBatch();
            // Here BatchHasErrors is checked, not the global HasErrors, as in the
            // profile-with-voids class.
            if ((addedHole) && (!CcMessageLog.BatchHasErrors)) return profileSurface;
            else
            {
                var msg = CcMessageLog.BatchErrorDetails();
                errors += Environment.NewLine + msg;
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
                return null;
            }
        }
    }
}
