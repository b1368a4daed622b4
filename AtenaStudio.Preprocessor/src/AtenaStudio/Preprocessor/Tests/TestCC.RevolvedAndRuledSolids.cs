/*
 * Builds sample revolved and ruled solids and shows each one in the view. Every handler first
 * calls Clear on the shared DataCenter singleton, then builds one or two surfaces from geometry
 * primitives. It wraps the resulting solid in a Gm object and adds it to
 * DataCenter.Instance.GmSolids. Last, it executes ViewFitAllCommand so the new solid is framed.
 * The revolved tests turn a profile a third of a turn (2π/3) about a line through (2,0,0) parallel
 * to Y. The ruled tests join a bottom and a top surface, and two of them share a helper that
 * projects a flat outline onto a chosen plane.
 */
using System;
using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

using OpenTK;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor;
using QuickFont;
using Xceed.Wpf.Toolkit;
using OpenTK.Graphics;

namespace  AtenaStudio.Preprocessor.Tests
{
	public static partial class TestCC
	{
		private static void RevolvedRectangularSolidTest_Click(object sender, RoutedEventArgs e)
		{
			DataCenter.Instance.Clear(true, true);

			// The profile stays between x = -0.75 and at most x = 0.75, so it lies wholly to one
			// side of the revolution axis at x = 2.
			CcSurface ccSurface = CcRectangularSurface.Create(new CcPoint3d(-0.75,-0.5,0), 1, 1.5);
			CcRevolvedSolid ccSolid = CcRevolvedSolid.Create(ccSurface, new CcLine( new CcPoint3d(2,0,0), CcVector3d.YAxis ), 2*Math.PI / 3);
			GmRevolvedSolid gmSolid = new GmRevolvedSolid(ccSolid);
			DataCenter.Instance.GmSolids.Add(gmSolid);

			ViewFitAllCommand.Instance.Execute(null);
		}
		private static void RevolvedRegularPolygonalSolidTest_Click(object sender, RoutedEventArgs e)
		{
			DataCenter.Instance.Clear(true, true);

			// The axis and angle match the rectangular test, so only the profile differs between
			// the two.
			CcSurface ccSurface = CcRegularPolygonalSurface.Create(new CcPoint3d(-0.75, -0.5, 0), 1, 6);
			CcRevolvedSolid ccSolid = CcRevolvedSolid.Create(ccSurface, new CcLine(new CcPoint3d(2, 0, 0), CcVector3d.YAxis), 2 * Math.PI / 3);
			GmRevolvedSolid gmSolid = new GmRevolvedSolid(ccSolid);
			DataCenter.Instance.GmSolids.Add(gmSolid);

			ViewFitAllCommand.Instance.Execute(null);
		}
		private static void RevolvedRuled4EdgesSolidTest_Click(object sender, RoutedEventArgs e)
		{
			DataCenter.Instance.Clear(true, true);

			// The z values alternate between 0.75 and 0, so the quad is not planar. The fourth
			// corner would need z = 1.5 to lie on the plane of the first three.
			var ps = new CcPoint[]
			{
				CcPoint.Create(-1,-1, 0.75),
				CcPoint.Create( 1,-1,    0),
				CcPoint.Create( 1, 1, 0.75),
				CcPoint.Create(-1, 1,    0),
			};
			// Each edge runs from ps[i] to ps[i+1], and the last edge returns to ps[0], so the
			// four edges form a closed loop in order.
			var ls = new CcLineCurve[]
			{
				CcLineCurve.Create(ps[0],ps[1]),
				CcLineCurve.Create(ps[1],ps[2]),
				CcLineCurve.Create(ps[2],ps[3]),
				CcLineCurve.Create(ps[3],ps[0]),
			};
			CcSurface ccSurface = CcSurfaceCreator.Create(new CcSimpleCurve[] { ls[0], ls[1], ls[2], ls[3] });
			CcRevolvedSolid ccSolid = CcRevolvedSolid.Create(ccSurface, new CcLine(new CcPoint3d(2, 0, 0), CcVector3d.YAxis), 2 * Math.PI / 3);
			GmRevolvedSolid gmSolid = new GmRevolvedSolid(ccSolid);
			DataCenter.Instance.GmSolids.Add(gmSolid);

			ViewFitAllCommand.Instance.Execute(null);
		}
		private static void RevolvedRuled2SolidTest_Click(object sender, RoutedEventArgs e)
		{
			DataCenter.Instance.Clear(true, true);

			// The arc passes through three points, from (-1,-1,0) via (0,-1.25,0.5) to (1,-1,0).
			CcCircularArcCurve c1 = CcCircularArcCurve.Create(new CcPoint3d(-1, -1, 0), new CcPoint3d(0, -1.25, 0.5), new CcPoint3d(1, -1, 0));
			var ps = new CcPoint3d[]
			{
				new CcPoint3d(-1,   1,  0.0),
				new CcPoint3d(-0.5, 1.25, 0.5),
				new CcPoint3d(0.0, 0.75,-0.5),
				new CcPoint3d(0.5, 1.25,0.5),
				new CcPoint3d(1,    1,  0.0),
			};
			CcNurbsCurve c2 = CcNurbsCurve.Create(2, ps);

			// Both curves run from x = -1 to x = 1, at y near -1 and y near 1, so the ruled
			// surface spans the gap between them.
			CcSurface ccSurface = CcRuledSurface.Create(c1, c2);
			CcRevolvedSolid ccSolid = CcRevolvedSolid.Create(ccSurface, new CcLine(new CcPoint3d(2, 0, 0), CcVector3d.YAxis), 2 * Math.PI / 3);
			GmRevolvedSolid gmSolid = new GmRevolvedSolid(ccSolid);
			DataCenter.Instance.GmSolids.Add(gmSolid);

			ViewFitAllCommand.Instance.Execute(null);
		}
		private static void RuledRightPyramidalFrustumSolidTest_Click(object sender, RoutedEventArgs e)
		{
			DataCenter.Instance.Clear(true, true);

			// The bottom square spans -1 to 1 in x and y.
			var bottom = CcRectangularSurface.Create(new CcPoint3d(-1, -1, 0), 2);
			// The top square spans -0.5 to 0.5 at z = 1.5, so it is centred over the bottom and
			// the frustum is upright.
			var top = CcRectangularSurface.Create(new CcPoint3d(-1*0.5, -1*0.5, 3*0.5), 1);
			GmRuledSolid gmSolid = new GmRuledSolid(CcRuledSolid.Create(bottom, top));
			DataCenter.Instance.GmSolids.Add(gmSolid);

			ViewFitAllCommand.Instance.Execute(null);
		}
		private static void RuledConicalFrustumSolidTest_Click(object sender, RoutedEventArgs e)
		{
			DataCenter.Instance.Clear(true, true);

			var bottom = CcCircularSurface.Create(new CcCircle(new CcPoint3d(1, 0, 0), 1.25));
			// The top centre is shifted by 0.5 in x from the bottom centre, so the frustum leans,
			// and the radius shrinks from 1.25 to 0.75.
			var top = CcCircularSurface.Create(new CcCircle(new CcPoint3d(1.5, 0, 1.5), 0.75));
			GmRuledSolid gmSolid = new GmRuledSolid(CcRuledSolid.Create(bottom, top));
			DataCenter.Instance.GmSolids.Add(gmSolid);

			ViewFitAllCommand.Instance.Execute(null);
		}
		private static void RuledHyperboloidSolidTest_Click(object sender, RoutedEventArgs e)
		{
			DataCenter.Instance.Clear(true, true);

			var bottom = CcCircularSurface.Create(new CcCircle(new CcPoint3d(1, 0, 0), 1.25));
			// This plane sits 2 above the bottom centre and is built from Y and -X instead of X
			// and Y. The top circle is therefore turned a quarter turn against the bottom one.
			var top = CcCircularSurface.Create(new CcCircle(new CcPlane(new CcPoint3d(1, 0, 2), CcVector3d.YAxis, -CcVector3d.XAxis), 1));
			GmRuledSolid gmSolid = new GmRuledSolid(CcRuledSolid.Create(bottom, top));
			DataCenter.Instance.GmSolids.Add(gmSolid);

			ViewFitAllCommand.Instance.Execute(null);
		}

