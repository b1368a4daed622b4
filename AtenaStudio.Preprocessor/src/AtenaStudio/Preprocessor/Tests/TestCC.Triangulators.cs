/*
 * Builds small closed planar polygons in the shared DataCenter singleton so their contour
 * triangulation can be inspected on screen. Each handler follows the same order: clear the store,
 * add GmPoint corners, add GmLineCurve edges joining them, build one GmSurface from an ordered
 * list of those curves, then refit the view. Points are registered before the curves that use
 * them, and curves before the surface. The handlers differ only in shape and in curve direction or
 * ordering, with each one targeting a separate triangulation case.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using CALMENO.GeometryLibrary;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.Tests
{
	/// <summary>
	/// Clasa pentru testarea codului de trianguare a curbelor apartinand conturului poligonului.
	/// </summary>
    public static partial class TestCC
    {
		#region Square suraces

		/// <summary>
		/// Functie de test a triangularii conturului unui poligon trapezoidal.
		/// </summary>
		/// <param name="sender">Obiectul care semnaleaza.</param>
		/// <param name="e">Informatiile despre eveniment.</param>
		private static void SquareTriangulatorTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter dataCenter = DataCenter.Instance;
			// The store is cleared before anything is added, so each click draws its shape from
			// the store's cleared state rather than on top of the previous test.
			dataCenter.Clear(true, true);

			// Corners of a 2 by 2 square on the z = 0 plane, listed counter-clockwise from the
			// origin.
			GmPoint p1 = new GmPoint(new CcPoint3d(0, 0, 0));
			GmPoint p2 = new GmPoint(new CcPoint3d(2, 0, 0));
			GmPoint p3 = new GmPoint(new CcPoint3d(2, 2, 0));
			GmPoint p4 = new GmPoint(new CcPoint3d(0, 2, 0));

			dataCenter.GmPoints.Add(p1);
			dataCenter.GmPoints.Add(p2);
			dataCenter.GmPoints.Add(p3);
			dataCenter.GmPoints.Add(p4);

			// Each edge runs from the end point of the previous one, so the four curves form a
			// head-to-tail loop closing back at p1.
			GmLineCurve line1 = new GmLineCurve(p1, p2);
			GmLineCurve line2 = new GmLineCurve(p2, p3);
			GmLineCurve line3 = new GmLineCurve(p3, p4);
			GmLineCurve line4 = new GmLineCurve(p4, p1);

			dataCenter.GmCurves.Add(line1);
			dataCenter.GmCurves.Add(line2);
			dataCenter.GmCurves.Add(line3);
			dataCenter.GmCurves.Add(line4);

			// The list order matches the loop order, giving the plain case of a consistently
			// oriented contour.
			GmSurface surface = GmSurface.Create(new List<GmLineCurve> { line1, line2, line3, line4 });
			dataCenter.GmSurfaces.Add(surface);

			// Refitting runs last, after the surface is registered, so the new shape is brought
			// into view.
			ViewFitAllCommand.Instance.Execute(false);
		}

		/// <summary>
		/// Functie de test a triangularii conturului unui poligon trapezoidal.
		/// </summary>
		/// <param name="sender">Obiectul care semnaleaza.</param>
		/// <param name="e">Informatiile despre eveniment.</param>
		private static void ReversedSquareTriangulatorTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter dataCenter = DataCenter.Instance;
			dataCenter.Clear(true, true);

			GmPoint p1 = new GmPoint(new CcPoint3d(0, 0, 0));
			GmPoint p2 = new GmPoint(new CcPoint3d(2, 0, 0));
			GmPoint p3 = new GmPoint(new CcPoint3d(2, 2, 0));
			GmPoint p4 = new GmPoint(new CcPoint3d(0, 2, 0));

			dataCenter.GmPoints.Add(p1);
			dataCenter.GmPoints.Add(p2);
			dataCenter.GmPoints.Add(p3);
			dataCenter.GmPoints.Add(p4);

			GmLineCurve line1 = new GmLineCurve(p1, p2);
			GmLineCurve line2 = new GmLineCurve(p2, p3);
			// Unlike the plain square, these two edges run against the loop direction (p4 to p3
			// and p1 to p4), so not all curves share one orientation.
			GmLineCurve line3 = new GmLineCurve(p4, p3);
			GmLineCurve line4 = new GmLineCurve(p1, p4);

			dataCenter.GmCurves.Add(line1);
			dataCenter.GmCurves.Add(line2);
			dataCenter.GmCurves.Add(line3);
			dataCenter.GmCurves.Add(line4);

			// The list runs line1, line4, line3, line2, tracing p2, p1, p4, p3 and back to p2.
			// Along that walk line1 and line2 are traversed backwards while line4 and line3 are
			// traversed forwards, so the contour mixes curve directions and goes the other way
			// around.
			GmSurface surface = GmSurface.Create(new List<GmLineCurve> { line1, line4, line3, line2 });
			dataCenter.GmSurfaces.Add(surface);

			ViewFitAllCommand.Instance.Execute(false);
		}

		/// <summary>
		/// Functie de test a triangularii conturului unui poligon pentagon.
		/// </summary>
		/// <param name="sender">Obiectul care semnaleaza.</param>
		/// <param name="e">Informatiile despre eveniment.</param>
		private static void PentagonTriangulatorTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter dataCenter = DataCenter.Instance;
			dataCenter.Clear(true, true);

			GmPoint p1 = new GmPoint(new CcPoint3d(0, 0, 0));
			GmPoint p2 = new GmPoint(new CcPoint3d(2, 0, 0));
			// Corners (2,1) and (1,2) cut off the square's top-right corner, giving a convex
			// five-sided contour.
			GmPoint p3 = new GmPoint(new CcPoint3d(2, 1, 0));
			GmPoint p4 = new GmPoint(new CcPoint3d(1, 2, 0));
			GmPoint p5 = new GmPoint(new CcPoint3d(0, 2, 0));

			dataCenter.GmPoints.Add(p1);
			dataCenter.GmPoints.Add(p2);
			dataCenter.GmPoints.Add(p3);
			dataCenter.GmPoints.Add(p4);
			dataCenter.GmPoints.Add(p5);

			GmLineCurve line1 = new GmLineCurve(p1, p2);
			GmLineCurve line2 = new GmLineCurve(p2, p3);
			GmLineCurve line3 = new GmLineCurve(p3, p4);
			GmLineCurve line4 = new GmLineCurve(p4, p5);
			GmLineCurve line5 = new GmLineCurve(p5, p1);

			dataCenter.GmCurves.Add(line1);
			dataCenter.GmCurves.Add(line2);
			dataCenter.GmCurves.Add(line3);
			dataCenter.GmCurves.Add(line4);
			dataCenter.GmCurves.Add(line5);

			GmSurface surface = GmSurface.Create(new List<GmLineCurve> { line1, line2, line3, line4, line5 });
			dataCenter.GmSurfaces.Add(surface);

			ViewFitAllCommand.Instance.Execute(false);
		}

		/// <summary>
		/// Functie de test a triangularii conturului unui poligon pentagon in care doua
		/// linii adiacente sunt aliniate.
		/// </summary>
		/// <param name="sender">Obiectul care semnaleaza.</param>
		/// <param name="e">Informatiile despre eveniment.</param>
		private static void StraightAngleTriangulatorTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter dataCenter = DataCenter.Instance;
			dataCenter.Clear(true, true);

			GmPoint p1 = new GmPoint(new CcPoint3d(0, 0, 0));
			GmPoint p2 = new GmPoint(new CcPoint3d(2, 0, 0));
			GmPoint p3 = new GmPoint(new CcPoint3d(2, 2, 0));
			// p3 (2,2), p4 (1,2) and p5 (0,2) all lie on y = 2, so line3 and line4 are collinear
			// and p4 has a 180 degree interior angle.
			GmPoint p4 = new GmPoint(new CcPoint3d(1, 2, 0));
			GmPoint p5 = new GmPoint(new CcPoint3d(0, 2, 0));

			dataCenter.GmPoints.Add(p1);
			dataCenter.GmPoints.Add(p2);
			dataCenter.GmPoints.Add(p3);
			dataCenter.GmPoints.Add(p4);
			dataCenter.GmPoints.Add(p5);

			GmLineCurve line1 = new GmLineCurve(p1, p2);
			GmLineCurve line2 = new GmLineCurve(p2, p3);
			GmLineCurve line3 = new GmLineCurve(p3, p4);
			GmLineCurve line4 = new GmLineCurve(p4, p5);
			GmLineCurve line5 = new GmLineCurve(p5, p1);

			dataCenter.GmCurves.Add(line1);
			dataCenter.GmCurves.Add(line2);
			dataCenter.GmCurves.Add(line3);
			dataCenter.GmCurves.Add(line4);
			dataCenter.GmCurves.Add(line5);

			GmSurface surface = GmSurface.Create(new List<GmLineCurve> { line1, line2, line3, line4, line5 });
			dataCenter.GmSurfaces.Add(surface);

			ViewFitAllCommand.Instance.Execute(false);
		}

		/// <summary>
		/// Functie de test a triangularii conturului unui poligon in forma de dart in
		/// care unghiul in forma de dart este orientat spre interior.
		/// </summary>
		/// <param name="sender">Obiectul care semnaleaza.</param>
		/// <param name="e">Informatiile despre eveniment.</param>
		private static void Dart1TriangulatorTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter dataCenter = DataCenter.Instance;
			dataCenter.Clear(true, true);

			GmPoint p1 = new GmPoint(new CcPoint3d(0, 0, 0));
			GmPoint p2 = new GmPoint(new CcPoint3d(2, 0, 0));
			// p3 at (0.5,0.5) sits inside the triangle p1, p2, p4, making p3 a reflex vertex. With
			// the loop counter-clockwise (shoelace area +1), the turn at p3 has cross product
			// (-1.5)(1.5) - (0.5)(-0.5) = -2, a right turn.
			GmPoint p3 = new GmPoint(new CcPoint3d(0.5, 0.5, 0));
			GmPoint p4 = new GmPoint(new CcPoint3d(0, 2, 0));

			dataCenter.GmPoints.Add(p1);
			dataCenter.GmPoints.Add(p2);
			dataCenter.GmPoints.Add(p3);
			dataCenter.GmPoints.Add(p4);

			GmLineCurve line1 = new GmLineCurve(p1, p2);
			GmLineCurve line2 = new GmLineCurve(p2, p3);
			GmLineCurve line3 = new GmLineCurve(p3, p4);
			GmLineCurve line4 = new GmLineCurve(p4, p1);

			dataCenter.GmCurves.Add(line1);
			dataCenter.GmCurves.Add(line2);
			dataCenter.GmCurves.Add(line3);
			dataCenter.GmCurves.Add(line4);

			// The enclosed area is 1, half that of the triangle (0,0), (2,0), (0,2), because the
			// notch at p3 removes the rest.
			GmSurface surface = GmSurface.Create(new List<GmLineCurve> { line1, line2, line3, line4 });
			dataCenter.GmSurfaces.Add(surface);

			ViewFitAllCommand.Instance.Execute(false);
		}

		#endregion
	}
}
