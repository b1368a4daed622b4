/*
 * Builds small planar boundary loops in the shared DataCenter so that surface creation from a
 * closed polygon, and its handling of concave outlines, can be checked by eye. Each handler
 * empties DataCenter.Instance, adds its GmPoints, joins them with GmLineCurves, passes the curve
 * list to GmSurface.Create, stores the surface and finally runs ViewFitAllCommand. The handlers
 * share no state beyond that singleton and differ only in vertex coordinates and in curve order
 * and direction.
 */
using System.Collections.Generic;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using System.Windows;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestCC
    {
        /// <summary>
        /// Dart-shaped quadrilateral (0,0),(2,0),(0.5,0.5),(0,2) of area 1; going 0→1→2→3 the cross
        /// product at point 2 of (-1.5,0.5) and (-0.5,1.5) is -2, a right turn in a
        /// counter-clockwise loop, so that vertex is reflex.
        /// </summary>
        private static void Dart2TriangulatorTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter dataCenter = DataCenter.Instance;
            // Clear(true, true) comes before anything is added because every handler writes into
            // the same singleton.
            dataCenter.Clear(true, true);

            GmPoint gmPoint0 = new GmPoint(new CcPoint3d(0, 0, 0));
            GmPoint gmPoint1 = new GmPoint(new CcPoint3d(2, 0, 0));
            GmPoint gmPoint2 = new GmPoint(new CcPoint3d(0.5, 0.5, 0));
            GmPoint gmPoint3 = new GmPoint(new CcPoint3d(0, 2, 0));

            dataCenter.GmPoints.Add(gmPoint0);
            dataCenter.GmPoints.Add(gmPoint1);
            dataCenter.GmPoints.Add(gmPoint2);
            dataCenter.GmPoints.Add(gmPoint3);

            // The curves are neither listed in loop order nor uniformly oriented (0→3, 0→1, 2→1,
            // 3→2), so this case gives Create a boundary whose order and directions differ from
            // the loop 0→1→2→3.
            GmLineCurve gmLineCurve0 = new GmLineCurve(gmPoint0, gmPoint3);
            GmLineCurve gmLineCurve1 = new GmLineCurve(gmPoint0, gmPoint1);
            GmLineCurve gmLineCurve2 = new GmLineCurve(gmPoint2, gmPoint1);
            GmLineCurve gmLineCurve3 = new GmLineCurve(gmPoint3, gmPoint2);

            dataCenter.GmCurves.Add(gmLineCurve0);
            dataCenter.GmCurves.Add(gmLineCurve1);
            dataCenter.GmCurves.Add(gmLineCurve2);
            dataCenter.GmCurves.Add(gmLineCurve3);

            // 创建灵活曲面
            GmSurface gmSurface1 = GmSurface.Create(new List<GmLineCurve> { gmLineCurve0, gmLineCurve1, gmLineCurve2, gmLineCurve3 });
            // Only this handler checks the result of Create for null before storing it.
            if (gmSurface1 != null)
            {
                DataCenter.Instance.GmSurfaces.Add(gmSurface1);
            }

            // Called last, once the points, curves and surface are all in the DataCenter.
            ViewFitAllCommand.Instance.Execute(false);
        }

        /// <summary>
        /// Square whose top edge is pushed down to a reflex vertex at (1,1.5); the notch is a
        /// triangle of base 2 and height 0.5, leaving area 4 - 0.5 = 3.5.
        /// </summary>
        private static void Concave1TriangulatorTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter dataCenter = DataCenter.Instance;
            dataCenter.Clear(true, true);

            GmPoint gmPoint0 = new GmPoint(new CcPoint3d(0, 0, 0));
            GmPoint gmPoint1 = new GmPoint(new CcPoint3d(2, 0, 0));
            GmPoint gmPoint2 = new GmPoint(new CcPoint3d(2, 2, 0));
            // At this vertex the cross product of (-1,-0.5) and (-1,0.5) is -1, a right turn in
            // the counter-clockwise loop, so the vertex is reflex.
            GmPoint gmPoint3 = new GmPoint(new CcPoint3d(1, 1.5, 0)); // 凹陷点
            GmPoint gmPoint4 = new GmPoint(new CcPoint3d(0, 2, 0));

            dataCenter.GmPoints.Add(gmPoint0);
            dataCenter.GmPoints.Add(gmPoint1);
            dataCenter.GmPoints.Add(gmPoint2);
            dataCenter.GmPoints.Add(gmPoint3);
            dataCenter.GmPoints.Add(gmPoint4);

            // Here the curves run head to tail in loop order 0→1→2→3→4→0, unlike the dart case.
            GmLineCurve gmLineCurve0 = new GmLineCurve(gmPoint0, gmPoint1);
            GmLineCurve gmLineCurve1 = new GmLineCurve(gmPoint1, gmPoint2);
            GmLineCurve gmLineCurve2 = new GmLineCurve(gmPoint2, gmPoint3);
            GmLineCurve gmLineCurve3 = new GmLineCurve(gmPoint3, gmPoint4);
            GmLineCurve gmLineCurve4 = new GmLineCurve(gmPoint4, gmPoint0);

            dataCenter.GmCurves.Add(gmLineCurve0);
            dataCenter.GmCurves.Add(gmLineCurve1);
            dataCenter.GmCurves.Add(gmLineCurve2);
            dataCenter.GmCurves.Add(gmLineCurve3);
            dataCenter.GmCurves.Add(gmLineCurve4);

            // 创建灵活曲面
            GmSurface gmSurface = GmSurface.Create(new List<GmLineCurve> { gmLineCurve0, gmLineCurve1, gmLineCurve2, gmLineCurve3, gmLineCurve4 });
            dataCenter.GmSurfaces.Add(gmSurface);

            ViewFitAllCommand.Instance.Execute(false);
        }

        /// <summary>
        /// Same loop as the previous handler, but the notch reaches the square's centre: area 4 - 1
        /// = 3, and the edges to (2,2) and (0,2) meet at (1,1) at 90 degrees, giving an interior
        /// angle of exactly 270 degrees.
        /// </summary>
        private static void Concave2TriangulatorTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter dataCenter = DataCenter.Instance;
            dataCenter.Clear(true, true);

            GmPoint gmPoint0 = new GmPoint(new CcPoint3d(0, 0, 0));
            GmPoint gmPoint1 = new GmPoint(new CcPoint3d(2, 0, 0));
            GmPoint gmPoint2 = new GmPoint(new CcPoint3d(2, 2, 0));
            GmPoint gmPoint3 = new GmPoint(new CcPoint3d(1, 1, 0)); // 凹陷点
            GmPoint gmPoint4 = new GmPoint(new CcPoint3d(0, 2, 0));

            dataCenter.GmPoints.Add(gmPoint0);
            dataCenter.GmPoints.Add(gmPoint1);
            dataCenter.GmPoints.Add(gmPoint2);
            dataCenter.GmPoints.Add(gmPoint3);
            dataCenter.GmPoints.Add(gmPoint4);

            GmLineCurve gmLineCurve0 = new GmLineCurve(gmPoint0, gmPoint1);
            GmLineCurve gmLineCurve1 = new GmLineCurve(gmPoint1, gmPoint2);
            GmLineCurve gmLineCurve2 = new GmLineCurve(gmPoint2, gmPoint3);
            GmLineCurve gmLineCurve3 = new GmLineCurve(gmPoint3, gmPoint4);
            GmLineCurve gmLineCurve4 = new GmLineCurve(gmPoint4, gmPoint0);

            dataCenter.GmCurves.Add(gmLineCurve0);
            dataCenter.GmCurves.Add(gmLineCurve1);
            dataCenter.GmCurves.Add(gmLineCurve2);
            dataCenter.GmCurves.Add(gmLineCurve3);
            dataCenter.GmCurves.Add(gmLineCurve4);

            // 创建灵活曲面
            GmSurface gmSurface = GmSurface.Create(new List<GmLineCurve> { gmLineCurve0, gmLineCurve1, gmLineCurve2, gmLineCurve3, gmLineCurve4 });
            dataCenter.GmSurfaces.Add(gmSurface);

            ViewFitAllCommand.Instance.Execute(false);
        }

        /// <summary>
        /// Deepest notch of the three: the reflex vertex sits 0.5 above the bottom edge, so the
        /// area is 4 - 1.5 = 2.5 and the interior angle at (1,0.5) is about 292.6 degrees.
        /// </summary>
        private static void Concave3TriangulatorTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter dataCenter = DataCenter.Instance;
            dataCenter.Clear(true, true);

            GmPoint gmPoint0 = new GmPoint(new CcPoint3d(0, 0, 0));
            GmPoint gmPoint1 = new GmPoint(new CcPoint3d(2, 0, 0));
            GmPoint gmPoint2 = new GmPoint(new CcPoint3d(2, 2, 0));
            GmPoint gmPoint3 = new GmPoint(new CcPoint3d(1, 0.5, 0)); // 凹陷点
            GmPoint gmPoint4 = new GmPoint(new CcPoint3d(0, 2, 0));

            dataCenter.GmPoints.Add(gmPoint0);
            dataCenter.GmPoints.Add(gmPoint1);
            dataCenter.GmPoints.Add(gmPoint2);
            dataCenter.GmPoints.Add(gmPoint3);
            dataCenter.GmPoints.Add(gmPoint4);

            GmLineCurve gmLineCurve0 = new GmLineCurve(gmPoint0, gmPoint1);
            GmLineCurve gmLineCurve1 = new GmLineCurve(gmPoint1, gmPoint2);
            GmLineCurve gmLineCurve2 = new GmLineCurve(gmPoint2, gmPoint3);
            GmLineCurve gmLineCurve3 = new GmLineCurve(gmPoint3, gmPoint4);
            GmLineCurve gmLineCurve4 = new GmLineCurve(gmPoint4, gmPoint0);

            dataCenter.GmCurves.Add(gmLineCurve0);
            dataCenter.GmCurves.Add(gmLineCurve1);
            dataCenter.GmCurves.Add(gmLineCurve2);
            dataCenter.GmCurves.Add(gmLineCurve3);
            dataCenter.GmCurves.Add(gmLineCurve4);

            // 创建灵活曲面
            GmSurface gmSurface = GmSurface.Create(new List<GmLineCurve> { gmLineCurve0, gmLineCurve1, gmLineCurve2, gmLineCurve3, gmLineCurve4 });
            dataCenter.GmSurfaces.Add(gmSurface);

            ViewFitAllCommand.Instance.Execute(false);
        }
    }
}
