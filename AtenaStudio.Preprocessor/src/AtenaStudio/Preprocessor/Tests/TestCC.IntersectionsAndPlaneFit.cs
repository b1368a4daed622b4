/*
 * Manual test handlers that results are checked on by stepping in a debugger, not by assertions.
 * The triangulation handler clears the shared DataCenter and fills it with a ten-sided polygon
 * surface, then fits the view. The intersection handler calls CcIntersection.LineLine on eight
 * segment pairs. The plane-fit handler runs three fitting methods on fixed and random point sets
 * and formats the resulting axes with VecFormat. The random helpers draw from the shared
 * generators random0, random1 and random2, so each call advances their sequences and changes what
 * later calls return.
 */
using CALMENO.GeometryLibrary;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Collections;
using System.Collections.Generic;
using AtenaStudio.Preprocessor.Commands;
using System.IO;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestCC
    {

        #region ########## Triangulation ##########

        /// <summary>
        /// Builds a closed, non-convex loop in the z=0 plane: at p1 the edge turn has cross product
        /// (6,-3)×(4,5)=+42 but at p2 it is (4,5)×(4,-2)=-28, so the turning direction flips. Each
        /// curve c_i joins p_i to p_{i+1} and c9 closes back to p0, so the list passed to
        /// GmSurface.Create is in loop order.
        /// </summary>
        static void EberlyTriangulatorTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter data = DataCenter.Instance;
            // Clearing first leaves only this polygon in the model, so the surface and view show
            // nothing from earlier tests.
            data.Clear(true, true);

            GmPoint p0 = new GmPoint(new CcPoint3d(0, +3, 0));
            GmPoint p1 = new GmPoint(new CcPoint3d(+6, 0, 0));
            GmPoint p2 = new GmPoint(new CcPoint3d(+10, +5, 0));
            GmPoint p3 = new GmPoint(new CcPoint3d(+14, +3, 0));
            GmPoint p4 = new GmPoint(new CcPoint3d(+16, +8, 0));
            GmPoint p5 = new GmPoint(new CcPoint3d(+12, +7, 0));
            GmPoint p6 = new GmPoint(new CcPoint3d(+10, +10, 0));
            GmPoint p7 = new GmPoint(new CcPoint3d(+7, +3, 0));
            GmPoint p8 = new GmPoint(new CcPoint3d(+2, +4, 0));
            GmPoint p9 = new GmPoint(new CcPoint3d(+3, +9, 0));

            data.GmPoints.Add(p0, true);
            data.GmPoints.Add(p1, true);
            data.GmPoints.Add(p2, true);
            data.GmPoints.Add(p3, true);
            data.GmPoints.Add(p4, true);
            data.GmPoints.Add(p5, true);
            data.GmPoints.Add(p6, true);
            data.GmPoints.Add(p7, true);
            data.GmPoints.Add(p8, true);
            data.GmPoints.Add(p9, true);


            GmLineCurve c0 = new GmLineCurve(p0, p1);
            GmLineCurve c1 = new GmLineCurve(p1, p2);
            GmLineCurve c2 = new GmLineCurve(p2, p3);
            GmLineCurve c3 = new GmLineCurve(p3, p4);
            GmLineCurve c4 = new GmLineCurve(p4, p5);
            GmLineCurve c5 = new GmLineCurve(p5, p6);
            GmLineCurve c6 = new GmLineCurve(p6, p7);
            GmLineCurve c7 = new GmLineCurve(p7, p8);
            GmLineCurve c8 = new GmLineCurve(p8, p9);
            GmLineCurve c9 = new GmLineCurve(p9, p0);

            data.GmCurves.Add(c0, true);
            data.GmCurves.Add(c1, true);
            data.GmCurves.Add(c2, true);
            data.GmCurves.Add(c3, true);
            data.GmCurves.Add(c4, true);
            data.GmCurves.Add(c5, true);
            data.GmCurves.Add(c6, true);
            data.GmCurves.Add(c7, true);
            data.GmCurves.Add(c8, true);
            data.GmCurves.Add(c9, true);

            GmSurface s0 = GmSurface.Create(new List<GmLineCurve>() { c0, c1, c2, c3, c4, c5, c6, c7, c8, c9 });
            data.GmSurfaces.Add(s0, true);

            // Runs the fit-all view command after the surface is added so the new geometry is
            // brought into view.
            ViewFitAllCommand.Instance.Execute(false);
        }

        /// <summary>
        /// Each call writes its results into pA and pB and is followed by a break, so both can be
        /// read before the next case overwrites them; the return value of LineLine is not kept.
        /// </summary>
        static void IntersectionLinesTest_Click(object sender, RoutedEventArgs e)
        {
            CcPoint3d pA, pB;

            // Perpendicular segments along +X and +Y that share the endpoint at the origin.
            CcIntersection.LineLine(
                new CcPoint3d(0, 0, 0),
                new CcPoint3d(5, 0, 0),
                new CcPoint3d(0, 0, 0),
                new CcPoint3d(0, 5, 0),
                out pA,
                out pB,
                CcSettings.CoordinateTolerance);
            Debugger.Break();

            // Perpendicular segments crossing at their midpoints, at the origin.
            CcIntersection.LineLine(
                new CcPoint3d(-5, 0, 0),
                new CcPoint3d(5, 0, 0),
                new CcPoint3d(0, -5, 0),
                new CcPoint3d(0, 5, 0),
                out pA,
                out pB,
                CcSettings.CoordinateTolerance);
            Debugger.Break();

            // The infinite lines meet at the origin, but neither segment reaches it: x runs from 1
            // to 5 and y from 1 to 5.
            CcIntersection.LineLine(
                new CcPoint3d(1, 0, 0),
                new CcPoint3d(5, 0, 0),
                new CcPoint3d(0, 1, 0),
                new CcPoint3d(0, 5, 0),
                out pA,
                out pB,
                CcSettings.CoordinateTolerance);
            Debugger.Break();

            // Parallel segments one unit apart in Y, so there is no single closest pair.
            CcIntersection.LineLine(
                new CcPoint3d(0, 0, 0),
                new CcPoint3d(5, 0, 0),
                new CcPoint3d(0, 1, 0),
                new CcPoint3d(5, 1, 0),
                out pA,
                out pB,
                CcSettings.CoordinateTolerance);
            Debugger.Break();

            // Collinear segments where the second, from x=1 to x=4, lies inside the first.
            CcIntersection.LineLine(
                new CcPoint3d(0, 0, 0),
                new CcPoint3d(5, 0, 0),
                new CcPoint3d(1, 0, 0),
                new CcPoint3d(4, 0, 0),
                out pA,
                out pB,
                CcSettings.CoordinateTolerance);
            Debugger.Break();

            // Same as the first case but the second segment is lifted to z=1, making the lines
            // skew with a closest distance of 1.
            CcIntersection.LineLine(
                new CcPoint3d(0, 0, 0),
                new CcPoint3d(5, 0, 0),
                new CcPoint3d(0, 0, 1),
                new CcPoint3d(0, 5, 1),
                out pA,
                out pB,
                CcSettings.CoordinateTolerance);
            Debugger.Break();


            // Crossing case lifted to z=1: the closest points are the origin and (0,0,1).
            CcIntersection.LineLine(
                new CcPoint3d(-5, 0, 0),
                new CcPoint3d(5, 0, 0),
                new CcPoint3d(0, -5, 1),
                new CcPoint3d(0, 5, 1),
                out pA,
                out pB,
                CcSettings.CoordinateTolerance);
            Debugger.Break();

            // Lifted version of the case whose closest points fall outside both segments.
            CcIntersection.LineLine(
                new CcPoint3d(1, 0, 0),
                new CcPoint3d(5, 0, 0),
                new CcPoint3d(0, 1, 1),
                new CcPoint3d(0, 5, 1),
                out pA,
                out pB,
                CcSettings.CoordinateTolerance);
            Debugger.Break();
        }

        #endregion

        #region ########## FitLine, FitLine3d, FitPlane ##########

        /// <summary>
        /// Scales an integer draw by 1/10000, giving about -10 to +10 in steps of 0.0001; a draw of
        /// 25000 gives 2.5.
        /// </summary>
        static double RandomDouble()
        {
            return random0.Next(-100000, 100000) / 10000.0;
        }

        /// <summary>
        /// Whole-degree draw converted to radians; a draw of 90 gives π/2 ≈ 1.5708.
        /// </summary>
        static double RandomAngle()
        {
            return random1.Next(0, 360) * (Math.PI / 180.0);
        }

        /// <summary>
        /// x, y and z are drawn in that order from the same generator, each scaled like
        /// RandomDouble to about -10..+10.
        /// </summary>
        static CcPoint3d RandomPoint()
        {
            double x = random2.Next(-100000, 100000) / 10000.0;
            double y = random2.Next(-100000, 100000) / 10000.0;
            double z = random2.Next(-100000, 100000) / 10000.0;
            return new CcPoint3d(x, y, z);
        }

        static List<CcPoint3d> RandomPoints(int numPoints)
        {
            // Capacity is preset to numPoints; zero gives an empty list.
            List<CcPoint3d> result = new List<CcPoint3d>(numPoints);
            for (int i = 0; i < numPoints; i++)
            {
                result.Add(RandomPoint());
            }
            return result;
        }

        /// <summary>
        /// Same as RandomPoints but Z is divided by 10, so points lie in a thin slab about ±1 thick
        /// around z=0 while x and y span about ±10, and a fitted normal should lie close to the Z
        /// axis.
        /// </summary>
        static List<CcPoint3d> RandomPlanePoints(int numPoints)
        {
            List<CcPoint3d> result = new List<CcPoint3d>(numPoints);
            for (int i = 0; i < numPoints; i++)
            {
                CcPoint3d point = RandomPoint();
                point.Z /= 10.0;
                result.Add(point);
            }
            return result;
        }

        /// <summary>
        /// Formats three components right-aligned in six characters, using the invariant culture
        /// for the comma-separated layout and the decimals.
        /// </summary>
        static string VecFormat(CcVector3d vec)
        {
            CultureInfo ci = CultureInfo.InvariantCulture;

            string[] str = new string[3];
            for (int i = 0; i < 3; i++)
            {
                double d = vec[i];
                int di = (int)d;
                // Values within 0.00001 of their truncation toward zero print as integers:
                // 2.000001 gives "2". Truncation makes 1.999999 compare with 1, so it prints
                // "2.000", and -0.5 compares with 0 and prints "-0.500".
                if (Math.Abs(d - di) < 0.00001)
                {
                    str[i] = di.ToString();
                }
                else
                {
                    str[i] = d.ToString("0.000", ci);
                }
            }
            return string.Format(ci, "{0,6},{1,6},{2,6}", str[0], str[1], str[2]);
        }


        /// <summary>
        /// Every block passes the same points to FitPlaneToPointsEb, FitPlaneToPoints and
        /// FitPlaneToPointsOrthoReg. Each writes testPlane, so only the last method's axes reach
        /// VecFormat, and the others must be compared by stepping over each call.
        /// </summary>
        static void FitPlaneToPointsTest_Click(object sender, RoutedEventArgs e)
        {
            {
                // All four corners satisfy z = y, so the exact plane contains the X axis and has
                // normal (0,-1,1)/√2 or its opposite.
                List<CcPoint3d> points4 = new List<CcPoint3d>()
                {
                    new CcPoint3d(-1, -1, -1),
                    new CcPoint3d(+1, -1, -1),
                    new CcPoint3d(+1, +1, +1),
                    new CcPoint3d(-1, +1, +1),
                };
                CcPlane testPlane;
                double graviRadius;
                double eigenRatio;


                CcPlane.FitPlaneToPointsEb(points4, out testPlane, out graviRadius);
                CcPlane.FitPlaneToPoints(points4, out testPlane, out graviRadius);
                bool retOrtho = CcPlane.FitPlaneToPointsOrthoReg(points4, out testPlane, out eigenRatio);

                // The axes are multiplied by random scalars, so these strings show scaled copies,
                // not unit vectors.
                string t1 = VecFormat(testPlane.XAxis * RandomDouble());
                string t2 = VecFormat(testPlane.YAxis * RandomDouble());
                string t3 = VecFormat(testPlane.ZAxis * RandomDouble());

                Debugger.Break();
            }


            {
                // Two diamonds of radius 10 at z=-5 and z=+5. Mean squares are 50 in X, 50 in Y
                // and 25 in Z, so the least spread is along Z and the fitted normal should be ±Z.
                // The equal X and Y spreads leave the in-plane axes undetermined by the data.
                List<CcPoint3d> points =
                    new List<CcPoint3d>()
                    {
                        new CcPoint3d(10,0,-5),
                        new CcPoint3d(0,10,-5),
                        new CcPoint3d(-10,0,-5),
                        new CcPoint3d(0,-10,-5),
                        new CcPoint3d(10,0,5),
                        new CcPoint3d(0,10,5),
                        new CcPoint3d(-10,0,5),
                        new CcPoint3d(0,-10,5),
                    };

                CcPlane testPlane;
                double graviRadius;
                double eigenRatio;
                CcPlane.FitPlaneToPointsEb(points, out testPlane, out graviRadius);
                CcPlane.FitPlaneToPoints(points, out testPlane, out graviRadius);
                bool retOrtho = CcPlane.FitPlaneToPointsOrthoReg(points, out testPlane, out eigenRatio);

                string t1 = VecFormat(testPlane.XAxis);
                string t2 = VecFormat(testPlane.YAxis);
                string t3 = VecFormat(testPlane.ZAxis);

                Debugger.Break();
            }


            {
                // Collinear points along X: the data fixes no single plane, which exercises each
                // method's degenerate path and the flag in retOrtho.
                List<CcPoint3d> colinearPoints = new List<CcPoint3d>()
                {
                    new CcPoint3d(50, 0, 0),
                    new CcPoint3d(100, 0, 0),
                    new CcPoint3d(150, 0, 0),
                    new CcPoint3d(200, 0, 0)
                };
                CcPlane testPlane;
                double graviRadius;
                double eigenRatio;
                CcPlane.FitPlaneToPointsEb(colinearPoints, out testPlane, out graviRadius);
                CcPlane.FitPlaneToPoints(colinearPoints, out testPlane, out graviRadius);
                bool retOrtho = CcPlane.FitPlaneToPointsOrthoReg(colinearPoints, out testPlane, out eigenRatio);

                string t1 = VecFormat(testPlane.XAxis);
                string t2 = VecFormat(testPlane.YAxis);
                string t3 = VecFormat(testPlane.ZAxis);

                Debugger.Break();
            }


            {
                // Nearly collinear points with Y offsets of ±0.002 to ±0.008. All have z=0, so the
                // plane z=0 fits exactly, yet the spread across the line is tiny.
                List<CcPoint3d> colinearPoints = new List<CcPoint3d>()
                {
                    new CcPoint3d(50, 0.002, 0),
                    new CcPoint3d(100, -0.004, 0),
                    new CcPoint3d(150, 0.006, 0),
                    new CcPoint3d(200, -0.008, 0)
                };
                CcPlane testPlane;
                double graviRadius;
                double eigenRatio;
                CcPlane.FitPlaneToPointsEb(colinearPoints, out testPlane, out graviRadius);
                CcPlane.FitPlaneToPoints(colinearPoints, out testPlane, out graviRadius);
                bool retOrtho = CcPlane.FitPlaneToPointsOrthoReg(colinearPoints, out testPlane, out eigenRatio);

                string t1 = VecFormat(testPlane.XAxis);
                string t2 = VecFormat(testPlane.YAxis);
                string t3 = VecFormat(testPlane.ZAxis);

                Debugger.Break();
            }


            {
                // Four points on a radius-5 circle in z=0: the exact fit is z=0, and the X and Y
                // spreads are equal at 12.5 each.
                List<CcPoint3d> points =
                    new List<CcPoint3d>()
                    {
                        new CcPoint3d(5,0,0),
                        new CcPoint3d(0,5,0),
                        new CcPoint3d(-5,0,0),
                        new CcPoint3d(0,-5,0)
                    };

                CcPlane testPlane;
                double graviRadius;
                double eigenRatio;
                CcPlane.FitPlaneToPointsEb(points, out testPlane, out graviRadius);
                CcPlane.FitPlaneToPoints(points, out testPlane, out graviRadius);
                bool retOrtho = CcPlane.FitPlaneToPointsOrthoReg(points, out testPlane, out eigenRatio);

                string t1 = VecFormat(testPlane.XAxis);
                string t2 = VecFormat(testPlane.YAxis);
                string t3 = VecFormat(testPlane.ZAxis);

                Debugger.Break();
            }


            {
                // Not coplanar: the plane through the first three points is z = 1.2y, which puts
                // the fourth at z=-6 instead of -5, so every method has to produce a compromise
                // fit.
                List<CcPoint3d> points =
                    new List<CcPoint3d>()
                    {
                        new CcPoint3d(5,0,0),
                        new CcPoint3d(0,5,6),
                        new CcPoint3d(-5,0,0),
                        new CcPoint3d(0,-5,-5)
                    };

                CcPlane testPlane;
                double graviRadius;
                double eigenRatio;
                CcPlane.FitPlaneToPointsEb(points, out testPlane, out graviRadius);
                CcPlane.FitPlaneToPoints(points, out testPlane, out graviRadius);
                bool retOrtho = CcPlane.FitPlaneToPointsOrthoReg(points, out testPlane, out eigenRatio);

                string t1 = VecFormat(testPlane.XAxis);
                string t2 = VecFormat(testPlane.YAxis);
                string t3 = VecFormat(testPlane.ZAxis);

                Debugger.Break();
            }




            {
                // The plane through three random points defines a known target. Four local square
                // corners are mapped into world space with PointToWorld, so its axes should be
                // recovered up to sign and in-plane rotation. testPlane is overwritten by the
                // fits, so read it before stepping past the first fit.
                CcPlane testPlane = new CcPlane(RandomPoint(), RandomPoint(), RandomPoint());
                List<CcPoint3d> points = new List<CcPoint3d>()
                {
                    testPlane.PointToWorld(new CcPoint3d(5,0,0)),
                    testPlane.PointToWorld(new CcPoint3d(0,5,0)),
                    testPlane.PointToWorld(new CcPoint3d(-5,0,0)),
                    testPlane.PointToWorld(new CcPoint3d(0,-5,0))
                };

                double graviRadius;
                double eigenRatio;
                CcPlane.FitPlaneToPointsEb(points, out testPlane, out graviRadius);
                CcPlane.FitPlaneToPoints(points, out testPlane, out graviRadius);
                bool retOrtho = CcPlane.FitPlaneToPointsOrthoReg(points, out testPlane, out eigenRatio);

                string t1 = VecFormat(testPlane.XAxis);
                string t2 = VecFormat(testPlane.YAxis);
                string t3 = VecFormat(testPlane.ZAxis);

                Debugger.Break();
            }



            {
                // Ten slab points; the fitted normal should be near Z but can tilt noticeably with
                // so few samples.
                List<CcPoint3d> points = RandomPlanePoints(10);

                double graviRadius;
                double eigenRatio;
                CcPlane.FitPlaneToPointsEb(points, out var testPlane, out graviRadius);
                CcPlane.FitPlaneToPoints(points, out testPlane, out graviRadius);
                bool retOrtho = CcPlane.FitPlaneToPointsOrthoReg(points, out testPlane, out eigenRatio);

                string t1 = VecFormat(testPlane.XAxis);
                string t2 = VecFormat(testPlane.YAxis);
                string t3 = VecFormat(testPlane.ZAxis);
                Debugger.Break();
            }


            {
                // A thousand slab points. Uniform spread gives a variance of about 33 in X and Y
                // against about 0.33 in Z, so the normal should settle close to ±Z.
                List<CcPoint3d> points = RandomPlanePoints(1000);

                double graviRadius;
                double eigenRatio;
                CcPlane.FitPlaneToPointsEb(points, out var testPlane, out graviRadius);
                CcPlane.FitPlaneToPoints(points, out testPlane, out graviRadius);
                bool retOrtho = CcPlane.FitPlaneToPointsOrthoReg(points, out testPlane, out eigenRatio);

                string t1 = VecFormat(testPlane.XAxis);
                string t2 = VecFormat(testPlane.YAxis);
                string t3 = VecFormat(testPlane.ZAxis);
                Debugger.Break();
            }
        }

        #endregion
    }
}
