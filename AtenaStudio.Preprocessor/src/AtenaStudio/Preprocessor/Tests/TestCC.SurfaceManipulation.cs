/*
 * Builds demonstration scenes that show how surfaces look after they are moved and turned, with
 * one click handler for each surface kind. Each handler clears the shared DataCenter.Instance and
 * builds one geometry-library surface. It wraps that surface in the matching Gm type and adds it
 * to GmSurfaces as "Original". It then adds two duplicates: one moved by a vector ("Translated")
 * and one turned about the Y axis around an offset pivot ("Rotated"). Every handler ends by
 * fitting the view, so the scene state is shared and the call order is always clear, add, then
 * fit.
 */
namespace AtenaStudio.Preprocessor.Tests
{
    using System;
    using System.Windows;
    using Preprocessor.Collections;
    using Preprocessor.Commands;
    using AtenaStudio.Preprocessor;
    using AtenaStudio.Preprocessor;
    using Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.Data;
    using Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor;
    using AtenaStudio.Preprocessor;
    using AtenaStudio.Preprocessor;
    using CALMENO.GeometryLibrary;

    public static partial class TestCC
    {
        /// <summary>
        /// The base arc runs from (-1,-1,0) to (1,-1,0) through (0,-1,0.75), so it lies in the
        /// plane y = -1 and rises 0.75 above z = 0 at its middle; it is then extruded with the
        /// value 2. Unlike the other handlers, this one passes its rotation angle as a plain
        /// literal.
        /// </summary>
        private static void ExtrudedSurfaceManipulationTest_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first leaves only the three surfaces added below in the scene, so fit-all
            // frames just them.
            DataCenter.Instance.Clear(true, true);

            CcExtrudedSurface ccExtrudedSurface = CcExtrudedSurface.Create(CcCircularArcCurve.Create(new CcPoint3d(-1, -1, 0), new CcPoint3d(0, -1, 0.75), new CcPoint3d(1, -1, 0)), 2);

            GmExtrudedSurface extrudedSurface = new GmExtrudedSurface(ccExtrudedSurface, "Original", null, true);
            // The original is added before either copy is made. Both copies are duplicated from
            // ccExtrudedSurface itself, not from each other, so the move and the turn are each
            // measured from the original placement instead of stacking.
            DataCenter.Instance.GmSurfaces.Add(extrudedSurface, false, null);

            CcSurface optSurface1 = ccExtrudedSurface.DuplicateSurface(false);
            // For example, the arc's start point (-1,-1,0) lands at (-1,0.5,1.5).
            optSurface1.Translate(new CcVector3d(0, 1.5, 1.5));
            // The as cast yields null if the duplicate is not a CcExtrudedSurface, and that null
            // is what the constructor would then receive.
            GmExtrudedSurface extrudedSurface1 = new GmExtrudedSurface(optSurface1 as CcExtrudedSurface, "Translated", null, true);
            DataCenter.Instance.GmSurfaces.Add(extrudedSurface1, false, null);

            CcSurface rotSurface1 = ccExtrudedSurface.DuplicateSurface(false);
            // The pivot lies on the X axis at 1.5, so the arc's start point (-1,-1,0) sits 2.5
            // from the pivot in X and keeps that distance from the Y-direction axis after turning.
            rotSurface1.Rotate(2.0943951023931957, CcVector3d.YAxis, new CcPoint3d(1.5, 0, 0));
            GmExtrudedSurface extrudedSurface2 = new GmExtrudedSurface(rotSurface1 as CcExtrudedSurface, "Rotated", null, true);
            DataCenter.Instance.GmSurfaces.Add(extrudedSurface2, false, null);

