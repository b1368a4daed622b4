/*
 * Builds one closed faceted solid in the shared data store when the handler runs: a hexagonal
 * prism two units tall, with a slot one unit wide and one unit deep cut across its top. Twenty
 * points are created and stored first, then thirty straight curves between them. Next come twelve
 * surfaces, each made from a list of those curves, and finally one solid made from the twelve
 * surfaces. Each level is built from objects of the level before and is added to the store in that
 * order, with the solid last. After everything is stored, link ids are updated once and the view
 * is fitted to the model.
 */
using System.Collections.Generic;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using GeometricModel = AtenaStudio.Preprocessor.Data.GeometricModel;
using Storage = AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestPP
    {
        // GmFacetedBrepSolidIronTest_Click
        private static void GmFacetedBrepSolidIronTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The store is fetched once into cps and used for the Clear and every Add below, while
            // the link update at the end goes through Storage.DataCenter.Instance directly.
            Storage.DataCenter cps = Storage.DataCenter.Instance;

            // Called before any geometry is created, so the clearing takes effect ahead of all the
            // adds below.
            cps.Clear(true, true);

            // One curve list per face, twelve in all. Once filled, surfaces 1 to 6 hold 6, 4, 5,
            // 5, 8 and 8 curves, and surfaces 7 to 12 hold 4 each. That sums to 60, twice the 30
            // curves, because every curve bounds exactly two faces. No list is shared or refilled,
            // so none changes after it has been passed to GmSurface.Create.
            List<GeometricModel.GmLineCurve> liGmCurvesSurface1 = new List<GeometricModel.GmLineCurve>();
            List<GeometricModel.GmLineCurve> liGmCurvesSurface2 = new List<GeometricModel.GmLineCurve>();
            List<GeometricModel.GmLineCurve> liGmCurvesSurface3 = new List<GeometricModel.GmLineCurve>();
            List<GeometricModel.GmLineCurve> liGmCurvesSurface4 = new List<GeometricModel.GmLineCurve>();
            List<GeometricModel.GmLineCurve> liGmCurvesSurface5 = new List<GeometricModel.GmLineCurve>();
            List<GeometricModel.GmLineCurve> liGmCurvesSurface6 = new List<GeometricModel.GmLineCurve>();
            List<GeometricModel.GmLineCurve> liGmCurvesSurface7 = new List<GeometricModel.GmLineCurve>();
            List<GeometricModel.GmLineCurve> liGmCurvesSurface8 = new List<GeometricModel.GmLineCurve>();
            List<GeometricModel.GmLineCurve> liGmCurvesSurface9 = new List<GeometricModel.GmLineCurve>();
            List<GeometricModel.GmLineCurve> liGmCurvesSurface10 = new List<GeometricModel.GmLineCurve>();
            List<GeometricModel.GmLineCurve> liGmCurvesSurface11 = new List<GeometricModel.GmLineCurve>();
            List<GeometricModel.GmLineCurve> liGmCurvesSurface12 = new List<GeometricModel.GmLineCurve>();

            // Receives the twelve surfaces in order 1 to 12 and is then passed to GmSolid.Create.
            List<GeometricModel.GmSurface> liGmSurfacesSol = new List<GeometricModel.GmSurface>();

            //multiple surfaces - 1.iron

            #region Iron construction block

            //Points
            //P1
            GeometricModel.GmPoint gmNode1 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(1, 0, 0), null);
            //P4
            GeometricModel.GmPoint gmNode2 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(4, 0, 0), null);
            //P5
            GeometricModel.GmPoint gmNode3 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(5, 1, 0), null);
            //P6
            GeometricModel.GmPoint gmNode4 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(4, 2, 0), null);
            //P7
            GeometricModel.GmPoint gmNode5 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(1, 2, 0), null);
            //P8
            GeometricModel.GmPoint gmNode6 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(0, 1, 0), null);
            //P9
            GeometricModel.GmPoint gmNode7 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(2, 0, 1), null);
            //P10
            GeometricModel.GmPoint gmNode8 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(3, 0, 1), null);
            //P11
            GeometricModel.GmPoint gmNode9 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(3, 2, 1), null);
            //P12
            GeometricModel.GmPoint gmNode10 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(2, 2, 1), null);
            //P13
            GeometricModel.GmPoint gmNode11 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(1, 0, 2), null);
            //P14
            GeometricModel.GmPoint gmNode12 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(2, 0, 2), null);
            //P15
            GeometricModel.GmPoint gmNode13 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(3, 0, 2), null);
            //P16
            GeometricModel.GmPoint gmNode14 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(4, 0, 2), null);
            //P17
            GeometricModel.GmPoint gmNode15 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(5, 1, 2), null);
            //P18
            GeometricModel.GmPoint gmNode16 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(4, 2, 2), null);
            //P19
            GeometricModel.GmPoint gmNode17 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(3, 2, 2), null);
            //P20
            GeometricModel.GmPoint gmNode18 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(2, 2, 2), null);
            //P21
            GeometricModel.GmPoint gmNode19 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(1, 2, 2), null);
            //P22
            GeometricModel.GmPoint gmNode20 = new GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(0, 1, 2), null);

            // The points lie on three levels. gmNode1 to gmNode6 form a hexagon at z = 0 with
            // corners (1,0), (4,0), (5,1), (4,2), (1,2), (0,1). gmNode7 to gmNode10 form the
            // rectangle x 2..3, y 0..2 at z = 1. gmNode11 to gmNode20 lie at z = 2, where the same
            // hexagon outline is split at x = 2 and x = 3. The curves refer to the gmNode
            // variables, so trace edges by those numbers, not by the P labels.
            cps.GmPoints.Add(gmNode1, true, null);
            cps.GmPoints.Add(gmNode2, true, null);
            cps.GmPoints.Add(gmNode3, true, null);
            cps.GmPoints.Add(gmNode4, true, null);
            cps.GmPoints.Add(gmNode5, true, null);
            cps.GmPoints.Add(gmNode6, true, null);
            cps.GmPoints.Add(gmNode7, true, null);
            cps.GmPoints.Add(gmNode8, true, null);
            cps.GmPoints.Add(gmNode9, true, null);
            cps.GmPoints.Add(gmNode10, true, null);
            cps.GmPoints.Add(gmNode11, true, null);
            cps.GmPoints.Add(gmNode12, true, null);
            cps.GmPoints.Add(gmNode13, true, null);
            cps.GmPoints.Add(gmNode14, true, null);
            cps.GmPoints.Add(gmNode15, true, null);
            cps.GmPoints.Add(gmNode16, true, null);
            cps.GmPoints.Add(gmNode17, true, null);
            cps.GmPoints.Add(gmNode18, true, null);
            cps.GmPoints.Add(gmNode19, true, null);
            cps.GmPoints.Add(gmNode20, true, null);


            //Curves
            //C1-2
            GeometricModel.GmLineCurve c1x2 = new GeometricModel.GmLineCurve(gmNode1, gmNode2, null, null, false);
            //C2-3
            GeometricModel.GmLineCurve c2X3 = new GeometricModel.GmLineCurve(gmNode2, gmNode3, null, null, false);
            //C3-4
            GeometricModel.GmLineCurve c3x4 = new GeometricModel.GmLineCurve(gmNode3, gmNode4, null, null, false);
            //C4-5
            GeometricModel.GmLineCurve c4x5 = new GeometricModel.GmLineCurve(gmNode4, gmNode5, null, null, false);
            //C5-6
            GeometricModel.GmLineCurve c5x6 = new GeometricModel.GmLineCurve(gmNode5, gmNode6, null, null, false);
            //C6-1
            GeometricModel.GmLineCurve c6x1 = new GeometricModel.GmLineCurve(gmNode6, gmNode1, null, null, false);
            //C7-8
            GeometricModel.GmLineCurve c7x8 = new GeometricModel.GmLineCurve(gmNode7, gmNode8, null, null, false);
            //C8-9
            GeometricModel.GmLineCurve c8x9 = new GeometricModel.GmLineCurve(gmNode8, gmNode9, null, null, false);
            //C9-10
            GeometricModel.GmLineCurve c9x10 = new GeometricModel.GmLineCurve(gmNode9, gmNode10, null, null, false);
            //C10-7
            GeometricModel.GmLineCurve c10x7 = new GeometricModel.GmLineCurve(gmNode10, gmNode7, null, null, false);
            //C11-12
            GeometricModel.GmLineCurve c11x12 = new GeometricModel.GmLineCurve(gmNode11, gmNode12, null, null, false);
            //C12-18
            GeometricModel.GmLineCurve c12x18 = new GeometricModel.GmLineCurve(gmNode12, gmNode18, null, null, false);
            //C13-14
            GeometricModel.GmLineCurve c13x14 = new GeometricModel.GmLineCurve(gmNode13, gmNode14, null, null, false);
            //C14-15
            GeometricModel.GmLineCurve c14x15 = new GeometricModel.GmLineCurve(gmNode14, gmNode15, null, null, false);
            //C15-16
            GeometricModel.GmLineCurve c15x16 = new GeometricModel.GmLineCurve(gmNode15, gmNode16, null, null, false);
            //C16-17
            GeometricModel.GmLineCurve c16x17 = new GeometricModel.GmLineCurve(gmNode16, gmNode17, null, null, false);
            //C17-13
            GeometricModel.GmLineCurve c17x13 = new GeometricModel.GmLineCurve(gmNode17, gmNode13, null, null, false);
            //C18-19
            GeometricModel.GmLineCurve c18x19 = new GeometricModel.GmLineCurve(gmNode18, gmNode19, null, null, false);
            //C19-20
            GeometricModel.GmLineCurve c19x20 = new GeometricModel.GmLineCurve(gmNode19, gmNode20, null, null, false);
            //C20-11
            GeometricModel.GmLineCurve c20x11 = new GeometricModel.GmLineCurve(gmNode20, gmNode11, null, null, false);
            //C1-13
            GeometricModel.GmLineCurve c1x13 = new GeometricModel.GmLineCurve(gmNode1, gmNode11, null, null, false);
            //C7-12
            GeometricModel.GmLineCurve c7x12 = new GeometricModel.GmLineCurve(gmNode7, gmNode12, null, null, false);
            //C8-13
            GeometricModel.GmLineCurve c8x13 = new GeometricModel.GmLineCurve(gmNode8, gmNode13, null, null, false);
            //C2-14
            GeometricModel.GmLineCurve c2x14 = new GeometricModel.GmLineCurve(gmNode2, gmNode14, null, null, false);
            //C3-15
            GeometricModel.GmLineCurve c3x15 = new GeometricModel.GmLineCurve(gmNode3, gmNode15, null, null, false);
            //C4-16
            GeometricModel.GmLineCurve c4x16 = new GeometricModel.GmLineCurve(gmNode4, gmNode16, null, null, false);
            //C9-17
            GeometricModel.GmLineCurve c9x17 = new GeometricModel.GmLineCurve(gmNode9, gmNode17, null, null, false);
            //C10-18
            GeometricModel.GmLineCurve c10x18 = new GeometricModel.GmLineCurve(gmNode10, gmNode18, null, null, false);
            //C5-19
            GeometricModel.GmLineCurve c5x19 = new GeometricModel.GmLineCurve(gmNode5, gmNode19, null, null, false);
            //C6-20
            GeometricModel.GmLineCurve c6x20 = new GeometricModel.GmLineCurve(gmNode6, gmNode20, null, null, false);

            // Thirty curves: six hexagon edges at z = 0, four rectangle edges at z = 1, ten edges
            // at z = 2 and ten that join the levels. c12x18, from (2,0,2) to (2,2,2), and c17x13,
            // from (3,2,2) to (3,0,2), cut the z = 2 level into two pentagons. Curve names do not
            // always match their endpoints; c1x13 joins gmNode1 and gmNode11, so read the
            // constructor arguments.
            cps.GmCurves.Add(c1x2, true, null);
            cps.GmCurves.Add(c2X3, true, null);
            cps.GmCurves.Add(c3x4, true, null);
            cps.GmCurves.Add(c4x5, true, null);
            cps.GmCurves.Add(c5x6, true, null);
            cps.GmCurves.Add(c6x1, true, null);
            cps.GmCurves.Add(c7x8, true, null);
            cps.GmCurves.Add(c8x9, true, null);
            cps.GmCurves.Add(c9x10, true, null);
            cps.GmCurves.Add(c10x7, true, null);
            cps.GmCurves.Add(c11x12, true, null);
            cps.GmCurves.Add(c12x18, true, null);
            cps.GmCurves.Add(c13x14, true, null);
            cps.GmCurves.Add(c14x15, true, null);
            cps.GmCurves.Add(c15x16, true, null);
            cps.GmCurves.Add(c16x17, true, null);
            cps.GmCurves.Add(c17x13, true, null);
            cps.GmCurves.Add(c18x19, true, null);
            cps.GmCurves.Add(c19x20, true, null);
            cps.GmCurves.Add(c20x11, true, null);
            cps.GmCurves.Add(c1x13, true, null);
            cps.GmCurves.Add(c7x12, true, null);
            cps.GmCurves.Add(c8x13, true, null);
            cps.GmCurves.Add(c2x14, true, null);
            cps.GmCurves.Add(c3x15, true, null);
            cps.GmCurves.Add(c4x16, true, null);
            cps.GmCurves.Add(c9x17, true, null);
            cps.GmCurves.Add(c10x18, true, null);
            cps.GmCurves.Add(c5x19, true, null);
            cps.GmCurves.Add(c6x20, true, null);

            //Top 1
            #region Surface 1
            liGmCurvesSurface1.Add(c1x2);
            // Surface 1 is the whole hexagon at z = 0. As in every surface list here, each curve
            // shares an endpoint with the next, and the last closes back to the first; here the
            // walk goes through gmNode1 to gmNode6 in order.
            liGmCurvesSurface1.Add(c2X3);
            liGmCurvesSurface1.Add(c3x4);
            liGmCurvesSurface1.Add(c4x5);
            liGmCurvesSurface1.Add(c5x6);
            liGmCurvesSurface1.Add(c6x1);

            //Surface 1
            GeometricModel.GmSurface gmsurface1 = GeometricModel.GmSurface.Create(liGmCurvesSurface1, null, null, false);
            #endregion Surface 1

            //Bottom 2
            #region Surface 2
            liGmCurvesSurface2.Add(c7x8);
            // Surface 2 is the rectangle at z = 1, the floor of the slot, bounded by gmNode7 to
            // gmNode10.
            liGmCurvesSurface2.Add(c8x9);
            liGmCurvesSurface2.Add(c9x10);
            liGmCurvesSurface2.Add(c10x7);

            //Surface 2
            GeometricModel.GmSurface gmsurface2 = GeometricModel.GmSurface.Create(liGmCurvesSurface2, null, null, false);
            #endregion Surface 2

            //Top part 3
            #region Surface 3
            liGmCurvesSurface3.Add(c11x12);
            // Surface 3 is the pentagon at z = 2 for x from 0 to 2, and c12x18 is its edge along
            // the slot.
            liGmCurvesSurface3.Add(c12x18);
            liGmCurvesSurface3.Add(c18x19);
            liGmCurvesSurface3.Add(c19x20);
            liGmCurvesSurface3.Add(c20x11);

            //Surface 3
            GeometricModel.GmSurface gmsurface3 = GeometricModel.GmSurface.Create(liGmCurvesSurface3, null, null, false);
            #endregion Surface 3

            //Bottom part 4
            #region Surface 4
            liGmCurvesSurface4.Add(c13x14);
            // Surface 4 is the pentagon at z = 2 for x from 3 to 5. Surfaces 3 and 4 leave the
            // strip between x = 2 and x = 3 open; that strip is the mouth of the slot, which
            // surface 2 closes from below.
            liGmCurvesSurface4.Add(c14x15);
            liGmCurvesSurface4.Add(c15x16);
            liGmCurvesSurface4.Add(c16x17);
            liGmCurvesSurface4.Add(c17x13);

            //Surface 4
            GeometricModel.GmSurface gmsurface4 = GeometricModel.GmSurface.Create(liGmCurvesSurface4, null, null, false);
            #endregion Surface 4

            //Up left 5
            #region Surface 5
            liGmCurvesSurface5.Add(c1x2);
            // Surface 5 is the whole face in the plane y = 0, notched by the slot. Tracing the
            // list gives (1,0,0), (4,0,0), (4,0,2), (3,0,2), (3,0,1), (2,0,1), (2,0,2), (1,0,2)
            // and back, eight edges. c13x14, c8x13, c7x8, c11x12 and c1x13 were built in the
            // opposite direction to this walk, so in this list the curves' own start and end
            // points do not follow the loop.
            liGmCurvesSurface5.Add(c2x14);
            liGmCurvesSurface5.Add(c13x14);
            liGmCurvesSurface5.Add(c8x13);
            liGmCurvesSurface5.Add(c7x8);
            liGmCurvesSurface5.Add(c7x12);
            liGmCurvesSurface5.Add(c11x12);
            liGmCurvesSurface5.Add(c1x13);

            //Surface 5
            GeometricModel.GmSurface gmsurface5 = GeometricModel.GmSurface.Create(liGmCurvesSurface5, null, null, false);
            #endregion Surface 5

            //Up right 6
            #region Surface 6
            liGmCurvesSurface6.Add(c4x5);
            // Surface 6 is the matching notched face in y = 2. The list starts with c4x5 but
            // continues from that curve's start point, gmNode4, so the walk runs gmNode5, 4, 16,
            // 17, 9, 10, 18, 19 and back to 5.
            liGmCurvesSurface6.Add(c4x16);
            liGmCurvesSurface6.Add(c16x17);
            liGmCurvesSurface6.Add(c9x17);
            liGmCurvesSurface6.Add(c9x10);
            liGmCurvesSurface6.Add(c10x18);
            liGmCurvesSurface6.Add(c18x19);
            liGmCurvesSurface6.Add(c5x19);

            //Surface 6
            GeometricModel.GmSurface gmsurface6 = GeometricModel.GmSurface.Create(liGmCurvesSurface6, null, null, false);
            #endregion Surface 6

            //Left 7
            #region Surface 7
            liGmCurvesSurface7.Add(c2X3);
            // Surface 7 is the slanted side from (4,0) to (5,1), rising from z = 0 to z = 2. Side
            // faces 7 to 10 are plain quadrilaterals spanning the full height, because the slot
            // lies between x = 2 and x = 3 and does not reach them.
            liGmCurvesSurface7.Add(c3x15);
            liGmCurvesSurface7.Add(c14x15);
            liGmCurvesSurface7.Add(c2x14);

            //Surface 7
            GeometricModel.GmSurface gmsurface7 = GeometricModel.GmSurface.Create(liGmCurvesSurface7, null, null, false);
            #endregion Surface 7

            //Right 8
            #region Surface 8
            liGmCurvesSurface8.Add(c3x4);
            // Surface 8 is the slanted side from (5,1) to (4,2); it shares c3x15 with surface 7
            // and c4x16 with surface 6.
            liGmCurvesSurface8.Add(c4x16);
            liGmCurvesSurface8.Add(c15x16);
            liGmCurvesSurface8.Add(c3x15);

            //Surface 8
            GeometricModel.GmSurface gmsurface8 = GeometricModel.GmSurface.Create(liGmCurvesSurface8, null, null, false);
            #endregion Surface 8

            //Down left 9
            #region Surface 9
            liGmCurvesSurface9.Add(c5x6);
            // Surface 9 is the slanted side from (1,2) to (0,1), sharing c5x19 with surface 6 and
            // c19x20 with surface 3.
            liGmCurvesSurface9.Add(c5x19);
            liGmCurvesSurface9.Add(c19x20);
            liGmCurvesSurface9.Add(c6x20);

            //Surface 9
            GeometricModel.GmSurface gmsurface9 = GeometricModel.GmSurface.Create(liGmCurvesSurface9, null, null, false);
            #endregion Surface 9

            //Down right 10
            #region Surface 10
            liGmCurvesSurface10.Add(c6x1);
            // Surface 10 is the slanted side from (0,1) to (1,0). Its edge c1x13 runs from gmNode1
            // at (1,0,0) up to gmNode11 at (1,0,2), the same curve that surface 5 uses.
            liGmCurvesSurface10.Add(c1x13);
            liGmCurvesSurface10.Add(c20x11);
            liGmCurvesSurface10.Add(c6x20);

            //Surface 10
            GeometricModel.GmSurface gmsurface10 = GeometricModel.GmSurface.Create(liGmCurvesSurface10, null, null, false);
            #endregion Surface 10

            //Back left 11
            #region Surface 11
            liGmCurvesSurface11.Add(c8x9);
            // Surface 11 is the slot wall in the plane x = 3, spanning y 0 to 2 and z 1 to 2,
            // between the slot-floor edge c8x9 and the top edge c17x13.
            liGmCurvesSurface11.Add(c9x17);
            liGmCurvesSurface11.Add(c17x13);
            liGmCurvesSurface11.Add(c8x13);

            //Surface 11
            GeometricModel.GmSurface gmsurface11 = GeometricModel.GmSurface.Create(liGmCurvesSurface11, null, null, false);
            #endregion Surface 11

            //Back right 12
            #region Surface 12
            liGmCurvesSurface12.Add(c10x7);
            // Surface 12 is the opposite slot wall in the plane x = 2, bounded by c10x7 on the
            // floor and c12x18 on top.
            liGmCurvesSurface12.Add(c10x18);
            liGmCurvesSurface12.Add(c12x18);
            liGmCurvesSurface12.Add(c7x12);

            //Surface 12
            GeometricModel.GmSurface gmsurface12 = GeometricModel.GmSurface.Create(liGmCurvesSurface12, null, null, false);
            #endregion Surface 12

            // All twelve faces are stored only after each has been created. Together they close
            // the shell: each of the 30 curves appears in exactly two surface lists, and 20 points
            // minus 30 curves plus 12 faces gives 2. Changing one list without its partner leaves
            // some edge on only one face.
            cps.GmSurfaces.Add(gmsurface1, true, null);
            cps.GmSurfaces.Add(gmsurface2, true, null);
            cps.GmSurfaces.Add(gmsurface3, true, null);
            cps.GmSurfaces.Add(gmsurface4, true, null);
            cps.GmSurfaces.Add(gmsurface5, true, null);
            cps.GmSurfaces.Add(gmsurface6, true, null);
            cps.GmSurfaces.Add(gmsurface7, true, null);
            cps.GmSurfaces.Add(gmsurface8, true, null);
            cps.GmSurfaces.Add(gmsurface9, true, null);
            cps.GmSurfaces.Add(gmsurface10, true, null);
            cps.GmSurfaces.Add(gmsurface11, true, null);
            cps.GmSurfaces.Add(gmsurface12, true, null);

            #region Solid
            // The solid gets the same surface objects that were just stored, in order 1 to 12.
            liGmSurfacesSol.Add(gmsurface1);
            liGmSurfacesSol.Add(gmsurface2);
            liGmSurfacesSol.Add(gmsurface3);
            liGmSurfacesSol.Add(gmsurface4);
            liGmSurfacesSol.Add(gmsurface5);
            liGmSurfacesSol.Add(gmsurface6);
            liGmSurfacesSol.Add(gmsurface7);
            liGmSurfacesSol.Add(gmsurface8);
            liGmSurfacesSol.Add(gmsurface9);
            liGmSurfacesSol.Add(gmsurface10);
            liGmSurfacesSol.Add(gmsurface11);
            liGmSurfacesSol.Add(gmsurface12);

            //Solid
            GeometricModel.GmSolid gmSolid = GeometricModel.GmSolid.Create(liGmSurfacesSol, null, null);
            // Stored last, after the points, curves and surfaces it is built from.
            cps.GmSolids.Add(gmSolid, true, null);
            #endregion Solid


            #endregion Iron construction block

            // Runs once, after every entity has been added, rather than after each Add.
            Storage.DataCenter.Instance.UpdateAllLinkIds();
            // Called as the last step, after the link update, when the whole solid is in the
            // store.
            ViewFitAllCommand.Instance.Execute(false);
        }
    }
}