		private static void RuledCircularWedgeSolidTest_Click(object sender, RoutedEventArgs e)
		{
			DataCenter.Instance.Clear(true, true);

			var bottom = CcCircularSurface.Create(new CcCircle(new CcPoint3d(0, 0, 0), 1));
			// The plane is built from -Z and Y, so the top circle is vertical at x = 1, centred at
			// height 1. It reaches from z = 0 to z = 2 above the horizontal bottom circle.
			var top = CcCircularSurface.Create(new CcCircle(new CcPlane(new CcPoint3d(1, 0, 1),-CcVector3d.ZAxis, CcVector3d.YAxis), 1));
			GmRuledSolid gmSolid = new GmRuledSolid(CcRuledSolid.Create(bottom, top));
			DataCenter.Instance.GmSolids.Add(gmSolid);

			ViewFitAllCommand.Instance.Execute(null);
		}
		private static void RuledCutCylinderSolidTest_Click(object sender, RoutedEventArgs e)
		{
			DataCenter.Instance.Clear(true, true);

			var bottom = CcCircularSurface.Create(new CcCircle(new CcPoint3d(0, 0, 0), 1));
			// All three points project onto the unit bottom circle: the centre lies over the
			// origin, and the other two lie over (1,0) and (0,1). The point over (1,0) drops √2/2
			// ≈ 0.707 in z, so the top is a tilted cut of a cylinder.
			var top = CcEllipticSurface.Create(new CcEllipse(new CcPoint3d(0, 0, 1), new CcPoint3d(1, 0, 1-Math.Sqrt(2)/2), new CcPoint3d(0, 1, 1)));
			GmRuledSolid gmSolid = new GmRuledSolid(CcRuledSolid.Create(bottom, top));
			DataCenter.Instance.GmSolids.Add(gmSolid);

			ViewFitAllCommand.Instance.Execute(null);
		}
		private static void RuledCutProfileSolid1Test_Click(object sender, RoutedEventArgs e)
		{
			// The cutting plane passes through (0,0,3) and satisfies z = 3 + y. Profile vertices
			// at y = -1 land at z = 2, and those at y = 1 land at z = 4.
			var plane = CcPlane.CreateFromXY(new CcPoint3d(0, 0, 3), new CcVector3d(0, -Math.Sqrt(2), -Math.Sqrt(2)), CcVector3d.XAxis);

			RuledCutProfileSolidExecute(plane);
		}
		private static void RuledCutProfileSolid2Test_Click(object sender, RoutedEventArgs e)
		{
			CcPlane plane = CcPlane.WorldXY;
			// Each rotation is an eighth of a turn (0.125·2π = π/4), first about X and then about
			// Z. Swapping the order gives a different plane.
			plane.Rotate(0.125 * 2 * Math.PI, CcVector3d.XAxis);
			plane.Rotate(0.125 * 2 * Math.PI, CcVector3d.ZAxis);
			// The origin is moved up only after both rotations.
			plane.OriginZ = 3;

			RuledCutProfileSolidExecute(plane);
		}
		/// <summary>
		/// The bottom is a 12-vertex outline in z = 0: a 2×2 square with a 0.6-wide notch cut 0.7
		/// deep into the middle of the top and bottom sides.
		/// </summary>
		private static void RuledCutProfileSolidExecute(CcPlane plane)
		{
			DataCenter.Instance.Clear(true, true);

			var ps = new CcPoint3d[]
			{
				new CcPoint3d( -1.0, -1.0, 0 ),
				new CcPoint3d( -0.3, -1.0, 0 ),
				new CcPoint3d( -0.3, -0.3, 0 ),
				new CcPoint3d(  0.3, -0.3, 0 ),
				new CcPoint3d(  0.3, -1.0, 0 ),
				new CcPoint3d( 1.0, -1.0, 0  ),
				new CcPoint3d( 1.0, 1.0, 0 ),
				new CcPoint3d( 0.3, 1.0, 0 ),
				new CcPoint3d( 0.3, 0.3, 0 ),
				new CcPoint3d(-0.3, 0.3, 0 ),
				new CcPoint3d(-0.3, 1.0, 0 ),
				new CcPoint3d(-1.0, 1.0, 0 ),
			};

			var bottom = CcPolygonalSurface.Create(ps);
			var ptsTop = new CcPoint3d[ps.Length];
			// Each vertex is carried straight up by a segment from z = 0 to z = 5 and cut with the
			// plane. The top therefore keeps the bottom's vertex count and order, and vertex i of
			// the top lies directly above vertex i of the bottom.
			for (int i = 0; i < ps.Length; i++)
			{
				var line = new CcLineSegment(ps[i], ps[i] + CcVector3d.ZAxis * 5);
				CcIntersection.LinePlane(line, plane, false, out double t);
				ptsTop[i] = line.PointAt(t);
			}
			var top = CcPolygonalSurface.Create(ptsTop);

			GmRuledSolid gmSolid = new GmRuledSolid(CcRuledSolid.Create(bottom, top));
			DataCenter.Instance.GmSolids.Add(gmSolid);

			ViewFitAllCommand.Instance.Execute(null);
		}