            // Fitting runs only after all three adds, so the view bounds take in the moved and
            // turned copies as well.
            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void NurbsSurfaceManipulation1Test_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // The 15 points form five rows of three: y runs from 0 to 4 and x from 0 to 2. Each
            // row's middle point is one unit higher in z than its ends, and the rows alternate in
            // height, which gives a wavy net. Every weight is 1.
            CcControlPoint[] CONTROL_POINTS = new CcControlPoint[]
            {
                new CcControlPoint(new CcPoint3d(0, 0, 0), 1), new CcControlPoint(new CcPoint3d(1, 0, 1), 1), new CcControlPoint(new CcPoint3d(2, 0, 0), 1),
                new CcControlPoint(new CcPoint3d(0, 1, 1), 1), new CcControlPoint(new CcPoint3d(1, 1, 2), 1), new CcControlPoint(new CcPoint3d(2, 1, 1), 1),
                new CcControlPoint(new CcPoint3d(0, 2, -1), 1), new CcControlPoint(new CcPoint3d(1, 2, 0), 1), new CcControlPoint(new CcPoint3d(2, 2, -1), 1),
                new CcControlPoint(new CcPoint3d(0, 3, 1), 1), new CcControlPoint(new CcPoint3d(1, 3, 2), 1), new CcControlPoint(new CcPoint3d(2, 3, 1), 1),
                new CcControlPoint(new CcPoint3d(0, 4, 0), 1), new CcControlPoint(new CcPoint3d(1, 4, 1), 1), new CcControlPoint(new CcPoint3d(2, 4, 0), 1)
            };

            // The last two numeric arguments, 3 and 5, multiply to 15, the length of
            // CONTROL_POINTS; the trailing three arguments are passed as null.
            CcNurbsSurface nurbsSurface = CcNurbsSurface.Create(true, 3, 3, 3, 5, CONTROL_POINTS, null, null, null);
            GmNurbsSurface gmNurbsSurface = new GmNurbsSurface(nurbsSurface, "Original", null, true, true);
            DataCenter.Instance.GmSurfaces.Add(gmNurbsSurface, false, null);

            CcSurface surface2 = nurbsSurface.DuplicateSurface(false);
            // This offset of 3.5 is larger than the 1.5 used by the other handlers, in line with
            // this control net spanning 4 units in Y.
            surface2.Translate(new CcVector3d(0, 3.5, 3.5));
            GmNurbsSurface gmNurbsSurface2 = new GmNurbsSurface(surface2 as CcNurbsSurface, "Translated", null, true, true);
            DataCenter.Instance.GmSurfaces.Add(gmNurbsSurface2, false, null);

            CcSurface rotatedSurface = nurbsSurface.DuplicateSurface(false);
            // The pivot is at x = 3.5 here, so the corner control point (0,0,0) is 3.5 from the
            // axis before and after the quarter turn.
            rotatedSurface.Rotate(System.Math.PI * 0.5, CcVector3d.YAxis, new CcPoint3d(3.5, 0, 0));
            GmNurbsSurface gmNurbsSurface3 = new GmNurbsSurface(rotatedSurface as CcNurbsSurface, "Rotated", null, true, true);
            DataCenter.Instance.GmSurfaces.Add(gmNurbsSurface3, false, null);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void PlanarSurfaceManipulation1Test_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // The four corners form a unit square centred on the origin, each corner about 0.707
            // from it. The same CcPoint objects are shared as the end of one arc and the start of
            // the next.
            CcPoint[] cornerPoints = new CcPoint[] { CcPoint.Create(-0.5, -0.5, 0), CcPoint.Create(0.5, -0.5, 0), CcPoint.Create(0.5, 0.5, 0), CcPoint.Create(-0.5, 0.5, 0) };
            // Each arc runs from one corner to the next through an axis point at distance 1 from
            // the origin, so every side bulges outward. The fourth arc ends at cornerPoints[0],
            // which closes the boundary loop.
            CcPlanarSurface ccPlanarSurface = CcPlanarSurface.Create(new CcCircularArcCurve[]
            {
                CcCircularArcCurve.Create(cornerPoints[0], new CcPoint3d(0, -1, 0), cornerPoints[1]),
                CcCircularArcCurve.Create(cornerPoints[1], new CcPoint3d(1, 0, 0), cornerPoints[2]),
                CcCircularArcCurve.Create(cornerPoints[2], new CcPoint3d(0, 1, 0), cornerPoints[3]),
                CcCircularArcCurve.Create(cornerPoints[3], new CcPoint3d(-1, 0, 0), cornerPoints[0])
            });

