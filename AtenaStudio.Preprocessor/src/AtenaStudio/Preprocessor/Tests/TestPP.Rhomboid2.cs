/*
 * Builds a slanted six-sided solid by hand in the shared DataCenter store when its click handler
 * runs, as a test of faceted boundary-representation solids. The handler clears the store, then
 * creates and registers eight corner points, twelve straight edges, six four-edge faces and one
 * solid made from those faces. Each object is added after the lower-level objects it refers to. It
 * then updates the store's link ids and fits the view to the model.
 */
namespace AtenaStudio.Preprocessor.Tests;
public static partial class TestPP
{
    /// <summary>
    /// Ignores sender and e; all reads and writes go through the DataCenter.Instance singleton.
    /// </summary>
    private static void GmFacetedBrepSolidRhomboid2Test_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        AtenaStudio.Preprocessor.Data.Storage.DataCenter cd = AtenaStudio.Preprocessor.Data.Storage.DataCenter.Instance;
        cd.Clear(true, true);
        // The bottom rectangle p0..p3 lies at z = 0 and spans 4 by 3; its corners run
        // counterclockwise when seen from above.
        AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint p0 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(0, 0, 0), null);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint p1 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(4, 0, 0), null);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint p2 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(4, 3, 0), null);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint p3 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(0, 3, 0), null);
        // Each top corner p4..p7 is the matching bottom corner shifted by (2, 2, 3). For example,
        // p1 (4, 0, 0) becomes p5 (6, 2, 3). The shift slants the side edges, so the solid is a
        // parallelepiped rather than an axis-aligned box.
        AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint p4 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(2, 2, 3), null);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint p5 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(6, 2, 3), null);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint p6 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(6, 5, 3), null);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint p7 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(2, 5, 3), null);
        cd.GmPoints.Add(p0, true, null);
        cd.GmPoints.Add(p1, true, null);
        cd.GmPoints.Add(p2, true, null);
        cd.GmPoints.Add(p3, true, null);
        cd.GmPoints.Add(p4, true, null);
        cd.GmPoints.Add(p5, true, null);
        cd.GmPoints.Add(p6, true, null);
        cd.GmPoints.Add(p7, true, null);
        // c0..c3 close the bottom loop p0→p1→p2→p3→p0.
        AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve c0 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(p0, p1, null, null, false);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve c1 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(p1, p2, null, null, false);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve c2 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(p2, p3, null, null, false);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve c3 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(p3, p0, null, null, false);
        // c4..c7 close the top loop in the same corner order.
        AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve c4 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(p4, p5, null, null, false);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve c5 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(p5, p6, null, null, false);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve c6 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(p6, p7, null, null, false);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve c7 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(p7, p4, null, null, false);
        // c8..c11 join each bottom corner to the top corner whose index is four higher, so every
        // side edge has direction (2, 2, 3).
        AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve c8 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(p0, p4, null, null, false);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve c9 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(p1, p5, null, null, false);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve c10 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(p2, p6, null, null, false);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve c11 = new AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve(p3, p7, null, null, false);
        cd.GmCurves.Add(c0, true, null);
        cd.GmCurves.Add(c1, true, null);
        cd.GmCurves.Add(c2, true, null);
        cd.GmCurves.Add(c3, true, null);
        cd.GmCurves.Add(c4, true, null);
        cd.GmCurves.Add(c5, true, null);
        cd.GmCurves.Add(c6, true, null);
        cd.GmCurves.Add(c7, true, null);
        cd.GmCurves.Add(c8, true, null);
        cd.GmCurves.Add(c9, true, null);
        cd.GmCurves.Add(c10, true, null);
        cd.GmCurves.Add(c11, true, null);
        // Each face gets its four edges in loop order, where each edge shares an endpoint with the
        // next. s0 is the bottom face and s1 the top.
        AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface s0 = AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve>() { c0, c1, c2, c3 }, null, null, false);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface s1 = AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve>() { c4, c5, c6, c7 }, null, null, false);
        // Side faces list their bottom edge, rising edge, top edge and falling edge. For s2 that
        // loop is p0→p1→p5→p4→p0, so c4 (stored p4→p5) and c8 (stored p0→p4) are walked against
        // their stored direction. Each side face is a flat parallelogram because its top edge
        // equals its bottom edge shifted by (2, 2, 3).
        AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface s2 = AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve>() { c0, c9, c4, c8 }, null, null, false);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface s3 = AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve>() { c1, c10, c5, c9 }, null, null, false);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface s4 = AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve>() { c2, c11, c6, c10 }, null, null, false);
        AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface s5 = AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmLineCurve>() { c3, c8, c7, c11 }, null, null, false);
        cd.GmSurfaces.Add(s0, true, null);
        cd.GmSurfaces.Add(s1, true, null);
        cd.GmSurfaces.Add(s2, true, null);
        cd.GmSurfaces.Add(s3, true, null);
        cd.GmSurfaces.Add(s4, true, null);
        cd.GmSurfaces.Add(s5, true, null);
        // Each of the twelve edges appears in exactly two of the six faces (c0 in s0 and s2, c9 in
        // s2 and s3, and so on), so the faces form a closed shell. The enclosed volume is the base
        // area 4 × 3 = 12 times the height 3, giving 36.
        AtenaStudio.Preprocessor.Data.GeometricModel.GmSolid sc = AtenaStudio.Preprocessor.Data.GeometricModel.GmSolid.Create(new System.Collections.Generic.List<AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface>() { s0, s1, s2, s3, s4, s5 }, null, null);
        cd.GmSolids.Add(sc, true, null);
        // Runs only after the points, curves, faces and solid are all registered, so the update
        // covers the whole model.
        AtenaStudio.Preprocessor.Data.Storage.DataCenter.Instance.UpdateAllLinkIds();
        // Fits the view to the new geometry so the solid is on screen whatever the previous camera
        // position.
        AtenaStudio.Preprocessor.Commands.ViewFitAllCommand.Instance.Execute(false);
    }
}
