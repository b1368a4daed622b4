/*
 * Builds sample geometry that shows plane cut and clip results for curves, surfaces and solids,
 * with one click handler for each kind. Each handler starts a new project and adds an original
 * object. It then makes copies that are offset along Y and cut or clipped by the world XY plane (z
 * = 0). Each resulting piece is wrapped in a Gm model object with a descriptive name and added to
 * the matching DataCenter collection, and the view is then fitted to all geometry. For solids, the
 * halves come from two helper methods that build the boxes directly from vertices, edges and
 * faces.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Media3D;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestCC
    {
        /// <summary>
        /// Click handler signature. The test line runs along the Z axis from z = -2 to z = 2, so
        /// the XY plane crosses it at (0, 0, 0) and splits it into two pieces of length 2.
        /// </summary>
        private static void CurvesCutClipTest_Click(object sender, RoutedEventArgs e)
        {
            // создадим новый проект
            ProjectNewCommand.Instance.Execute(null);

            // добавим в модель линию
            var crv0 = CcLineCurve.Create(new CcPoint3d(0.0, 0.0, -2.0), new CcPoint3d(0.0, 0.0, 2.0));
            // The original is added before any copy is made and is never translated, so it stays
            // at y = 0 as the reference. The string argument names the object in the model.
            var gmcrv0 = new GmLineCurve(crv0, "Original");
            DataCenter.Instance.GmCurves.Add(gmcrv0);


            // 1. Cut
            // создадим плоскость, перпендикулярную линии
            CcPlane pln0 = CcPlane.WorldXY;

            // сдвинем линию
            CcCurve crv1 = crv0.DuplicateCurve();
            // The cut copy is shifted 1 along Y and the two clip copies are shifted 2 and 3, so
            // the results lie side by side next to the original.
            crv1.Translate(new CcVector3d(0.0, 1.0, 0.0));

            // Cut
            crv1.Cut(pln0, out var crvs_below, out var crvs_above, out var pts_on_surfs);

            // добавим разрезанные кусочки в модель
            var gmcrv1 = new GmLineCurve(crvs_below.First() as CcLineCurve, "Cut part below plane");
            DataCenter.Instance.GmCurves.Add(gmcrv1);

            // First() throws if a side yields no curve, and the as cast gives null if a piece is
            // not a CcLineCurve. The test therefore assumes that cutting a line returns line
            // pieces on both sides of the plane.
            var gmcrv2 = new GmLineCurve(crvs_above.First() as CcLineCurve, "Cut part above plane");
            DataCenter.Instance.GmCurves.Add(gmcrv2);


            // 2. Clip
            // сдвинем линию
            CcCurve crv2 = crv0.DuplicateCurve();
            // The second copy is shifted 2 along Y. Its Clip with true is stored under the
            // above-plane label, which for this line is the part from z = 0 to z = 2.
            crv2.Translate(new CcVector3d(0.0, 2.0, 0.0));


            // Clip (вырезка и оставление)
            var crv3 = crv2.Clip(pln0, true).First() as CcLineCurve;

            // добавим разрезанные кусочки в модель
            var gmcrv3 = new GmLineCurve(crv3, "Clipped above plane");
            // Only the first curve that Clip returns is kept in the model.
            DataCenter.Instance.GmCurves.Add(gmcrv3);


            // Clip (вырезка и оставление)
            // сдвинем линию
            CcCurve crv4 = crv0.DuplicateCurve();
            // The third copy is shifted 3 along Y for the opposite clip.
            crv4.Translate(new CcVector3d(0.0, 3.0, 0.0));

            // The same clip with false is stored under the below-plane label, the part from z = -2
            // to z = 0 for this line.
            var crv5 = crv4.Clip(pln0, false).First() as CcLineCurve;

            // добавим разрезанные кусочки в модель
            var gmcrv4 = new GmLineCurve(crv5, "Clipped below plane");
            // Pieces are added in the order original, cut below, cut above, clip above, clip
            // below.
            DataCenter.Instance.GmCurves.Add(gmcrv4);


            // отображаем всю геометрию
            ViewFitAllCommand.Instance.Execute(false);

            return;
        }

        //==========

        private static void SurfacesCutClipTest_Click(object sender, RoutedEventArgs e)
        {
            // создадим новый проект
            ProjectNewCommand.Instance.Execute(null);

            // добавим в модель поверхность
            var pcrvs0 = new CcPoint3d[]
            {
                new CcPoint3d(1.0, 0.0, -2.0),
                new CcPoint3d(0.0, 0.0, -2.0),
                new CcPoint3d(0.0, 0.0, 2.0),
                new CcPoint3d(1.0, 0.0, 2.0)
            };
            // The quadrilateral lies in the XZ plane (y = 0), spans x 0 to 1 and z -2 to 2, and
            // its vertices go around the rectangle in order. Because it straddles z = 0, the XY
            // plane splits it into two 1-by-2 rectangles.
            var srf0 = CcPolygonalSurface.Create(pcrvs0);
            var gmsrf0 = new GmPolygonalSurface(srf0, "Original");
            // The original surface stays at y = 0. Its copies are offset 2, 4 and 6 along Y, twice
            // the spacing of the curve test, because the rectangle is 1 wide in X but has no depth
            // in Y.
            DataCenter.Instance.GmSurfaces.Add(gmsrf0);


            // 1. Cut
            // создадим плоскость, перпендикулярную поверхности
            CcPlane pln0 = CcPlane.WorldXY;

            // сдвинем поверхность
            CcSurface srf1 = srf0.DuplicateSurface(true);
            // The cut copy is moved to y = 2.
            srf1.Translate(new CcVector3d(0.0, 2.0, 0.0));

            // Cut
            srf1.Cut(pln0, out var srfs_below, out var srfs_above);

            // добавим разрезанные кусочки в модель
            var gmsrf1 = new GmPolygonalSurface(srfs_below.First() as CcPolygonalSurface, "Cut part below plane");
            DataCenter.Instance.GmSurfaces.Add(gmsrf1);

            // Surface Cut has only below and above outputs. First() and the as cast assume that
            // each side yields at least one CcPolygonalSurface.
            var gmsrf2 = new GmPolygonalSurface(srfs_above.First() as CcPolygonalSurface, "Cut part above plane");
            DataCenter.Instance.GmSurfaces.Add(gmsrf2);


            // 2. Clip
            // сдвинем поверхность
            CcSurface srf2 = srf0.DuplicateSurface(true);
            // The first clip copy is moved to y = 4.
            srf2.Translate(new CcVector3d(0.0, 4.0, 0.0));

            // Clip (вырезка и оставление)
            var srf3 = srf2.Clip(pln0, true).First() as CcPolygonalSurface;

            // добавим разрезанные кусочки в модель
            var gmsrf3 = new GmPolygonalSurface(srf3, "Clipped above plane");
            // The result of Clip with true is kept under the above-plane label.
            DataCenter.Instance.GmSurfaces.Add(gmsrf3);


            // Clip (вырезка и оставление)
            // сдвинем поверхность
            CcSurface srf4 = srf0.DuplicateSurface(true);
            // The second clip copy is moved to y = 6.
            srf4.Translate(new CcVector3d(0.0, 6.0, 0.0));

            // Clip with false is kept under the below-plane label, again taking only the first
            // returned surface.
            var srf5 = srf4.Clip(pln0, false).First() as CcPolygonalSurface;

            // добавим разрезанные кусочки в модель
            var gmsrf4 = new GmPolygonalSurface(srf5, "Clipped below plane");
            DataCenter.Instance.GmSurfaces.Add(gmsrf4);


            // отображаем всю геометрию
            ViewFitAllCommand.Instance.Execute(false);

            return;
        }

        //==========

        private static void SolidsCutClipTest_Click(object sender, RoutedEventArgs e)
        {
            // создадим новый проект
            ProjectNewCommand.Instance.Execute(null);

            // добавим в модель твердотельный объект
            CcPoint v0 = CcPoint.Create(-1.0, -1.0, -2.0);
            // With v0, the eight vertices are the corners of the box x, y in [-1, 1], z in [-2,
            // 2]. v0 to v3 lie at z = -2 and v4 to v7 at z = 2.
            CcPoint v1 = CcPoint.Create(1.0, -1.0, -2.0);
            CcPoint v2 = CcPoint.Create(-1.0, 1.0, -2.0);
            CcPoint v3 = CcPoint.Create(1.0, 1.0, -2.0);
            CcPoint v4 = CcPoint.Create(-1.0, -1.0, 2.0);
            CcPoint v5 = CcPoint.Create(1.0, -1.0, 2.0);
            CcPoint v6 = CcPoint.Create(-1.0, 1.0, 2.0);
            CcPoint v7 = CcPoint.Create(1.0, 1.0, 2.0);

            // The _top_ edges join corners at z = -2, the _bot_ edges join corners at z = 2, and
            // the _after_ edges link the two levels.
            CcLineCurve edge_top_01 = CcLineCurve.Create(v0, v1);
            CcLineCurve edge_top_32 = CcLineCurve.Create(v2, v3);
            CcLineCurve edge_top_13 = CcLineCurve.Create(v3, v1);
            CcLineCurve edge_top_02 = CcLineCurve.Create(v0, v2);

            CcLineCurve edge_bot_45 = CcLineCurve.Create(v4, v5);
            CcLineCurve edge_bot_46 = CcLineCurve.Create(v4, v6);
            CcLineCurve edge_bot_75 = CcLineCurve.Create(v7, v5);
            CcLineCurve edge_bot_67 = CcLineCurve.Create(v6, v7);

            CcLineCurve edge_after_04 = CcLineCurve.Create(v0, v4);
            CcLineCurve edge_after_51 = CcLineCurve.Create(v5, v1);
            CcLineCurve edge_after_37 = CcLineCurve.Create(v3, v7);
            CcLineCurve edge_after_62 = CcLineCurve.Create(v6, v2);

            // The faces by plane are srf0 at z = -2, srf1 at z = 2, srf2 at y = -1, srf3 at y = 1,
            // srf4 at x = -1 and srf5 at x = 1. Each of the twelve edge variables is passed to
            // exactly two faces, as a closed box requires.
            CcSurface srf0 = CcSurfaceCreator.Create(edge_top_01, edge_top_02, edge_top_13, edge_top_32);
            CcSurface srf1 = CcSurfaceCreator.Create(edge_bot_45, edge_bot_46, edge_bot_75, edge_bot_67);
            CcSurface srf2 = CcSurfaceCreator.Create(edge_top_01, edge_after_04, edge_after_51, edge_bot_45);
            CcSurface srf3 = CcSurfaceCreator.Create(edge_after_37, edge_after_62, edge_bot_67, edge_top_32);
            CcSurface srf4 = CcSurfaceCreator.Create(edge_after_04, edge_top_02, edge_bot_46, edge_after_62);
            CcSurface srf5 = CcSurfaceCreator.Create(edge_after_51, edge_top_13, edge_bot_75, edge_after_37);

            // The faces are passed in the order srf0, srf2, srf4, srf5, srf1, srf3, the same order
            // both helpers use.
            CcSolid sld0 = CcSolidCreator.CreateSolid(srf0, srf2, srf4, srf5, srf1, srf3);

            // The as cast yields null if CreateSolid returns a CcSolid that is not a
            // CcFacetedBrepSolid.
            var gmsld0 = new GmFacetedBrepSolid(sld0 as CcFacetedBrepSolid, "Original");
            DataCenter.Instance.GmSolids.Add(gmsld0);

            // 1. Cut
            // создадим плоскость, искусственно разрезающую существующий твердотельный объект на две части
            CcPlane pln1 = CcPlane.WorldXY;

            // сдвинем твердотельный объект
            CcSolid sld1 = CreateClippedAbove();
            // The two cut halves are built directly by the helpers. CreateClippedAbove returns the
            // part with z in [-2, 0], the half of the original below z = 0. Shifting it 4 along Y
            // puts it at y 3 to 5, clear of the original at y -1 to 1.
            sld1.Translate(new CcVector3d(0.0, 4.0, 0.0));

            // добавим разрезанные кусочки в модель
            var gmsld1 = new GmFacetedBrepSolid(sld1 as CcFacetedBrepSolid, "Cut part below plane");
            DataCenter.Instance.GmSolids.Add(gmsld1);


            // CreateClippedBelow returns the z in [0, 2] half. With the same offset of 4, the two
            // halves meet at z = 0 and together cover the whole box.
            CcSolid sld2 = CreateClippedBelow();
            sld2.Translate(new CcVector3d(0.0, 4.0, 0.0));

            var gmsld2 = new GmFacetedBrepSolid(sld2 as CcFacetedBrepSolid, "Cut part above plane");
            // The labels follow the z range of each helper's result, not the helper names.
            DataCenter.Instance.GmSolids.Add(gmsld2);


            // 2. Clip
            // сдвинем твердотельный объект
            CcSolid sld3 = CreateClippedAbove();
            // The clip results sit at Y offsets 8 and 12. Each box is 2 wide in Y, so neighbouring
            // results leave a gap of 2.
            sld3.Translate(new CcVector3d(0.0, 8.0, 0.0));

            // добавим разрезанные кусочки в модель
            var gmsld3 = new GmFacetedBrepSolid(sld3 as CcFacetedBrepSolid, "Clipped above plane");
            // The CreateClippedAbove result is reused here under the above-plane label.
            DataCenter.Instance.GmSolids.Add(gmsld3);


            // Clip (вырезка и оставление)
            // сдвинем твердотельный объект
            CcSolid sld4 = CreateClippedBelow();
            // The CreateClippedBelow result is moved furthest along Y, to y 11 to 13.
            sld4.Translate(new CcVector3d(0.0, 12.0, 0.0));

            // добавим разрезанные кусочки в модель
            var gmsld4 = new GmFacetedBrepSolid(sld4 as CcFacetedBrepSolid, "Clipped below plane");
            DataCenter.Instance.GmSolids.Add(gmsld4);

            // отображаем всю геометрию
            ViewFitAllCommand.Instance.Execute(false);

            return;
        }

        //==========

        private static CcSolid CreateClippedAbove()
        {
            // This helper uses the same construction as the original box, except that v4 to v7 sit
            // at z = 0, so the solid spans z from -2 to 0. Each call creates new points, edges and
            // faces, so each caller can translate its own copy.
            CcPoint v0 = CcPoint.Create(-1.0, -1.0, -2.0);
            CcPoint v1 = CcPoint.Create(1.0, -1.0, -2.0);
            CcPoint v2 = CcPoint.Create(-1.0, 1.0, -2.0);
            CcPoint v3 = CcPoint.Create(1.0, 1.0, -2.0);
            CcPoint v4 = CcPoint.Create(-1.0, -1.0, 0.0);
            CcPoint v5 = CcPoint.Create(1.0, -1.0, 0.0);
            CcPoint v6 = CcPoint.Create(-1.0, 1.0, 0.0);
            CcPoint v7 = CcPoint.Create(1.0, 1.0, 0.0);

            // The edge and face wiring matches the full box, with each edge shared by exactly two
            // faces.
            CcLineCurve edge_top_01 = CcLineCurve.Create(v0, v1);
            CcLineCurve edge_top_32 = CcLineCurve.Create(v2, v3);
            CcLineCurve edge_top_13 = CcLineCurve.Create(v3, v1);
            CcLineCurve edge_top_02 = CcLineCurve.Create(v0, v2);

            CcLineCurve edge_bot_45 = CcLineCurve.Create(v4, v5);
            CcLineCurve edge_bot_46 = CcLineCurve.Create(v4, v6);
            CcLineCurve edge_bot_75 = CcLineCurve.Create(v7, v5);
            CcLineCurve edge_bot_67 = CcLineCurve.Create(v6, v7);

            CcLineCurve edge_after_04 = CcLineCurve.Create(v0, v4);
            CcLineCurve edge_after_51 = CcLineCurve.Create(v5, v1);
            CcLineCurve edge_after_37 = CcLineCurve.Create(v3, v7);
            CcLineCurve edge_after_62 = CcLineCurve.Create(v6, v2);

            CcSurface srf0 = CcSurfaceCreator.Create(edge_top_01, edge_top_02, edge_top_13, edge_top_32);
            CcSurface srf1 = CcSurfaceCreator.Create(edge_bot_45, edge_bot_46, edge_bot_75, edge_bot_67);
            CcSurface srf2 = CcSurfaceCreator.Create(edge_top_01, edge_after_04, edge_after_51, edge_bot_45);
            CcSurface srf3 = CcSurfaceCreator.Create(edge_after_37, edge_after_62, edge_bot_67, edge_top_32);
            CcSurface srf4 = CcSurfaceCreator.Create(edge_after_04, edge_top_02, edge_bot_46, edge_after_62);
            CcSurface srf5 = CcSurfaceCreator.Create(edge_after_51, edge_top_13, edge_bot_75, edge_after_37);

            // The face order is the same as for the original solid.
            return CcSolidCreator.CreateSolid(srf0, srf2, srf4, srf5, srf1, srf3);
        }

        //==========

        private static CcSolid CreateClippedBelow()
        {
            // This mirrors CreateClippedAbove. Here v0 to v3 are raised to z = 0 and v4 to v7 stay
            // at z = 2, giving the part with z in [0, 2].
            CcPoint v0 = CcPoint.Create(-1.0, -1.0, 0.0);
            CcPoint v1 = CcPoint.Create(1.0, -1.0, 0.0);
            CcPoint v2 = CcPoint.Create(-1.0, 1.0, 0.0);
            CcPoint v3 = CcPoint.Create(1.0, 1.0, 0.0);
            CcPoint v4 = CcPoint.Create(-1.0, -1.0, 2.0);
            CcPoint v5 = CcPoint.Create(1.0, -1.0, 2.0);
            CcPoint v6 = CcPoint.Create(-1.0, 1.0, 2.0);
            CcPoint v7 = CcPoint.Create(1.0, 1.0, 2.0);

            CcLineCurve edge_top_01 = CcLineCurve.Create(v0, v1);
            CcLineCurve edge_top_32 = CcLineCurve.Create(v2, v3);
            CcLineCurve edge_top_13 = CcLineCurve.Create(v3, v1);
            CcLineCurve edge_top_02 = CcLineCurve.Create(v0, v2);

            CcLineCurve edge_bot_45 = CcLineCurve.Create(v4, v5);
            CcLineCurve edge_bot_46 = CcLineCurve.Create(v4, v6);
            CcLineCurve edge_bot_75 = CcLineCurve.Create(v7, v5);
            CcLineCurve edge_bot_67 = CcLineCurve.Create(v6, v7);

            CcLineCurve edge_after_04 = CcLineCurve.Create(v0, v4);
            CcLineCurve edge_after_51 = CcLineCurve.Create(v5, v1);
            CcLineCurve edge_after_37 = CcLineCurve.Create(v3, v7);
            CcLineCurve edge_after_62 = CcLineCurve.Create(v6, v2);

            // The face planes are those of the full box except that srf0 now lies at z = 0.
            CcSurface srf0 = CcSurfaceCreator.Create(edge_top_01, edge_top_02, edge_top_13, edge_top_32);
            CcSurface srf1 = CcSurfaceCreator.Create(edge_bot_45, edge_bot_46, edge_bot_75, edge_bot_67);
            CcSurface srf2 = CcSurfaceCreator.Create(edge_top_01, edge_after_04, edge_after_51, edge_bot_45);
            CcSurface srf3 = CcSurfaceCreator.Create(edge_after_37, edge_after_62, edge_bot_67, edge_top_32);
            CcSurface srf4 = CcSurfaceCreator.Create(edge_after_04, edge_top_02, edge_bot_46, edge_after_62);
            CcSurface srf5 = CcSurfaceCreator.Create(edge_after_51, edge_top_13, edge_bot_75, edge_after_37);

            // A new solid is returned on every call, so the two callers can translate their
            // results independently.
            return CcSolidCreator.CreateSolid(srf0, srf2, srf4, srf5, srf1, srf3);
        }

        //==========
    }
}
