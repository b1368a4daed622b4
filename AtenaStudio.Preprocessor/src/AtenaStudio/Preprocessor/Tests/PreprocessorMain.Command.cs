/*
 * Builds a small geometric model of two rectangular slabs stacked in z by hand, then fits the view
 * to it, as a test run from a UI click. The handler resets the shared DataCenter store and adds
 * entities from the bottom up: twelve points, twenty straight edges joining them, eleven
 * four-edged faces built from those edges, and two six-faced solids built from those faces. Each
 * level is built from the objects created at the level below, so edges, faces and solids all refer
 * to one set of points and curves. Link ids are updated only after everything has been added, and
 * the view fit runs last.
 */
namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestPP
    {
        /// <summary>
        /// The geometry spans x from 1 to 2 and y from 0 to 1.5, at three z levels: 0, 0.010 and
        /// 0.015. This gives a lower slab 0.010 thick and an upper slab 0.005 thick, which meet in
        /// the plane z = 0.010.
        /// </summary>
        static void GmFacetedBrepSolidSlabs2Test_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var dataCenter = AtenaStudio.Preprocessor.Data.Storage.DataCenter.Instance;
            // Empties the shared store before any entity is added, so the collections below hold
            // only this model; the two flags are interpreted by Clear itself.
            dataCenter.Clear(true, true);
            // Points 0, 8, 9 and A lie at z = 0; points 3, 6, 4 and B at z = 0.010; points 1, 2, 7
            // and 5 at z = 0.015. Each of the four vertical corner lines has a point at all three
            // levels (x=2, y=0 has points 0, B and 1), so the middle points can belong to both
            // slabs.
            var gmPoint0 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(2, 0, 0));
            var gmPoint1 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(2, 0, 0.015));
            var gmPoint2 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(1, 0, 0.015));
            var gmPoint3 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(1, 0, 0.010));
            var gmPoint4 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(2, 1.5, 0.010));
            var gmPoint5 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(2, 1.5, 0.015));
            var gmPoint6 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(1, 1.5, 0.010));
            var gmPoint7 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(1, 1.5, 0.015));
            var gmPoint8 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(1, 0, 0));
            var gmPoint9 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(1, 1.5, 0));
            var gmPointA = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(2, 1.5, 0));
            var gmPointB = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(2, 0, 0.010));
            // All twelve points are added, and the curves below refer to these same instances.
            dataCenter.GmPoints.Add(gmPoint0);
            dataCenter.GmPoints.Add(gmPoint1);
            dataCenter.GmPoints.Add(gmPoint2);
            dataCenter.GmPoints.Add(gmPoint3);
            dataCenter.GmPoints.Add(gmPoint4);
            dataCenter.GmPoints.Add(gmPoint5);
            dataCenter.GmPoints.Add(gmPoint6);
            dataCenter.GmPoints.Add(gmPoint7);
            dataCenter.GmPoints.Add(gmPoint8);
            dataCenter.GmPoints.Add(gmPoint9);
            dataCenter.GmPoints.Add(gmPointA);
            dataCenter.GmPoints.Add(gmPointB);
            var gmCurve0 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint1, gmPoint2);
            var gmCurve1 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint2, gmPoint3);
            var gmCurve2 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint4, gmPoint5);
            var gmCurve3 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint5, gmPoint1);
            var gmCurve4 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint5, gmPoint7);
            var gmCurve5 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint7, gmPoint6);
            var gmCurve6 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint6, gmPoint4);
            var gmCurve7 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint6, gmPoint3);
            var gmCurve8 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint2, gmPoint7);
            var gmCurve9 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint3, gmPoint8);
            var gmCurveA = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint4, gmPointA);
            var gmCurveB = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint6, gmPoint9);
            var gmCurveC = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint8, gmPoint9);
            var gmCurveD = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint9, gmPointA);
            var gmCurveE = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint0, gmPointA);
            var gmCurveF = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint8, gmPoint0);
            var gmCurveG = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint3, gmPointB);
            var gmCurveH = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPointB, gmPoint1);
            var gmCurveI = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPoint0, gmPointB);
            var gmCurveJ = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(gmPointB, gmPoint4);
            // All twenty curves are added. Each one bounds two faces, except J, 6, 7 and G in the
            // plane z = 0.010, which each bound three faces across the two slabs.
            dataCenter.GmCurves.Add(gmCurve0);
            dataCenter.GmCurves.Add(gmCurve1);
            dataCenter.GmCurves.Add(gmCurve2);
            dataCenter.GmCurves.Add(gmCurve3);
            dataCenter.GmCurves.Add(gmCurve4);
            dataCenter.GmCurves.Add(gmCurve5);
            dataCenter.GmCurves.Add(gmCurve6);
            dataCenter.GmCurves.Add(gmCurve7);
            dataCenter.GmCurves.Add(gmCurve8);
            dataCenter.GmCurves.Add(gmCurve9);
            dataCenter.GmCurves.Add(gmCurveA);
            dataCenter.GmCurves.Add(gmCurveB);
            dataCenter.GmCurves.Add(gmCurveC);
            dataCenter.GmCurves.Add(gmCurveD);
            dataCenter.GmCurves.Add(gmCurveE);
            dataCenter.GmCurves.Add(gmCurveF);
            dataCenter.GmCurves.Add(gmCurveG);
            dataCenter.GmCurves.Add(gmCurveH);
            dataCenter.GmCurves.Add(gmCurveI);
            dataCenter.GmCurves.Add(gmCurveJ);
            // Each list gives the four edges of one face in order around its boundary, though some
            // edges point against that walk. Surface 0, for example, goes from point 0 to A by E,
            // from A to 9 by D reversed, from 9 to 8 by C reversed, and from 8 to 0 by F.
            var gmSurface0 = AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface.Create(
                new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve>()
                {gmCurveE, gmCurveD, gmCurveC, gmCurveF});
            var gmSurface1 = AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve>()
                {gmCurveE, gmCurveA, gmCurveJ, gmCurveI});
            var gmSurface2 = AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve>()
                {gmCurve3, gmCurveH, gmCurveJ, gmCurve2});
            var gmSurface3 = AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve>()
                {gmCurve0, gmCurve1, gmCurveG, gmCurveH});
            var gmSurface4 = AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve>()
                {gmCurveG, gmCurveI, gmCurveF, gmCurve9});
            var gmSurface5 = AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve>()
                {gmCurveJ, gmCurve6, gmCurve7, gmCurveG});
            var gmSurface6 = AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve>()
                {gmCurve3, gmCurve0, gmCurve8, gmCurve4});
            var gmSurface7 = AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve>()
                {gmCurve4, gmCurve5, gmCurve6, gmCurve2});
            var gmSurface8 = AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve>()
                {gmCurve7, gmCurve1, gmCurve8, gmCurve5});
            var gmSurface9 = AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve>()
                {gmCurve9, gmCurveC, gmCurveB, gmCurve7});
            var gmSurfaceA = AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve>()
                {gmCurveD, gmCurveA, gmCurve6, gmCurveB});
            // All eleven surfaces are added. Surface 5, the rectangle at z = 0.010 bounded by
            // curves J, 6, 7 and G, is a single object used by both solids.
            dataCenter.GmSurfaces.Add(gmSurface0);
            dataCenter.GmSurfaces.Add(gmSurface1);
            dataCenter.GmSurfaces.Add(gmSurface2);
            dataCenter.GmSurfaces.Add(gmSurface3);
            dataCenter.GmSurfaces.Add(gmSurface4);
            dataCenter.GmSurfaces.Add(gmSurface5);
            dataCenter.GmSurfaces.Add(gmSurface6);
            dataCenter.GmSurfaces.Add(gmSurface7);
            dataCenter.GmSurfaces.Add(gmSurface8);
            dataCenter.GmSurfaces.Add(gmSurface9);
            dataCenter.GmSurfaces.Add(gmSurfaceA);
            // Solid 0 is the lower slab, 1 by 1.5 by 0.010. Its bottom is surface 0, its sides are
            // surfaces 1, 4, 9 and A, and its top is the shared surface 5.
            var gmSolid0 =
                AtenaStudio.Preprocessor.Data.GeometricModel.GmSolid.Create(
                    new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface>()
                {gmSurface1, gmSurfaceA, gmSurface0, gmSurface5, gmSurface4, gmSurface9});
            // Solid 1 is the upper slab, 1 by 1.5 by 0.005. Its bottom is the same surface 5, its
            // top is surface 6, and its sides are surfaces 2, 3, 7 and 8, so the two solids touch
            // along one common face.
            var gmSolid1 = AtenaStudio.Preprocessor.Data.GeometricModel.GmSolid.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface>()
                {gmSurface6, gmSurface7, gmSurface2, gmSurface5, gmSurface8, gmSurface3});
            // Both solids are added only after every face they use is already in the store.
            dataCenter.GmSolids.Add(gmSolid0);
            dataCenter.GmSolids.Add(gmSolid1);
            // Called once, after all points, curves, surfaces and solids have been added, so it
            // runs over the finished model.
            dataCenter.UpdateAllLinkIds();
            // Runs the fit-all view command as the last step, once the model is complete; the
            // false argument is passed through unchanged.
            AtenaStudio.Preprocessor.Commands.ViewFitAllCommand.Instance.Execute(false);
        }
    }
}
