/*
 * Builds scripted scenes of flat polygons lying in the z = 0 plane, checks chosen surface pairs
 * for mesh intersections and highlights what it finds. Each click handler first calls initClear,
 * then assembles one multi-line script of line, surfaceByEdges, translate, rotate and scale
 * commands. It runs that script in a single ScriptExecuteCommand call, then reads the resulting
 * surfaces back from DataCenter.Instance.GmSurfaces by id. Those surfaces are paired and handed to
 * detectIntersections, which replaces the contents of ActiveState.HighlightedRBO. The handler ends
 * by fitting the view to the model.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;

namespace AtenaStudio.Preprocessor.Tests
{
	public static partial class TestTA
	{
		/// <summary>
		/// Handler for the concave-polygon scene: one eight-sided concave outline becomes surface
		/// 1, and translated or rotated copies of it produce twelve surfaces, tested as six pairs.
		/// </summary>
		public static void ConcaveCoplanarPolygonsItem_Click(object sender, RoutedEventArgs e)
		{
			initClear();
			StringBuilder commandText = new StringBuilder();

			// outer contour
			commandText.AppendLine("line(startPoint = [1.2, 0.2, 0], endPoint = [2.1, 1.1, 0]) # id = 1");
			// A bare number in startPoint or endPoint points at an existing point by id, so each
			// line starts where the previous line ended.
			commandText.AppendLine("line(startPoint = 2, endPoint = [1.4, 1, 0]) # id = 2");
			commandText.AppendLine("line(startPoint = 3, endPoint = [1.1, 1.3, 0]) # id = 3");
			commandText.AppendLine("line(startPoint = 4, endPoint = [1.3, 2, 0]) # id = 4");
			commandText.AppendLine("line(startPoint = 5, endPoint = [0.3, 0.9, 0]) # id = 5");
			commandText.AppendLine("line(startPoint = 6, endPoint = [0.9, 1.1, 0]) # id = 6");
			commandText.AppendLine("line(startPoint = 7, endPoint = [1.2, 0.8, 0]) # id = 7");
			// Ending at point 1 closes the outline, so the eight edges form the loop that
			// surfaceByEdges needs.
			commandText.AppendLine("line(startPoint = 8, endPoint = 1) # id = 8");
			// The edge list starts with edge 8, but it still walks the loop in order, since edge 8
			// ends at the start of edge 1.
			commandText.AppendLine("surfaceByEdges(edges = [8, 1, 2, 3, 4, 5, 6, 7]) # id = 1");

			// surface 1
			commandText.AppendLine("translate(startPoint = [0.7, 2.6, 0], endPoint = [0.5, 2.8, 0], copies = 1, collapse = \"True\", extrude = \"False\", surfaces = [1])");
			//surface 2
			commandText.AppendLine("translate(startPoint = [0.1, 2.3, 0], endPoint = [-1.5, 3.9, 0], copies = 1, collapse = \"True\", extrude = \"False\", surfaces = [2, 1])");
			//surface 3
			commandText.AppendLine("translate(startPoint = [-1.2, 3.6, 0], endPoint = [-1.5, 3.9, 0], copies = 0, collapse = \"True\", extrude = \"False\", surfaces = [3])");
			//surface 4
			commandText.AppendLine("translate(startPoint = [-2.8, 4.7, 0], endPoint = [-4.5, 6.4, 0], copies = 1, collapse = \"True\", extrude = \"False\", surfaces = [4, 3])");
			//surface 5
			commandText.AppendLine("translate(startPoint = [-3.2, 5.8, 0], endPoint = [-3.5, 6, 0], copies = 0, collapse = \"True\", extrude = \"False\", surfaces = [6])");
			//surface 6
			commandText.AppendLine("translate(startPoint = [-3.7, 6.5, 0], endPoint = [-5.8, 8.4, 0], copies = 1, collapse = \"True\", extrude = \"False\", surfaces = [5, 6])");
			//surface 7
			commandText.AppendLine("translate(startPoint = [-5.7, 7.9, 0], endPoint = [-6, 8.1, 0], copies = 0, collapse = \"True\", extrude = \"False\", surfaces = [8])");

			//surface 8
			commandText.AppendLine("translate(startPoint = [2.2, 0.9, 0], endPoint = [3.5, -0.4, 0], copies = 1, collapse = \"True\", extrude = \"False\", surfaces = [1])");
			//surface 9
			commandText.AppendLine("translate(startPoint = [1.7, 1.4, 0], endPoint = [3, 0.1, 0], copies = 1, collapse = \"False\", extrude = \"False\", surfaces = [1])");
			//surface 10
			commandText.AppendLine("translate(startPoint = [2.5, 1.9, 0], endPoint = [3.9, 3.4, 0], copies = 1, collapse = \"True\", extrude = \"False\", surfaces = [1])");
            //surface 11
            commandText.AppendLine("rotate(center = [2.9, 3.3, 0], startPoint = [2.1, 3.7, 0], endPoint = [1.6, 3, 0], copies = 1, collapse = \"True\", revolve = \"False\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [11])");

            // The whole script must run before the pair list below is built, because that list
            // reads surfaces that exist only after these commands run.
            ScriptExecuteCommand.Instance.Execute(commandText.ToString());

			// Surfaces are paired by consecutive ids (1 with 2, 3 with 4 and so on), so the
			// translate and rotate lines above must leave exactly these ids in place. Changing a
			// copies value or a surfaces list shifts which shapes get compared.
			List<Tuple<GmSurface, GmSurface>> pairs = new List<Tuple<GmSurface, GmSurface>>() 
			{
				new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[1], DataCenter.Instance.GmSurfaces[2]),
				new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[3], DataCenter.Instance.GmSurfaces[4]),
				new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[5], DataCenter.Instance.GmSurfaces[6]),
				new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[7], DataCenter.Instance.GmSurfaces[8]),

				new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[9], DataCenter.Instance.GmSurfaces[10]),
				new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[11], DataCenter.Instance.GmSurfaces[12])
			};

			// Only the listed pairs are tested, not every combination of surfaces, so one pair's
			// result never depends on the others.
			detectIntersections(pairs);

			// Fitting the view after highlighting brings all the new geometry and the highlighted
			// intersections on screen.
			ViewFitAllCommand.Instance.Execute(null);
		}

        /// <summary>
        /// Handler for the triangle scene: a single right triangle is copied, moved, rotated and
        /// scaled, and more triangles are built directly from lines, giving twenty-six surfaces
        /// tested as thirteen pairs.
        /// </summary>
        public static void TritriCoplanarItem_Click(object sender, RoutedEventArgs e)
        {
            initClear();
            StringBuilder commandText = new StringBuilder();

            // outer contour
            commandText.AppendLine("line(startPoint = [1, 0.5, 0], endPoint = [0.5, 0.5, 0]) # id = 1");
            commandText.AppendLine("line(startPoint = 2, endPoint = [0.5, 1, 0]) # id = 2");
            commandText.AppendLine("line(startPoint = 3, endPoint = 1) # id = 3");
            // Surface 1 is the seed that every later translate, rotate and scale step copies or
            // moves.
            commandText.AppendLine("surfaceByEdges(edges = [1, 2, 3]) # id = 1");

            // surface 1
            commandText.AppendLine("translate(startPoint = [0.9, 1.2, 0], endPoint = [1.3, 1.6, 0], copies = 1, collapse = \"True\", extrude = \"False\", surfaces = [1])");
            //surface 2
            commandText.AppendLine("translate(startPoint = [0.3, 2, 0], endPoint = [-0.5, 2.8, 0], copies = 4, collapse = \"True\", extrude = \"False\", surfaces = [2, 1])");
            //surface 3
            commandText.AppendLine("translate(startPoint = [0.2, 1.9, 0], endPoint = [0, 1.8, 0], copies = 0, collapse = \"False\", extrude = \"False\", surfaces = [3])");
            //surface 4
            commandText.AppendLine("translate(startPoint = [-0.6, 2.6, 0], endPoint = [-0.8, 2.3, 0], copies = 0, collapse = \"False\", extrude = \"False\", surfaces = [5])");
            //surface 5
            commandText.AppendLine("translate(startPoint = [-1.5, 3.2, 0], endPoint = [-1.9, 2.9, 0], copies = 0, collapse = \"False\", extrude = \"False\", surfaces = [7])");
            //surface 6
            commandText.AppendLine("translate(startPoint = [-2.1, 4.1, 0], endPoint = [-2.5, 3.7, 0], copies = 0, collapse = \"False\", extrude = \"False\", surfaces = [9])");
            //surface 7 and 8
            commandText.AppendLine("translate(startPoint = [-2.3, 4.5, 0], endPoint = [-3.8, 6, 0], copies = 1, collapse = \"False\", extrude = \"False\", surfaces = [7, 8])");
            //surface 9 and 10
            commandText.AppendLine("translate(startPoint = [-3.3, 4.6, 0], endPoint = [-3.4, 4.4, 0], copies = 0, collapse = \"False\", extrude = \"False\", surfaces = [11])");
            // Operates on surfaces 12 and 11 together, so both move as one group and keep their
            // relative placement.
            commandText.AppendLine("translate(startPoint = [-3.8, 5.4, 0], endPoint = [-4.5, 6.1, 0], copies = 1, collapse = \"False\", extrude = \"False\", surfaces = [12, 11])");
            //surface 11
            commandText.AppendLine("rotate(center = [-4, 5.2, 0], startPoint = [-4.3, 5.4, 0], endPoint = [-3.3, 4.7, 0], copies = 0, collapse = \"True\", revolve = \"False\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [14])");
            //surface 12
            commandText.AppendLine("translate(startPoint = [-4.4, 6, 0], endPoint = [-5, 6.6, 0], copies = 1, collapse = \"False\", extrude = \"False\", surfaces = [13, 14])");

            //surface 13
            commandText.AppendLine("translate(startPoint = [1.7, 2.1, 0], endPoint = [2.8, 3.2, 0], copies = 1, collapse = \"True\", extrude = \"False\", surfaces = [2])");
            //surface 14
            commandText.AppendLine("scale(center = [2.5, 2, 0], factor = [2, 2, 2], copies = 1, collapse = \"False\", surfaces = [17])");

            // surface 15
            commandText.AppendLine("translate(startPoint = [-3.5, 5.5, 0], endPoint = [-3.6, 5.4, 0], copies = 0, collapse = \"True\", extrude = \"False\", surfaces = [14])");

            // surface 16
            commandText.AppendLine("line(startPoint = [0.5, 3, 0], endPoint = [-0.5, 3, 0]) # id = 55");
            commandText.AppendLine("line(startPoint = 56, endPoint = [-0.5, 4, 0]) # id = 56");
            // Closes the first triangle of this pair back at its starting point.
            commandText.AppendLine("line(startPoint = 57, endPoint = 55) # id = 57");
            // Starts from an existing point and adds one new corner, so the second triangle reuses
            // the first triangle's points.
            commandText.AppendLine("line(startPoint = 55, endPoint = [0.5, 3.8, 0]) # id = 58");
            commandText.AppendLine("line(startPoint = 58, endPoint = 57) # id = 59");
            // Edge 57 appears in both this list and the next, so surfaces 19 and 20 share that
            // edge. This tests two coplanar triangles that touch along an edge.
            commandText.AppendLine("surfaceByEdges(edges = [55, 56, 57]) # id = 19");
            // Listed as surface 20, which pairs with 19 in the pair list below.
            commandText.AppendLine("surfaceByEdges(edges = [58, 59, 57]) # id = 20");
            // surface 17
            commandText.AppendLine("line(startPoint = [-0.5, 4.5, 0], endPoint = [-1, 4.5, 0]) # id = 60");
            commandText.AppendLine("line(startPoint = 60, endPoint = [-1, 5, 0]) # id = 61");
            commandText.AppendLine("line(startPoint = 61, endPoint = 59) # id = 62");
            // Begins a second, separate chain at a new point instead of reusing the last end
            // point.
            commandText.AppendLine("line(startPoint = [-1, 4.7, 0], endPoint = [-1.5, 5.2, 0]) # id = 63");
            commandText.AppendLine("line(startPoint = 63, endPoint = [-1, 5.5, 0]) # id = 64");
            commandText.AppendLine("line(startPoint = 64, endPoint = 62) # id = 65");
            // Surfaces 21 and 22 come from separate edge sets with no edge in common, unlike the
            // previous pair.
            commandText.AppendLine("surfaceByEdges(edges = [60, 61, 62]) # id = 21");
            // The second triangle of this group, which pairs with surface 21.
            commandText.AppendLine("surfaceByEdges(edges = [63, 64, 65]) # id = 22");
            // surface 18
            commandText.AppendLine("line(startPoint = [-2.7, 5.3, 0], endPoint = [-1.9, 5.5, 0]) # id = 66");
            commandText.AppendLine("line(startPoint = 66, endPoint = [-2.7, 6.4, 0]) # id = 67");
            commandText.AppendLine("line(startPoint = 67, endPoint = 65) # id = 68");
            // Surface 23 is the original triangle that the next line scales.
            commandText.AppendLine("surfaceByEdges(edges = [66, 67, 68]) # id = 23");
            // With copies = 1, the half-size copy of surface 23 is a second surface scaled about a
            // point near its corners, so the two overlap partly in the same plane.
            commandText.AppendLine("scale(center = [-2.4, 5.7, 0], factor = [0.5, 0.5, 0.5], copies = 1, collapse = \"False\", surfaces = [23])");
            // surface 19
            commandText.AppendLine("line(startPoint = [-3.9, 6.5, 0], endPoint = [-2.9, 6.8, 0]) # id = 72");
            commandText.AppendLine("line(startPoint = 72, endPoint = [-3.5, 7.4, 0]) # id = 73");
            commandText.AppendLine("line(startPoint = 73, endPoint = 71) # id = 74");
            // Starts a second chain at a new point for the other triangle of this pair.
            commandText.AppendLine("line(startPoint = [-3.4, 6.2, 0], endPoint = [-4.1, 6.9, 0]) # id = 75");
            commandText.AppendLine("line(startPoint = 75, endPoint = [-3.3, 7, 0]) # id = 76");
            commandText.AppendLine("line(startPoint = 76, endPoint = 74) # id = 77");
            // Surface 25 is built from the second chain (edges 75 to 77) even though those lines
            // come after edges 72 to 74.
            commandText.AppendLine("surfaceByEdges(edges = [75, 76, 77]) # id = 25");
            // Surface 26 uses edges 72 to 74 in a rotated order, so the loop starts at edge 73.
            commandText.AppendLine("surfaceByEdges(edges = [73, 74, 72]) # id = 26");


            // Runs every command above in one call. The pair list below depends on the surfaces
            // that this call leaves behind.
            ScriptExecuteCommand.Instance.Execute(commandText.ToString());

            // Consecutive ids 1 to 26 form thirteen pairs, so every created surface lands in
            // exactly one pair.
            List<Tuple<GmSurface, GmSurface>> pairs = new List<Tuple<GmSurface, GmSurface>>()
            {
                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[1], DataCenter.Instance.GmSurfaces[2]),
                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[3], DataCenter.Instance.GmSurfaces[4]),
                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[5], DataCenter.Instance.GmSurfaces[6]),
                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[7], DataCenter.Instance.GmSurfaces[8]),

                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[9], DataCenter.Instance.GmSurfaces[10]),
                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[11], DataCenter.Instance.GmSurfaces[12]),

                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[13], DataCenter.Instance.GmSurfaces[14]),
                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[15], DataCenter.Instance.GmSurfaces[16]),

                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[17], DataCenter.Instance.GmSurfaces[18]),
                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[19], DataCenter.Instance.GmSurfaces[20]),

                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[21], DataCenter.Instance.GmSurfaces[22]),
                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[23], DataCenter.Instance.GmSurfaces[24]),

                new Tuple<GmSurface, GmSurface>(DataCenter.Instance.GmSurfaces[25], DataCenter.Instance.GmSurfaces[26])
            };
            // The pairs go to the same shared routine as in the concave scene, so both scenes
            // highlight their results in the same way.
            detectIntersections(pairs);

            // Fitting the view after highlighting brings all the new geometry and the highlighted
            // intersections on screen.
            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Tests each pair's meshes for intersection within CcSettings.CoordinateTolerance and
        /// collects render data for every hit. It then clears the current highlight object and
        /// installs a new HighlightedRBO only when at least one pair intersected.
        /// </summary>
        private static void detectIntersections(List<Tuple<GmSurface, GmSurface>> pairs)
		{
            // Highlight drawing is switched on before the results are computed, even when no pair
            // turns out to intersect.
            ActiveState.DrawHighlightedRBO = true;
            List<HighlightBOData> highlightBODatas = new List<HighlightBOData>();
            foreach (var pair in pairs)
            {
                // Filled by IntersectsMesh, and read only when that call returns true.
                CcHighlightMesh intersectionMesh;
                GmSurface surface1 = pair.Item1;
                GmSurface surface2 = pair.Item2;

                // The tolerance lets near-touching edges of coplanar polygons count as
                // intersecting instead of depending on exact floating-point equality.
                if (surface1.Mesh.IntersectsMesh(surface2.Mesh, CcSettings.CoordinateTolerance, out intersectionMesh))
                    highlightBODatas.Add(intersectionMesh.CreateBOData() as HighlightBOData);
            }

            // The old highlight is cleared first, so results from an earlier run never mix with
            // this one. If no pair intersects, the old object stays assigned but empty.
            if (ActiveState.HighlightedRBO != null)
                ActiveState.HighlightedRBO.Clear();

            // With zero hits, no new HighlightedRBO is created, which leaves the screen without a
            // highlight.
            if (highlightBODatas.Count > 0)
                ActiveState.HighlightedRBO = new HighlightedRBO(highlightBODatas);
        }
    }
}
