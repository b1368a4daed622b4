/*
 * Checks the geometry library's points, vectors, planes, curves, polygons, surfaces, solids,
 * transforms and message log with MSTest assertions, and each test builds its own inputs. Expected
 * values are worked out by hand from simple shapes, such as unit circles, 3-4-5 triangles and
 * axis-aligned boxes. Results that are exact by construction are compared within Tol, and
 * approximate ones within a looser tolerance. CcMessageLog is the only shared state: its static
 * Active flag and batch settings are set by two tests and stay set for later tests in the same
 * run.
 */
using CALMENO.GeometryLibrary;
using CALMENO.GeometryLibrary.RhinoExtensions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary.UnitTests
{
    /// <summary>
    /// One test per job the library does for the pre-processor, through paths that do not call
    /// Rhino3dm's native part (it does not load here), then the error paths callers rely on.
    /// </summary>
    [TestClass]
    public class GeometryLibraryTest
    {
        /// <summary>
        /// Absolute tolerance for results that are exact by construction; tests with trigonometric
        /// or approximated results pass 1e-6 or 1e-3 instead.
        /// </summary>
        const double Tol = 1e-9;

        /// <summary>
        /// Axis-aligned square with one corner at the origin, corners listed counter-clockwise seen
        /// from +Z, so Square(10) spans 0 to 10 on X and Y.
        /// </summary>
        static CcPolygon Square(double size) => new CcPolygon(false,
            new CcPoint3d(0, 0, 0), new CcPoint3d(size, 0, 0), new CcPoint3d(size, size, 0), new CcPoint3d(0, size, 0));

        [TestMethod]
        public void PointsVectorsAndPlanes()
        {
            var a = new CcPoint3d(1, 2, 3);
            // The offset (0, 4, 3) forms a 3-4-5 triangle, so the distance is exactly 5.
            Assert.AreEqual(5.0, a.DistanceTo(new CcPoint3d(1, 6, 6)), Tol);

            var z = CcVector3d.CrossProduct(CcVector3d.XAxis, CcVector3d.YAxis);
            Assert.IsTrue(z.EpsilonEquals(CcVector3d.ZAxis, Tol));
            // Perpendicular axes give a quarter turn, measured in radians rather than degrees.
            Assert.AreEqual(Math.PI / 2, CcVector3d.Angle(CcVector3d.XAxis, CcVector3d.YAxis), Tol);

            var plane = new CcPlane(new CcPoint3d(0, 0, 5), CcVector3d.ZAxis);
            // The plane sits at z = 5 with a +Z normal; the point at z = 7 is 2 above it and
            // projects straight down to (3, 4, 5).
            Assert.AreEqual(2.0, plane.DistanceTo(new CcPoint3d(3, 4, 7)), Tol);
            Assert.IsTrue(plane.ClosestPoint(new CcPoint3d(3, 4, 7)).EpsilonEquals(new CcPoint3d(3, 4, 5), Tol));
        }

        [TestMethod]
        public void LineAndArcEvaluationAndLength()
        {
            var line = new CcLineSegment(new CcPoint3d(0, 0, 0), new CcPoint3d(3, 4, 0));
            Assert.AreEqual(5.0, line.Length, Tol);
            // The segment parameter runs from 0 to 1, so 0.5 is the midpoint of (0,0,0) to
            // (3,4,0).
            Assert.IsTrue(line.PointAt(0.5).EpsilonEquals(new CcPoint3d(1.5, 2, 0), Tol));

            // Half circle of radius 1 through three points.
            var arc = new CcCircularArc(new CcPoint3d(1, 0, 0), new CcPoint3d(0, 1, 0), new CcPoint3d(-1, 0, 0));
            Assert.IsTrue(arc.IsValid);
            Assert.AreEqual(1.0, arc.Radius, Tol);
            // Radius 1 and a half turn give length PI, checked to 1e-6 rather than Tol.
            Assert.AreEqual(Math.PI, arc.Length, 1e-6);
            Assert.IsTrue(arc.Center.EpsilonEquals(CcPoint3d.Zero, 1e-9));
        }

        [TestMethod]
        public void ReinforcementPointsOnArcStayWithinMaxLength()
        {
            // Half circle of length pi, steps of 0.5, segments up to 1.2: interior points at 1.2 and 2.4.
            var arc = CcCircularArcCurve.Create(new CcPoint3d(1, 0, 0), new CcPoint3d(0, 1, 0), new CcPoint3d(-1, 0, 0));
            var points = arc.ApproximateReinforcement(true, 0.5, 1.2, null);
            // Four points: the two arc ends plus the interior points at 1.2 and 2.4. The last
            // piece, from 2.4 to PI, is about 0.74, which is under the 1.2 limit.
            Assert.AreEqual(4, points.Count);
            Assert.IsTrue(points.All(p => p.Item2.IsValid));
            // On a radius-1 arc centred at the origin, arc length equals angle in radians, so the
            // point at length 1.2 is (cos 1.2, sin 1.2).
            Assert.IsTrue(points[1].Item2.EpsilonEquals(new CcPoint3d(Math.Cos(1.2), Math.Sin(1.2), 0), 1e-9));
            Assert.IsTrue(points[2].Item2.EpsilonEquals(new CcPoint3d(Math.Cos(2.4), Math.Sin(2.4), 0), 1e-9));
        }

        [TestMethod]
        public void PolylineEvaluationLengthAndTrim()
        {
            var polyline = new CcPolyline(new CcPoint3d(0, 0, 0), new CcPoint3d(4, 0, 0), new CcPoint3d(4, 3, 0));
            Assert.AreEqual(7.0, polyline.Length, Tol);
            // Polyline parameters count whole segments. Length 5.5 passes the first segment of
            // length 4, then covers 1.5 of the second segment's 3, which is half of it, giving 1 +
            // 0.5.
            Assert.AreEqual(1.5, polyline.ParameterAtLength(5.5), Tol);
            Assert.IsTrue(polyline.PointAt(1.5).EpsilonEquals(new CcPoint3d(4, 1.5, 0), Tol));
            // (5, -1) lies past the shared corner for both segments, so the nearest point is
            // vertex (4, 0) at parameter 1.
            Assert.AreEqual(1.0, polyline.ClosestParameter(new CcPoint3d(5, -1, 0)), Tol);

            // Trimming from 0.5 to 1.5 keeps (2,0,0), the corner (4,0,0) and (4,1.5,0): three
            // points with length 2 + 1.5.
            var trimmed = polyline.GetTrimmed(0.5, 1.5);
            Assert.AreEqual(3, trimmed.Count);
            Assert.AreEqual(3.5, trimmed.Length, Tol);

            // Closing adds the segment from (4,3,0) back to the origin, of length 5, so the total
            // becomes 7 + 5.
            polyline.Close();
            Assert.IsTrue(polyline.IsClosed);
            Assert.AreEqual(12.0, polyline.Length, Tol);
        }

        [TestMethod]
        public void PolylineRunOnCircleBecomesArc()
        {
            // Eight equal chords of a quarter circle, then a straight tail.
            var points = Enumerable.Range(0, 9).Select(i => i * Math.PI / 16)
                .Select(t => new CcPoint3d(Math.Cos(t), Math.Sin(t), 0)).ToList();
            // Angles i*PI/16 for i = 0..8 put nine points on the quarter circle from (1,0) to
            // (0,1); the tail then leaves (0,1) toward (-1,2).
            points.Add(new CcPoint3d(-1, 2, 0));
            var curves = new CcPolyline(points).GetSegmentCurves(convertToArcs: true).ToList();
            Assert.AreEqual(2, curves.Count);
            Assert.IsInstanceOfType(curves[0], typeof(CcCircularArcCurve));
            Assert.IsInstanceOfType(curves[1], typeof(CcLineCurve));
            // AreSame compares references, so the arc and the following line must share one vertex
            // object, not two equal copies.
            Assert.AreSame(curves[0].VertexAtEnd, curves[1].VertexAtStart);
        }

        [TestMethod]
        public void CompoundCurveFollowsSegmentOrientation()
        {
            // The middle line runs against the chain, the closing half circle with it.
            var p = new[] { new CcPoint(new CcPoint3d(0, 0, 0)), new CcPoint(new CcPoint3d(4, 0, 0)), new CcPoint(new CcPoint3d(4, 4, 0)), new CcPoint(new CcPoint3d(0, 4, 0)) };
            // The arc through (2,6) has centre (2,4) and radius 2, and runs from (4,4) over the
            // top to (0,4).
            var curve = CcCompoundCurveCreator.Create(new CcLineCurve(p[0], p[1]), new CcLineCurve(p[2], p[1]), CcCircularArcCurve.Create(p[2], new CcPoint3d(2, 6, 0), p[3]));
            // Parameter 1.25 is a quarter of the way along the second segment. The chain runs from
            // (4,0) to (4,4) there, against that line's own direction, so the point is (4,1,0).
            Assert.IsTrue(curve.PointAt(1.25).EpsilonEquals(new CcPoint3d(4, 1, 0), Tol));
            Assert.IsTrue(curve.PointAtEnd.EpsilonEquals(new CcPoint3d(0, 4, 0), Tol));
        }

        [TestMethod]
        public void LineIntersections()
        {
            var s1 = new CcLineSegment(new CcPoint3d(0, 0, 0), new CcPoint3d(2, 2, 0));
            var s2 = new CcLineSegment(new CcPoint3d(0, 2, 0), new CcPoint3d(2, 0, 0));
            // The diagonals of the 2x2 square cross at (1,1), the midpoint of each, so both
            // parameters are 0.5.
            Assert.IsTrue(CcIntersection.LineLine(s1, s2, out double t1, out double t2, CcSettings.CoordinateTolerance, true));
            Assert.AreEqual(0.5, t1, 1e-9);
            Assert.AreEqual(0.5, t2, 1e-9);

            // Segments that would meet only when extended.
            var s3 = new CcLineSegment(new CcPoint3d(3, 0, 0), new CcPoint3d(4, -1, 0));
            // Extended, s3 lies on y = 3 - x and meets s1's line at (1.5,1.5). That point is
            // behind s3's start, so with the final flag set the call returns false.
            Assert.IsFalse(CcIntersection.LineLine(s1, s3, out _, out _, CcSettings.CoordinateTolerance, true));

            // The segment from z = -1 to z = 3 crosses the world XY plane one unit in, a quarter
            // of its length of 4.
            Assert.IsTrue(CcIntersection.LinePlane(new CcPoint3d(0, 0, -1), new CcPoint3d(0, 0, 3), CcPlane.WorldXY, true, out double t));
            Assert.AreEqual(0.25, t, 1e-9);
        }

        [TestMethod]
        public void PolygonClippingMakesHole()
        {
            var outer = Square(10);
            var inner = new CcPolygon(false, new CcPoint3d(4, 4, 0), new CcPoint3d(6, 4, 0), new CcPoint3d(6, 6, 0), new CcPoint3d(4, 6, 0));
            // The inner 2x2 square lies wholly inside the outer one, so it comes back as one hole
            // rather than trimming the outer boundary.
            CcTrimHoleTool.TrimOrHole(true, outer, inner, true, out _, out CcPolygon outerPolygon, out List<CcPolygon> holes);
            Assert.IsNotNull(outerPolygon);
            Assert.AreEqual(1, holes.Count);
            // Diagonal is the box's extent vector, not its length; a 2x2 hole gives X + Y = 2 + 2.
            Assert.AreEqual(4, new CcBoundingBox(holes[0]).Diagonal.X + new CcBoundingBox(holes[0]).Diagonal.Y, 1e-3);

            // Intersection keeps only the overlap.
            CcTrimHoleTool.TrimOrHole(true, outer, inner, false, out _, out CcPolygon overlap, out List<CcPolygon> none);
            // With the fourth argument false, the result is the overlap, which is the inner 2x2
            // square, and the hole list comes back null.
            Assert.IsNull(none);
            Assert.AreEqual(2.0, new CcBoundingBox(overlap).Diagonal.X, 1e-3);
        }

        [TestMethod]
        public void HoleOutsideSurfaceIsRefused()
        {
            // Builds a closed rectangle as line curves, repeating the first point at the end so
            // the loop closes.
            static List<CcSimpleCurve> Loop(double x0, double y0, double x1, double y1) => new CcPolyline(new CcPoint3d(x0, y0, 0),
                new CcPoint3d(x1, y0, 0), new CcPoint3d(x1, y1, 0), new CcPoint3d(x0, y1, 0), new CcPoint3d(x0, y0, 0)).GetSegmentCurves().ToList();
            var surface = CcSurfaceCreator.Create(Loop(0, 0, 10, 10));
            // The loop spans x 20 to 26, entirely outside the 0 to 10 surface, so Hole returns
            // false and must leave the surface without holes.
            Assert.IsFalse(CcTrimHoleTool.Hole(surface, Loop(20, 4, 26, 6), CcSurfaceMeshLevel.All, out _));
            Assert.IsFalse(surface.HasHoleSurfaces);
        }

        [TestMethod]
        public void CutPieceKeepsEveryWholeEdge()
        {
            // Pentagon of area 20 cut near a corner; the upper piece keeps three whole edges.
            var pentagon = CcPolygonalSurface.Create(new CcPolygon(false, new CcPoint3d(0, 0, 0), new CcPoint3d(4, 0, 0),
                new CcPoint3d(4, 4, 0), new CcPoint3d(2, 6, 0), new CcPoint3d(0, 4, 0)));
            // The plane x + y = 1 cuts off the corner triangle (0,0), (1,0), (0,1) of area 0.5.
            // The pentagon's area of 20 is the 4x4 square plus a roof triangle with base 4 and
            // height 2.
            Assert.IsTrue(pentagon.Cut(new CcPlane(new CcPoint3d(1, 0, 0), new CcVector3d(1, 1, 0)), out var lower, out var upper));
            Assert.AreEqual(0.5, lower.Single().Area, 1e-9);
            Assert.AreEqual(19.5, upper.Single().Area, 1e-9);
        }

        [TestMethod]
        public void TriangulationOfConcavePolygon()
        {
            // L shape of area 3.
            var polygon = new CcPolygon(false, new CcPoint3d(0, 0, 0), new CcPoint3d(2, 0, 0), new CcPoint3d(2, 1, 0),
                new CcPoint3d(1, 1, 0), new CcPoint3d(1, 2, 0), new CcPoint3d(0, 2, 0));
            var triangles = new CcTriangulator(polygon).GetTriangles();
            // The triangles index only the polygon's own vertices, so 6 vertices split into 6 - 2
            // = 4 triangles.
            Assert.AreEqual(4, triangles.Count);
            // Half the cross-product length of each index triple is that triangle's area; the sum
            // must equal the 2x2 square minus the 1x1 notch.
            double area = triangles.Sum(t => 0.5 * CcVector3d.CrossProduct(polygon[t[1]] - polygon[t[0]], polygon[t[2]] - polygon[t[0]]).Length);
            Assert.AreEqual(3.0, area, 1e-9);
        }

        [TestMethod]
        public void Transformations()
        {
            var rotation = CcTMatrix.CreateRotation(CcVector3d.ZAxis, Math.PI / 2);
            // A quarter turn about +Z is counter-clockwise and takes the X axis onto the Y axis.
            Assert.IsTrue((rotation * new CcPoint3d(1, 0, 0)).EpsilonEquals(new CcPoint3d(0, 1, 0), 1e-12));

            // The left matrix applies first: scale, then move.
            var moved = CcTMatrix.CreateScale(2.0) * CcTMatrix.CreateTranslation(1, 2, 3);
            // Scaling first gives (2,2,2) + (1,2,3) = (3,4,5); moving first would give 2 * (2,3,4)
            // = (4,6,8), so this pins down the order.
            Assert.IsTrue((moved * new CcPoint3d(1, 1, 1)).EpsilonEquals(new CcPoint3d(3, 4, 5), 1e-12));

            var polyline = new CcPolyline(new CcPoint3d(0, 0, 0), new CcPoint3d(1, 0, 0));
            // Transform takes the matrix by ref and changes the polyline in place, so index 1 is
            // read back afterwards.
            Assert.IsTrue(polyline.Transform(ref rotation));
            Assert.IsTrue(polyline[1].EpsilonEquals(new CcPoint3d(0, 1, 0), 1e-12));

            // A uniform scale scales an arc's radius along with its points.
            var arc = new CcCircularArc(new CcPoint3d(1, 0, 0), new CcPoint3d(0, 1, 0), new CcPoint3d(-1, 0, 0));
            var scale = CcTMatrix.CreateScale(2.0);
            Assert.IsTrue(arc.Transform(ref scale));
            Assert.AreEqual(2.0, arc.Radius, 1e-12);
            // The end point (-1,0,0) is scaled about the origin to (-2,0,0).
            Assert.IsTrue(arc.EndPoint.EpsilonEquals(new CcPoint3d(-2, 0, 0), 1e-12));
        }

        [TestMethod]
        public void BoundingBoxes()
        {
            var box = new CcBoundingBox(new[] { new CcPoint3d(1, 5, -1), new CcPoint3d(-2, 0, 4), new CcPoint3d(0, 2, 0) });
            Assert.IsTrue(box.Min.EpsilonEquals(new CcPoint3d(-2, 0, -1), Tol));
            // Min (-2,0,-1) and max (1,5,4) are the per-axis extremes, and the centre is their
            // average.
            Assert.IsTrue(box.Center.EpsilonEquals(new CcPoint3d(-0.5, 2.5, 1.5), Tol));
            Assert.IsTrue(box.Contains(new CcPoint3d(0, 1, 1)));
            // y = 6 exceeds the box's maximum y of 5.
            Assert.IsFalse(box.Contains(new CcPoint3d(0, 6, 1)));

            // A unit box turned 45 degrees about its centre line spans the square's diagonal.
            var turned = CcBoundingBox.Rotate(new CcBoundingBox(new[] { CcPoint3d.Zero, new CcPoint3d(1, 1, 1) }), Math.PI / 4, CcVector3d.ZAxis, new CcPoint3d(0.5, 0.5, 0));
            Assert.AreEqual(Math.Sqrt(2), turned.Diagonal.X, 1e-9);
        }

        [TestMethod]
        public void ParameterizedProfileSurfaceIsPlacedAtItsCentre()
        {
            var profile = new CcRectangleProfile(CcProfileResultingType.Area, 4, 2);
            var tMatrix = CcTMatrix.Identity;
            // The identity matrix leaves the profile in its own frame; the output argument is not
            // needed here.
            var edges = profile.CreateEdges(ref tMatrix, out _);
            Assert.AreEqual(4, edges.Count);
            var box = new CcBoundingBox(edges.Select(e => e.PointAtStart));
            // Min (-2,-1) is minus half of width 4 and height 2, which shows the rectangle is
            // centred on the origin.
            Assert.IsTrue(box.Min.EpsilonEquals(new CcPoint3d(-2, -1, 0), Tol));
        }

        [TestMethod]
        public void Shell3dTopLiesAlongVectorV3()
        {
            var box = CcBlockSolid.Create(CcPlane.WorldXY, 4, 3, 1);
            Assert.IsTrue(CcHexaTopologyExplorer.ExploreShell3d(box, CcVector3d.XAxis, CcVector3d.ZAxis, out CcSurface[] ordered, out _));
            // The block on world XY with height 1 has its top face at z = 1; that face comes first
            // when Z is passed as the last vector.
            Assert.AreEqual(1.0, ordered[0].Centroid.Z, Tol);
        }

        [TestMethod]
        public void InvalidInputGivesNullAndLogsError()
        {
            CcMessageLog.Active = true;
            // Three collinear points define no circle, so Create returns null rather than an arc.
            Assert.IsNull(CcCircularArcCurve.Create(new CcPoint3d(0, 0, 0), new CcPoint3d(1, 0, 0), new CcPoint3d(2, 0, 0)));
            Assert.IsNull(CcCircularArcCurve.Create(new CcPoint3d(double.NaN, 0, 0), new CcPoint3d(1, 1, 0), new CcPoint3d(2, 0, 0)));
            // Both failures are recorded as errors because logging was switched on first.
            Assert.IsTrue(CcMessageLog.HasErrors);

            // A profile with a zero side is built but invalid, so it makes no surface.
            var profile = new CcRectangleProfile(CcProfileResultingType.Area, 0, 2);
            Assert.IsFalse(profile.IsValid);
            var tMatrix = CcTMatrix.Identity;
            // CreateSurface returns null for the invalid profile rather than throwing.
            Assert.IsNull(profile.CreateSurface(ref tMatrix, out _));
        }

        [TestMethod]
        public void BatchCollectsErrorsAndRestoresLogging()
        {
            CcMessageLog.Active = false;
            // Logging is switched off first, to show that the batch still records errors and
            // restores the off state when it ends.
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            Assert.IsNull(CcCircularArcCurve.Create(new CcPoint3d(double.NaN, 0, 0), new CcPoint3d(1, 1, 0), new CcPoint3d(2, 0, 0)));
            CcMessageLog.EndBatch();
            Assert.IsTrue(CcMessageLog.BatchHasErrors);
            // The error detail names the offending argument, which is the NaN X of the start
            // point.
            StringAssert.Contains(CcMessageLog.BatchErrorDetails(), "startPoint.X");
            Assert.IsFalse(CcMessageLog.Active);
        }

        [TestMethod]
        public void FullTurnAngleDomainKeepsItsLength()
        {
            Assert.AreEqual(2 * Math.PI, new CcAngleDomain(0, 2 * Math.PI).Angle, Tol);
            // In MakeValid, an end of 2*PI keeps the full turn only after a start of 0; with a
            // start of 2*PI, both ends wrap to 0 and the angle becomes 0.
            Assert.AreEqual(0.0, new CcAngleDomain(2 * Math.PI, 2 * Math.PI).Angle, Tol);
        }

        [TestMethod]
        public void PlaneSetOriginMovesTheCallersPlane()
        {
            var plane = Rhino.Geometry.Plane.WorldXY;
            // Plane is a struct held in a local, so this passes only if SetOrigin changes the
            // variable itself rather than a copy.
            plane.SetOrigin(new Rhino.Geometry.Point3d(1, 2, 3));
            Assert.AreEqual(3.0, plane.Origin.Z);
        }

        [TestMethod]
        public void Vector3hReverseNegatesTheCallersVector()
        {
            var vector = new OpenTK.Vector3h(1f, 2f, 3f);
            // Vector3h holds half-precision values; 3 is exactly representable, so the negated Z
            // compares equal to -3 without a tolerance.
            vector.Reverse();
            Assert.AreEqual(-3f, (float)vector.Z);
        }

        [TestMethod]
        public void CoordinateIndexOutOfRangeThrows()
        {
            var point = new CcPoint3d(1, 2, 3);
            Assert.AreEqual(3.0, point[2]);
            // Index 2 returns Z, and index 3 is past the last coordinate, so it raises the
            // library's own exception type.
            Assert.ThrowsException<Exceptions.CcIndexOutOfRangeException>(() => point[3]);
        }

        [TestMethod]
        public void EllipticArcFineApproximationKeepsLastPoint()
        {
            // 0.3 + 256 * (0.6 / 256) rounds to just past 0.9.
            var arc = new CcEllipticArc(CcPlane.WorldXY, 2, 1, new CcInterval(0.3, 0.9));
            // 256 segments need 257 points; a null result from Approximate also fails the check
            // through the null-conditional.
            Assert.AreEqual(257, arc.Approximate(256)?.Length);
        }

        [TestMethod]
        public void EllipticArcWithNegativeSweepIsInvalid()
        {
            var arc = new CcEllipticArc(CcPlane.WorldXY, 2, 1, new CcInterval(0, -Math.PI / 2));
            // A sweep from 0 down to -PI/2 runs backwards, and the bounding box of that arc
            // reports itself invalid.
            Assert.IsFalse(arc.GetBoundingBox(true).IsValid);
        }

        [TestMethod]
        public void PointInsideAFaceLiesOnTheSolidsSurface()
        {
            var point = new CcPoint3d(1, 2.5, 1);
            var box = CcSolidCreator.CreateSolid(CcBlockSolid.Create(CcPlane.WorldXY, 4, 3, 1).SolidBrep.OuterBoundary.Faces);
            // (1, 2.5, 1) has z = 1, the top face of the 4x3x1 block, with x and y inside 0..4 and
            // 0..3, so it lies on the surface rather than inside.
            Assert.AreEqual(PointRelation.OnSurface, box.GetPointRelation(ref point, CcSettings.CoordinateTolerance));
        }

        [TestMethod]
        public void BeamEndsArePairJoinedByFourLines()
        {
            // A 4x3x1 box whose edge at the origin is split in two, so top and bottom are joined by five lines.
            var p = new[] { (0, 0, 0), (4, 0, 0), (4, 3, 0), (0, 3, 0), (0, 0, 1), (4, 0, 1), (4, 3, 1), (0, 3, 1), (0, 0, 0.5) }
                .Select(c => new CcPoint(new CcPoint3d(c.Item1, c.Item2, c.Item3))).ToArray();
            CcSimpleCurve L(int a, int b) => new CcLineCurve(p[a], p[b]);
            // Edges 0 to 3 bound the bottom and 4 to 7 the top; edges 8 and 12 are the two halves
            // of the split vertical edge through vertex 8.
            var e = new[] { L(0, 1), L(1, 2), L(2, 3), L(3, 0), L(4, 5), L(5, 6), L(6, 7), L(7, 4), L(0, 8), L(1, 5), L(2, 6), L(3, 7), L(8, 4) };
            // The faces at y = 0 and x = 0 each take both halves and so have five edges; the other
            // four faces have four.
            var solid = CcSolidCreator.CreateSolid(CcSurfaceCreator.Create(e[0], e[1], e[2], e[3]), CcSurfaceCreator.Create(e[4], e[5], e[6], e[7]),
                CcSurfaceCreator.Create(e[0], e[9], e[4], e[12], e[8]), CcSurfaceCreator.Create(e[1], e[10], e[5], e[9]),
                CcSurfaceCreator.Create(e[2], e[11], e[6], e[10]), CcSurfaceCreator.Create(e[3], e[8], e[12], e[7], e[11]));
            Assert.IsTrue(CcHexaTopologyExplorer.ExploreBeam3d(solid, CcVector3d.XAxis, CcVector3d.ZAxis, out _, out _, out _, out _));
            Assert.IsFalse(CcHexaTopologyExplorer.ExploreBeam3d(solid, CcVector3d.ZAxis, CcVector3d.XAxis, out _, out _, out _, out _));
        }

        [TestMethod]
        public void NurbsSurfaceCannotBeSubdivided()
        {
            var surface = CcNurbsSurface.Create(false, 2, 2, 2, 2, new[] { new CcControlPoint(0, 0, 0), new CcControlPoint(0, 1, 0), new CcControlPoint(1, 0, 0), new CcControlPoint(1, 1, 0) });
            var edges = surface.SurfaceBrep.OuterBoundary.Edges;
            // CanSubdivide answers false for this NURBS surface built from four control points
            // rather than throwing.
            Assert.IsFalse(CcSubdivision.CanSubdivide(surface, edges[0], edges[2], 2));
        }

        [TestMethod]
        public void ReversedEllipticArcRunsBackOverTheSamePoints()
        {
            var arc = new CcEllipticArc(CcPlane.WorldXY, 2, 1, new CcInterval(0.3, 0.9));
            var reversed = arc.CreateReversed();
            // CreateReversed returns a new arc with swapped ends and leaves the original as it
            // was, which the comparison with arc.EndPoint relies on.
            Assert.IsTrue(reversed.IsValid && reversed.StartPoint.EpsilonEquals(arc.EndPoint, 1e-9) && reversed.EndPoint.EpsilonEquals(arc.StartPoint, 1e-9));
            arc.Reverse();
            // Reverse works in place, so afterwards the original starts where the reversed copy
            // starts.
            Assert.IsTrue(arc.GetIsValid() && arc.StartPoint.EpsilonEquals(reversed.StartPoint, 1e-9));
        }

        [TestMethod]
        public void DoubledCurveWithFreeEndIsRejected()
        {
            // A triangle with a slit whose inner end touches nothing.
            var p = new[] { new CcPoint(new CcPoint3d(0, 0, 0)), new CcPoint(new CcPoint3d(4, 0, 0)), new CcPoint(new CcPoint3d(0, 4, 0)), new CcPoint(new CcPoint3d(1, 1, 0)) };
            var slit = new CcLineCurve(p[0], p[3]);
            // The same slit instance sits at both ends of the list, and its end at (1,1) touches
            // no other curve, so no closed loop can be sorted and the result is null.
            var loop = new CcSimpleCurve[] { slit, new CcLineCurve(p[0], p[1]), new CcLineCurve(p[1], p[2]), new CcLineCurve(p[2], p[0]), slit };
            Assert.IsNull(CcCurvesHelper.SortCurvesWithDuplicatedCurve(loop, out _, out _));
        }
    }
}
