/*
 * Test handlers that each build a small geometric scene and show it in the viewer. Each handler
 * first clears the shared DataCenter model, except the circular-arc one, which adds to whatever is
 * already there. It then builds geometry with the Cc types, wraps each result in a named Gm object
 * and adds it to DataCenter's GmSurfaces or GmCurves collection. Last, it runs ViewFitAllCommand
 * so the view frames what was just added. The manipulation handlers add an original curve plus a
 * translated and a rotated copy, so all three can be compared in one view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using RennoVex;
using ObjModel = AtenaStudio.ObjectModel;
using PlugInObjModel = AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor;
using CALMENO.GeometryLibrary;
using System.Windows.Media.Media3D;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestCC
    {
        private static void TwoSquaresCollapseCreateTest_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first means the model holds only the two surfaces built below when the view
            // is fitted.
            DataCenter.Instance.Clear(true, true);

            // Half-width of the gap between the two squares: the first ends at x = 1 - 0.0002 =
            // 0.9998 and the second starts at x = 1.0002, leaving a 0.0004 gap.
            double e2 = 0.0002;

            // Points 0–3 trace the first unit square, (0,0) → (0.9998,0) → (0.9998,1) → (0,1).
            // Points 4–7 trace the second square the same way, from x = 1.0002 to x = 2.
            var ptArray = new CcPoint[]
            {
                    CcPoint.Create(0.0, 0.0, 0.0),
                    CcPoint.Create(1.0 - e2, 0.0, 0.0),
                    CcPoint.Create(1.0 - e2, 1.0, 0.0),
                    CcPoint.Create(0.0, 1.0, 0.0),

                    CcPoint.Create(1.0 + e2, 0.0, 0.0),
                    CcPoint.Create(2.0, 0.0, 0.0),
                    CcPoint.Create(2.0, 1.0, 0.0),
                    CcPoint.Create(1.0 + e2, 1.0, 0.0),

            };

            // Each edge joins point i to the next point, and the fourth edge of each square
            // returns to the square's first point. Adjacent edges therefore share the same CcPoint
            // instances and each loop of four edges is closed.
            var lineArray = new CcLineCurve[]
            {
                    CcLineCurve.Create(ptArray[0], ptArray[1]),
                    CcLineCurve.Create(ptArray[1], ptArray[2]),
                    CcLineCurve.Create(ptArray[2], ptArray[3]),
                    CcLineCurve.Create(ptArray[3], ptArray[0]),
                    CcLineCurve.Create(ptArray[4], ptArray[5]),
                    CcLineCurve.Create(ptArray[5], ptArray[6]),
                    CcLineCurve.Create(ptArray[6], ptArray[7]),
                    CcLineCurve.Create(ptArray[7], ptArray[4]),
            };

            // The `as` cast yields null, not an exception, if CcSurfaceCreator.Create returns
            // anything other than a CcPolygonalSurface. The constructor would then receive null.
            GmPolygonalSurface ps1 = new GmPolygonalSurface(CcSurfaceCreator.Create(
                new CcSimpleCurve[] { lineArray[0], lineArray[1], lineArray[2], lineArray[3] })
                as CcPolygonalSurface, "First", null, true);

            DataCenter.Instance.GmSurfaces.Add(ps1);

            GmPolygonalSurface ps2 = new GmPolygonalSurface(CcSurfaceCreator.Create(
                new CcSimpleCurve[] { lineArray[4], lineArray[5], lineArray[6], lineArray[7] })
                as CcPolygonalSurface, "Second", null, true);

            DataCenter.Instance.GmSurfaces.Add(ps2);

            // Runs after both surfaces are added so the fitted extent covers both squares and the
            // narrow gap between them.
            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void NurbsCurveFromCircleTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            CcCircle circle = new CcCircle(CcPlane.WorldXY, 1.0);

            // The circle curve takes its start and end points from the circle itself, so it covers
            // the whole circle. ToCcNurbsCurve(false) converts it before it is wrapped as a
            // GmNurbsCurve.
            GmNurbsCurve c1 = new GmNurbsCurve((new CcCircleCurve(circle, 
                                                    new CcPoint(circle.StartPoint), 
                                                    new CcPoint(circle.EndPoint), -1, null) 
                                                ).ToCcNurbsCurve(false), "Circle 1", null, true);

            DataCenter.Instance.GmCurves.Add(c1);

            ViewFitAllCommand.Instance.Execute(null);
        }

        public static void NurbsCurveFromCircularArcTest_Click(object sender, RoutedEventArgs e)
        {
            // No Clear call precedes this, so the arc joins any curves already in DataCenter. The
            // arc is built from CcPoint3d.Zero, radius 1.0 and angle 5π/4 (225°).
            CcCircularArc circularArc = new CcCircularArc(CcPoint3d.Zero, 1.0, Math.PI * 5.0 / 4.0);

            GmNurbsCurve c1 = new GmNurbsCurve((
                                                new CcCircularArcCurve(circularArc, 
                                                    new CcPoint(circularArc.StartPoint), 
                                                    new CcPoint(circularArc.EndPoint), -1, null)
                                                ).ToCcNurbsCurve(false), "CircularArc 1", null, true);

            DataCenter.Instance.GmCurves.Add(c1);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void NurbsCurveFromEllipseTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // Built on the world XY plane with the values 1.0 and 0.75. It is then converted to
            // NURBS in the same way as the circle above.
            CcEllipse ellipse = new CcEllipse(CcPlane.WorldXY, 1.0, 0.75);

            GmNurbsCurve c1 = new GmNurbsCurve((new CcEllipseCurve(ellipse,
                                                    new CcPoint(ellipse.StartPoint),
                                                    new CcPoint(ellipse.EndPoint), -1, null)
                                                ).ToCcNurbsCurve(false), "Ellipse 1", null, true);

            DataCenter.Instance.GmCurves.Add(c1);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void NurbsCurveFromLineSegmentTest_Click(object sender, RoutedEventArgs e)
        {
             
            DataCenter.Instance.Clear(true, true);

            // A straight segment from the origin to (1, 1, 0), of length √2 ≈ 1.414, converted to
            // a NURBS curve.
            GmNurbsCurve c1 = new GmNurbsCurve((
                                                new CcLineCurve(new CcPoint(CcPoint3d.Zero), new CcPoint(new CcPoint3d(1.0, 1.0, 0.0)))
                                                ).ToCcNurbsCurve(false), "Line 1", null, true);

            DataCenter.Instance.GmCurves.Add(c1);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void PolyCurveTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);
            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void PolylineCurveTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            CcPolyline polyline = new CcPolyline();

            // Six points form an open path. It runs left 0.5, down 0.5, right 2.0, up 0.5, then
            // left 0.5, ending at (1.5, 0.5) rather than at the start point. The total length is
            // 0.5 + 0.5 + 2.0 + 0.5 + 0.5 = 4.0.
            polyline.Add(new CcPoint3d(+0.5, +0.5, 0.0));
            polyline.Add(new CcPoint3d(0.0, +0.5, 0.0));
            polyline.Add(new CcPoint3d(0.0, 0.0, 0.0));
            polyline.Add(new CcPoint3d(+2.0, 0.0, 0.0));
            polyline.Add(new CcPoint3d(+2.0, +0.5, 0.0));
            polyline.Add(new CcPoint3d(+1.5, +0.5, 0.0));

            GmPolylineCurve c1 = new GmPolylineCurve(CcPolylineCurve.Create(polyline), "Polyline 1", null, true);

            DataCenter.Instance.GmCurves.Add(c1);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void RoundedPolylineCurveTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);
            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void CircleCurveManipulationTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // Unit-radius circle on the world XY plane, which serves as the reference for the two
            // transformed copies.
            CcCircleCurve circleCurve = CcCircleCurve.Create(CcPlane.WorldXY, 1.0);

            GmCircleCurve c1 = new GmCircleCurve(circleCurve, "Original", null, true);

            DataCenter.Instance.GmCurves.Add(c1);

            // The transforms are applied to the result of DuplicateCurve rather than to
            // circleCurve, the object that c1 wraps.
            CcCurve translatedCurve = circleCurve.DuplicateCurve();
            // Shifts the copy by 1.5 along both Y and Z, so it sits diagonally above and behind
            // the original.
            translatedCurve.Translate(new CcVector3d(0.0, 1.5, 1.5));

            // If the duplicate is not a CcCircleCurve, the `as` cast passes null to the
            // constructor.
            GmCircleCurve c2 = new GmCircleCurve(translatedCurve as CcCircleCurve, "Translated", null, true);
            DataCenter.Instance.GmCurves.Add(c2);

            CcCurve rotatedCurve = circleCurve.DuplicateCurve();
            // The angle is (π/3)·2 = 2π/3 (120°), about an axis parallel to Y through (1.5, 0, 0).
            // Rotation keeps each point's distance from that axis.
            rotatedCurve.Rotate((Math.PI / 3.0) * 2, CcVector3d.YAxis, new CcPoint3d(1.5, 0.0, 0.0));

            GmCircleCurve c3 = new GmCircleCurve(rotatedCurve as CcCircleCurve, "Rotated", null, true);
            DataCenter.Instance.GmCurves.Add(c3);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void CircularArcCurveManipulationTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // Half circle (angle π) of radius 1 on the world ZX plane. The two copies below use
            // the same translation and rotation as the circle test.
            CcCircularArcCurve circularArcCurve = CcCircularArcCurve.Create(CcPlane.WorldZX, 1.0, Math.PI);

            GmCircularArcCurve c1 = new GmCircularArcCurve(circularArcCurve, "Original", null, true);

            DataCenter.Instance.GmCurves.Add(c1);

            CcCurve translatedCurveOrg = circularArcCurve.DuplicateCurve();
            translatedCurveOrg.Translate(new CcVector3d(0.0, 1.5, 1.5));
            // SetResolved is called on the transformed copy's Brep before the copy is wrapped. The
            // arc, ellipse, elliptic-arc and line tests all do this after each transform; the
            // circle test does not.
            translatedCurveOrg.Brep.SetResolved();

            GmCircularArcCurve c2 = new GmCircularArcCurve(translatedCurveOrg as CcCircularArcCurve, "Translated", null, true);
            DataCenter.Instance.GmCurves.Add(c2);

            CcCurve rotatedCurveOrg = circularArcCurve.DuplicateCurve();
            rotatedCurveOrg.Rotate((Math.PI / 3.0) * 2, CcVector3d.YAxis, new CcPoint3d(1.5, 0.0, 0.0));
            // Follows the same order as the translated copy: transform, then SetResolved, then
            // wrap and add.
            rotatedCurveOrg.Brep.SetResolved();

            GmCircularArcCurve c3 = new GmCircularArcCurve(rotatedCurveOrg as CcCircularArcCurve, "Rotated", null, true);
            DataCenter.Instance.GmCurves.Add(c3);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void EllipseCurveManipulationTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // Ellipse on world XY created with the values 0.75 and 1.25. It then gets the same
            // translate and rotate sequence as the arc test.
            CcEllipseCurve ellipseCurve = CcEllipseCurve.Create(CcPlane.WorldXY, 0.75, 1.25);

            GmEllipseCurve c1 = new GmEllipseCurve(ellipseCurve, "Original", null, true);

            DataCenter.Instance.GmCurves.Add(c1);

            CcCurve translatedCurveOrg = ellipseCurve.DuplicateCurve();
            translatedCurveOrg.Translate(new CcVector3d(0.0, 1.5, 1.5));
            // Called after Translate so the Brep is marked once the copy's final position is set.
            translatedCurveOrg.Brep.SetResolved();

            GmEllipseCurve c2 = new GmEllipseCurve(translatedCurveOrg as CcEllipseCurve, "Translated", null, true);
            DataCenter.Instance.GmCurves.Add(c2);

            CcCurve rotatedCurveOrg = ellipseCurve.DuplicateCurve();
            rotatedCurveOrg.Rotate((Math.PI / 3.0) * 2, CcVector3d.YAxis, new CcPoint3d(1.5, 0.0, 0.0));
            // Called after Rotate and before the copy is wrapped as a GmEllipseCurve.
            rotatedCurveOrg.Brep.SetResolved();

            GmEllipseCurve c3 = new GmEllipseCurve(rotatedCurveOrg as CcEllipseCurve, "Rotated", null, true);
            DataCenter.Instance.GmCurves.Add(c3);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void EllipticArcCurveManipulationTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // Elliptic arc with the same 0.75 and 1.25 values as the ellipse test, running from
            // parameter 0 to π, half of the full ellipse.
            CcEllipticArcCurve ellipticArcCurve = CcEllipticArcCurve.Create(CcPlane.WorldXY, 0.75, 1.25, 0.0, Math.PI);

            GmEllipticArcCurve c1 = new GmEllipticArcCurve(ellipticArcCurve, "Original", null, true);

            DataCenter.Instance.GmCurves.Add(c1);

            CcCurve translatedCurveOrg = ellipticArcCurve.DuplicateCurve();
            translatedCurveOrg.Translate(new CcVector3d(0.0, 1.5, 1.5));
            // Called after Translate and before the translated copy is wrapped.
            translatedCurveOrg.Brep.SetResolved();

            GmEllipticArcCurve c2 = new GmEllipticArcCurve(translatedCurveOrg as CcEllipticArcCurve, "Translated", null, true);
            DataCenter.Instance.GmCurves.Add(c2);

            CcCurve rotatedCurveOrg = ellipticArcCurve.DuplicateCurve();
            rotatedCurveOrg.Rotate((Math.PI / 3.0) * 2, CcVector3d.YAxis, new CcPoint3d(1.5, 0.0, 0.0));
            // Called after Rotate, in the same order as the translated copy above.
            rotatedCurveOrg.Brep.SetResolved();

            GmEllipticArcCurve c3 = new GmEllipticArcCurve(rotatedCurveOrg as CcEllipticArcCurve, "Rotated", null, true);
            DataCenter.Instance.GmCurves.Add(c3);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void LineCurveManipulationTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);
            // Segment of length 2 along the X axis from (-1, 0, 0) to (1, 0, 0).
            CcLineCurve lineCurve = CcLineCurve.Create(new CcPoint3d(-1, 0, 0), new CcPoint3d(1, 0, 0));

            GmLineCurve c1 = new GmLineCurve(lineCurve, "Original", null, true);

            DataCenter.Instance.GmCurves.Add(c1);

            CcCurve translatedCurveOrg = lineCurve.DuplicateCurve();
            translatedCurveOrg.Translate(new CcVector3d(0.0, 1.5, 1.5));
            // Called after Translate, in the same order as in the arc and ellipse tests.
            translatedCurveOrg.Brep.SetResolved();

            GmLineCurve c2 = new GmLineCurve(translatedCurveOrg as CcLineCurve, "Translated", null, true);
            DataCenter.Instance.GmCurves.Add(c2);

            CcCurve rotatedCurveOrg = lineCurve.DuplicateCurve();
            // The pivot at (1.5, 0, 0) lies outside the segment. After rotation the end at (1, 0,
            // 0) stays 0.5 from the axis and the start at (-1, 0, 0) stays 2.5 from it.
            rotatedCurveOrg.Rotate((Math.PI / 3.0) * 2, CcVector3d.YAxis, new CcPoint3d(1.5, 0.0, 0.0));
            rotatedCurveOrg.Brep.SetResolved();

            GmLineCurve c3 = new GmLineCurve(rotatedCurveOrg as CcLineCurve, "Rotated", null, true);
            DataCenter.Instance.GmCurves.Add(c3);

            // Runs after all three lines are added so the fitted view includes the translated and
            // rotated copies.
            ViewFitAllCommand.Instance.Execute(null);
        }
    }
}
