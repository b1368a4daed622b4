/*
 * Builds demo geometry by writing a text script of modelling commands and running it through the
 * script command, then fitting the view. Each handler first calls initClear, appends one command
 * per line to a StringBuilder, runs the whole script with ScriptExecuteCommand, and then calls
 * ViewFitAllCommand with a null parameter. Script lines refer back to earlier points, edges and
 * surfaces by integer ids. The trailing # id notes record the id each creating line should
 * receive, so the number and order of creating commands must stay in step with every later
 * reference.
 */
using AtenaStudio.Preprocessor.Commands;
using System.Windows;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestTA
    {
        /// <summary>
        /// Click handler that scripts four faceted bodies built only from points, straight edges
        /// and surfaces bounded by those edges, in blocks along x and y. It does not read sender or
        /// e.
        /// </summary>
        public static void FacetedBrepSolidsItem_Click(object sender, RoutedEventArgs e)
        {
            // initClear runs before the script is built. The ids written below start at 1 for
            // points, edges and surfaces, and every reference in the script assumes that
            // numbering.
            initClear();

            // Collects the whole script so it runs as one call at the end. AppendLine ends each
            // command with a newline, giving one command per line.
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            // Points 1 to 4 lie on z = 0, points 5 and 6 on z = 1 at y = 1.5, and points 7 to 10
            // on z = 2. Edges 1 to 17 and surfaces 1 to 10 below use only these ten points and
            // form the first body.
            script.AppendLine("point(location = [2, 1, 0]) # id = 1");
            script.AppendLine("point(location = [3.5, 1, 0]) # id = 2");
            script.AppendLine("point(location = [3.5, 2, 0]) # id = 3");
            script.AppendLine("point(location = [2, 2, 0]) # id = 4");
            script.AppendLine("point(location = [3.5, 1.5, 1]) # id = 5");
            script.AppendLine("point(location = [2, 1.5, 1]) # id = 6");
            script.AppendLine("point(location = [3.5, 1, 2]) # id = 7");
            script.AppendLine("point(location = [2, 1, 2]) # id = 8");
            script.AppendLine("point(location = [2, 2, 2]) # id = 9");
            script.AppendLine("point(location = [3.5, 2, 2]) # id = 10");

            // Copies the eight listed points by the vector from startPoint to endPoint, (0, 1.5,
            // 0), with one copy. The copies take point ids 11 to 18, which is why the next
            // explicit point is numbered 19. Lengthening or shortening the points list would shift
            // every later point id.
            script.AppendLine("translate(startPoint = [3.4, 2.6, 0], endPoint = [3.4, 4.1, 0], copies = 1, collapse = \"True\", extrude = \"False\", points = [10, 7, 3, 2, 9, 8, 4, 1])");

            // Four points at y = 3 and z = 0.5 or 1.5. Together with copies 11 to 18 they are
            // joined by edges 18 to 35 into surfaces 11 to 18, where surfaces 11 and 12 have six
            // edges each.
            script.AppendLine("point(location = [3.5, 3, 0.5]) # id = 19");
            script.AppendLine("point(location = [2, 3, 0.5]) # id = 20");
            script.AppendLine("point(location = [3.5, 3, 1.5]) # id = 21");
            script.AppendLine("point(location = [2, 3, 1.5]) # id = 22");

            // Copies the twelve points 11 to 22 by (0, 1.6, 0). The copies take ids 23 to 34, so
            // the four explicit points that follow start at 35.
            script.AppendLine("translate(startPoint = [4, 4.3, 0], endPoint = [4, 5.9, 0], copies = 1, collapse = \"True\", extrude = \"False\", points = [19, 11, 12, 21, 13, 14, 15, 16, 22, 20, 17, 18])");

            // Points 35 to 38 sit at z = 1 on the planes y = 4.8 and y = 4.4, between the copied
            // layers. Edges 36 to 61 tie them to points 23 to 34.
            script.AppendLine("point(location = [2, 4.8, 1]) # id = 35");
            script.AppendLine("point(location = [3.5, 4.8, 1]) # id = 36");
            script.AppendLine("point(location = [2, 4.4, 1]) # id = 37");
            script.AppendLine("point(location = [3.5, 4.4, 1]) # id = 38");

            // Edge ids count on their own from 1, even though point ids already reach 38. Each
            // edge names its end points by id, so every point it uses is created earlier in the
            // script.
            script.AppendLine("line(startPoint = 2, endPoint = 3) # id = 1");
            script.AppendLine("line(startPoint = 3, endPoint = 4) # id = 2");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 3");
            script.AppendLine("line(startPoint = 1, endPoint = 2) # id = 4");
            script.AppendLine("line(startPoint = 2, endPoint = 5) # id = 5");
            script.AppendLine("line(startPoint = 5, endPoint = 3) # id = 6");
            script.AppendLine("line(startPoint = 6, endPoint = 5) # id = 7");
            script.AppendLine("line(startPoint = 6, endPoint = 4) # id = 8");
            script.AppendLine("line(startPoint = 1, endPoint = 6) # id = 9");
            script.AppendLine("line(startPoint = 7, endPoint = 5) # id = 10");
            script.AppendLine("line(startPoint = 5, endPoint = 10) # id = 11");
            script.AppendLine("line(startPoint = 10, endPoint = 9) # id = 12");
            script.AppendLine("line(startPoint = 9, endPoint = 8) # id = 13");
            script.AppendLine("line(startPoint = 8, endPoint = 7) # id = 14");
            script.AppendLine("line(startPoint = 7, endPoint = 10) # id = 15");
            script.AppendLine("line(startPoint = 6, endPoint = 8) # id = 16");
            script.AppendLine("line(startPoint = 9, endPoint = 6) # id = 17");
            script.AppendLine("line(startPoint = 14, endPoint = 19) # id = 18");
            script.AppendLine("line(startPoint = 19, endPoint = 13) # id = 19");
            script.AppendLine("line(startPoint = 13, endPoint = 17) # id = 20");
            script.AppendLine("line(startPoint = 17, endPoint = 20) # id = 21");
            script.AppendLine("line(startPoint = 20, endPoint = 19) # id = 22");
            script.AppendLine("line(startPoint = 18, endPoint = 20) # id = 23");
            script.AppendLine("line(startPoint = 18, endPoint = 14) # id = 24");
            script.AppendLine("line(startPoint = 14, endPoint = 12) # id = 25");
            script.AppendLine("line(startPoint = 12, endPoint = 16) # id = 26");
            script.AppendLine("line(startPoint = 16, endPoint = 18) # id = 27");
            script.AppendLine("line(startPoint = 13, endPoint = 11) # id = 28");
            script.AppendLine("line(startPoint = 11, endPoint = 15) # id = 29");
            script.AppendLine("line(startPoint = 15, endPoint = 17) # id = 30");
            script.AppendLine("line(startPoint = 12, endPoint = 21) # id = 31");
            script.AppendLine("line(startPoint = 21, endPoint = 11) # id = 32");
            script.AppendLine("line(startPoint = 15, endPoint = 22) # id = 33");
            script.AppendLine("line(startPoint = 22, endPoint = 16) # id = 34");
            script.AppendLine("line(startPoint = 22, endPoint = 21) # id = 35");
            script.AppendLine("line(startPoint = 33, endPoint = 35) # id = 36");
            script.AppendLine("line(startPoint = 35, endPoint = 31) # id = 37");
            script.AppendLine("line(startPoint = 31, endPoint = 37) # id = 38");
            script.AppendLine("line(startPoint = 37, endPoint = 34) # id = 39");
            script.AppendLine("line(startPoint = 29, endPoint = 35) # id = 40");
            script.AppendLine("line(startPoint = 35, endPoint = 32) # id = 41");
            script.AppendLine("line(startPoint = 32, endPoint = 37) # id = 42");
            script.AppendLine("line(startPoint = 37, endPoint = 30) # id = 43");
            script.AppendLine("line(startPoint = 30, endPoint = 25) # id = 44");
            script.AppendLine("line(startPoint = 24, endPoint = 29) # id = 45");
            script.AppendLine("line(startPoint = 27, endPoint = 33) # id = 46");
            script.AppendLine("line(startPoint = 28, endPoint = 34) # id = 47");
            script.AppendLine("line(startPoint = 28, endPoint = 38) # id = 48");
            script.AppendLine("line(startPoint = 38, endPoint = 26) # id = 49");
            script.AppendLine("line(startPoint = 26, endPoint = 36) # id = 50");
            script.AppendLine("line(startPoint = 36, endPoint = 27) # id = 51");
            script.AppendLine("line(startPoint = 25, endPoint = 38) # id = 52");
            script.AppendLine("line(startPoint = 38, endPoint = 23) # id = 53");
            script.AppendLine("line(startPoint = 23, endPoint = 36) # id = 54");
            script.AppendLine("line(startPoint = 36, endPoint = 24) # id = 55");
            script.AppendLine("line(startPoint = 27, endPoint = 24) # id = 56");
            script.AppendLine("line(startPoint = 29, endPoint = 33) # id = 57");
            script.AppendLine("line(startPoint = 28, endPoint = 25) # id = 58");
            script.AppendLine("line(startPoint = 34, endPoint = 30) # id = 59");
            script.AppendLine("line(startPoint = 26, endPoint = 31) # id = 60");
            script.AppendLine("line(startPoint = 23, endPoint = 32) # id = 61");

            // Each surface is bounded by the listed edge ids, three to six of them here, and the
            // edges share end points so that they close a loop. For example, edges 1 (2 to 3), 6
            // (5 to 3) and 5 (2 to 5) close the triangle 2, 3, 5, even though they are not all
            // listed head to tail. Surface ids also count from 1.
            script.AppendLine("surfaceByEdges(edges = [1, 6, 5]) # id = 1");
            script.AppendLine("surfaceByEdges(edges = [3, 9, 8]) # id = 2");
            script.AppendLine("surfaceByEdges(edges = [11, 15, 10]) # id = 3");
            script.AppendLine("surfaceByEdges(edges = [16, 13, 17]) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [15, 12, 13, 14]) # id = 5");
            script.AppendLine("surfaceByEdges(edges = [7, 11, 12, 17]) # id = 6");
            script.AppendLine("surfaceByEdges(edges = [10, 7, 16, 14]) # id = 7");
            script.AppendLine("surfaceByEdges(edges = [2, 3, 4, 1]) # id = 8");
            script.AppendLine("surfaceByEdges(edges = [6, 2, 8, 7]) # id = 9");
            script.AppendLine("surfaceByEdges(edges = [5, 7, 9, 4]) # id = 10");
            // A six-sided face: edges 25, 31, 32, 28, 19 and 18 pass through points 14, 12, 21,
            // 11, 13 and 19 and back to 14.
            script.AppendLine("surfaceByEdges(edges = [25, 31, 32, 28, 19, 18]) # id = 11");
            script.AppendLine("surfaceByEdges(edges = [27, 23, 21, 30, 33, 34]) # id = 12");
            script.AppendLine("surfaceByEdges(edges = [20, 21, 22, 19]) # id = 13");
            script.AppendLine("surfaceByEdges(edges = [18, 22, 23, 24]) # id = 14");
            script.AppendLine("surfaceByEdges(edges = [31, 35, 34, 26]) # id = 15");
            script.AppendLine("surfaceByEdges(edges = [32, 29, 33, 35]) # id = 16");
            script.AppendLine("surfaceByEdges(edges = [28, 29, 30, 20]) # id = 17");
            script.AppendLine("surfaceByEdges(edges = [26, 27, 24, 25]) # id = 18");
            // Surfaces 19 to 26 use edges 36 to 61, which join the middle points 35 to 38 to the
            // second copy layer.
            script.AppendLine("surfaceByEdges(edges = [48, 52, 58]) # id = 19");
            script.AppendLine("surfaceByEdges(edges = [53, 54, 50, 49]) # id = 20");
            script.AppendLine("surfaceByEdges(edges = [51, 56, 55]) # id = 21");
            script.AppendLine("surfaceByEdges(edges = [36, 40, 57]) # id = 22");
            script.AppendLine("surfaceByEdges(edges = [41, 42, 38, 37]) # id = 23");
            script.AppendLine("surfaceByEdges(edges = [43, 59, 39]) # id = 24");
            script.AppendLine("surfaceByEdges(edges = [46, 57, 45, 56]) # id = 25");
            script.AppendLine("surfaceByEdges(edges = [47, 59, 44, 58]) # id = 26");

            // Edges 62 and 63 join the middle points 37 to 38 and 35 to 36. They come after
            // surfaces 19 to 26 but before surfaces 27 to 34, which are the first to use them.
            // Edge numbering continues from 61.
            script.AppendLine("line(startPoint = 37, endPoint = 38) # id = 62");
            script.AppendLine("line(startPoint = 35, endPoint = 36) # id = 63");

            script.AppendLine("surfaceByEdges(edges = [43, 44, 52, 62]) # id = 27");
            script.AppendLine("surfaceByEdges(edges = [45, 40, 63, 55]) # id = 28");
            script.AppendLine("surfaceByEdges(edges = [60, 37, 63, 50]) # id = 29");
            script.AppendLine("surfaceByEdges(edges = [38, 62, 49, 60]) # id = 30");
            script.AppendLine("surfaceByEdges(edges = [61, 41, 63, 54]) # id = 31");
            script.AppendLine("surfaceByEdges(edges = [53, 61, 42, 62]) # id = 32");
            script.AppendLine("surfaceByEdges(edges = [39, 47, 48, 62]) # id = 33");
            script.AppendLine("surfaceByEdges(edges = [36, 63, 51, 46]) # id = 34");

            // A coordinate triple in place of a point id creates a new point. This line creates
            // points 39 and 40, each of the next two lines adds one point from its endPoint triple
            // (41, then 42), and edge 67 closes the rectangle on z = 0 from 42 back to 39.
            script.AppendLine("line(startPoint = [3.5, -4, 0], endPoint = [3.5, -1.5, 0]) # id = 64");
            script.AppendLine("line(startPoint = 40, endPoint = [2, -1.5, 0]) # id = 65");
            script.AppendLine("line(startPoint = 41, endPoint = [2, -4, 0]) # id = 66");
            script.AppendLine("line(startPoint = 42, endPoint = 39) # id = 67");

            // The rectangle through points 39, 40, 41 and 42 becomes surface 35, which the next
            // translate copies.
            script.AppendLine("surfaceByEdges(edges = [66, 67, 64, 65]) # id = 35");

            // Copies surface 35 up by (0, 0, 2). The ids used later show that the copy adds points
            // 43 to 46, edges 68 to 71 and surface 36. That is why no line here creates those ids,
            // yet edges 68 to 71 appear in surfaces 45 to 48 and the next surface written is 37.
            script.AppendLine("translate(startPoint = [0, -3.1, 0.3], endPoint = [0, -3.1, 2.3], copies = 1, collapse = \"True\", extrude = \"False\", surfaces = [35])");
            // Copies the base corners up by 0.4, giving points 47 to 50. The next line copies the
            // raised corners 43 to 46 down by 0.5, giving points 51 to 54 at z = 1.5.
            script.AppendLine("translate(startPoint = [0, -3.1, 0.2], endPoint = [0, -3.1, 0.6], copies = 1, collapse = \"True\", extrude = \"False\", points = [42, 41, 39, 40])");
            script.AppendLine("translate(startPoint = [0, -2.2, 1.9], endPoint = [0, -2.2, 1.4], copies = 1, collapse = \"True\", extrude = \"False\", points = [43, 44, 45, 46])");
            // Scales copies of points 47 to 50 by 0.5 about the center, giving points 55 to 58,
            // and the next line turns points 51 to 54 into 59 to 62. If each offset from the
            // center is halved, point 50 at [3.5, -1.5, 0.4] goes to [2.6 + 0.45, -2.7 + 0.6, 0.4]
            // = [3.05, -2.1, 0.4].
            script.AppendLine("scale(center = [2.6, -2.7, 0.4], factor = [0.5, 0.5, 0.5], copies = 1, collapse = \"True\", points = [50, 49, 48, 47])");
            script.AppendLine("scale(center = [2.8, -2.7, 1.5], factor = [0.5, 0.5, 0.5], copies = 1, collapse = \"True\", points = [53, 52, 54, 51])");

            // Edges 72 to 97 join the corners 39 to 46, their shifted copies 47 to 54 and the
            // scaled copies 55 to 62. Surfaces 37 to 46 then use these edges.
            script.AppendLine("line(startPoint = 52, endPoint = 44) # id = 72");
            script.AppendLine("line(startPoint = 52, endPoint = 53) # id = 73");
            script.AppendLine("line(startPoint = 53, endPoint = 45) # id = 74");
            script.AppendLine("line(startPoint = 53, endPoint = 59) # id = 75");
            script.AppendLine("line(startPoint = 60, endPoint = 52) # id = 76");
            script.AppendLine("line(startPoint = 43, endPoint = 51) # id = 77");
            script.AppendLine("line(startPoint = 46, endPoint = 54) # id = 78");
            script.AppendLine("line(startPoint = 51, endPoint = 54) # id = 79");
            script.AppendLine("line(startPoint = 61, endPoint = 54) # id = 80");
            script.AppendLine("line(startPoint = 62, endPoint = 61) # id = 81");
            script.AppendLine("line(startPoint = 62, endPoint = 51) # id = 82");
            script.AppendLine("line(startPoint = 60, endPoint = 59) # id = 83");
            script.AppendLine("line(startPoint = 42, endPoint = 47) # id = 84");
            script.AppendLine("line(startPoint = 47, endPoint = 49) # id = 85");
            script.AppendLine("line(startPoint = 49, endPoint = 39) # id = 86");
            script.AppendLine("line(startPoint = 50, endPoint = 40) # id = 87");
            script.AppendLine("line(startPoint = 48, endPoint = 50) # id = 88");
            script.AppendLine("line(startPoint = 48, endPoint = 41) # id = 89");
            script.AppendLine("line(startPoint = 49, endPoint = 56) # id = 90");
            script.AppendLine("line(startPoint = 56, endPoint = 58) # id = 91");
            script.AppendLine("line(startPoint = 58, endPoint = 47) # id = 92");
            script.AppendLine("line(startPoint = 57, endPoint = 48) # id = 93");
            script.AppendLine("line(startPoint = 55, endPoint = 50) # id = 94");
            script.AppendLine("line(startPoint = 55, endPoint = 57) # id = 95");
            script.AppendLine("line(startPoint = 49, endPoint = 50) # id = 96");
            script.AppendLine("line(startPoint = 47, endPoint = 48) # id = 97");

            script.AppendLine("surfaceByEdges(edges = [96, 87, 64, 86]) # id = 37");
            script.AppendLine("surfaceByEdges(edges = [85, 86, 67, 84]) # id = 38");
            script.AppendLine("surfaceByEdges(edges = [87, 65, 89, 88]) # id = 39");
            script.AppendLine("surfaceByEdges(edges = [94, 88, 93, 95]) # id = 40");
            script.AppendLine("surfaceByEdges(edges = [90, 91, 92, 85]) # id = 41");
            script.AppendLine("surfaceByEdges(edges = [97, 89, 66, 84]) # id = 42");
            script.AppendLine("surfaceByEdges(edges = [75, 83, 76, 73]) # id = 43");
            script.AppendLine("surfaceByEdges(edges = [80, 79, 82, 81]) # id = 44");
            // Surfaces 45 and 46, like 47 and 48 below, use edges 68 to 71, which only the surface
            // translate created.
            script.AppendLine("surfaceByEdges(edges = [74, 69, 72, 73]) # id = 45");
            script.AppendLine("surfaceByEdges(edges = [78, 79, 77, 71]) # id = 46");

            // Edges are added just before the surfaces that first need them: edges 98 and 99 serve
            // surfaces 47 and 48. So each surfaceByEdges names only edges that already exist.
            script.AppendLine("line(startPoint = 53, endPoint = 54) # id = 98");
            script.AppendLine("line(startPoint = 52, endPoint = 51) # id = 99");

            script.AppendLine("surfaceByEdges(edges = [68, 72, 99, 77]) # id = 47");
            script.AppendLine("surfaceByEdges(edges = [70, 78, 98, 74]) # id = 48");

            // Edges 100 and 101 join the scaled corners 58 to 57 and 56 to 55 for surfaces 49 and
            // 50.
            script.AppendLine("line(startPoint = 58, endPoint = 57) # id = 100");
            script.AppendLine("line(startPoint = 56, endPoint = 55) # id = 101");

            script.AppendLine("surfaceByEdges(edges = [97, 93, 100, 92]) # id = 49");
            script.AppendLine("surfaceByEdges(edges = [101, 94, 96, 90]) # id = 50");

            // Edges 102 and 103 join the scaled corners 59 to 61 and 60 to 62 for surfaces 51 and
            // 52.
            script.AppendLine("line(startPoint = 59, endPoint = 61) # id = 102");
            script.AppendLine("line(startPoint = 60, endPoint = 62) # id = 103");

            script.AppendLine("surfaceByEdges(edges = [102, 80, 98, 75]) # id = 51");
            script.AppendLine("surfaceByEdges(edges = [82, 99, 76, 103]) # id = 52");

            // These diagonals split the scaled layers into the triangles of surfaces 53, 54, 56
            // and 57. Surface 55 uses edge 109 as one of its four sides.
            script.AppendLine("line(startPoint = 56, endPoint = 61) # id = 104");
            script.AppendLine("line(startPoint = 61, endPoint = 55) # id = 105");
            script.AppendLine("line(startPoint = 57, endPoint = 60) # id = 106");
            script.AppendLine("line(startPoint = 58, endPoint = 60) # id = 107");
            script.AppendLine("line(startPoint = 62, endPoint = 57) # id = 108");
            script.AppendLine("line(startPoint = 56, endPoint = 59) # id = 109");

            script.AppendLine("surfaceByEdges(edges = [106, 103, 108]) # id = 53");
            script.AppendLine("surfaceByEdges(edges = [100, 106, 107]) # id = 54");
            script.AppendLine("surfaceByEdges(edges = [91, 107, 83, 109]) # id = 55");
            script.AppendLine("surfaceByEdges(edges = [104, 102, 109]) # id = 56");
            script.AppendLine("surfaceByEdges(edges = [101, 105, 104]) # id = 57");

            // The third body is a box from x = -2 to -0.5, y = 2.5 to 5 and z = 0 to 2, with
            // corners 63 to 70. Point 71 at z = 1.5 is later joined to the four bottom corners,
            // and point 72 at z = 0.5 to the four top corners.
            script.AppendLine("point(location = [-0.5, 5, 0]) # id = 63");
            script.AppendLine("point(location = [-2, 5, 0]) # id = 64");
            script.AppendLine("point(location = [-2, 2.5, 0]) # id = 65");
            script.AppendLine("point(location = [-0.5, 2.5, 0]) # id = 66");
            script.AppendLine("point(location = [-2, 5, 2]) # id = 67");
            script.AppendLine("point(location = [-0.5, 5, 2]) # id = 68");
            script.AppendLine("point(location = [-0.5, 2.5, 2]) # id = 69");
            script.AppendLine("point(location = [-2, 2.5, 2]) # id = 70");
            script.AppendLine("point(location = [-1.5, 4, 1.5]) # id = 71");
            script.AppendLine("point(location = [-1.5, 3.5, 0.5]) # id = 72");

            // Edges 110 to 113 outline the bottom rectangle, 114 to 117 run from point 71 to its
            // corners, 118 to 125 do the same for the top and point 72, and 126 to 129 are the
            // vertical sides.
            script.AppendLine("line(startPoint = 63, endPoint = 64) # id = 110");
            script.AppendLine("line(startPoint = 64, endPoint = 65) # id = 111");
            script.AppendLine("line(startPoint = 65, endPoint = 66) # id = 112");
            script.AppendLine("line(startPoint = 66, endPoint = 63) # id = 113");
            script.AppendLine("line(startPoint = 71, endPoint = 66) # id = 114");
            script.AppendLine("line(startPoint = 71, endPoint = 65) # id = 115");
            script.AppendLine("line(startPoint = 71, endPoint = 64) # id = 116");
            script.AppendLine("line(startPoint = 63, endPoint = 71) # id = 117");
            script.AppendLine("line(startPoint = 68, endPoint = 69) # id = 118");
            script.AppendLine("line(startPoint = 69, endPoint = 70) # id = 119");
            script.AppendLine("line(startPoint = 70, endPoint = 67) # id = 120");
            script.AppendLine("line(startPoint = 67, endPoint = 68) # id = 121");
            script.AppendLine("line(startPoint = 72, endPoint = 67) # id = 122");
            script.AppendLine("line(startPoint = 72, endPoint = 70) # id = 123");
            script.AppendLine("line(startPoint = 72, endPoint = 69) # id = 124");
            script.AppendLine("line(startPoint = 68, endPoint = 72) # id = 125");
            script.AppendLine("line(startPoint = 70, endPoint = 65) # id = 126");
            script.AppendLine("line(startPoint = 66, endPoint = 69) # id = 127");
            script.AppendLine("line(startPoint = 63, endPoint = 68) # id = 128");
            script.AppendLine("line(startPoint = 64, endPoint = 67) # id = 129");

            // Surfaces 58 to 61 are the triangles through point 72, 62 to 65 the triangles through
            // point 71, and 66 to 69 the four rectangular sides. So top and bottom each become
            // four triangles that reach into the box.
            script.AppendLine("surfaceByEdges(edges = [123, 119, 124]) # id = 58");
            script.AppendLine("surfaceByEdges(edges = [122, 121, 125]) # id = 59");
            script.AppendLine("surfaceByEdges(edges = [122, 120, 123]) # id = 60");
            script.AppendLine("surfaceByEdges(edges = [124, 118, 125]) # id = 61");
            script.AppendLine("surfaceByEdges(edges = [111, 115, 116]) # id = 62");
            script.AppendLine("surfaceByEdges(edges = [116, 110, 117]) # id = 63");
            script.AppendLine("surfaceByEdges(edges = [115, 112, 114]) # id = 64");
            script.AppendLine("surfaceByEdges(edges = [117, 114, 113]) # id = 65");
            script.AppendLine("surfaceByEdges(edges = [129, 121, 128, 110]) # id = 66");
            script.AppendLine("surfaceByEdges(edges = [129, 120, 126, 111]) # id = 67");
            script.AppendLine("surfaceByEdges(edges = [127, 119, 126, 112]) # id = 68");
            script.AppendLine("surfaceByEdges(edges = [118, 127, 113, 128]) # id = 69");

            // The fourth body repeats the box at y = -0.5 to 1.5. Edge 130 creates points 73 and
            // 74, edges 131 and 132 add points 75 and 76 from their end triples, and edge 133
            // closes the bottom rectangle. The remaining points 77 to 82 are then placed
            // explicitly.
            script.AppendLine("line(startPoint = [-0.5, 1.5, 0], endPoint = [-2, 1.5, 0]) # id = 130");
            script.AppendLine("line(startPoint = 74, endPoint = [-2, -0.5, 0]) # id = 131");
            script.AppendLine("line(startPoint = 75, endPoint = [-0.5, -0.5, 0]) # id = 132");
            script.AppendLine("line(startPoint = 76, endPoint = 73) # id = 133");

            // Here the inner point joined to the top corners, 81, sits at z = 1.5, and the one
            // joined to the bottom corners, 82, sits at z = 0.5. This reverses the heights used
            // for points 71 and 72.
            script.AppendLine("point(location = [-2, 1.5, 2]) # id = 77");
            script.AppendLine("point(location = [-0.5, 1.5, 2]) # id = 78");
            script.AppendLine("point(location = [-0.5, -0.5, 2]) # id = 79");
            script.AppendLine("point(location = [-2, -0.5, 2]) # id = 80");
            script.AppendLine("point(location = [-1.3, 0.5, 1.5]) # id = 81");
            script.AppendLine("point(location = [-1.5, 0.5, 0.5]) # id = 82");
            script.AppendLine("line(startPoint = 78, endPoint = 79) # id = 134");
            script.AppendLine("line(startPoint = 79, endPoint = 80) # id = 135");
            script.AppendLine("line(startPoint = 80, endPoint = 77) # id = 136");
            script.AppendLine("line(startPoint = 77, endPoint = 78) # id = 137");
            script.AppendLine("line(startPoint = 81, endPoint = 80) # id = 138");
            script.AppendLine("line(startPoint = 81, endPoint = 79) # id = 139");
            script.AppendLine("line(startPoint = 78, endPoint = 81) # id = 140");
            script.AppendLine("line(startPoint = 77, endPoint = 81) # id = 141");
            script.AppendLine("line(startPoint = 74, endPoint = 82) # id = 142");
            script.AppendLine("line(startPoint = 82, endPoint = 75) # id = 143");
            script.AppendLine("line(startPoint = 82, endPoint = 76) # id = 144");
            script.AppendLine("line(startPoint = 73, endPoint = 82) # id = 145");
            script.AppendLine("line(startPoint = 74, endPoint = 77) # id = 146");
            script.AppendLine("line(startPoint = 73, endPoint = 78) # id = 147");
            script.AppendLine("line(startPoint = 80, endPoint = 75) # id = 148");
            script.AppendLine("line(startPoint = 76, endPoint = 79) # id = 149");

            // Surfaces 70 to 73 are the bottom triangles through point 82, 74 to 77 the top
            // triangles through point 81, and 78 to 81 the four sides.
            script.AppendLine("surfaceByEdges(edges = [145, 142, 130]) # id = 70");
            script.AppendLine("surfaceByEdges(edges = [145, 144, 133]) # id = 71");
            script.AppendLine("surfaceByEdges(edges = [142, 143, 131]) # id = 72");
            script.AppendLine("surfaceByEdges(edges = [143, 132, 144]) # id = 73");
            script.AppendLine("surfaceByEdges(edges = [139, 135, 138]) # id = 74");
            script.AppendLine("surfaceByEdges(edges = [140, 141, 137]) # id = 75");
            script.AppendLine("surfaceByEdges(edges = [140, 139, 134]) # id = 76");
            script.AppendLine("surfaceByEdges(edges = [136, 141, 138]) # id = 77");
            script.AppendLine("surfaceByEdges(edges = [148, 132, 149, 135]) # id = 78");
            script.AppendLine("surfaceByEdges(edges = [148, 131, 146, 136]) # id = 79");
            script.AppendLine("surfaceByEdges(edges = [146, 137, 147, 130]) # id = 80");
            script.AppendLine("surfaceByEdges(edges = [147, 134, 149, 133]) # id = 81");

            // All appended commands take effect only here, in the order they were appended.
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            // Fit-all runs after the script so the view can take in the newly created entities. It
            // is passed null as its parameter.
            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Click handler that scripts seven closed loops of four curves each: one of straight
        /// lines, two of revolved arcs joined by lines, one of translated arcs, and three of NURBS
        /// curve pairs joined at their ends. It does not read sender or e.
        /// </summary>
        public static void FourCurvesItem_Click(object sender, RoutedEventArgs e)
        {
            initClear();

            System.Text.StringBuilder script = new System.Text.StringBuilder();

            // Edges 1 to 4 run through points 1, 2, 3 and 4 and back to 1. Point 4 is at z = 1
            // while the others are at z = 0, so this loop does not lie in one plane.
            script.AppendLine("line(startPoint = [1, 0.5, 0], endPoint = [1.5, 0.5, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [1.5, 1, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1, 1, 1]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("point(location = [1, 1.5, 0]) # id = 5");
            // Revolves point 5 about center [1, 2, 0]. The ids used afterwards show that this adds
            // curve 5 ending at point 6, and the next rotate turns point 6 into curve 6 ending at
            // point 7.
            script.AppendLine("rotate(center = [1, 2, 0], startPoint = [1, 1.5, 0], endPoint = [1.4, 1.6, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [5])");
            script.AppendLine("rotate(center = [1, 2, 0], startPoint = [3.8, 1.3, 0], endPoint = [3.2, 3.3, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [6])");
            // The endPoint triple creates point 8, so edge 7 runs from 5 to 8 and edge 8 from 8 to
            // 7. With arcs 5 and 6 this closes a loop of four curves.
            script.AppendLine("line(startPoint = 5, endPoint = [1, 2, 1]) # id = 7");
            script.AppendLine("line(startPoint = 8, endPoint = 7) # id = 8");
            // Point 9 revolves into curve 9 ending at point 10, and point 11, directly above it at
            // z = 1, revolves into curve 10 ending at point 12. Edges 11 and 12 join the two arcs'
            // matching ends.
            script.AppendLine("point(location = [1, -1.5, 0]) # id = 9");
            script.AppendLine("rotate(center = [1.3, -1.6, 0], startPoint = [1.8, -2, 0], endPoint = [2, -0.5, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [9])");
            script.AppendLine("point(location = [1, -1.5, 1]) # id = 11");
            script.AppendLine("rotate(center = [2.1, -1.8, 0], startPoint = [3.2, -1.1, 0], endPoint = [2.5, -0.5, 0], copies = 1, collapse = \"False\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [11])");
            script.AppendLine("line(startPoint = 11, endPoint = 9) # id = 11");
            script.AppendLine("line(startPoint = 12, endPoint = 10) # id = 12");
            // Copies curves 10 and 9 by (0.3, -1.3, 0) with collapse False. The copies become
            // curves 13 and 14 with end points 13 to 16, which edges 15 and 16 then join.
            script.AppendLine("translate(startPoint = [1.1, -2, 0], endPoint = [1.4, -3.3, 0], copies = 1, collapse = \"False\", extrude = \"False\", curves = [10, 9])");
            script.AppendLine("line(startPoint = 13, endPoint = 16) # id = 15");
            script.AppendLine("line(startPoint = 14, endPoint = 15) # id = 16");
            // The through-points are given as coordinates, not ids. By the ids used next, each
            // call adds one curve and only its two end points: this one gives curve 17 with points
            // 17 and 18, and the next gives curve 18 with points 19 and 20. Edge 19 joins the two
            // start points and edge 20 the two end points.
            script.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[4, -3, 0],[3.4, -2.8, 0],[4.8, -2.2, 0],[3.7, -1.7, 0],[4.3, -1.2, 0]])");
            script.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[5.5, -1.8, 2],[3.8, -1.2, 2],[6.8, -0.8, 2],[5.8, -0.3, 2]])");
            script.AppendLine("line(startPoint = 17, endPoint = 19) # id = 19");
            script.AppendLine("line(startPoint = 20, endPoint = 18) # id = 20");
            // The same pattern with six and five through-points at z = 0 and z = 1 gives curves 21
            // and 22 and end points 21 to 24, joined by edges 23 and 24.
            script.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[4.3, 0, 0],[3.5, 0.7, 0],[4.9, 0.7, 0],[5.3, 2.4, 0],[3.7, 0.8, 0],[3.5, 0, 0]])");
            script.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[6.6, 0.4, 1],[6, 0.7, 1],[8, 1.3, 1],[6.6, 2, 1],[8.2, 2.4, 1]])");
            script.AppendLine("line(startPoint = 21, endPoint = 23) # id = 23");
            script.AppendLine("line(startPoint = 22, endPoint = 24) # id = 24");
            // Six and eight through-points at z = 0 and z = 2 give curves 25 and 26 and end points
            // 25 to 28. Edges 27 and 28 close the last loop.
            script.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[4.7, 3.6, 0],[3.7, 3.8, 0],[4.8, 4.4, 0],[5.3, 5.6, 0],[5.5, 3.6, 0],[6.5, 4.2, 0]])");
            script.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[7.2, 5.6, 2],[7.5, 5, 2],[7.9, 4.4, 2],[6.3, 3.6, 2],[9.8, 3.5, 2],[8.9, 4.9, 2],[9, 3.9, 2],[8, 5.4, 2]])");
            script.AppendLine("line(startPoint = 25, endPoint = 27) # id = 27");
            script.AppendLine("line(startPoint = 26, endPoint = 28) # id = 28");

            // As in the other handler, the script runs in one call before the view is fitted.
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            ViewFitAllCommand.Instance.Execute(null);
        }

    }
}
