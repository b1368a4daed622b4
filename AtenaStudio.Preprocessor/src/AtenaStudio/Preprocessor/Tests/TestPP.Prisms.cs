/*
 * Two click handlers each wipe the shared DataCenter singleton and rebuild it by hand as a faceted
 * solid: points, then line curves, then surfaces, then one solid, each level built from objects of
 * the level before. The first builds a right triangular prism of height 2, and the second builds a
 * prism whose base is a concave quadrilateral. Surfaces reuse the very same curve objects, so
 * every edge is one instance referenced by exactly two faces. Each handler ends by refreshing link
 * ids and fitting the view.
 */
#region using

using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using CALMENO.GeometryLibrary;
using System.Collections.Generic;
using System.Windows;
#endregion



namespace AtenaStudio.Preprocessor.Tests
{
	/// <summary>
	/// 测试类
	/// </summary>
	#region 实体仿真单元测试函数
	public static partial class TestPP
	{
		/// <summary>
		/// 实体仿真
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void GmFacetedBrepSolidPrism3Test_Click(object sender, RoutedEventArgs e)
		{
			DataCenter dataCenter = DataCenter.Instance;
			// Clearing first makes the handler repeatable: each click starts from an empty model
			// instead of adding a second prism.
			dataCenter.Clear(true, true);
			// Base triangle in z = 0 with legs of length 2 along x and y; p4 to p6 repeat it at z
			// = 2, so pN and pN+3 form a vertical pair.
			GmPoint p1 = new GmPoint(new CcPoint3d(0, 0, 0));
			GmPoint p2 = new GmPoint(new CcPoint3d(2, 0, 0));
			GmPoint p3 = new GmPoint(new CcPoint3d(0, 2, 0));
			GmPoint p4 = new GmPoint(new CcPoint3d(0, 0, 2));
			GmPoint p5 = new GmPoint(new CcPoint3d(2, 0, 2));
			GmPoint p6 = new GmPoint(new CcPoint3d(0, 2, 2));

			dataCenter.GmPoints.Add(p1);
			dataCenter.GmPoints.Add(p2);
			dataCenter.GmPoints.Add(p3);
			dataCenter.GmPoints.Add(p4);
			dataCenter.GmPoints.Add(p5);
			dataCenter.GmPoints.Add(p6);

			// Nine edges: three bottom, three top and three verticals joining p1–p4, p2–p5 and
			// p3–p6.
			GmLineCurve p12 = new GmLineCurve(p1, p2, null);
			GmLineCurve p23 = new GmLineCurve(p2, p3, null);
			GmLineCurve p31 = new GmLineCurve(p3, p1, null);
			GmLineCurve p45 = new GmLineCurve(p4, p5, null);
			GmLineCurve p56 = new GmLineCurve(p5, p6, null);
			GmLineCurve p64 = new GmLineCurve(p6, p4, null);
			GmLineCurve p14 = new GmLineCurve(p1, p4, null);
			GmLineCurve p25 = new GmLineCurve(p2, p5, null);
			GmLineCurve p36 = new GmLineCurve(p3, p6, null);
			dataCenter.GmCurves.Add(p12);
			dataCenter.GmCurves.Add(p23);
			dataCenter.GmCurves.Add(p31);
			dataCenter.GmCurves.Add(p45);
			dataCenter.GmCurves.Add(p56);
			dataCenter.GmCurves.Add(p64);
			dataCenter.GmCurves.Add(p14);
			dataCenter.GmCurves.Add(p25);
			dataCenter.GmCurves.Add(p36);

			// Each list walks around its face so that consecutive curves share a point and the
			// last meets the first.
			GmSurface surface1 = GmSurface.Create(new List<GmLineCurve>() { p12, p23, p31 }, null);
			GmSurface surface2 = GmSurface.Create(new List<GmLineCurve>() { p45, p56, p64 }, null);
			// A side face's curves need not all point the same way: p45 and p14 run against the
			// loop direction p1→p2→p5→p4.
			GmSurface surface3 = GmSurface.Create(new List<GmLineCurve>() { p12, p25, p45, p14 }, null);
			GmSurface surface4 = GmSurface.Create(new List<GmLineCurve>() { p23, p36, p56, p25 }, null);
			GmSurface surface5 = GmSurface.Create(new List<GmLineCurve>() { p31, p14, p64, p36 }, null);
			dataCenter.GmSurfaces.Add(surface1);
			dataCenter.GmSurfaces.Add(surface2);
			dataCenter.GmSurfaces.Add(surface3);
			dataCenter.GmSurfaces.Add(surface4);
			dataCenter.GmSurfaces.Add(surface5);

			// Two triangles plus three quads make the closed surface: each of the nine curves
			// appears in exactly two of these five surfaces.
			GmSolid gmSolid = GmSolid.Create(new List<GmSurface>() { surface1, surface2, surface3, surface4, surface5 }, null);
			dataCenter.GmSolids.Add(gmSolid);

			// Runs once, after every point, curve, surface and solid has been added to the
			// collections.
			DataCenter.Instance.UpdateAllLinkIds();
			ViewFitAllCommand.Instance.Execute(false);
		}

