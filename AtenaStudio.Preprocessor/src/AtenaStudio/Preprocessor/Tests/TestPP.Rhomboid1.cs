/*
 * Builds an oblique box (a parallelepiped) in the shared data store and fits the view to it. The
 * builder clears the store, then registers eight points, twelve straight edges, six four-edge
 * faces and one solid. Each layer is built from objects made in the layer before it. Link ids are
 * updated only after every object has been added.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using CALMENO.GeometryLibrary;
using System.Collections.Generic;
using System.Windows;



namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestPP
    {
        private static void GmFacetedBrepSolidRhomboid1Test_Click(object sender, RoutedEventArgs e)
        {
            DataCenter dc = DataCenter.Instance;

            // Empties the store first, so the solid is the only geometry left when the view is
            // fitted.
            dc.Clear(true, true);

            #region 点を作る

            // The bottom face is a 4 by 3 rectangle in the plane z = 0.
            GmPoint p0 = new GmPoint(new CcPoint3d(0, 0, 0));
            GmPoint p1 = new GmPoint(new CcPoint3d(4, 0, 0));
            GmPoint p2 = new GmPoint(new CcPoint3d(4, 3, 0));
            GmPoint p3 = new GmPoint(new CcPoint3d(0, 3, 0));
            // The top face is the same rectangle raised to z = 3 and moved +2 in x. For example,
            // p4 (2,0,3) sits above p0 (0,0,0) shifted by 2, so the side faces lean instead of
            // standing upright.
            GmPoint p4 = new GmPoint(new CcPoint3d(2, 0, 3));
            GmPoint p5 = new GmPoint(new CcPoint3d(6, 0, 3));
            GmPoint p6 = new GmPoint(new CcPoint3d(6, 3, 3));
            GmPoint p7 = new GmPoint(new CcPoint3d(2, 3, 3));

            dc.GmPoints.Add(p0);
            dc.GmPoints.Add(p1);
            dc.GmPoints.Add(p2);
            dc.GmPoints.Add(p3);
            dc.GmPoints.Add(p4);
            dc.GmPoints.Add(p5);
            dc.GmPoints.Add(p6);
            dc.GmPoints.Add(p7);

            #endregion

            #region 曲線を作る

            // These four edges go around the bottom face in vertex order.
            GmLineCurve c0 = new GmLineCurve(p0, p1);
            GmLineCurve c1 = new GmLineCurve(p1, p2);
            GmLineCurve c2 = new GmLineCurve(p2, p3);
            GmLineCurve c3 = new GmLineCurve(p3, p0);

            GmLineCurve c4 = new GmLineCurve(p4, p5);
            GmLineCurve c5 = new GmLineCurve(p5, p6);
            GmLineCurve c6 = new GmLineCurve(p6, p7);
            GmLineCurve c7 = new GmLineCurve(p7, p4);

            // These edges join each bottom corner to the corner above it.
            GmLineCurve c8 = new GmLineCurve(p0, p4);
            GmLineCurve c9 = new GmLineCurve(p1, p5);

            GmLineCurve c10 = new GmLineCurve(p2, p6);
            GmLineCurve c11 = new GmLineCurve(p3, p7);

            dc.GmCurves.Add(c0);
            dc.GmCurves.Add(c1);
            dc.GmCurves.Add(c2);
            dc.GmCurves.Add(c3);

            dc.GmCurves.Add(c4);
            dc.GmCurves.Add(c5);
            dc.GmCurves.Add(c6);
            dc.GmCurves.Add(c7);

            dc.GmCurves.Add(c8);
            dc.GmCurves.Add(c9);

            dc.GmCurves.Add(c10);
            dc.GmCurves.Add(c11);
            #endregion

            #region 面を作る

            // Every edge lies in exactly two faces. For example, c0 is in s1 and in s3.
            GmSurface s1 = GmSurface.Create(new List<GmLineCurve>() { c0, c1, c2, c3 });
            GmSurface s2 = GmSurface.Create(new List<GmLineCurve>() { c4, c5, c6, c7 });
            // The side faces list their edges in loop order, even where an edge points against the
            // loop. For example, c4 runs p4 to p5.
            GmSurface s3 = GmSurface.Create(new List<GmLineCurve>() { c0, c9, c4, c8 });
            GmSurface s4 = GmSurface.Create(new List<GmLineCurve>() { c1, c10, c5, c9 });
            GmSurface s5 = GmSurface.Create(new List<GmLineCurve>() { c2, c11, c6, c10 });
            GmSurface s6 = GmSurface.Create(new List<GmLineCurve>() { c3, c8, c7, c11 });

            dc.GmSurfaces.Add(s1);
            dc.GmSurfaces.Add(s2);
            dc.GmSurfaces.Add(s3);
            dc.GmSurfaces.Add(s4);
            dc.GmSurfaces.Add(s5);
            dc.GmSurfaces.Add(s6);
            #endregion

            GmSolid solid = GmSolid.Create(new List<GmSurface> { s1, s2, s3, s4, s5, s6 });
            dc.GmSolids.Add(solid);

            // This runs after every object has been registered.
            DataCenter.Instance.UpdateAllLinkIds();

            // Fits the view to all objects now in the store.
            ViewFitAllCommand.Instance.Execute(false);


        }
    }
}