		private static void RuledCircularEllipticSolidTest_Click(object sender, RoutedEventArgs e)
		{
			DataCenter.Instance.Clear(true, true);

			// A radius-1.5 circle at the base narrows to an ellipse at z = 3, with half-axes of 1
			// along x and 0.35 along y.
			var bottom = CcCircularSurface.Create(new CcCircle(new CcPoint3d(0, 0, 0), 1.5));
			var top = CcEllipticSurface.Create(new CcEllipse(new CcPoint3d(0, 0, 3), new CcPoint3d(1, 0, 3), new CcPoint3d(0, 0.35, 3)));
			GmRuledSolid gmSolid = new GmRuledSolid(CcRuledSolid.Create(bottom, top));
			DataCenter.Instance.GmSolids.Add(gmSolid);

			ViewFitAllCommand.Instance.Execute(null);
		}
		private static void RuledCircularRectangularSolidTest_Click(object sender, RoutedEventArgs e)
		{
			DataCenter.Instance.Clear(true, true);

			// These four points lie on a circle of radius 2 at 0°, 90°, 180° and 270°.
			var axis = new CcPoint[]
			{
				CcPoint.Create( 2, 0, 0),
				CcPoint.Create( 0, 2, 0),
				CcPoint.Create(-2, 0, 0),
				CcPoint.Create( 0,-2, 0),
			};
			// Each point is at 45° between two neighbours, with radius √(2+2) = 2, so each arc
			// below is an exact quarter of the same circle.
			var ptsOut = new CcPoint3d[]
			{
				new CcPoint3d( Math.Sqrt(2), Math.Sqrt(2), 0),
				new CcPoint3d(-Math.Sqrt(2), Math.Sqrt(2), 0),
				new CcPoint3d(-Math.Sqrt(2),-Math.Sqrt(2), 0),
				new CcPoint3d( Math.Sqrt(2),-Math.Sqrt(2), 0),
			};
			// The arcs chain end to start, and the last one returns to axis[0], so they close the
			// full circle.
			CcPlanarSurface bottom = CcPlanarSurface.Create(new CcCircularArcCurve[]
			{
				CcCircularArcCurve.Create(axis[0], ptsOut[0], axis[1]),
				CcCircularArcCurve.Create(axis[1], ptsOut[1], axis[2]),
				CcCircularArcCurve.Create(axis[2], ptsOut[2], axis[3]),
				CcCircularArcCurve.Create(axis[3], ptsOut[3], axis[0]),
			});
			// The top is a diamond of radius 0.5 at z = 3, with corners at the same four angles as
			// the arc ends. Each top edge spans the same quarter as one bottom arc.
			var top = CcPolygonalSurface.Create(new CcPoint3d[]
			{
				new CcPoint3d(0.5, 0, 3),
				new CcPoint3d(0, 0.5, 3),
				new CcPoint3d(-0.5, 0, 3),
				new CcPoint3d(0, -0.5, 3),
			});

			GmRuledSolid gmSolid = new GmRuledSolid(CcRuledSolid.Create(bottom, top));
			DataCenter.Instance.GmSolids.Add(gmSolid);

			ViewFitAllCommand.Instance.Execute(null);
		}
	}
}