            GmPlanarSurface planarSurface = new GmPlanarSurface(ccPlanarSurface, "Original", null, true);
            DataCenter.Instance.GmSurfaces.Add(planarSurface, false, null);

            CcSurface clonePlanarSurface1 = ccPlanarSurface.DuplicateSurface(false);
            clonePlanarSurface1.Translate(new CcVector3d(0, 1.5, 1.5));
            GmPlanarSurface gmPlanarSurface1 = new GmPlanarSurface(clonePlanarSurface1 as CcPlanarSurface, "Translated", null, true);
            DataCenter.Instance.GmSurfaces.Add(gmPlanarSurface1, false, null);

            CcSurface rotSurface1 = ccPlanarSurface.DuplicateSurface(false);
            rotSurface1.Rotate(System.Math.PI * 0.5, CcVector3d.YAxis, new CcPoint3d(1.5, 0, 0));
            GmPlanarSurface gmPlanarSurface2 = new GmPlanarSurface(rotSurface1 as CcPlanarSurface, "Rotated", null, true);
            DataCenter.Instance.GmSurfaces.Add(gmPlanarSurface2, false, null);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void PolygonalSurfaceManipulationTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // Traced in order, the eight vertices outline a 2 by 2 square with a 1 by 1 notch cut
            // from the middle of its top edge, between x = -0.5 and 0.5 and from y = 0 up to 1.
            // That gives a non-convex outline of area 4 - 1 = 3.
            CcPolygonalSurface cemPolygonalSurface = CcPolygonalSurface.Create(new CcPoint3d[]
                {new CcPoint3d(-1, -1, 0), new CcPoint3d(1, -1, 0), new CcPoint3d(1, 1, 0), new CcPoint3d(0.5, 1, 0),
                new CcPoint3d(0.5, 0, 0), new CcPoint3d(-0.5, 0, 0), new CcPoint3d(-0.5, 1, 0), new CcPoint3d(-1, 1, 0)});

            GmPolygonalSurface polygonalSurface = new GmPolygonalSurface(cemPolygonalSurface, "Original", null, true);
            DataCenter.Instance.GmSurfaces.Add(polygonalSurface, false, null);

            CcSurface clonePolygonalSurface1 = cemPolygonalSurface.DuplicateSurface(false);
            clonePolygonalSurface1.Translate(new CcVector3d(0, 1.5, 1.5));
            GmPolygonalSurface polygonalSurface1 = new GmPolygonalSurface(clonePolygonalSurface1 as CcPolygonalSurface, "Translated", null, true);
            DataCenter.Instance.GmSurfaces.Add(polygonalSurface1, false, null);

            CcSurface rotSurface1 = cemPolygonalSurface.DuplicateSurface(false);
            rotSurface1.Rotate(System.Math.PI * 0.5, CcVector3d.YAxis, new CcPoint3d(1.5, 0, 0));
            GmPolygonalSurface polygonalSurface2 = new GmPolygonalSurface(rotSurface1 as CcPolygonalSurface, "Rotated", null, true);
            DataCenter.Instance.GmSurfaces.Add(polygonalSurface2, false, null);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void RectangularSurfaceManipulationTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // The corner's offsets 1 and 0.75 are exactly half of 2 and 1.5, so if those values
            // are extents along X and Y from that corner, the rectangle is centred on the origin.
            CcRectangularSurface ccRectangularSurface = CcRectangularSurface.Create(new CcPoint3d(-1, -0.75, 0), 2, 1.5);

            GmRectangularSurface rectangularSurface = new GmRectangularSurface(ccRectangularSurface, "Original", null, true);
            DataCenter.Instance.GmSurfaces.Add(rectangularSurface, false, null);

            CcSurface cloneRectangularSurface1 = ccRectangularSurface.DuplicateSurface(false);
            cloneRectangularSurface1.Translate(new CcVector3d(0, 1.5, 1.5));
            GmRectangularSurface rectangularSurface1 = new GmRectangularSurface(cloneRectangularSurface1 as CcRectangularSurface, "Translated", null, true);
            DataCenter.Instance.GmSurfaces.Add(rectangularSurface1, false, null);

