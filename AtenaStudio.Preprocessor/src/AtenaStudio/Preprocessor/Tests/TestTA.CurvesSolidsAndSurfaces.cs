/*
 * Builds demonstration scenes for the preprocessor's curve, surface and solid tools, plus a menu
 * helper that hooks those scenes up. Each scene handler calls initClear first, writes a script of
 * geometry commands into a StringBuilder one command per line, passes the whole text to
 * ScriptExecuteCommand, and then fits the view. Later script lines refer to earlier entities by
 * number, so the order of lines decides which entity each number means. The NURBS handler also
 * builds four surfaces in code and adds them to DataCenter before the script runs, because the
 * script refers to them by number. createSubmenusToCurvedShearbeam builds a WPF submenu and
 * attaches static click handlers to its entries.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;

using AtenaStudio.Common;
using System.Text;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Collections;
using System.Runtime.Serialization.Json;
using System.IO;


namespace AtenaStudio.Preprocessor.Tests
{

    public static partial class TestTA
    {

        /// <summary>
        /// Scene of revolved arcs, connecting lines and two 3D NURBS curves through points. Bare
        /// integers such as startPoint = 2 name existing entities by number, while bracketed
        /// triples are coordinates, so each command depends on the ones before it.
        /// </summary>
        public static void ThreeCurvesItem_Click(object sender, RoutedEventArgs e)
        {
            // test pentru curba 3d
            initClear();

            
            // The script is built as text and only run at the end, so no command takes effect
            // until Execute is called.
            StringBuilder strbuild = new StringBuilder();

            // Cerc care se va roti dupa axa X.
            strbuild.AppendLine("point(location = [1,0.5,0]) # id = 1");
            // Every rotate in this file uses the same flags (copies = 1, collapse False, revolve
            // True, keepParametric, createSurfaces and createSolids True). Only the center, start
            // and end points, the points list and sometimes angleRange change.
            strbuild.AppendLine("rotate(center = [1.3, 0.5, 0], startPoint = [1.6, 1.1, 0], endPoint = [-0.3, 1.3, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [1])");

            // Cerc paralel cu planul Y-Z.
            strbuild.AppendLine("rotate(center = [0, 0, -0.6], startPoint = [0, 0.9, 0.6], endPoint = [0, -0.3, 1.4], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [1])");           

            //  Segment pe medii.
            strbuild.AppendLine("line(startPoint = 2, endPoint = 3) # id = 3");

            // Cerc basculat spre planul Y-Z.
            strbuild.AppendLine("point(location = [1.5,-1.7,0]) # id = 4");
            // The points list [4] refers to the point created just above, so this rotate must
            // follow that point command.
            strbuild.AppendLine("rotate(center = [3.1, -1.5, 0], startPoint = [3.1, -2.9, 0], endPoint = [1.8, -2.7, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [4])");

            // Linie pe cerc pana la medii.
            strbuild.AppendLine("line(startPoint = 5, endPoint = 3) # id = 5");

            // Linie de la centrul cercului pana la medii.
            strbuild.AppendLine("line(startPoint = 4, endPoint = 3) # id = 6");

            // Cerc perpendicular pe o directie si pe linia끹id 6.
            strbuild.AppendLine("rotate(center = [0, -0.7, 0.6], startPoint = [0, -0.9, 1.2], endPoint = [0, -2, 1.2], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [3])");

            // Cerc perpendicular pe o directie si pe linia끹id 3.
            strbuild.AppendLine("rotate(center = [0.4, 0, 0.6], startPoint = [1.3, 0, 0.5], endPoint = [0.8, 0, -0.3], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [3])");

            // Linie spre punctul de 쉚rsur떑urii 2
            strbuild.AppendLine("line(startPoint = 6, endPoint = 7) # id = 9");

            // curba 3d
            strbuild.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[4.4, 0, 0],[4.2, -1.1, 0],[3.6, 1.1, 0],[3.1, -0.8, 0],[2.7, 0.2, 0]])");

            // Intersec끰a dintre cercul id 1 cu o directie data.
            strbuild.AppendLine("translate(startPoint = [1, -0.449537586366053, 0.239733356357913], endPoint = [3.5, -1.9, 0], copies = 1, collapse = \"True\", extrude = \"False\", points = [3])");

            // Punct pe originea sistemului.
            strbuild.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 0, collapse = \"True\", extrude = \"False\", points = [10])");

            // Linii de racordare de la punctul de pe curba 3d: 끹id 2 췍i de pe cerc 끹id 1 췍i punctul de pe originea sistemului.
            strbuild.AppendLine("line(startPoint = 8, endPoint = 10) # id = 11");
            // Both connecting lines end at point 10, so they must come after whatever commands
            // create points 8, 9 and 10.
            strbuild.AppendLine("line(startPoint = 10, endPoint = 9) # id = 12");

            // Curba 3d a armaturii.
            strbuild.Append("nurbsCurveThroughPoints(degree = 3, points = [[8.5, 1.1, 0],[8, -1.3, 0],[7.4, 1.8, 0],[6.7, -0.8, 0]])\r\n");

            // Cerc perpendicular pe o directie 췍i pe curba 3d 끹id 11.
            strbuild.AppendLine("rotate(center = [6.1, 0, -0.1], startPoint = [8.3, 0, -0.1], endPoint = [7.6, 0, 1.2], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [11])");

            // Linie spre punctul 3.
            strbuild.AppendLine("line(startPoint = 12, endPoint = 13) # id = 15");


            // The whole script runs in one call. Because of the numbering, removing or reordering
            // a command shifts which entity each later number refers to.
            ScriptExecuteCommand.Instance.Execute(strbuild.ToString());
            // Fitting comes after Execute so the view covers the newly created geometry.
            ViewFitAllCommand.Instance.Execute(null);
            
        }


        /// <summary>
        /// Mixes code and script. Four rational NURBS surfaces are built directly and stored in
        /// DataCenter. A script then joins their points with lines, builds bounded surfaces from
        /// edges, extrudes a curve and copies a surface.
        /// </summary>
        public static void NurbsSolids1Item_Click(object sender, RoutedEventArgs e)
        {
            // test NurbsSolids
            initClear();

            // The same order is passed for both parametric directions, each with six control
            // points.
            var order = 5;

            // 36 weighted control points, six rows of six. Border points sit at z = 1 with weight
            // 1.0, the inner ring at z = 0 with weight 0.5, and the four central points at z = 3
            // with weight 9.5. The much larger central weights pull the rational surface up toward
            // them. Within each row x runs 0 to 5 at a fixed y, so x is the faster-changing index
            // in the flat array.
            var cps = new CcControlPoint[]
            {
                // first row
                new CcControlPoint(new CcPoint3d(0,0,1), 1.0),
                new CcControlPoint(new CcPoint3d(1,0,1), 1.0),
                new CcControlPoint(new CcPoint3d(2,0,1), 1.0),
                new CcControlPoint(new CcPoint3d(3,0,1), 1.0),
                new CcControlPoint(new CcPoint3d(4,0,1), 1.0),
                new CcControlPoint(new CcPoint3d(5,0,1), 1.0),

                // second row
                new CcControlPoint(new CcPoint3d(0,1,1), 1.0),
                new CcControlPoint(new CcPoint3d(1,1,0), 0.50),
                new CcControlPoint(new CcPoint3d(2,1,0), 0.50),
                new CcControlPoint(new CcPoint3d(3,1,0), 0.50),
                new CcControlPoint(new CcPoint3d(4,1,0), 0.50),
                new CcControlPoint(new CcPoint3d(5,1,1), 1.00),

                // third row
                new CcControlPoint(new CcPoint3d(0,2,1), 1.0),
                new CcControlPoint(new CcPoint3d(1,2,0), 0.50),
                new CcControlPoint(new CcPoint3d(2,2,3), 9.50),
                new CcControlPoint(new CcPoint3d(3,2,3), 9.50),
                new CcControlPoint(new CcPoint3d(4,2,0), 0.50),
                new CcControlPoint(new CcPoint3d(5,2,1), 1.00),

                // fourth row
                new CcControlPoint(new CcPoint3d(0,3,1), 1.0),
                new CcControlPoint(new CcPoint3d(1,3,0), 0.50),
                new CcControlPoint(new CcPoint3d(2,3,3), 9.50),
                new CcControlPoint(new CcPoint3d(3,3,3), 9.50),
                new CcControlPoint(new CcPoint3d(4,3,0), 0.50),
                new CcControlPoint(new CcPoint3d(5,3,1), 1.00),

                // fifth row
                new CcControlPoint(new CcPoint3d(0,4,1), 1.0),
                new CcControlPoint(new CcPoint3d(1,4,0), 0.50),
                new CcControlPoint(new CcPoint3d(2,4,0), 0.50),
                new CcControlPoint(new CcPoint3d(3,4,0), 0.50),
                new CcControlPoint(new CcPoint3d(4,4,0), 0.50),
                new CcControlPoint(new CcPoint3d(5,4,1), 1.00),

                // last row
                new CcControlPoint(new CcPoint3d(0,5,1), 1.0),
                new CcControlPoint(new CcPoint3d(1,5,1), 1.0),
                new CcControlPoint(new CcPoint3d(2,5,1), 1.0),
                new CcControlPoint(new CcPoint3d(3,5,1), 1.0),
                new CcControlPoint(new CcPoint3d(4,5,1), 1.0),
                new CcControlPoint(new CcPoint3d(5,5,1), 1.0),
            };

            // The two counts of 6 must agree with the six-by-six layout of cps: 6 × 6 = 36
            // entries.
            CcNurbsSurface srf = CcNurbsSurface.Create(true, order, order, 6, 6, cps);
            GmNurbsSurface gm = new GmNurbsSurface(srf);
            // The surface goes straight into DataCenter.Instance.GmSurfaces and not through the
            // script. It must be there before Execute, because the script below refers to point
            // and edge numbers that no script line creates.
            DataCenter.Instance.GmSurfaces.Add(gm);

            // rotate surface
            var dup = srf.DuplicateSurface(false);
            // A half-turn about the X direction through (2.5, 2.5, 2.0) maps (x, y, z) to (x, 5 −
            // y, 4 − z). For example, corner (0, 0, 1) goes to (0, 5, 3) and peak point (2, 2, 3)
            // goes to (2, 3, 1).
            dup.Rotate(Math.PI, CcVector3d.XAxis, new CcPoint3d(2.5, 2.5, 2.0));
            var gm2 = new GmNurbsSurface(dup as CcNurbsSurface, "Rotated");
            DataCenter.Instance.GmSurfaces.Add(gm2);

            var dup2 = srf.DuplicateSurface(false);
            // Shifting by 6 in x moves the x range 0..5 to 6..11, which leaves a one-unit gap from
            // the original surface.
            dup2.Translate(6, 0, 0);
            var gm3 = new GmNurbsSurface(dup2 as CcNurbsSurface, "Translated");
            DataCenter.Instance.GmSurfaces.Add(gm3);

            // dup2 is duplicated instead of srf, so the fourth surface starts from the shifted
            // position and lands beside the third surface.
            var dup3 = dup2.DuplicateSurface(false);
            // This half-turn maps (x, y, z) to (x, 5 − y, 7 − z). For example, (6, 0, 1) goes to
            // (6, 5, 6) and (8, 2, 3) goes to (8, 3, 4). In a turn about the X axis only the
            // pivot's y and z matter, so its x of 8.5 does not change the result.
            dup3.Rotate(Math.PI, CcVector3d.XAxis, new CcPoint3d(8.5, 2.5, 3.5));
            var gm4 = new GmNurbsSurface(dup3 as CcNurbsSurface, "Rotated 2");
            DataCenter.Instance.GmSurfaces.Add(gm4);


            // Every point and edge number from 1 to 16 used below refers to geometry already in
            // DataCenter. New script entities are numbered from 17 on, as the # id trailers show.
            StringBuilder strbuild = new StringBuilder();

            // These four lines join points 1 to 8 in pairs. Their ids, 17 to 20, serve as edges in
            // the second group of surfaceByEdges.
            strbuild.AppendLine("line(startPoint = 2, endPoint = 7) # id = 17");
            strbuild.AppendLine("line(startPoint = 3, endPoint = 6) # id = 18");
            strbuild.AppendLine("line(startPoint = 5, endPoint = 4) # id = 19");
            strbuild.AppendLine("line(startPoint = 1, endPoint = 8) # id = 20");

            strbuild.AppendLine("line(startPoint = 10, endPoint = 15) # id = 21");
            strbuild.AppendLine("line(startPoint = 14, endPoint = 11) # id = 22");
            strbuild.AppendLine("line(startPoint = 12, endPoint = 13) # id = 23");
            strbuild.AppendLine("line(startPoint = 16, endPoint = 9) # id = 24");

            strbuild.AppendLine("surfaceByEdges(edges = [22, 10, 21, 14]) # id = 5");
            strbuild.AppendLine("surfaceByEdges(edges = [11, 22, 13, 23]) # id = 6");
            strbuild.AppendLine("surfaceByEdges(edges = [12, 23, 16, 24]) # id = 7");
            strbuild.AppendLine("surfaceByEdges(edges = [15, 21, 9, 24]) # id = 8");

            strbuild.AppendLine("surfaceByEdges(edges = [5, 18, 3, 19]) # id = 9");
            strbuild.AppendLine("surfaceByEdges(edges = [4, 19, 8, 20]) # id = 10");
            strbuild.AppendLine("surfaceByEdges(edges = [7, 17, 1, 20]) # id = 11");
            strbuild.AppendLine("surfaceByEdges(edges = [6, 17, 2, 18]) # id = 12");


            // test pentru suprafata de rotatie nurbs
            strbuild.Append("nurbsCurveThroughPoints(degree = 3, points = [[-1.5, 3.7, 0],[-2.6, 3, 0],[-4.5, 5.4, 0],[-6.8, 2.6, 0],[-7.4, 4, 0],[-7.9, -1.2, 0]])\r\n");
            
            // The curve added just before is numbered 25 because the eight lines took 17 to 24.
            // Here it is extruded along the vector (0.9, −3.2, 0), which is endPoint − startPoint.
            strbuild.AppendLine("translate(startPoint = [-5.6, 0.3, 0], endPoint = [-4.7, -2.9, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [25])");            
            // Copies surface 2 once, without extrusion, by endPoint − startPoint = (−10.8 + 3.7,
            // 2.9 − 3, 0) = (−7.1, −0.1, 0).
            strbuild.AppendLine("translate(startPoint = [-3.7, 3, 0], endPoint = [-10.8, 2.9, 0], copies = 1, collapse = \"False\", extrude = \"False\", surfaces = [2])");
            
            

            // lines for pathcurves.
            strbuild.AppendLine("line(startPoint = 23, endPoint = 20) # id = 33");
            // These lines join points 17 to 24 in pairs.
            strbuild.AppendLine("line(startPoint = 22, endPoint = 17) # id = 34");
            strbuild.AppendLine("line(startPoint = 21, endPoint = 18) # id = 35");
            strbuild.AppendLine("line(startPoint = 24, endPoint = 19) # id = 36");
            

            // Runs only after all four code-built surfaces are in DataCenter, which the numbers 1
            // to 16 in the script rely on.
            ScriptExecuteCommand.Instance.Execute(strbuild.ToString());
            ViewFitAllCommand.Instance.Execute(null);
        }


        /// <summary>
        /// Draws many closed planar outlines: line polygons, arc-and-line loops and closed or
        /// paired NURBS curves. Each one closes by ending on a point number it has already used.
        /// </summary>
        public static void PlanarSurfacesItem_Click(object sender, RoutedEventArgs e)
        {
            // test PlanarSurfaces
            initClear();

            // Each line command with a coordinate endpoint adds the next point number. The first
            // loop therefore creates points 1 to 6.
            StringBuilder strbuild = new StringBuilder();

            strbuild.AppendLine("line(startPoint = [1.5, 1, 0], endPoint = [1, 0.5, 0]) # id = 1");
            strbuild.AppendLine("line(startPoint = 2, endPoint = [0.5, 1, 0]) # id = 2");
            strbuild.AppendLine("line(startPoint = 3, endPoint = [0.5, 1.5, 0]) # id = 3");
            strbuild.AppendLine("line(startPoint = 4, endPoint = [1, 2, 0]) # id = 4");
            strbuild.AppendLine("line(startPoint = 5, endPoint = [1.5, 1.5, 0]) # id = 5");
            strbuild.AppendLine("line(startPoint = 6, endPoint = 1) # id = 6");

            // The second loop repeats the pattern with points 7 to 12 and closes on point 7.
            strbuild.AppendLine("line(startPoint = [1, 2.5, 0], endPoint = [1.5, 3, 0]) # id = 7");
            strbuild.AppendLine("line(startPoint = 8, endPoint = [1, 3.5, 0]) # id = 8");
            strbuild.AppendLine("line(startPoint = 9, endPoint = [1.4, 3.4, 0]) # id = 9");
            strbuild.AppendLine("line(startPoint = 10, endPoint = [0.6, 3.9, 0]) # id = 10");
            strbuild.AppendLine("line(startPoint = 11, endPoint = [0.7, 2.6, 0]) # id = 11");
            strbuild.AppendLine("line(startPoint = 12, endPoint = 7) # id = 12");

            // The third loop uses points 13 to 16. Segment 14–15 and segment 16–13 cross near
            // (0.95, 5.10), so this outline is a crossing, bow-tie shape.
            strbuild.AppendLine("line(startPoint = [0.5, 4.6, 0], endPoint = [0.5, 5.6, 0]) # id = 13");
            strbuild.AppendLine("line(startPoint = 14, endPoint = [1.4, 4.6, 0]) # id = 14");
            strbuild.AppendLine("line(startPoint = 15, endPoint = [1.5, 5.7, 0]) # id = 15");
            strbuild.AppendLine("line(startPoint = 16, endPoint = 13) # id = 16");

            // The fourth loop uses points 17 to 23 and closes on point 17.
            strbuild.AppendLine("line(startPoint = [0.5, 6.3, 0], endPoint = [0.9, 6.5, 0]) # id = 17");
            strbuild.AppendLine("line(startPoint = 18, endPoint = [1.6, 6.4, 0]) # id = 18");
            strbuild.AppendLine("line(startPoint = 19, endPoint = [0.8, 6.7, 0]) # id = 19");
            strbuild.AppendLine("line(startPoint = 20, endPoint = [1.6, 7.1, 0]) # id = 20");
            strbuild.AppendLine("line(startPoint = 21, endPoint = [0.6, 7.3, 0]) # id = 21");
            strbuild.AppendLine("line(startPoint = 22, endPoint = [1.3, 6.1, 0]) # id = 22");
            strbuild.AppendLine("line(startPoint = 23, endPoint = 17) # id = 23");

            // This explicit point is numbered 24, right after the 23 points created by the loops
            // above.
            strbuild.AppendLine("point(location = [3, 1, 0]) # id = 24");
            strbuild.AppendLine("rotate(center = [4, 1.1, 0], startPoint = [3.7, 0.4, 0], endPoint = [2.7, 0.9, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [24])");
            strbuild.AppendLine("line(startPoint = 25, endPoint = [3.9, 1.6, 0]) # id = 25");
            strbuild.AppendLine("line(startPoint = 26, endPoint = 24) # id = 26");

            // Arc from point 27 to new point 28, then four lines through 29, 30 and 31 back to 27.
            strbuild.AppendLine("point(location = [2.7, 2.7, 0]) # id = 27");
            strbuild.AppendLine("rotate(center = [4.1, 2.9, 0], startPoint = [3.7, 2.2, 0], endPoint = [2.7, 2.1, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [27])");
            strbuild.AppendLine("line(startPoint = 28, endPoint = [4.1, 3.4, 0]) # id = 28");
            strbuild.AppendLine("line(startPoint = 29, endPoint = [2.7, 3.1, 0]) # id = 29");
            strbuild.AppendLine("line(startPoint = 30, endPoint = [4.2, 3, 0]) # id = 30");
            strbuild.AppendLine("line(startPoint = 31, endPoint = 27) # id = 31");

            strbuild.AppendLine("point(location = [2.9, 4.3, 0]) # id = 32");
            strbuild.AppendLine("rotate(center = [3.5, 4.3, 0], startPoint = [2.8, 4.6, 0], endPoint = [3.9, 4.6, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [32])");
            strbuild.AppendLine("line(startPoint = 33, endPoint = [4, 5.3, 0]) # id = 33");

            // The center and both direction points lie far from point 35, so this arc does not
            // follow the nearby outline's scale.
            strbuild.AppendLine("point(location = [2.3, 5, 0]) # id = 35");
            strbuild.AppendLine("rotate(center = [-0.5, 3.5, 0], startPoint = [1.8, 10.3, 0], endPoint = [4.2, 7.8, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [35])");
            strbuild.AppendLine("line(startPoint = 35, endPoint = 34) # id = 35");
            strbuild.AppendLine("line(startPoint = 36, endPoint = 32) # id = 36");

            strbuild.AppendLine("point(location = [3.3, 6.9, 0]) # id = 37");
            // Unlike its neighbours, this rotate asks for Between180And360Deg.
            strbuild.AppendLine("rotate(center = [2.4, 7, 0], startPoint = [2, 6.3, 0], endPoint = [3.1, 4.7, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"Between180And360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [37])");
            strbuild.AppendLine("point(location = [2.8, 7.2, 0]) # id = 39");
            strbuild.AppendLine("rotate(center = [2, 7.6, 0], startPoint = [2.1, 8.3, 0], endPoint = [0.6, 9.6, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [39])");
            strbuild.AppendLine("point(location = [3, 8.3, 0]) # id = 41");
            strbuild.AppendLine("rotate(center = [3.6, 8.1, 0], startPoint = [3, 8.5, 0], endPoint = [1.9, 6.7, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [41])");

            strbuild.AppendLine("line(startPoint = 37, endPoint = 40) # id = 40");
            strbuild.AppendLine("line(startPoint = 39, endPoint = 42) # id = 41");
            strbuild.AppendLine("line(startPoint = 41, endPoint = 38) # id = 42");

            // A bracketed single number such as [43] in a points list names an existing point.
            // Starting and ending on 43 closes the curve.
            strbuild.AppendLine("point(location = [6.3, 0.9, 0]) # id = 43");
            strbuild.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[43],[5.2, 1, 0],[5.6, 2.1, 0],[6.1, 2.5, 0],[5.3, 3.7, 0],[7.6, 1.8, 0],[7, 1.1, 0],[43]])");
            strbuild.AppendLine("point(location = [6.5, 5, 0]) # id = 44");
            strbuild.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[44],[4.9, 5.3, 0],[6.4, 6.4, 0],[5.2, 8.2, 0],[7.6, 9.6, 0],[5.3, 6.6, 0],[7.8, 5.7, 0],[44]])");

            // Two curves share the end points 45 and 46 and together bound one region.
            strbuild.AppendLine("point(location = [6, -3, 0]) # id = 45");
            strbuild.AppendLine("point(location = [6, -1.5, 0]) # id = 46");
            strbuild.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[45],[5, -3.9, 0],[3.4, -3.9, 0],[4.8, -2.2, 0],[5.9, -2.3, 0],[4.3, -1.6, 0],[5, -1, 0],[46]])");
            strbuild.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[45],[7.1, -4.1, 0],[6.5, -2.9, 0],[7.5, -2.7, 0],[6.3, -2.3, 0],[7.5, -0.8, 0],[46]])");

            // A single curve that starts and ends at point 47.
            strbuild.AppendLine("point(location = [0.9, -4.3, 0]) # id = 47");
            strbuild.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[47],[-0.4, -5, 0],[-0.2, -1.6, 0],[0.9, -3.8, 0],[2.4, -2.5, 0],[2.1, -5.9, 0],[47]])");

            strbuild.AppendLine("point(location = [6, -8, 0]) # id = 48");
            strbuild.AppendLine("point(location = [6, -7.5, 0]) # id = 49");
            strbuild.AppendLine("rotate(center = [6.2, -5.9, 0], startPoint = [6.1, -7.1, 0], endPoint = [7, -4.1, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"Between180And360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [49])");
            strbuild.AppendLine("rotate(center = [6.3, -8.7, 0], startPoint = [6.3, -7.8, 0], endPoint = [7.2, -9.6, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"Between180And360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [48])");
            strbuild.AppendLine("line(startPoint = 51, endPoint = 50) # id = 50");
            strbuild.AppendLine("line(startPoint = 48, endPoint = 49) # id = 51");

            strbuild.AppendLine("point(location = [1.6, -9, 0]) # id = 52");
            strbuild.AppendLine("rotate(center = [1.9, -8, 0], startPoint = [2, -9.5, 0], endPoint = [1.5, -7.9, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"Between180And360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [52])");
            strbuild.AppendLine("line(startPoint = 52, endPoint = [1.3, -7.6, 0]) # id = 53");
            strbuild.AppendLine("line(startPoint = 54, endPoint = 53) # id = 54");

            // Same two-curve pattern as 45/46, using points 55 and 56.
            strbuild.AppendLine("point(location = [-2.6, -7.6, 0]) # id = 55");
            strbuild.AppendLine("point(location = [-2.6, -6, 0]) # id = 56");
            strbuild.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[55],[-3.4, -8.5, 0],[-6.2, -8.3, 0],[-1.5, -6.9, 0],[-6.4, -6.1, 0],[56]])");
            strbuild.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[55],[-0.3, -9.6, 0],[-0.9, -5.5, 0],[-2, -7.6, 0],[56]])");


            // The script must keep this order, since every closing command names a point made
            // earlier in it.
            ScriptExecuteCommand.Instance.Execute(strbuild.ToString());
            ViewFitAllCommand.Instance.Execute(null);
        }


        #region Menu items del testTA clasa MainViewModel

        /// <summary>
        /// Each call builds a new "ShearBeam 3D - curved" submenu under menuItem, so calling it
        /// twice adds two copies. It holds three arc entries, a separator and four NURBS entries,
        /// and each Click is wired to a static handler by name.
        /// </summary>
        private static void createSubmenusToCurvedShearbeam(MenuItem menuItem)
        {
            var testMenu = new MenuItem
            {
                Header = "ShearBeam 3D - curved"
            };
            menuItem.Items.Add(testMenu);


            var arcsSingleLinesReinforcements = new MenuItem
            {
                Header = "Arcs - single line reinforcements"
            };
            arcsSingleLinesReinforcements.Click += Arcs_singleLinesReinforcementsItem_Click;
            testMenu.Items.Add(arcsSingleLinesReinforcements);


            var arcsCompositeLinesReinforcements = new MenuItem
            {
                Header = "Arcs - composite line reinforcements"
            };
            arcsCompositeLinesReinforcements.Click += Arcs_compositeLinesReinforcementsItem_Click;
            testMenu.Items.Add(arcsCompositeLinesReinforcements);


            var arcsCompositeArcsReinforcements = new MenuItem
            {
                Header = "Arcs - composite arc reinforcements"
            };
            arcsCompositeArcsReinforcements.Click += Arcs_arcsReinforcementsItem_Click;
            testMenu.Items.Add(arcsCompositeArcsReinforcements);



            // The separator divides the arc-based entries from the NURBS-based ones.
            var separator0 = new Separator();
            testMenu.Items.Add(separator0);


            var nurbsSingleLinesReinforcements = new MenuItem
            {
                Header = "Nurbs - single line reinforcements"
            };
            nurbsSingleLinesReinforcements.Click += Nurbs_SingleLinesReinforcementsItem_Click;
            testMenu.Items.Add(nurbsSingleLinesReinforcements);

            var nurbsSingleNurbsReinforcements = new MenuItem
            {
                Header = "Nurbs - single nurbs reinforcements"
            };
            nurbsSingleNurbsReinforcements.Click += Nurbs_SingleNurbsReinforcementsItem_Click;
            testMenu.Items.Add(nurbsSingleNurbsReinforcements);

            var nurbsCompositeLinesReinforcements = new MenuItem
            {
                Header = "Nurbs - composite line reinforcements"
            };
            nurbsCompositeLinesReinforcements.Click += Nurbs_CompositeLinesReinforcementsItem_Click1;
            testMenu.Items.Add(nurbsCompositeLinesReinforcements);


            // This handler name has no Item_Click1 suffix, unlike the entry above, so each entry
            // is bound to its own handler.
            var nurbsCompositeReinforcements = new MenuItem
            {
                Header = "Nurbs - composite nurbs reinforcements - ZJ complet"
            };
            nurbsCompositeReinforcements.Click += Nurbs_CompositeReinforcementsItem_Click;
            testMenu.Items.Add(nurbsCompositeReinforcements);
        }

        #endregion
    }

}
