/*
 * Runs a manual check of GmSurface.Create on flat polygons bounded by straight GmLineCurve edges,
 * all lying in the z = 0 plane. The click handler empties the DataCenter, then for each case adds
 * the points and curves to it, asks Create for a surface and compares the resulting CcSurfaceType
 * with what that case expects. Shapes that should be accepted must come back as Nurbs and are then
 * stored in GmSurfaces. Degenerate or self-crossing outlines must yield null or Unknown. Any
 * mismatch calls Debugger.Break instead of throwing or reporting, and after all cases the link ids
 * are refreshed and the view is fitted to the model.
 */
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using CALMENO.GeometryLibrary;
using System.Collections.Generic;
using System.Windows;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor;
using System.Diagnostics;

namespace AtenaStudio.Preprocessor.Tests
{
	public static partial class TestPP
	{
		/// <summary>
		/// Each case follows the same order: create the points, register them, build the edges,
		/// register those, then call Create and check the type.
		/// </summary>
		private static void GmSurfaceAnalyzerPolygonalTest_Click(object sender, RoutedEventArgs e)
		{
			// Starting from an empty store keeps shapes from earlier runs out of the checks and
			// out of the final fit.
			DataCenter.Instance.Clear(true, true);

			// Треугольник 1
			GmPoint p1 = new GmPoint(0, 0, 0);
			GmPoint p2 = new GmPoint(1, 0, 0);
			GmPoint p3 = new GmPoint(0.5, 1, 0);

			DataCenter.Instance.GmPoints.Add(p1);
			DataCenter.Instance.GmPoints.Add(p2);
			DataCenter.Instance.GmPoints.Add(p3);

			// The edges are not listed head to tail, since c2 starts at p1 and c3 starts at p2.
			// Expecting Nurbs here therefore also requires Create to chain edges in any order and
			// direction.
			GmLineCurve c1 = new GmLineCurve(p1, p2);
			GmLineCurve c2 = new GmLineCurve(p1, p3);
			GmLineCurve c3 = new GmLineCurve(p2, p3);

			DataCenter.Instance.GmCurves.Add(c1);
			DataCenter.Instance.GmCurves.Add(c2);
			DataCenter.Instance.GmCurves.Add(c3);

			GmSurface surface1 = GmSurface.Create(new List<GmLineCurve> { c1, c2, c3 }, "Triangle");

			// With the null-conditional, a null surface gives a null type, which is not equal to
			// Nurbs, so a failed Create also breaks.
			if (surface1?.CcSurfaceType != CcSurfaceType.Nurbs)
				Debugger.Break();
			else
				DataCenter.Instance.GmSurfaces.Add(surface1);


			// Вырожденный прямоугольник - как треугольник
			GmSurface surface2 = GmSurface.Create(new List<GmLineCurve> { c1, c2, c3, c2 });

			// Reusing c2 gives four entries but only three distinct edges. The case passes when
			// Create returns null or a surface of type Unknown.
			if (surface2 != null && surface2.CcSurfaceType != CcSurfaceType.Unknown)
				Debugger.Break();


			// Параллелограмм 1
			GmPoint p21 = new GmPoint(1.5, 0, 0);
			// Each case is shifted along x (triangle from 0 to 1, square from 1.5 to 2.5, and so
			// on) so the shapes do not overlap.
			GmPoint p22 = new GmPoint(2.5, 0, 0);
			GmPoint p23 = new GmPoint(2.5, 1, 0);
			GmPoint p24 = new GmPoint(1.5, 1, 0);

			DataCenter.Instance.GmPoints.Add(p21);
			DataCenter.Instance.GmPoints.Add(p22);
			DataCenter.Instance.GmPoints.Add(p23);
			DataCenter.Instance.GmPoints.Add(p24);

			GmLineCurve c21 = new GmLineCurve(p21, p22);
			GmLineCurve c22 = new GmLineCurve(p21, p24);
			GmLineCurve c23 = new GmLineCurve(p22, p23);
			GmLineCurve c24 = new GmLineCurve(p24, p23);

			DataCenter.Instance.GmCurves.Add(c21);
			DataCenter.Instance.GmCurves.Add(c22);
			DataCenter.Instance.GmCurves.Add(c23);
			DataCenter.Instance.GmCurves.Add(c24);

			GmSurface surface3 = GmSurface.Create(new List<GmLineCurve> { c21, c22, c23, c24 }, "Square");

			if (surface3?.CcSurfaceType != CcSurfaceType.Nurbs)
				Debugger.Break();
			else
				DataCenter.Instance.GmSurfaces.Add(surface3);


			// Пересечение
			GmPoint p31 = new GmPoint(3, 0, 0);
			GmPoint p32 = new GmPoint(4, 0, 0);
			GmPoint p33 = new GmPoint(4, 1, 0);
			GmPoint p34 = new GmPoint(3, 1, 0);

			DataCenter.Instance.GmPoints.Add(p31);
			DataCenter.Instance.GmPoints.Add(p32);
			DataCenter.Instance.GmPoints.Add(p33);
			DataCenter.Instance.GmPoints.Add(p34);

			GmLineCurve c31 = new GmLineCurve(p31, p34);
			GmLineCurve c32 = new GmLineCurve(p32, p33);
			// c33 and c34 are the two diagonals, from (3,0) to (4,1) and from (3,1) to (4,0). They
			// cross at (3.5,0.5), so the outline is a bow tie that must be rejected.
			GmLineCurve c33 = new GmLineCurve(p31, p33);
			GmLineCurve c34 = new GmLineCurve(p34, p32);

			DataCenter.Instance.GmCurves.Add(c31);
			DataCenter.Instance.GmCurves.Add(c32);
			DataCenter.Instance.GmCurves.Add(c33);
			DataCenter.Instance.GmCurves.Add(c34);

			GmSurface surface4 = GmSurface.Create(new List<GmLineCurve> { c31, c32, c33, c34 });

			if (surface4 != null && surface4.CcSurfaceType != CcSurfaceType.Unknown)
				Debugger.Break();


			// Чешуя увеличенная в 5 раз
			GmPoint p41 = new GmPoint(4.5, 0, 0);
			GmPoint p42 = new GmPoint(5.5, 0, 0);
			// p43 at (4.75,0.25) lies inside the triangle p41, p42, p44. This makes the
			// quadrilateral concave with a reflex angle at p43, yet it is still expected to become
			// a Nurbs surface.
			GmPoint p43 = new GmPoint(4.75, 0.25, 0);
			GmPoint p44 = new GmPoint(4.5, 1, 0);

			DataCenter.Instance.GmPoints.Add(p41);
			DataCenter.Instance.GmPoints.Add(p42);
			DataCenter.Instance.GmPoints.Add(p43);
			DataCenter.Instance.GmPoints.Add(p44);

			GmLineCurve c41 = new GmLineCurve(p41, p44);
			GmLineCurve c42 = new GmLineCurve(p41, p42);
			GmLineCurve c43 = new GmLineCurve(p43, p42);
			GmLineCurve c44 = new GmLineCurve(p44, p43);

			DataCenter.Instance.GmCurves.Add(c41);
			DataCenter.Instance.GmCurves.Add(c42);
			DataCenter.Instance.GmCurves.Add(c43);
			DataCenter.Instance.GmCurves.Add(c44);


			GmSurface surface5 = GmSurface.Create(new List<GmLineCurve> { c41, c42, c43, c44 }, "Dart");

			if (surface5?.CcSurfaceType != CcSurfaceType.Nurbs)
				Debugger.Break();
			else
				DataCenter.Instance.GmSurfaces.Add(surface5);



			// Вырожденная чешуя в форме ромба
			GmPoint p45 = new GmPoint(6, 0, 0);
			GmPoint p46 = new GmPoint(7, 0, 0);
			GmPoint p47 = new GmPoint(7, 1, 0);
			// p48 at (6.5,0) sits on the edge c45 from (6,0) to (7,0), so the loop touches itself
			// there and must be rejected.
			GmPoint p48 = new GmPoint(6.5, 0, 0);
			GmPoint p49 = new GmPoint(6, 1, 0);

			DataCenter.Instance.GmPoints.Add(p45);
			DataCenter.Instance.GmPoints.Add(p46);
			DataCenter.Instance.GmPoints.Add(p47);
			DataCenter.Instance.GmPoints.Add(p48);
			DataCenter.Instance.GmPoints.Add(p49);

			GmLineCurve c45 = new GmLineCurve(p45, p46);
			GmLineCurve c46 = new GmLineCurve(p46, p47);
			GmLineCurve c47 = new GmLineCurve(p47, p48);
			GmLineCurve c48 = new GmLineCurve(p48, p49);
			GmLineCurve c49 = new GmLineCurve(p49, p45);

			DataCenter.Instance.GmCurves.Add(c45);
			DataCenter.Instance.GmCurves.Add(c46);
			DataCenter.Instance.GmCurves.Add(c47);
			DataCenter.Instance.GmCurves.Add(c48);
			DataCenter.Instance.GmCurves.Add(c49);


			// Unlike the other cases, the curves are passed as a List<GmCurve>.
			GmSurface surface6 = GmSurface.Create(new List<GmCurve> { c45, c46, c47, c48, c49 });

			if (surface6 != null && surface6.CcSurfaceType != CcSurfaceType.Unknown)
				Debugger.Break();



			// Большой надрез для на модели человека
			GmPoint p51 = new GmPoint(new CcPoint3d(0, 3.5, 0));
			GmPoint p52 = new GmPoint(new CcPoint3d(3, 2, 0));
			GmPoint p53 = new GmPoint(new CcPoint3d(5, 4.50, 0));
			GmPoint p54 = new GmPoint(new CcPoint3d(7, 3.5, 0));
			GmPoint p55 = new GmPoint(new CcPoint3d(8, 6, 0));
			GmPoint p56 = new GmPoint(new CcPoint3d(6, 5.5, 0));
			GmPoint p57 = new GmPoint(new CcPoint3d(5, 7, 0));
			GmPoint p58 = new GmPoint(new CcPoint3d(3.5, 3.5, 0));
			GmPoint p59 = new GmPoint(new CcPoint3d(1, 4, 0));
			GmPoint p60 = new GmPoint(new CcPoint3d(1.5, 6.5, 0));

			DataCenter.Instance.GmPoints.Add(p51);
			DataCenter.Instance.GmPoints.Add(p52);
			DataCenter.Instance.GmPoints.Add(p53);
			DataCenter.Instance.GmPoints.Add(p54);
			DataCenter.Instance.GmPoints.Add(p55);
			DataCenter.Instance.GmPoints.Add(p56);
			DataCenter.Instance.GmPoints.Add(p57);
			DataCenter.Instance.GmPoints.Add(p58);
			DataCenter.Instance.GmPoints.Add(p59);
			DataCenter.Instance.GmPoints.Add(p60);

			GmLineCurve c51 = new GmLineCurve(p51, p52);
			GmLineCurve c52 = new GmLineCurve(p52, p53);
			GmLineCurve c53 = new GmLineCurve(p53, p54);
			GmLineCurve c54 = new GmLineCurve(p54, p55);
			GmLineCurve c55 = new GmLineCurve(p55, p56);
			GmLineCurve c56 = new GmLineCurve(p56, p57);
			GmLineCurve c57 = new GmLineCurve(p57, p58);
			GmLineCurve c58 = new GmLineCurve(p58, p59);
			GmLineCurve c59 = new GmLineCurve(p59, p60);
			GmLineCurve c60 = new GmLineCurve(p60, p51);

			DataCenter.Instance.GmCurves.Add(c51);
			DataCenter.Instance.GmCurves.Add(c52);
			DataCenter.Instance.GmCurves.Add(c53);
			DataCenter.Instance.GmCurves.Add(c54);
			DataCenter.Instance.GmCurves.Add(c55);
			DataCenter.Instance.GmCurves.Add(c56);
			DataCenter.Instance.GmCurves.Add(c57);
			DataCenter.Instance.GmCurves.Add(c58);
			DataCenter.Instance.GmCurves.Add(c59);
			DataCenter.Instance.GmCurves.Add(c60);


			GmSurface surface7 = GmSurface.Create(new List<GmLineCurve> { c51, c52, c53, c54, c55, c56, c57, c58, c59, c60 });

			if (surface7?.CcSurfaceType != CcSurfaceType.Nurbs)
				Debugger.Break();
			else
				DataCenter.Instance.GmSurfaces.Add(surface7);


			// This runs once, after every point, curve and accepted surface has been added, so ids
			// cover the whole model. That includes the points and curves of rejected cases, which
			// stay in the store.
			DataCenter.Instance.UpdateAllLinkIds();

			// Fits the view to everything created above.
			ViewFitAllCommand.Instance.Execute(false);
		}
	}
}
