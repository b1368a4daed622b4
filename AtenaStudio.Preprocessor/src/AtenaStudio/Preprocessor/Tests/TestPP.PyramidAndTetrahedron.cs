/*
 * Builds one of two fixed faceted solids, a square pyramid or a tetrahedron, in the shared
 * DataCenter singleton, then fits the view to it. Each handler first clears the DataCenter, then
 * builds bottom up: points, line curves that reference those point objects, surfaces from closed
 * curve loops, and finally one solid from the surfaces. Each object is added to its DataCenter
 * collection as it is made. Link ids are updated only after the whole model is in place, and the
 * view is fitted last.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestPP
    {
        /// <summary>
        /// Square pyramid with a 2 by 2 base on z = 0 and its apex above the base centre.
        /// </summary>
        private static void GmFacetedBrepSolidPyramidTest_Click(Object sender, RoutedEventArgs e)
        {
            DataCenter dataCenter = DataCenter.Instance;
            // Clears the existing model first, so running the test twice gives one pyramid rather
            // than two overlapping copies.
            dataCenter.Clear();
            //格子点生成
            GmPoint p0 = new GmPoint(new CcPoint3d(0.0, 0.0, 0.0));
            GmPoint p1 = new GmPoint(new CcPoint3d(2.0, 0.0, 0.0));
            GmPoint p2 = new GmPoint(new CcPoint3d(2.0, 2.0, 0.0));
            GmPoint p3 = new GmPoint(new CcPoint3d(0.0, 2.0, 0.0));
            // Apex at (1, 1, 2), the centre of the base square lifted by 2.
            GmPoint p4 = new GmPoint(new CcPoint3d(1.0, 1.0, 2.0));
            dataCenter.GmPoints.Add(p0);
            dataCenter.GmPoints.Add(p1);
            dataCenter.GmPoints.Add(p2);
            dataCenter.GmPoints.Add(p3);
            dataCenter.GmPoints.Add(p4);
            //格子线生成/参照
            GmLineCurve curve0 = new GmLineCurve(p0, p1);
            // Curves 0 to 3 go around the base, and curves 4 to 7 join each base corner to the
            // apex.
            GmLineCurve curve1 = new GmLineCurve(p1, p2);
            GmLineCurve curve2 = new GmLineCurve(p2, p3);
            GmLineCurve curve3 = new GmLineCurve(p3, p0);
            GmLineCurve curve4 = new GmLineCurve(p0, p4);
            GmLineCurve curve5 = new GmLineCurve(p1, p4);
            GmLineCurve curve6 = new GmLineCurve(p2, p4);
            GmLineCurve curve7 = new GmLineCurve(p3, p4);
            dataCenter.GmCurves.Add(curve0);
            dataCenter.GmCurves.Add(curve1);
            dataCenter.GmCurves.Add(curve2);
            dataCenter.GmCurves.Add(curve3);
            dataCenter.GmCurves.Add(curve4);
            dataCenter.GmCurves.Add(curve5);
            dataCenter.GmCurves.Add(curve6);
            dataCenter.GmCurves.Add(curve7);
            //面(格子線で囲まれた面)生成
            GmSurface surface0 = GmSurface.Create(new List<GmLineCurve> { curve0, curve1, curve2, curve3 });
            // Each side face lists its curves in order around the face, so consecutive curves
            // share a point even when a curve runs backwards. For surface1, curve0 p0→p1, curve5
            // p1→p4, then curve4 back from p4 to p0. Every curve is used by exactly two of the
            // five faces.
            GmSurface surface1 = GmSurface.Create(new List<GmLineCurve> { curve0, curve5, curve4 });
            GmSurface surface2 = GmSurface.Create(new List<GmLineCurve> { curve1, curve6, curve5 });
            GmSurface surface3 = GmSurface.Create(new List<GmLineCurve> { curve2, curve7, curve6 });
            GmSurface surface4 = GmSurface.Create(new List<GmLineCurve> { curve3, curve4, curve7 });
            dataCenter.GmSurfaces.Add(surface0);
            dataCenter.GmSurfaces.Add(surface1);
            dataCenter.GmSurfaces.Add(surface2);
            dataCenter.GmSurfaces.Add(surface3);
            dataCenter.GmSurfaces.Add(surface4);
            //体(面で囲まれた体)生成
            GmSolid solid0 = GmSolid.Create(new List<GmSurface>
                { surface0, surface1, surface2, surface3, surface4});
            // The solid reuses the same surface objects that are stored in GmSurfaces, so faces
            // are not duplicated.
            dataCenter.GmSolids.Add(solid0);

            // Runs after every point, curve, surface and solid has been added, so the id update
            // sees the complete model.
            DataCenter.Instance.UpdateAllLinkIds();
            ViewFitAllCommand.Instance.Execute(false);
        }

        /// <summary>
        /// Tetrahedron with corners at the origin and 2 along each axis, built in the same order as
        /// the pyramid.
        /// </summary>
        private static void GmFacetedBrepSolidTetrahedronTest_Click(Object sender, RoutedEventArgs e)
        {
            DataCenter dataCenter = DataCenter.Instance;
            dataCenter.Clear();
            //格子点生成
            GmPoint p0 = new GmPoint(new CcPoint3d(0.0, 0.0, 0.0));
            GmPoint p1 = new GmPoint(new CcPoint3d(2.0, 0.0, 0.0));
            GmPoint p2 = new GmPoint(new CcPoint3d(0.0, 2.0, 0.0));
            // p1, p2 and p3 lie on the x, y and z axes, so the three faces through p0 lie in the
            // coordinate planes.
            GmPoint p3 = new GmPoint(new CcPoint3d(0.0, 0.0, 2.0));
            dataCenter.GmPoints.Add(p0);
            dataCenter.GmPoints.Add(p1);
            dataCenter.GmPoints.Add(p2);
            dataCenter.GmPoints.Add(p3);
            //格子線生成/参照
            GmLineCurve curve0 = new GmLineCurve(p0, p1);
            GmLineCurve curve1 = new GmLineCurve(p1, p2);
            GmLineCurve curve2 = new GmLineCurve(p2, p0);
            GmLineCurve curve3 = new GmLineCurve(p0, p3);
            GmLineCurve curve4 = new GmLineCurve(p1, p3);
            GmLineCurve curve5 = new GmLineCurve(p2, p3);
            dataCenter.GmCurves.Add(curve0);
            dataCenter.GmCurves.Add(curve1);
            dataCenter.GmCurves.Add(curve2);
            dataCenter.GmCurves.Add(curve3);
            dataCenter.GmCurves.Add(curve4);
            dataCenter.GmCurves.Add(curve5);
            //面(格子線で囲まれた面)生成
            GmSurface surface0 = GmSurface.Create(new List<GmLineCurve> { curve0, curve1, curve2 });
            // Faces 1 to 3 each pair one base edge with the two edges that rise to p3. Each of the
            // six curves belongs to exactly two faces.
            GmSurface surface1 = GmSurface.Create(new List<GmLineCurve> { curve0, curve4, curve3 });
            GmSurface surface2 = GmSurface.Create(new List<GmLineCurve> { curve1, curve5, curve4 });
            GmSurface surface3 = GmSurface.Create(new List<GmLineCurve> { curve2, curve3, curve5 });
            dataCenter.GmSurfaces.Add(surface0);
            dataCenter.GmSurfaces.Add(surface1);
            dataCenter.GmSurfaces.Add(surface2);
            dataCenter.GmSurfaces.Add(surface3);
            //体(面で囲まれた体)生成
            GmSolid solid0 = GmSolid.Create(new List<GmSurface>
                { surface0, surface1, surface2, surface3});
            dataCenter.GmSolids.Add(solid0);

            // Same finishing steps as the pyramid: ids are updated once the model is complete,
            // then the view is fitted.
            DataCenter.Instance.UpdateAllLinkIds();
            ViewFitAllCommand.Instance.Execute(false);
        }
    }
}