		/// <summary>
		/// 实体仿真
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void GmFacetedBrepSolidPrismDartTest_Click(object sender, RoutedEventArgs e)
		{
			DataCenter dataCenter = DataCenter.Instance;
			dataCenter.Clear(true, true);
			GmPoint p1 = new GmPoint(new CcPoint3d(0, 0, 0));
			GmPoint p2 = new GmPoint(new CcPoint3d(2, 0, 0));
			// p3 at (0.5, 0.5) lies inside the triangle p1, p2, p4 (0.5 + 0.5 = 1 < 2), so the
			// base p1→p2→p3→p4 is concave, with its reflex corner at p3.
			GmPoint p3 = new GmPoint(new CcPoint3d(0.5, 0.5, 0));
			GmPoint p4 = new GmPoint(new CcPoint3d(0, 2, 0));
			GmPoint p5 = new GmPoint(new CcPoint3d(0, 0, 2));
			GmPoint p6 = new GmPoint(new CcPoint3d(2, 0, 2));
			GmPoint p7 = new GmPoint(new CcPoint3d(0.5, 0.5, 2));
			GmPoint p8 = new GmPoint(new CcPoint3d(0, 2, 2));

			dataCenter.GmPoints.Add(p1);
			dataCenter.GmPoints.Add(p2);
			dataCenter.GmPoints.Add(p3);
			dataCenter.GmPoints.Add(p4);
			dataCenter.GmPoints.Add(p5);
			dataCenter.GmPoints.Add(p6);
			dataCenter.GmPoints.Add(p7);
			dataCenter.GmPoints.Add(p8);

			// Twelve edges: four bottom, four top (p5 to p8 are p1 to p4 raised to z = 2) and four
			// verticals.
			GmLineCurve p12 = new GmLineCurve(p1, p2, null);
			GmLineCurve p23 = new GmLineCurve(p2, p3, null);
			GmLineCurve p34 = new GmLineCurve(p3, p4, null);
			GmLineCurve p41 = new GmLineCurve(p4, p1, null);
			GmLineCurve p56 = new GmLineCurve(p5, p6, null);
			GmLineCurve p67 = new GmLineCurve(p6, p7, null);
			GmLineCurve p78 = new GmLineCurve(p7, p8, null);
			GmLineCurve p85 = new GmLineCurve(p8, p5, null);
			GmLineCurve p15 = new GmLineCurve(p1, p5, null);
			GmLineCurve p26 = new GmLineCurve(p2, p6, null);
			GmLineCurve p37 = new GmLineCurve(p3, p7, null);
			GmLineCurve p48 = new GmLineCurve(p4, p8, null);
			dataCenter.GmCurves.Add(p12);
			dataCenter.GmCurves.Add(p23);
			dataCenter.GmCurves.Add(p34);
			dataCenter.GmCurves.Add(p41);
			dataCenter.GmCurves.Add(p56);
			dataCenter.GmCurves.Add(p67);
			dataCenter.GmCurves.Add(p78);
			dataCenter.GmCurves.Add(p85);
			dataCenter.GmCurves.Add(p15);
			dataCenter.GmCurves.Add(p26);
			dataCenter.GmCurves.Add(p37);
			dataCenter.GmCurves.Add(p48);

			GmSurface surface1 = GmSurface.Create(new List<GmLineCurve>() { p12, p23, p34, p41 }, null);
			GmSurface surface2 = GmSurface.Create(new List<GmLineCurve>() { p56, p67, p78, p85 }, null);
			// Side faces follow the pattern {bottom edge, vertical, top edge, vertical}, for
			// example p12, p26, p56, p15 for the face above p1–p2.
			GmSurface surface3 = GmSurface.Create(new List<GmLineCurve>() { p12, p26, p56, p15 }, null);
			GmSurface surface4 = GmSurface.Create(new List<GmLineCurve>() { p23, p37, p67, p26 }, null);
			GmSurface surface5 = GmSurface.Create(new List<GmLineCurve>() { p34, p48, p78, p37 }, null);
			GmSurface surface6 = GmSurface.Create(new List<GmLineCurve>() { p41, p15, p85, p48 }, null);
			dataCenter.GmSurfaces.Add(surface1);
			dataCenter.GmSurfaces.Add(surface2);
			dataCenter.GmSurfaces.Add(surface3);
			dataCenter.GmSurfaces.Add(surface4);
			dataCenter.GmSurfaces.Add(surface5);
			dataCenter.GmSurfaces.Add(surface6);

			// Six faces: two concave quads and four rectangles; each of the twelve curves is
			// shared by exactly two of them.
			GmSolid gmSolid = GmSolid.Create(new List<GmSurface>() { surface1, surface2, surface3, surface4, surface5, surface6 }, null);
			dataCenter.GmSolids.Add(gmSolid);

			DataCenter.Instance.UpdateAllLinkIds();
			ViewFitAllCommand.Instance.Execute(false);
		}
	}
	#endregion
}