            CcSurface rotSurface1 = ccRectangularSurface.DuplicateSurface(false);
            rotSurface1.Rotate(System.Math.PI * 0.5, CcVector3d.YAxis, new CcPoint3d(1.5, 0, 0));
            GmRectangularSurface rectangularSurface2 = new GmRectangularSurface(rotSurface1 as CcRectangularSurface, "Rotated", null, true);
            DataCenter.Instance.GmSurfaces.Add(rectangularSurface2, false, null);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void RegularPolygonalSurfaceManipulationTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            CcRegularPolygonalSurface ccRegularPolygonalSurface = CcRegularPolygonalSurface.Create(CcPoint3d.Origin, 1, 5);

            GmRegularPolygonalSurface regularPolygonalSurface = new GmRegularPolygonalSurface(ccRegularPolygonalSurface, "Original", null, true);
            DataCenter.Instance.GmSurfaces.Add(regularPolygonalSurface, false, null);

            CcSurface cloneRegularPolygonalSurface1 = ccRegularPolygonalSurface.DuplicateSurface(false);
            cloneRegularPolygonalSurface1.Translate(new CcVector3d(0, 1.5, 1.5));
            GmRegularPolygonalSurface regularPolygonalSurface1 = new GmRegularPolygonalSurface(cloneRegularPolygonalSurface1 as CcRegularPolygonalSurface, "Translated", null, true);
            DataCenter.Instance.GmSurfaces.Add(regularPolygonalSurface1, false, null);

            CcSurface rotSurface1 = ccRegularPolygonalSurface.DuplicateSurface(false);
            rotSurface1.Rotate(System.Math.PI * 0.5, CcVector3d.YAxis, new CcPoint3d(1.5, 0, 0));
            GmRegularPolygonalSurface regularPolygonalSurface2 = new GmRegularPolygonalSurface(rotSurface1 as CcRegularPolygonalSurface, "Rotated", null, true);
            DataCenter.Instance.GmSurfaces.Add(regularPolygonalSurface2, false, null);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void RevolvedSurfaceManipulationTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // The arc lies in z = 0, with y between -1 and -1.25, and is revolved by pi about a
            // line through the origin along -X. A half turn about an X-parallel line through the
            // origin maps (x,y,z) to (x,-y,-z) in either turning sense, so the endpoint (-1,-1,0)
            // sweeps round to (-1,1,0).
            CcRevolvedSurface ccRevolvedSurface = CcRevolvedSurface.Create(CcCircularArcCurve.Create(new CcPoint3d(-1, -1, 0), new CcPoint3d(0, -1.25, 0), new CcPoint3d(1, -1, 0)),
                new CcLine(CcPoint3d.Zero, -CcVector3d.XAxis), System.Math.PI);

            GmRevolvedSurface revolvedSurface = new GmRevolvedSurface(ccRevolvedSurface, "Original", null, true);
            DataCenter.Instance.GmSurfaces.Add(revolvedSurface, false, null);

            CcSurface optSurface1 = ccRevolvedSurface.DuplicateSurface(false);
            optSurface1.Translate(new CcVector3d(0, 1.5, 1.5));
            GmRevolvedSurface revolvedSurface1 = new GmRevolvedSurface(optSurface1 as CcRevolvedSurface, "Translated", null, true);
            DataCenter.Instance.GmSurfaces.Add(revolvedSurface1, false, null);

            CcSurface rotSurface1 = ccRevolvedSurface.DuplicateSurface(false);
            // As in the other handlers, the turn is applied to a fresh duplicate of
            // ccRevolvedSurface, not to the translated one.
            rotSurface1.Rotate(System.Math.PI * 0.5, CcVector3d.YAxis, new CcPoint3d(1.5, 0, 0));
            GmRevolvedSurface revolvedSurface2 = new GmRevolvedSurface(rotSurface1 as CcRevolvedSurface, "Rotated", null, true);
            DataCenter.Instance.GmSurfaces.Add(revolvedSurface2, false, null);

            ViewFitAllCommand.Instance.Execute(null);
        }
    }
}
