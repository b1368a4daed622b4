/*
 * Test handlers that build demo geometry in the shared DataCenter store. The curve handlers and
 * the reinforcement handler first clear the store. They then create library geometry (NURBS
 * curves, block solids, lines, a polyline) and wrap each object in a Gm* object. Each wrapper is
 * added to the matching DataCenter collection, and ViewFitAllCommand runs last, after everything
 * has been added. The point handler works differently: it only constructs points, including
 * invalid ones, and stops at debugger breaks while CcMessageLog batches the messages. The
 * reinforcement handler also tests every stored curve against every stored solid and records the
 * solids each curve lies inside or crosses.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using CALMENO.GeometryLibrary;
using System;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestCC
    {
        #region Methods
        #region CcNurbsCurve
        /// <summary>
        /// Shows one open degree-2 NURBS curve next to a translated copy and a rotated copy, so the
        /// two transforms can be compared against the original.
        /// </summary>
        private static void NurbsCurveManipulationTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // Five points zigzag between y = 0.5 and y = -1, with ends at x = -1 and x = 1, all in
            // the plane z = 0.
            var controlPoints = new CcPoint3d[]
            {
                new CcPoint3d(-1, 0, 0), // start point
                new CcPoint3d(-0.5, 0.5, 0), // mid-control point 1
                new CcPoint3d(0, -1, 0), // mid-control point 2
                new CcPoint3d(0.5, 0.5, 0), // mid-control point 3
                new CcPoint3d(1, 0, 0) // end point
            };
            // Only the degree and the points are passed, so Create supplies the knots and weights
            // itself.
            var nurbsCurve = CcNurbsCurve.Create(2, controlPoints);

            var originalNurbs = new GmNurbsCurve(nurbsCurve, "Original", null, true);
            DataCenter.Instance.GmCurves.Add(originalNurbs, false);

            var duplicateCurve_1 = nurbsCurve.DuplicateCurve();
            // Every point moves by +1.5 in y and +1.5 in z. For example, the start (-1, 0, 0)
            // becomes (-1, 1.5, 1.5).
            duplicateCurve_1.Translate(new CcVector3d(0, 1.5, 1.5));
            duplicateCurve_1.Brep.SetResolved();
            var translatedNurbs = new GmNurbsCurve(duplicateCurve_1 as CcNurbsCurve, "Translated", null, true);
            DataCenter.Instance.GmCurves.Add(translatedNurbs, false);

            var duplicateCurve_2 = nurbsCurve.DuplicateCurve();
            // Rotates by 2π/3 (120°) about an axis parallel to Y through (1.5, 0, 0). The end
            // point (1, 0, 0) lies 0.5 from that axis and stays 0.5 from it after the turn.
            duplicateCurve_2.Rotate(Math.PI * 2.0 / 3.0, CcVector3d.YAxis, new CcPoint3d(1.5, 0, 0));
            duplicateCurve_2.Brep.SetResolved();
            var rotatedNurbs = new GmNurbsCurve(duplicateCurve_2 as CcNurbsCurve, "Rotated", null, true);
            DataCenter.Instance.GmCurves.Add(rotatedNurbs, false);

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Builds four quadratic rational arcs whose three control points form the same corner,
        /// shifted 2 units in x each time. Only the middle weight changes, and that weight alone
        /// decides the conic type.
        /// </summary>
        private static void NurbsCurveTest1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            var unrotated = new CcNurbsCurve(2, 3);

            var nurbsCircularArc = new CcNurbsCurve(true, 2, 3);
            nurbsCircularArc.SetControlPoint(0, new CcPoint3d(0.0, 1.0, 0.0), 1.0);
            // A middle weight of √2/2 ≈ 0.7071 turns the corner (0,1)-(0,0)-(1,0) into a quarter
            // circle centred at (1,1). At t = 0.5 the basis values are 0.25, 0.5 and 0.25, which
            // gives (0.25, 0.25) / 0.8536 ≈ (0.2929, 0.2929), exactly 1 from (1,1).
            nurbsCircularArc.SetControlPoint(1, new CcPoint3d(0.0, 0.0, 0.0), Math.Sqrt(2.0) / 2.0);
            nurbsCircularArc.SetControlPoint(2, new CcPoint3d(1.0, 0.0, 0.0), 1.0);
            // Four knots serve three points of degree 2, so the count is points + degree − 1. The
            // doubled 0 and 1 clamp the curve, making it start at point 0 and end at point 2 as a
            // single span.
            nurbsCircularArc.SetKnot(0, 0.0);
            nurbsCircularArc.SetKnot(1, 0.0);
            nurbsCircularArc.SetKnot(2, 1.0);
            nurbsCircularArc.SetKnot(3, 1.0);

            // The end vertices are stored as points so the clamped ends can be checked against the
            // first and last control points.
            var startPoint = new GmPoint(nurbsCircularArc.VertexAtStart);
            DataCenter.Instance.GmPoints.Add(startPoint);

            var endPoint = new GmPoint(nurbsCircularArc.VertexAtEnd);
            DataCenter.Instance.GmPoints.Add(endPoint);

            var gmNurbsCircularArc = new GmNurbsCurve(nurbsCircularArc, "Circular arc", null, false);
            DataCenter.Instance.GmCurves.Add(gmNurbsCircularArc);

            var nurbsEllipticArc = new CcNurbsCurve(true, 2, 3);
            nurbsEllipticArc.SetControlPoint(0, new CcPoint3d(2.0, 1.0, 0.0), 1.0);
            // A middle weight below 1 (here 0.5) gives an elliptic arc that bulges less toward the
            // corner (2,0,0) than the circle does.
            nurbsEllipticArc.SetControlPoint(1, new CcPoint3d(2.0, 0.0, 0.0), 0.5);
            nurbsEllipticArc.SetControlPoint(2, new CcPoint3d(3.0, 0.0, 0.0), 1.0);
            nurbsEllipticArc.SetKnot(0, 0.0);
            nurbsEllipticArc.SetKnot(1, 0.0);
            nurbsEllipticArc.SetKnot(2, 1.0);
            nurbsEllipticArc.SetKnot(3, 1.0);

            startPoint = new GmPoint(nurbsEllipticArc.VertexAtStart);
            DataCenter.Instance.GmPoints.Add(startPoint);

            endPoint = new GmPoint(nurbsEllipticArc.VertexAtEnd);
            DataCenter.Instance.GmPoints.Add(endPoint);

            var gmNurbsEllipticArc = new GmNurbsCurve(nurbsEllipticArc, "Elliptic arc", null, false);
            DataCenter.Instance.GmCurves.Add(gmNurbsEllipticArc);

            var nurbsParabolicArc = new CcNurbsCurve(true, 2, 3);
            nurbsParabolicArc.SetControlPoint(0, new CcPoint3d(4.0, 1.0, 0.0), 1.0);
            // With every weight equal to 1 the curve is non-rational, which makes this quadratic a
            // parabolic arc.
            nurbsParabolicArc.SetControlPoint(1, new CcPoint3d(4.0, 0.0, 0.0), 1.0);
            nurbsParabolicArc.SetControlPoint(2, new CcPoint3d(5.0, 0.0, 0.0), 1.0);
            nurbsParabolicArc.SetKnot(0, 0.0);
            nurbsParabolicArc.SetKnot(1, 0.0);
            nurbsParabolicArc.SetKnot(2, 1.0);
            nurbsParabolicArc.SetKnot(3, 1.0);

            startPoint = new GmPoint(nurbsParabolicArc.VertexAtStart);
            DataCenter.Instance.GmPoints.Add(startPoint);

            endPoint = new GmPoint(nurbsParabolicArc.VertexAtEnd);
            DataCenter.Instance.GmPoints.Add(endPoint);

            var gmNurbsParabolicArc = new GmNurbsCurve(nurbsParabolicArc, "Parabolic arc", null, false);
            DataCenter.Instance.GmCurves.Add(gmNurbsParabolicArc);

            var nurbsHyperbolicArc = new CcNurbsCurve(true, 2, 3);
            nurbsHyperbolicArc.SetControlPoint(0, new CcPoint3d(6.0, 1.0, 0.0), 1.0);
            // A middle weight above 1 (here 3.5) gives a hyperbolic arc that is pulled hard toward
            // the corner (6,0,0).
            nurbsHyperbolicArc.SetControlPoint(1, new CcPoint3d(6.0, 0.0, 0.0), 3.5);
            nurbsHyperbolicArc.SetControlPoint(2, new CcPoint3d(7.0, 0.0, 0.0), 1.0);
            nurbsHyperbolicArc.SetKnot(0, 0.0);
            nurbsHyperbolicArc.SetKnot(1, 0.0);
            nurbsHyperbolicArc.SetKnot(2, 1.0);
            nurbsHyperbolicArc.SetKnot(3, 1.0);

            startPoint = new GmPoint(nurbsHyperbolicArc.VertexAtStart);
            DataCenter.Instance.GmPoints.Add(startPoint);

            endPoint = new GmPoint(nurbsHyperbolicArc.VertexAtEnd);
            DataCenter.Instance.GmPoints.Add(endPoint);

            var gmNurbsHyperbolicArc = new GmNurbsCurve(nurbsHyperbolicArc, "Hyperbolic arc", null, false);
            DataCenter.Instance.GmCurves.Add(gmNurbsHyperbolicArc);

            ViewFitAllCommand.Instance.Execute(false);
        }

        /// <summary>
        /// Draws one curve from explicit knots and weights next to one made from points alone, so
        /// the two Create overloads can be compared.
        /// </summary>
        public static void NurbsCurveTest2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            var controlPoints = new CcPoint3d[]
            {
                new CcPoint3d(0, 0, 0),
                new CcPoint3d(1, 1, 0),
                new CcPoint3d(2, 0, 0),
                new CcPoint3d(3, 1, 0),
                new CcPoint3d(4, 0, 0)
            };
            // One weight per control point. All of them are 1, so curve1 is an ordinary
            // non-rational B-spline.
            var weights = new double[]
            {
                1, 1, 1, 1, 1
            };
            // Six knots match 5 points + degree 2 − 1. The interior values 1/3 and 2/3 split [0,
            // 1] into three equal spans, and 5 − 2 = 3 spans is what five points of degree 2 need.
            var knots = new double[]
            {
                0, 0, 1.0 / 3.0, 2.0 / 3.0, 1, 1
            };
            var curve1 = CcNurbsCurve.Create(2, controlPoints, knots, weights, null, null);

            var startPoint = new GmPoint(curve1.VertexAtStart);
            DataCenter.Instance.GmPoints.Add(startPoint);

            var endPoint = new GmPoint(curve1.VertexAtEnd);
            DataCenter.Instance.GmPoints.Add(endPoint);

            var gmNurbsCurve = new GmNurbsCurve(curve1, "By Create method 1", null, false);
            DataCenter.Instance.GmCurves.Add(gmNurbsCurve);

            // These are the same points raised by 1 in y, so the second curve sits beside the
            // first instead of on top of it.
            var controlPoints2 = new CcPoint3d[]
            {
                new CcPoint3d(0, 1, 0),
                new CcPoint3d(1, 2, 0),
                new CcPoint3d(2, 1, 0),
                new CcPoint3d(3, 2, 0),
                new CcPoint3d(4, 1, 0)
            };
            var curve2 = CcNurbsCurve.Create(2, controlPoints2);

            startPoint = new GmPoint(curve2.VertexAtStart);
            DataCenter.Instance.GmPoints.Add(startPoint);

            endPoint = new GmPoint(curve2.VertexAtEnd);
            DataCenter.Instance.GmPoints.Add(endPoint);

            var gmNurbsCurve2 = new GmNurbsCurve(curve2, "By Create method 2", null, false);
            DataCenter.Instance.GmCurves.Add(gmNurbsCurve2);

            ViewFitAllCommand.Instance.Execute(false);
        }
        #endregion CcNurbsCurve

        #region CcPoint
        /// <summary>
        /// Constructs points only to stop at debugger breaks, and the new objects are discarded.
        /// Whatever each constructor checks or logs is therefore the only visible result.
        /// </summary>
        private static void PointConstructorsTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            #region constructors
            #region constructors 1
            new CcPoint(new CcPoint3d(0, 4, 2), 11, null);
            new CcPoint(new CcPoint3d(1, 5, 7), 26, null);
            System.Diagnostics.Debugger.Break();
            #endregion constructors 1

            #region constructors - with bad parameters
            // An extreme x value and a NaN y, both grouped by the region as bad parameters.
            new CcPoint(new CcPoint3d(-1.23432101234321e+308, 4, 2), 11, null);
            new CcPoint(new CcPoint3d(1, double.NaN, 7), 26, null);
            System.Diagnostics.Debugger.Break();
            #endregion constructors - with bad parameters
            #endregion constructors

            #region CCNET488 - A debug check is required when converting 3d points to 2d points in constructors.
            // We suppress message boxs temporarily
            CcMessageLog.StartBatch(CcLogMode.Full);

            // Each Create is followed by LogDetails, so the messages from that one call can be
            // inspected at the next break before the following call adds more.
            CcPoint.Create(4, 9);
            CcMessageLog.LogDetails();
            System.Diagnostics.Debugger.Break();

            // The three-coordinate overload is used here, after the two-coordinate one above.
            CcPoint.Create(3, 6, 8);
            CcMessageLog.LogDetails();
            System.Diagnostics.Debugger.Break();

            CcPoint.Create(new CcPoint3d(2, 4, 3));
            CcMessageLog.LogDetails();
            CcMessageLog.BatchDetails(true);
            System.Diagnostics.Debugger.Break();

            // From this point the inputs are invalid: extreme values, NaN with both infinities,
            // and CcPoint3d.Unset.
            CcPoint.Create(-1.23432101234321e+308, -1.23432101234321e+308);
            CcMessageLog.LogDetails();
            System.Diagnostics.Debugger.Break();

            CcPoint.Create(double.NaN, double.NegativeInfinity, double.PositiveInfinity);
            CcMessageLog.LogDetails();
            System.Diagnostics.Debugger.Break();

            CcPoint.Create(CcPoint3d.Unset);
            CcMessageLog.LogDetails();
            System.Diagnostics.Debugger.Break();

            // EndBatch closes the batch opened by StartBatch above, so calls to the message log
            // after it are no longer batched.
            CcMessageLog.BatchDetails(true);
            CcMessageLog.EndBatch();
            System.Diagnostics.Debugger.Break();
            #endregion CCNET488 - A debug check is required when converting 3d points to 2d points in constructors.
        }
        #endregion CcPoint

        #region CcProfiles
        private static void CcCircleProfileTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Diagnostics.Debugger.Break();
        }

        private static void CcRectangleProfileTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Diagnostics.Debugger.Break();
        }

        private static void CcRectangleHollowProfileSharpTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Diagnostics.Debugger.Break();
        }
        #endregion CcProfiles

        #region Find reinforcement bars
        // Find reinforcement bars
        private static void ReinforcementBarsTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // Four blocks of the same size 2 × 1 × 0.5 on WorldXY. Their origins step by 1 in y,
            // except the last, which is at 3.1 instead of 3.
            var grid1 = CcBlockSolid.Create(CcPlane.WorldXY, new CcPoint3d(0, 0, 0), 2, 1, 0.5);
            var grid2 = CcBlockSolid.Create(CcPlane.WorldXY, new CcPoint3d(0, 1, 0), 2, 1, 0.5);
            var grid3 = CcBlockSolid.Create(CcPlane.WorldXY, new CcPoint3d(0, 2, 0), 2, 1, 0.5);
            var grid4 = CcBlockSolid.Create(CcPlane.WorldXY, new CcPoint3d(0, 3.1, 0), 2, 1, 0.5);
            var grids = new CcBlockSolid[] { grid1, grid2, grid3, grid4 };
            foreach (var item in grids)
            {
                GmBlockSolid gmItem = new GmBlockSolid(item, null, null, true);
                DataCenter.Instance.GmSolids.Add(gmItem, false);
            }

            // The beams run parallel to x at z = 0.1. beam3 and beam4 start at x = -0.5, and beam2
            // and beam4 end at x = 2.5, so they reach farther than beam1 (x from 0.5 to 1.5).
            var beam1 = CcLineCurve.Create(new CcPoint3d(0.5, 0.5, 0.1), new CcPoint3d(1.5, 0.5, 0.1));
            var beam2 = CcLineCurve.Create(new CcPoint3d(0.5, 1.5, 0.1), new CcPoint3d(2.5, 1.5, 0.1));
            var beam3 = CcLineCurve.Create(new CcPoint3d(-0.5, 2.5, 0.1), new CcPoint3d(1.5, 2.5, 0.1));
            var beam4 = CcLineCurve.Create(new CcPoint3d(-0.5, 3.5, 0.1), new CcPoint3d(2.5, 3.5, 0.1));
            // The columns run parallel to y at z = 0.25. column1 spans y from 0 to 4.1, and
            // column2 is shorter, from 0.2 to 3.9.
            var column1 = CcLineCurve.Create(new CcPoint3d(0.25, 0, 0.25), new CcPoint3d(0.25, 4.1, 0.25));
            var column2 = CcLineCurve.Create(new CcPoint3d(1.75, 0.2, 0.25), new CcPoint3d(1.75, 3.9, 0.25));
            var curves = new CcLineCurve[] { beam1, beam2, beam3, beam4, column1, column2 };
            foreach (var item in curves)
            {
                GmLineCurve gmItem = new GmLineCurve(item, null, null, true);
                DataCenter.Instance.GmCurves.Add(gmItem, false);
            }

            // An open six-vertex path at z = 0.4 that forms a U from y = 0.2 to y = 3.8 between x
            // = 0.35 and x = 1.65. Its top ends turn inward to x = 0.75 and x = 1.25.
            var polyline = new CcPolyline();
            polyline.Add(new CcPoint3d(0.75, 3.8, 0.4));
            polyline.Add(new CcPoint3d(0.35, 3.8, 0.4));
            polyline.Add(new CcPoint3d(0.35, 0.2, 0.4));
            polyline.Add(new CcPoint3d(1.65, 0.2, 0.4));
            polyline.Add(new CcPoint3d(1.65, 3.8, 0.4));
            polyline.Add(new CcPoint3d(1.25, 3.8, 0.4));
            var crv = CcPolylineCurve.Create(polyline);
            var polylineCurve = new GmPolylineCurve(crv, null, null, true);
            DataCenter.Instance.GmCurves.Add(polylineCurve, false);

            // Checks every stored curve against every stored solid. Here that is 7 curves × 4
            // solids = 28 relation tests.
            foreach (var curve in DataCenter.Instance.GmCurves)
            {
                foreach (var solid in DataCenter.Instance.GmSolids)
                {
                    // The mesh relation uses CcSettings.ZeroTolerance, so a curve that only
                    // touches a solid within that tolerance is classed by the library's own rule.
                    var relation = solid.Mesh.GetCurveRelation(curve.CcCurve, CcSettings.ZeroTolerance);

                    // Only Inside and Intersects count as reinforcing. Any other relation leaves the
                    // solid off the list.
                    if (relation == CurveRelation.Inside || relation == CurveRelation.Intersects)
                    {
                        // The list is created on the first match only, so a curve that meets no
                        // solid keeps whatever value ReinforcedSolids already had.
                        if (curve.ReinforcedSolids == null)
                            curve.ReinforcedSolids = new System.Collections.Generic.List<GmSolid>();
                        curve.ReinforcedSolids.Add(solid);
                    }
                }
                // Raised once per curve after all solids are checked, even when nothing was added.
                curve.RaisePropertyChanged("ReinforcedSolids", true);
            }

            ViewFitAllCommand.Instance.Execute(null);
        }
        #endregion Find reinforcement bars
        #endregion Methods
    }//class
}//namespace
