/*
 * Menu handlers that build test geometry and run surface–surface intersection on it. Each handler
 * first calls initClear, then builds its surfaces in one of two ways: it creates a NURBS surface
 * directly and adds a translated duplicate, or it sends a short command script to
 * ScriptExecuteCommand that creates surfaces and rotates or moves them. The new surfaces are read
 * back from DataCenter.Instance.GmSurfaces by fixed index, paired into tuples and handed to
 * detectIntersections. ViewFitAllCommand then fits the view. Because the indices are fixed, each
 * handler expects its own surfaces to land at positions starting from 1 after the clear.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using RennoVex;
using CALMENO.GeometryLibrary;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestTA
    {
        /// <summary>
        /// Creates two NURBS surfaces, one translated by (1,0,0.3).
        /// Detects their intersections and displays intersection curves.
        /// </summary>
        public static void NurbsSurfaces2Item_Click(object sender, RoutedEventArgs e)
        {
            // Runs before anything is added, because the surface pairs below are picked by fixed
            // index.
            initClear();

            // The same value is passed for both parametric directions of the surface.
            const int degree = 5;
            // 36 control points in six rows of six. Within a row x runs from 0 to 5, and each row
            // is one step further in y. The border sits flat at z = 1 with weight 1 and the next
            // ring drops to z = 0 with weight 0.5. The four centre points rise to z = 3 with
            // weight 9.5, so their large weight pulls the surface strongly up into a central bump.
            CcControlPoint[] cps = {
                new CcControlPoint(new CcPoint3d(0.0, 0.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(1.0, 0.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(2.0, 0.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(3.0, 0.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(4.0, 0.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(5.0, 0.0, 1.0), 1.0),

                new CcControlPoint(new CcPoint3d(0.0, 1.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(1.0, 1.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(2.0, 1.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(3.0, 1.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(4.0, 1.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(5.0, 1.0, 1.0), 1.0),

                new CcControlPoint(new CcPoint3d(0.0, 2.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(1.0, 2.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(2.0, 2.0, 3.0), 9.5),
                new CcControlPoint(new CcPoint3d(3.0, 2.0, 3.0), 9.5),
                new CcControlPoint(new CcPoint3d(4.0, 2.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(5.0, 2.0, 1.0), 1.0),

                new CcControlPoint(new CcPoint3d(0.0, 3.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(1.0, 3.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(2.0, 3.0, 3.0), 9.5),
                new CcControlPoint(new CcPoint3d(3.0, 3.0, 3.0), 9.5),
                new CcControlPoint(new CcPoint3d(4.0, 3.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(5.0, 3.0, 1.0), 1.0),

                new CcControlPoint(new CcPoint3d(0.0, 4.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(1.0, 4.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(2.0, 4.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(3.0, 4.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(4.0, 4.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(5.0, 4.0, 1.0), 1.0),

                new CcControlPoint(new CcPoint3d(0.0, 5.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(1.0, 5.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(2.0, 5.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(3.0, 5.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(4.0, 5.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(5.0, 5.0, 1.0), 1.0)
            };

            // The two 6 arguments are the control point counts per direction, and their product
            // must equal the 36 entries in cps. The three trailing inputs are passed as null.
            CcNurbsSurface nurbsSurfaceCc1 = CcNurbsSurface.Create(true, degree, degree, 6, 6, cps, null, null, null);
            // Wraps the geometry-library surface in the model type so it can be stored in
            // GmSurfaces and shown.
            GmNurbsSurface newNurbsSurface1 = new GmNurbsSurface(nurbsSurfaceCc1, null, null, true, true);
            DataCenter.Instance.GmSurfaces.Add(newNurbsSurface1, false, null);

            // The translation below is applied to this duplicate, not to nurbsSurfaceCc1, which is
            // already wrapped and stored.
            CcSurface nurbsSurfaceCc2 = nurbsSurfaceCc1.DuplicateSurface(false);
            // After a shift of 1 in x the copy spans x from 1 to 6 against 0 to 5, so the two
            // surfaces overlap over four units. The 0.3 lift in z keeps them from lying on top of
            // each other.
            nurbsSurfaceCc2.Translate(new CcVector3d(1.0, 0.0, 0.3));

            // DuplicateSurface returns the base CcSurface, so the cast is needed for the NURBS
            // wrapper. The name "Translated" tells the two surfaces apart.
            GmNurbsSurface newNurbsSurface2 = new GmNurbsSurface(nurbsSurfaceCc2 as CcNurbsSurface, "Translated", null, true, true);
            DataCenter.Instance.GmSurfaces.Add(newNurbsSurface2, false, null);

            // Indices 1 and 2 are expected to hold the two surfaces just added: the original and
            // its translated copy.
            List<Tuple<GmSurface, GmSurface>> surfacesToCutList = new List<Tuple<GmSurface, GmSurface>>()
            {
                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[1], DataCenter.Instance.GmSurfaces[2]),
            };

            // Computes intersections for every tuple in the list; the two surfaces in each tuple
            // are intersected with each other.
            detectIntersections(surfacesToCutList);

            // Runs last so the fitted view takes in the new surfaces and whatever
            // detectIntersections produced.
            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Creates two NURBS surfaces, one translated by (1,0,0.3).
        /// Detects their intersections and displays intersection curves.
        /// </summary>
        public static void NurbsSurfaces1Item_Click(object sender, RoutedEventArgs e)
        {
            initClear();

            // A 3 × 3 grid with the corners at z = 0 and weight 1. The centre sits at z = 2 with
            // weight 3, which pulls the middle up into a dome. The midpoints of the edges at y = 0
            // and y = 2 have weight 0.25, while those of the edges at x = 0 and x = 2 have weight
            // 1.5, so the surface bends differently in the two directions.
            CcControlPoint[] cps = {
                new CcControlPoint(new CcPoint3d(0.0, 0.0, 0.0), 1.0),
                new CcControlPoint(new CcPoint3d(1.0, 0.0, 1.0), 0.25),
                new CcControlPoint(new CcPoint3d(2.0, 0.0, 0.0), 1.0),

                new CcControlPoint(new CcPoint3d(0.0, 1.0, 1.0), 1.5),
                new CcControlPoint(new CcPoint3d(1.0, 1.0, 2.0), 3.0),
                new CcControlPoint(new CcPoint3d(2.0, 1.0, 1.0), 1.5),

                new CcControlPoint(new CcPoint3d(0.0, 2.0, 0.0), 1.0),
                new CcControlPoint(new CcPoint3d(1.0, 2.0, 1.0), 0.25),
                new CcControlPoint(new CcPoint3d(2.0, 2.0, 0.0), 1.0)
            };

            // Same argument layout as the six-by-six case, here with 3 control points per
            // direction for the 9 entries.
            CcNurbsSurface nurbsSurfaceCc1 = CcNurbsSurface.Create(true, 3, 3, 3, 3, cps, null, null, null);
            GmNurbsSurface newNurbsSurface1 = new GmNurbsSurface(nurbsSurfaceCc1, null, null, true, true);
            DataCenter.Instance.GmSurfaces.Add(newNurbsSurface1, false, null);

            CcSurface nurbsSurfaceCc2 = nurbsSurfaceCc1.DuplicateSurface(false);
            // The copy spans x from 1 to 3 against 0 to 2, so the surfaces overlap only on the
            // strip 1 ≤ x ≤ 2. There the 0.3 lift in z offsets one surface from the other.
            nurbsSurfaceCc2.Translate(new CcVector3d(1.0, 0.0, 0.3));

            GmNurbsSurface newNurbsSurface2 = new GmNurbsSurface(nurbsSurfaceCc2 as CcNurbsSurface, "Translated", null, true, true);
            DataCenter.Instance.GmSurfaces.Add(newNurbsSurface2, false, null);

            List<Tuple<GmSurface, GmSurface>> surfacesToCutList = new List<Tuple<GmSurface, GmSurface>>()
            {
                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[1], DataCenter.Instance.GmSurfaces[2]),
            };

            detectIntersections(surfacesToCutList);

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Creates surfaces by revolving points via script.
        /// Detects intersections and displays intersection curves.
        /// </summary>
        public static void CirclesItem_Click(object sender, RoutedEventArgs e)
        {
            initClear();

            // Each "# id = n" marks the id a line is expected to create. Later lines refer back to
            // those numbers (points = [1], surfaces = [5]), so the lines must stay in this order.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("point(location = [2.9,0.5,0]) # id = 1");
            // Each point-and-rotate pair revolves one point a full 360 degrees about the given
            // center, with keepParametric and createSurfaces switched on.
            sb.AppendLine("rotate(center = [3, 2, 0], startPoint = [2.3, 1.6, 0], endPoint = [2.5, 1.5, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"EqualsTo360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [1])");
            sb.AppendLine("point(location = [4,0.7,0]) # id = 3");
            sb.AppendLine("rotate(center = [4.1, 1, 0], startPoint = [3.7, 1.1, 0], endPoint = [3.8, 0.7, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"EqualsTo360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [3])");
            sb.AppendLine("point(location = [3.1,5.2,0]) # id = 5");
            sb.AppendLine("rotate(center = [2.6, 5.7, 0], startPoint = [1.3, 6.5, 0], endPoint = [1.9, 5.5, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"EqualsTo360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [5])");
            sb.AppendLine("point(location = [2.4,6.3,0]) # id = 7");
            sb.AppendLine("rotate(center = [4.1, 6.1, 0], startPoint = [4.1, 7.1, 0], endPoint = [3.9, 6.8, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"EqualsTo360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [7])");
            sb.AppendLine("point(location = [1.2,-0.6,0]) # id = 9");
            sb.AppendLine("rotate(center = [0, -0.7, 0], startPoint = [1.9, -0.2, 0], endPoint = [2.6, -0.3, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"EqualsTo360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [9])");
            // Here revolve is off and copies = 1, so surface 5 is rotated into an added copy
            // instead of being swept.
            sb.AppendLine("rotate(center = [0.1, 0, 0.2], startPoint = [-0.2, 0, 1.5], endPoint = [-3.6, 0, 2.5], copies = 1, collapse = \"False\", revolve = \"False\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [5])");
            sb.AppendLine("point(location = [-1.6,3.6,0]) # id = 13");
            sb.AppendLine("rotate(center = [-1.2, 2.5, 0], startPoint = [-1.9, 5.1, 0], endPoint = [-0.5, 4.1, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"EqualsTo360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [13])");
            sb.AppendLine("point(location = [-1.7,2.9,0]) # id = 15");
            sb.AppendLine("rotate(center = [-1.8, 2.4, 0], startPoint = [-1.4, 2.1, 0], endPoint = [-0.8, 2.6, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"EqualsTo360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [15])");
            // With copies = 0 no copy is requested, so surface 8 itself is rotated before it is
            // paired with surface 7.
            sb.AppendLine("rotate(center = [0, 3.1, 0.1], startPoint = [0, 2.9, 0.4], endPoint = [0, 3.2, 0.6], copies = 0, collapse = \"False\", revolve = \"False\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [8])");

            // The whole script runs in one call, so all its surfaces exist before they are read
            // back by index below.
            ScriptExecuteCommand.Instance.Execute(sb.ToString());
            
            // Four disjoint pairs, 1–2, 3–4, 5–6 and 7–8. The collection must hold at least eight
            // surfaces after the script, or the indexer cannot return them.
            List<Tuple<GmSurface, GmSurface>> surfacesToCutList = new List<Tuple<GmSurface, GmSurface>>()
            {
                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[1], DataCenter.Instance.GmSurfaces[2]),
                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[3], DataCenter.Instance.GmSurfaces[4]),
                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[5], DataCenter.Instance.GmSurfaces[6]),
                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[7], DataCenter.Instance.GmSurfaces[8]),
            };

            detectIntersections(surfacesToCutList);

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Creates a convex non-planar polygon surface via script and rotates a copy of it.
        /// Detects intersections and displays them.
        /// </summary>
        public static void ConvexNonplanarPolygonsItem_Click(object sender, RoutedEventArgs e)
        {
            initClear();

            StringBuilder sb = new StringBuilder();
            // Five lines form a closed loop. After the first line, each starts at the previous
            // line's end point by id (2, 3, 4, 5), and the last ends back at point 1.
            sb.AppendLine("line(startPoint = [2.5, -0.5, 0], endPoint = [2.5, -1, 0]) # id = 1");
            sb.AppendLine("line(startPoint = 2, endPoint = [2.1, -1.2, 0]) # id = 2");
            sb.AppendLine("line(startPoint = 3, endPoint = [1.7, -0.8, 0]) # id = 3");
            sb.AppendLine("line(startPoint = 4, endPoint = [1.9, -0.4, 0]) # id = 4");
            sb.AppendLine("line(startPoint = 5, endPoint = 1) # id = 5");
            // Builds surface 1 from the five edges of that loop, listed starting at edge 3.
            sb.AppendLine("surfaceByEdges(edges = [3, 4, 5, 1, 2]) # id = 1");
            // copies = 1 with collapse on adds a rotated copy of surface 1, which is expected to
            // become surface 2.
            sb.AppendLine("rotate(center = [0, -0.9, 0.1], startPoint = [0, -1.1, 0.4], endPoint = [0, -0.9, 0.3], copies = 1, collapse = \"True\", revolve = \"False\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [1])");
            ScriptExecuteCommand.Instance.Execute(sb.ToString());
            
            // Pairs the original polygon with its rotated copy.
            List<Tuple<GmSurface, GmSurface>> surfacesToCutList = new List<Tuple<GmSurface, GmSurface>>()
            {
                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[1], DataCenter.Instance.GmSurfaces[2])
            };

            // Only the one pair is intersected.
            detectIntersections(surfacesToCutList);

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Creates a concave non-planar polygon surface via script, rotates a copy of it
        /// and translates the original by (0.4,0,0).
        /// Detects intersections and displays them.
        /// </summary>
        public static void ConcaveNonPlanarPolygonsItem_Click(object sender, RoutedEventArgs e)
        {
            initClear();

            StringBuilder sb = new StringBuilder();
            // Eight chained lines, each starting at the previous end point by id, with the last
            // one closing the loop at point 1.
            sb.AppendLine("line(startPoint = [1.6, -1, 0], endPoint = [1, -1.5, 0]) # id = 1");
            sb.AppendLine("line(startPoint = 2, endPoint = [1, -1, 0]) # id = 2");
            sb.AppendLine("line(startPoint = 3, endPoint = [0.8, -0.8, 0]) # id = 3");
            sb.AppendLine("line(startPoint = 4, endPoint = [-0.3, -1.2, 0]) # id = 4");
            sb.AppendLine("line(startPoint = 5, endPoint = [1.3, 0.2, 0]) # id = 5");
            sb.AppendLine("line(startPoint = 6, endPoint = [1, -0.5, 0]) # id = 6");
            sb.AppendLine("line(startPoint = 7, endPoint = [1.3, -0.9, 0]) # id = 7");
            sb.AppendLine("line(startPoint = 8, endPoint = 1) # id = 8");
            // Builds surface 1 from all eight edges, listed starting at edge 2.
            sb.AppendLine("surfaceByEdges(edges = [2, 3, 4, 5, 6, 7, 8, 1]) # id = 1");
            // This runs before the translate, so the rotated copy stays where it is made and only
            // the original moves afterwards.
            sb.AppendLine("rotate(center = [1.2, 0, 0.3], startPoint = [1.2, 0, 0.8], endPoint = [0.5, 0, 1], copies = 1, collapse = \"True\", revolve = \"False\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [1])");
            // copies = 0 moves surface 1 itself by endPoint − startPoint = (0.9 − 0.5, 0, 0) =
            // (0.4, 0, 0), shifting the original away from its rotated copy.
            sb.AppendLine("translate(startPoint = [0.5, 0, -1.3], endPoint = [0.9, 0, -1.3], copies = 0, collapse = \"True\", extrude = \"False\", surfaces = [1])");
            ScriptExecuteCommand.Instance.Execute(sb.ToString());
            
            // Indices 1 and 2 are the moved original and the rotated copy.
            List<Tuple<GmSurface, GmSurface>> surfacesToCutList = new List<Tuple<GmSurface, GmSurface>>()
            {
                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[1], DataCenter.Instance.GmSurfaces[2])
            };

            // Intersects the moved original with its rotated copy.
            detectIntersections(surfacesToCutList);

            // Fits the view after the intersection results are in place.
            ViewFitAllCommand.Instance.Execute(null);
        }
    }
}
