/*
 * Builds a fixed test model in the shared data center: one closed faceted solid made of 30 points,
 * 45 straight edges and 15 planar faces, and then fits the view to it. Data flows bottom-up.
 * Points are created and registered first. Line curves join pairs of those points, each surface is
 * created from a list of those curves, and the solid is created from the list of surfaces.
 * Neighbouring curves and surfaces are built from the same earlier objects rather than from new
 * ones at equal coordinates. The handler first wipes whatever model is loaded and finishes by
 * refreshing link ids and running the fit-all command.
 */
using System.Collections.Generic;
using System.Windows;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestPP
    {
        /// <summary>
        /// Has the routed-event handler shape so it can be wired to a WPF button; neither sender
        /// nor e is read, and each click rebuilds the same model from scratch.
        /// </summary>
        public static void GmFacetedBrepSolidSolid1Test_Click(object sender, RoutedEventArgs e)
        {
            // DataCenter.Instance is a single shared store, so everything below replaces the model
            // that every other part of the program sees.
            var dataCenter = Data.Storage.DataCenter.Instance;
            // Clearing before building keeps entities from an earlier model, or an earlier click,
            // from mixing with this one.
            dataCenter.Clear(true, true);

            // pnt0 to pnt9 lie on z = 0 and trace the bottom outline in order; pnt8 (1,2,0) and
            // pnt9 (0,1,0) cut one corner diagonally, and pnt1 to pnt4 run around the edge of a 2
            // by 2 cutout at x 2..4, y 0..2.
            var pnt0 = new GmPoint(new CcPoint3d(0.0, 0.0, 0.0));
            var pnt1 = new GmPoint(new CcPoint3d(2.0, 0.0, 0.0));
            var pnt2 = new GmPoint(new CcPoint3d(2.0, 2.0, 0.0));
            var pnt3 = new GmPoint(new CcPoint3d(4.0, 2.0, 0.0));
            var pnt4 = new GmPoint(new CcPoint3d(4.0, 0.0, 0.0));
            var pnt5 = new GmPoint(new CcPoint3d(5.0, 0.0, 0.0));
            var pnt6 = new GmPoint(new CcPoint3d(5.0, 3.0, 0.0));
            var pnt7 = new GmPoint(new CcPoint3d(1.0, 3.0, 0.0));
            var pnt8 = new GmPoint(new CcPoint3d(1.0, 2.0, 0.0));
            var pnt9 = new GmPoint(new CcPoint3d(0.0, 1.0, 0.0));
            // pnt10 to pnt13 are the corners of the 4 by 1 top rectangle at z = 3, spanning x 1..5
            // and y 0..1.
            var pnt10 = new GmPoint(new CcPoint3d(1.0, 0.0, 3.0));
            var pnt11 = new GmPoint(new CcPoint3d(5.0, 0.0, 3.0));
            var pnt12 = new GmPoint(new CcPoint3d(5.0, 1.0, 3.0));
            var pnt13 = new GmPoint(new CcPoint3d(1.0, 1.0, 3.0));
            // The remaining points sit at the intermediate levels z = 1 and z = 2; pnt16, pnt17,
            // pnt27 and pnt28 at z = 2 are the corners of the ceiling over the cutout.
            var pnt14 = new GmPoint(new CcPoint3d(0.0, 0.0, 1.0));
            var pnt15 = new GmPoint(new CcPoint3d(1.0, 0.0, 1.0));
            var pnt16 = new GmPoint(new CcPoint3d(2.0, 0.0, 2.0));
            var pnt17 = new GmPoint(new CcPoint3d(4.0, 0.0, 2.0));
            var pnt18 = new GmPoint(new CcPoint3d(5.0, 1.0, 1.0));
            var pnt19 = new GmPoint(new CcPoint3d(5.0, 3.0, 1.0));
            var pnt20 = new GmPoint(new CcPoint3d(1.0, 3.0, 1.0));
            var pnt21 = new GmPoint(new CcPoint3d(1.0, 1.0, 1.0));
            var pnt22 = new GmPoint(new CcPoint3d(2.0, 1.0, 1.0));
            var pnt23 = new GmPoint(new CcPoint3d(2.0, 2.0, 1.0));
            var pnt24 = new GmPoint(new CcPoint3d(4.0, 2.0, 1.0));
            var pnt25 = new GmPoint(new CcPoint3d(4.0, 1.0, 1.0));
            var pnt26 = new GmPoint(new CcPoint3d(0.0, 1.0, 1.0));
            var pnt27 = new GmPoint(new CcPoint3d(4.0, 1.0, 2.0));
            var pnt28 = new GmPoint(new CcPoint3d(2.0, 1.0, 2.0));
            var pnt29 = new GmPoint(new CcPoint3d(1.0, 2.0, 1.0));

            // Points are registered before the curves that use them, curves before surfaces and
            // surfaces before the solid, so each level is stored in the same order in which it is
            // built.
            dataCenter.GmPoints.Add(pnt0, true);
            dataCenter.GmPoints.Add(pnt1, true);
            dataCenter.GmPoints.Add(pnt2, true);
            dataCenter.GmPoints.Add(pnt3, true);
            dataCenter.GmPoints.Add(pnt4, true);
            dataCenter.GmPoints.Add(pnt5, true);
            dataCenter.GmPoints.Add(pnt6, true);
            dataCenter.GmPoints.Add(pnt7, true);
            dataCenter.GmPoints.Add(pnt8, true);
            dataCenter.GmPoints.Add(pnt9, true);
            dataCenter.GmPoints.Add(pnt10, true);
            dataCenter.GmPoints.Add(pnt11, true);
            dataCenter.GmPoints.Add(pnt12, true);
            dataCenter.GmPoints.Add(pnt13, true);
            dataCenter.GmPoints.Add(pnt14, true);
            dataCenter.GmPoints.Add(pnt15, true);
            dataCenter.GmPoints.Add(pnt16, true);
            dataCenter.GmPoints.Add(pnt17, true);
            dataCenter.GmPoints.Add(pnt18, true);
            dataCenter.GmPoints.Add(pnt19, true);
            dataCenter.GmPoints.Add(pnt20, true);
            dataCenter.GmPoints.Add(pnt21, true);
            dataCenter.GmPoints.Add(pnt22, true);
            dataCenter.GmPoints.Add(pnt23, true);
            dataCenter.GmPoints.Add(pnt24, true);
            dataCenter.GmPoints.Add(pnt25, true);
            dataCenter.GmPoints.Add(pnt26, true);
            dataCenter.GmPoints.Add(pnt27, true);
            dataCenter.GmPoints.Add(pnt28, true);
            dataCenter.GmPoints.Add(pnt29, true);

            // Each curve's direction is fixed by its argument order, start point first; line0 to
            // line9 chain the bottom outline pnt0 to pnt9 and close back to pnt0, and line10 to
            // line13 close the top rectangle.
            var line0 = new GmLineCurve(pnt0, pnt1);
            var line1 = new GmLineCurve(pnt1, pnt2);
            var line2 = new GmLineCurve(pnt2, pnt3);
            var line3 = new GmLineCurve(pnt3, pnt4);
            var line4 = new GmLineCurve(pnt4, pnt5);
            var line5 = new GmLineCurve(pnt5, pnt6);
            var line6 = new GmLineCurve(pnt6, pnt7);
            var line7 = new GmLineCurve(pnt7, pnt8);
            var line8 = new GmLineCurve(pnt8, pnt9);
            var line9 = new GmLineCurve(pnt9, pnt0);
            var line10 = new GmLineCurve(pnt10, pnt11);
            var line11 = new GmLineCurve(pnt11, pnt12);
            var line12 = new GmLineCurve(pnt12, pnt13);
            var line13 = new GmLineCurve(pnt13, pnt10);
            var line14 = new GmLineCurve(pnt14, pnt15);
            var line15 = new GmLineCurve(pnt15, pnt10);
            var line16 = new GmLineCurve(pnt16, pnt17);
            var line17 = new GmLineCurve(pnt17, pnt4);
            // line18 to line23 and line34 to line38 mostly climb vertically from the bottom
            // outline to z = 1; line20, line39 and line44 reach higher, for example line20 from
            // pnt5 (5,0,0) to pnt11 (5,0,3).
            var line18 = new GmLineCurve(pnt0, pnt14);
            var line19 = new GmLineCurve(pnt1, pnt16);
            var line20 = new GmLineCurve(pnt5, pnt11);
            var line21 = new GmLineCurve(pnt18, pnt12);
            var line22 = new GmLineCurve(pnt18, pnt19);
            var line23 = new GmLineCurve(pnt6, pnt19);
            var line24 = new GmLineCurve(pnt19, pnt20);
            var line25 = new GmLineCurve(pnt20, pnt29);
            var line26 = new GmLineCurve(pnt29, pnt26);
            var line27 = new GmLineCurve(pnt26, pnt14);
            var line28 = new GmLineCurve(pnt21, pnt22);
            var line29 = new GmLineCurve(pnt22, pnt23);
            var line30 = new GmLineCurve(pnt23, pnt24);
            var line31 = new GmLineCurve(pnt24, pnt25);
            var line32 = new GmLineCurve(pnt25, pnt18);
            var line33 = new GmLineCurve(pnt21, pnt15);
            var line34 = new GmLineCurve(pnt7, pnt20);
            var line35 = new GmLineCurve(pnt8, pnt29);
            var line36 = new GmLineCurve(pnt9, pnt26);
            var line37 = new GmLineCurve(pnt2, pnt23);
            var line38 = new GmLineCurve(pnt3, pnt24);
            var line39 = new GmLineCurve(pnt21, pnt13);
            // line40 to line44 frame the raised part of the cutout between z = 1 and z = 2.
            var line40 = new GmLineCurve(pnt25, pnt27);
            var line41 = new GmLineCurve(pnt27, pnt28);
            var line42 = new GmLineCurve(pnt22, pnt28);
            var line43 = new GmLineCurve(pnt16, pnt28);
            var line44 = new GmLineCurve(pnt17, pnt27);

            // The same curve objects are registered once here and are then shared by two surfaces
            // each below.
            dataCenter.GmCurves.Add(line0, true);
            dataCenter.GmCurves.Add(line1, true);
            dataCenter.GmCurves.Add(line2, true);
            dataCenter.GmCurves.Add(line3, true);
            dataCenter.GmCurves.Add(line4, true);
            dataCenter.GmCurves.Add(line5, true);
            dataCenter.GmCurves.Add(line6, true);
            dataCenter.GmCurves.Add(line7, true);
            dataCenter.GmCurves.Add(line8, true);
            dataCenter.GmCurves.Add(line9, true);
            dataCenter.GmCurves.Add(line10, true);
            dataCenter.GmCurves.Add(line11, true);
            dataCenter.GmCurves.Add(line12, true);
            dataCenter.GmCurves.Add(line13, true);
            dataCenter.GmCurves.Add(line14, true);
            dataCenter.GmCurves.Add(line15, true);
            dataCenter.GmCurves.Add(line16, true);
            dataCenter.GmCurves.Add(line17, true);
            dataCenter.GmCurves.Add(line18, true);
            dataCenter.GmCurves.Add(line19, true);
            dataCenter.GmCurves.Add(line20, true);
            dataCenter.GmCurves.Add(line21, true);
            dataCenter.GmCurves.Add(line22, true);
            dataCenter.GmCurves.Add(line23, true);
            dataCenter.GmCurves.Add(line24, true);
            dataCenter.GmCurves.Add(line25, true);
            dataCenter.GmCurves.Add(line26, true);
            dataCenter.GmCurves.Add(line27, true);
            dataCenter.GmCurves.Add(line28, true);
            dataCenter.GmCurves.Add(line29, true);
            dataCenter.GmCurves.Add(line30, true);
            dataCenter.GmCurves.Add(line31, true);
            dataCenter.GmCurves.Add(line32, true);
            dataCenter.GmCurves.Add(line33, true);
            dataCenter.GmCurves.Add(line34, true);
            dataCenter.GmCurves.Add(line35, true);
            dataCenter.GmCurves.Add(line36, true);
            dataCenter.GmCurves.Add(line37, true);
            dataCenter.GmCurves.Add(line38, true);
            dataCenter.GmCurves.Add(line39, true);
            dataCenter.GmCurves.Add(line40, true);
            dataCenter.GmCurves.Add(line41, true);
            dataCenter.GmCurves.Add(line42, true);
            dataCenter.GmCurves.Add(line43, true);
            dataCenter.GmCurves.Add(line44, true);

            // The bottom face at z = 0 uses one ten-curve loop; going pnt1 (2,0) to pnt2 (2,2) to
            // pnt3 (4,2) to pnt4 (4,0) takes the cutout out of the 5 by 3 outline.
            var surface0 = GmSurface.Create(
                    new List<GmLineCurve>()
                    {
                        line0,
                        line1,
                        line2,
                        line3,
                        line4,
                        line5,
                        line6,
                        line7,
                        line8,
                        line9
                    });

            // The top face at z = 3 is the 4 by 1 rectangle pnt10 to pnt13.
            var surface1 = GmSurface.Create(
                    new List<GmLineCurve>()
                    {
                        line10,
                        line11,
                        line12,
                        line13
                    });

            // The front face at y = 0 lists its curves in boundary order, pnt0, pnt1, pnt16,
            // pnt17, pnt4, pnt5, pnt11, pnt10, pnt15, pnt14, without flipping their stored
            // direction; for example line10 is walked from pnt11 back to pnt10. The dip up to z =
            // 2 between pnt16 and pnt17 is the cutout's mouth.
            var surface2 = GmSurface.Create(
                    new List<GmLineCurve>()
                    {
                        line0,
                        line19,
                        line16,
                        line17,
                        line4,
                        line20,
                        line10,
                        line15,
                        line14,
                        line18
                    });

            // The side face at x = 5 runs from z = 0 up to z = 3 along y = 0 and only up to z = 1
            // at y 1..3, which is why it has six curves.
            var surface3 = GmSurface.Create(
                    new List<GmLineCurve>()
                    {
                        line5,
                        line23,
                        line22,
                        line21,
                        line11,
                        line20
                    });

            // The level face at z = 1 is a single twelve-curve loop around the top of the lower
            // block: pnt18, pnt19, pnt20, pnt29, pnt26, pnt14, pnt15, pnt21, pnt22, pnt23, pnt24,
            // pnt25. It leaves out the strip under the upper block and the cutout x 2..4, y 1..2.
            var surface4 = GmSurface.Create(
                    new List<GmLineCurve>()
                    {
                        line22,
                        line24,
                        line25,
                        line26,
                        line27,
                        line14,
                        line33,
                        line28,
                        line29,
                        line30,
                        line31,
                        line32
                    });

            // Back face at y = 3, between z = 0 and z = 1.
            var surface5 = GmSurface.Create(
                    new List<GmLineCurve>()
                    {
                        line6,
                        line34,
                        line24,
                        line23
                    });

            // Face at x = 1 between pnt7 and pnt8, from z = 0 to z = 1.
            var surface6 = GmSurface.Create(
                    new List<GmLineCurve>()
                    {
                        line7,
                        line35,
                        line25,
                        line34
                    });

            // The diagonal face through pnt8 (1,2,0), pnt9 (0,1,0), pnt26 and pnt29 is the only
            // face not parallel to a coordinate plane.
            var surface7 = GmSurface.Create(
                    new List<GmLineCurve>()
                    {
                        line8,
                        line36,
                        line26,
                        line35
                    });

            // Face at x = 0 between y = 0 and y = 1, up to z = 1.
            var surface8 = GmSurface.Create(
                    new List<GmLineCurve>()
                    {
                        line9,
                        line18,
                        line27,
                        line36
                    });

            // At y = 2 this face closes the back of the cutout, but only from z = 0 to z = 1.
            var surface9 = GmSurface.Create(
                    new List<GmLineCurve>()
                    {
                        line2,
                        line38,
                        line30,
                        line37
                    });

            // Face at x = 1 between z = 1 and z = 3, where the upper block starts.
            var surface10 = GmSurface.Create(
                    new List<GmLineCurve>()
                    {
                        line33,
                        line15,
                        line13,
                        line39
                    });

            // The face at y = 1 uses eight curves because the detour pnt25 (4,1,1), pnt27 (4,1,2),
            // pnt28 (2,1,2), pnt22 (2,1,1) leaves an opening x 2..4, z 1..2 in it.
            var surface11 = GmSurface.Create(
                    new List<GmLineCurve>()
                    {
                        line32,
                        line40,
                        line41,
                        line42,
                        line28,
                        line39,
                        line12,
                        line21
                    });

            // This face at z = 2 is the ceiling over the cutout, x 2..4, y 0..1.
            var surface12 = GmSurface.Create(
                    new List<GmLineCurve>()
                    {
                        line16,
                        line44,
                        line41,
                        line43
                    });

            // The wall at x = 2 steps up: it spans y 0..2 up to z = 1, but only y 0..1 from z = 1
            // to z = 2, giving six curves.
            var surface13 = GmSurface.Create(
                    new List<GmLineCurve>()
                    {
                        line1,
                        line37,
                        line29,
                        line42,
                        line43,
                        line19
                    });

            // The wall at x = 4 has the same stepped outline as surface13, facing it across the
            // cutout.
            var surface14 = GmSurface.Create(
                    new List<GmLineCurve>()
                    {
                        line3,
                        line17,
                        line44,
                        line40,
                        line31,
                        line38
                    });

            // Surfaces go into the store only after all their curves are registered.
            dataCenter.GmSurfaces.Add(surface0, true);
            dataCenter.GmSurfaces.Add(surface1, true);
            dataCenter.GmSurfaces.Add(surface2, true);
            dataCenter.GmSurfaces.Add(surface3, true);
            dataCenter.GmSurfaces.Add(surface4, true);
            dataCenter.GmSurfaces.Add(surface5, true);
            dataCenter.GmSurfaces.Add(surface6, true);
            dataCenter.GmSurfaces.Add(surface7, true);
            dataCenter.GmSurfaces.Add(surface8, true);
            dataCenter.GmSurfaces.Add(surface9, true);
            dataCenter.GmSurfaces.Add(surface10, true);
            dataCenter.GmSurfaces.Add(surface11, true);
            dataCenter.GmSurfaces.Add(surface12, true);
            dataCenter.GmSurfaces.Add(surface13, true);
            dataCenter.GmSurfaces.Add(surface14, true);

            // Each of the 45 curves appears in exactly two of these surface lists, so the faces
            // close up. With 30 points, 45 edges and 15 single-loop faces, 30 − 45 + 15 = 0, so
            // the shell has one through-hole: the passage under the z = 2 ceiling that runs from
            // the y = 0 face out through the opening in surface11.
            var solid0 = GmSolid.Create(
                    new List<GmSurface>()
                    {
                        surface0,
                        surface1,
                        surface2,
                        surface3,
                        surface4,
                        surface5,
                        surface6,
                        surface7,
                        surface8,
                        surface9,
                        surface10,
                        surface11,
                        surface12,
                        surface13,
                        surface14,
                    });

            // The solid is added last, once every surface it is made of is already in the store.
            dataCenter.GmSolids.Add(solid0, true);

            // Called once, after every point, curve, surface and solid has been added, so it runs
            // over the complete model.
            dataCenter.UpdateAllLinkIds();

            // Runs only after the model is complete, so the fit takes in the whole new solid
            // rather than the cleared or partial state.
            ViewFitAllCommand.Instance.Execute(false);
        }
    }
}
