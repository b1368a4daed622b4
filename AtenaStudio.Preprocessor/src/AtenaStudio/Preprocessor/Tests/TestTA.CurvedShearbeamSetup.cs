/*
 * Builds reinforced shear-beam test models by appending script commands to a StringBuilder and
 * passing the whole text to ScriptExecuteCommand.Instance.Execute. The three click handlers call
 * initClear and then create the same base geometry. That geometry is two profiles in the x–z plane
 * extruded 0.19 along y, a small solid on top, and rebar points and lines. The third handler also
 * adds copies of the curved underside. The helper methods add materials, element types and solver
 * settings. Because they refer to geometry by fixed numeric ids and to objects by name, they only
 * line up with the entities these scripts create, in this order.
 */
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor;
using CALMENO.GeometryLibrary;
using System.Text;
using System.Windows;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestTA
    {
        /// <summary>
        /// Rebuilds the base shear-beam geometry in one script, with two straight rebar lines at
        /// constant height z = 0.05.
        /// </summary>
        private static void CompositeLinesReinforcementsItem_Click(object sender, RoutedEventArgs e)
        {
            // initClear runs before any command is built, so the script's numbering starts from
            // the state that call leaves.
            initClear();
            var sb = new StringBuilder();
            // Defines the parameter diff = -0.15, which later coordinates use by quoting its name;
            // changing the equation moves every point written with "diff".
            sb.AppendLine(@"globalParameter(equation = ""diff = -0.15"") # id = 1");
            // Ids run in creation order within each entity kind, and the trailing "# id = N" notes
            // record the expected number. Inserting, removing or reordering a command shifts every
            // later numeric reference in this script and in the helper methods.
            sb.AppendLine(@"point(location = [0, 0, 0]) # id = 1");
            sb.AppendLine(@"point(location = [0, 0, 0.32]) # id = 2");
            sb.AppendLine(@"point(location = [1.275, 0, 0.32]) # id = 3");
            // With diff = -0.15 this point sits at [1.275, 0, -0.15], below the x axis, and serves
            // as the lower end of the curved underside.
            sb.AppendLine(@"point(location = [1.275, 0, ""diff""]) # id = 4");
            // Points 5 to 9 outline a 0.1 by 0.03 rectangle under the base line, from x 0.25 to
            // 0.35 and z 0 to -0.03. Point 8 is a midpoint on the lower edge.
            sb.AppendLine(@"point(location = [0.25, 0, 0]) # id = 5");
            sb.AppendLine(@"point(location = [0.35, 0, 0]) # id = 6");
            sb.AppendLine(@"point(location = [0.35, 0, -0.03]) # id = 7");
            sb.AppendLine(@"point(location = [0.3, 0, -0.03]) # id = 8");
            sb.AppendLine(@"point(location = [0.25, 0, -0.03]) # id = 9");
            // Points 10 and 11 mark a 0.1-wide strip on the top edge at z = 0.32, used later as
            // the footprint of the small top solid.
            sb.AppendLine(@"point(location = [1.06, 0, 0.32]) # id = 10");
            sb.AppendLine(@"point(location = [1.16, 0, 0.32]) # id = 11");
            sb.AppendLine(@"line(startPoint = 2, endPoint = 3) # id = 1");
            sb.AppendLine(@"line(startPoint = 3, endPoint = 4) # id = 2");
            sb.AppendLine(@"line(startPoint = 2, endPoint = 1) # id = 3");
            sb.AppendLine(@"line(startPoint = 5, endPoint = 6) # id = 4");
            sb.AppendLine(@"line(startPoint = 6, endPoint = 7) # id = 5");
            sb.AppendLine(@"line(startPoint = 7, endPoint = 8) # id = 6");
            sb.AppendLine(@"line(startPoint = 8, endPoint = 9) # id = 7");
            sb.AppendLine(@"line(startPoint = 9, endPoint = 5) # id = 8");
            // The inline end coordinate creates a new point instead of naming one. Since 11 points
            // exist already, it becomes point 12, which the curve below starts from.
            sb.AppendLine(@"line(startPoint = 1, endPoint = [0.5, 0, 0]) # id = 9");
            // Single-number lists refer to existing points, 12 and 4, and three-number lists are
            // coordinates. This cubic curve therefore runs from [0.5, 0, 0] through two interior
            // points to [1.275, 0, -0.15]. It takes line id 10, although it has no id note.
            sb.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[12],[0.7, 0, -0.019],[0.86, 0, -0.1],[4]])");
            sb.AppendLine("surfaceByEdges(edges = [1, 2, 10, 9, 3]) # id = 1");
            sb.AppendLine("surfaceByEdges(edges = [6, 7, 8, 4, 5]) # id = 2");
            sb.AppendLine("line(startPoint = 10, endPoint = 11) # id = 11");
            sb.AppendLine(@"translate(startPoint = [0, 0, 0], endPoint = [0, 0.19, 0], copies = 1, collapse = ""False"", extrude = ""True"", keepParametric = ""True"", createSurfaces = ""True"", createSolids = ""True"", curves = [11], surfaces = [1, 2])");
            // Lifts points 24, 23, 10 and 11 by 0.03, creating the vertical edges of the top
            // block. Points 23 and 24 come from the previous extrusion.
            sb.AppendLine(@"translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.03], copies = 1, collapse = ""False"", extrude = ""True"", keepParametric = ""True"", createSurfaces = ""False"", createSolids = ""False"", points = [24, 23, 10, 11])");
            // Placed at x = (1.06 + 1.16) / 2 = 1.11 and z = 0.32 + 0.03 = 0.35, the middle of the
            // block's upper edge.
            sb.AppendLine("point(location = [1.11, 0, 0.35]) # id = 29");
            // Moving point 29 by 0.095, half of the 0.19 width, creates point 30. The next step
            // moves point 30 by the same amount to give point 31 at y = 0.19.
            sb.AppendLine(@"translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = ""False"", extrude = ""True"", keepParametric = ""True"", createSurfaces = ""False"", createSolids = ""False"", points = [29])");
            sb.AppendLine(@"translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = ""False"", extrude = ""True"", keepParametric = ""True"", createSurfaces = ""False"", createSolids = ""False"", points = [30])");
            sb.AppendLine("line(startPoint = 25, endPoint = 27) # id = 41");
            sb.AppendLine("line(startPoint = 27, endPoint = 29) # id = 42");
            sb.AppendLine("line(startPoint = 29, endPoint = 28) # id = 43");
            sb.AppendLine("line(startPoint = 28, endPoint = 26) # id = 44");
            sb.AppendLine("line(startPoint = 26, endPoint = 31) # id = 45");
            sb.AppendLine("line(startPoint = 31, endPoint = 25) # id = 46");
            sb.AppendLine("surfaceByEdges(edges = [46, 35, 33, 36, 45]) # id = 16");
            sb.AppendLine("surfaceByEdges(edges = [46, 41, 42, 39, 40]) # id = 17");
            sb.AppendLine("surfaceByEdges(edges = [45, 40, 39, 43, 44]) # id = 18");
            sb.AppendLine("surfaceByEdges(edges = [44, 36, 32, 38]) # id = 19");
            sb.AppendLine("surfaceByEdges(edges = [43, 38, 11, 37, 42]) # id = 20");
            sb.AppendLine("surfaceByEdges(edges = [41, 37, 34, 35]) # id = 21");
            // Closes the top block from seven faces, including surface 15 from an earlier step.
            // The face set must enclose a volume for the solid to form.
            sb.AppendLine("solidBrep(surfaces = [18, 17, 20, 15, 21, 16, 19]) # id = 3");
            // Rebar end points sit 0.05 from the faces at y = 0 and y = 0.19 (0.19 − 0.05 = 0.14)
            // and 0.05 above z = 0.
            sb.AppendLine("point(location = [0.05, 0.14, 0.05]) # id = 32");
            sb.AppendLine("point(location = [0.05, 0.05, 0.05]) # id = 33");
            sb.AppendLine("point(location = [1.275, 0.14, 0.05]) # id = 34");
            sb.AppendLine("point(location = [1.275, 0.05, 0.05]) # id = 35");
            sb.AppendLine("line(startPoint = 32, endPoint = 34) # id = 49");
            sb.AppendLine("line(startPoint = 33, endPoint = 35) # id = 50");
            // The whole script runs as one Execute call, so the ids above depend only on the order
            // of lines in this text.
            ScriptExecuteCommand.Instance.Execute(sb.ToString());
        }

        /// <summary>
        /// Builds a script identical, command for command, to
        /// CompositeLinesReinforcementsItem_Click. An edit to one copy does not reach the other.
        /// </summary>
        private static void Nurbs_SingleLinesReinforcementsItem_Click(object sender, RoutedEventArgs e)
        {
            initClear();
            var sb = new StringBuilder();
            sb.AppendLine(@"globalParameter(equation = ""diff = -0.15"") # id = 1");
            sb.AppendLine(@"point(location = [0, 0, 0]) # id = 1");
            sb.AppendLine(@"point(location = [0, 0, 0.32]) # id = 2");
            sb.AppendLine(@"point(location = [1.275, 0, 0.32]) # id = 3");
            sb.AppendLine(@"point(location = [1.275, 0, ""diff""]) # id = 4");
            sb.AppendLine(@"point(location = [0.25, 0, 0]) # id = 5");
            sb.AppendLine(@"point(location = [0.35, 0, 0]) # id = 6");
            sb.AppendLine(@"point(location = [0.35, 0, -0.03]) # id = 7");
            sb.AppendLine(@"point(location = [0.3, 0, -0.03]) # id = 8");
            sb.AppendLine(@"point(location = [0.25, 0, -0.03]) # id = 9");
            sb.AppendLine(@"point(location = [1.06, 0, 0.32]) # id = 10");
            sb.AppendLine(@"point(location = [1.16, 0, 0.32]) # id = 11");
            sb.AppendLine(@"line(startPoint = 2, endPoint = 3) # id = 1");
            sb.AppendLine(@"line(startPoint = 3, endPoint = 4) # id = 2");
            sb.AppendLine(@"line(startPoint = 2, endPoint = 1) # id = 3");
            sb.AppendLine(@"line(startPoint = 5, endPoint = 6) # id = 4");
            sb.AppendLine(@"line(startPoint = 6, endPoint = 7) # id = 5");
            sb.AppendLine(@"line(startPoint = 7, endPoint = 8) # id = 6");
            sb.AppendLine(@"line(startPoint = 8, endPoint = 9) # id = 7");
            sb.AppendLine(@"line(startPoint = 9, endPoint = 5) # id = 8");
            sb.AppendLine(@"line(startPoint = 1, endPoint = [0.5, 0, 0]) # id = 9");
            sb.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[12],[0.7, 0, -0.019],[0.86, 0, -0.1],[4]])");
            sb.AppendLine("surfaceByEdges(edges = [1, 2, 10, 9, 3]) # id = 1");
            sb.AppendLine("surfaceByEdges(edges = [6, 7, 8, 4, 5]) # id = 2");
            sb.AppendLine("line(startPoint = 10, endPoint = 11) # id = 11");
            sb.AppendLine(@"translate(startPoint = [0, 0, 0], endPoint = [0, 0.19, 0], copies = 1, collapse = ""False"", extrude = ""True"", keepParametric = ""True"", createSurfaces = ""True"", createSolids = ""True"", curves = [11], surfaces = [1, 2])");
            sb.AppendLine(@"translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.03], copies = 1, collapse = ""False"", extrude = ""True"", keepParametric = ""True"", createSurfaces = ""False"", createSolids = ""False"", points = [24, 23, 10, 11])");
            sb.AppendLine("point(location = [1.11, 0, 0.35]) # id = 29");
            sb.AppendLine(@"translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = ""False"", extrude = ""True"", keepParametric = ""True"", createSurfaces = ""False"", createSolids = ""False"", points = [29])");
            sb.AppendLine(@"translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = ""False"", extrude = ""True"", keepParametric = ""True"", createSurfaces = ""False"", createSolids = ""False"", points = [30])");
            sb.AppendLine("line(startPoint = 25, endPoint = 27) # id = 41");
            sb.AppendLine("line(startPoint = 27, endPoint = 29) # id = 42");
            sb.AppendLine("line(startPoint = 29, endPoint = 28) # id = 43");
            sb.AppendLine("line(startPoint = 28, endPoint = 26) # id = 44");
            sb.AppendLine("line(startPoint = 26, endPoint = 31) # id = 45");
            sb.AppendLine("line(startPoint = 31, endPoint = 25) # id = 46");
            sb.AppendLine("surfaceByEdges(edges = [46, 35, 33, 36, 45]) # id = 16");
            sb.AppendLine("surfaceByEdges(edges = [46, 41, 42, 39, 40]) # id = 17");
            sb.AppendLine("surfaceByEdges(edges = [45, 40, 39, 43, 44]) # id = 18");
            sb.AppendLine("surfaceByEdges(edges = [44, 36, 32, 38]) # id = 19");
            sb.AppendLine("surfaceByEdges(edges = [43, 38, 11, 37, 42]) # id = 20");
            sb.AppendLine("surfaceByEdges(edges = [41, 37, 34, 35]) # id = 21");
            sb.AppendLine("solidBrep(surfaces = [18, 17, 20, 15, 21, 16, 19]) # id = 3");
            sb.AppendLine("point(location = [0.05, 0.14, 0.05]) # id = 32");
            sb.AppendLine("point(location = [0.05, 0.05, 0.05]) # id = 33");
            sb.AppendLine("point(location = [1.275, 0.14, 0.05]) # id = 34");
            sb.AppendLine("point(location = [1.275, 0.05, 0.05]) # id = 35");
            sb.AppendLine("line(startPoint = 32, endPoint = 34) # id = 49");
            sb.AppendLine("line(startPoint = 33, endPoint = 35) # id = 50");

            // Runs the full text at once; unlike the composite NURBS variant, nothing is executed
            // after it.
            ScriptExecuteCommand.Instance.Execute(sb.ToString());
        }

        /// <summary>
        /// Builds the same base geometry, but the rebars follow the curved underside. It then calls
        /// addShearbeamEnd and runs a second script that edits the reinforcement function.
        /// </summary>
        private static void Nurbs_CompositeReinforcementsItem_Click(object sender, RoutedEventArgs e)
        {
            initClear();
            var sb = new StringBuilder();
            sb.AppendLine(@"globalParameter(equation = ""diff = -0.15"") # id = 1");
            sb.AppendLine(@"point(location = [0, 0, 0]) # id = 1");
            sb.AppendLine(@"point(location = [0, 0, 0.32]) # id = 2");
            sb.AppendLine(@"point(location = [1.275, 0, 0.32]) # id = 3");
            sb.AppendLine(@"point(location = [1.275, 0, ""diff""]) # id = 4");
            sb.AppendLine(@"point(location = [0.25, 0, 0]) # id = 5");
            sb.AppendLine(@"point(location = [0.35, 0, 0]) # id = 6");
            sb.AppendLine(@"point(location = [0.35, 0, -0.03]) # id = 7");
            sb.AppendLine(@"point(location = [0.3, 0, -0.03]) # id = 8");
            sb.AppendLine(@"point(location = [0.25, 0, -0.03]) # id = 9");
            sb.AppendLine(@"point(location = [1.06, 0, 0.32]) # id = 10");
            sb.AppendLine(@"point(location = [1.16, 0, 0.32]) # id = 11");
            sb.AppendLine(@"line(startPoint = 2, endPoint = 3) # id = 1");
            sb.AppendLine(@"line(startPoint = 3, endPoint = 4) # id = 2");
            sb.AppendLine(@"line(startPoint = 2, endPoint = 1) # id = 3");
            sb.AppendLine(@"line(startPoint = 5, endPoint = 6) # id = 4");
            sb.AppendLine(@"line(startPoint = 6, endPoint = 7) # id = 5");
            sb.AppendLine(@"line(startPoint = 7, endPoint = 8) # id = 6");
            sb.AppendLine(@"line(startPoint = 8, endPoint = 9) # id = 7");
            sb.AppendLine(@"line(startPoint = 9, endPoint = 5) # id = 8");
            sb.AppendLine(@"line(startPoint = 1, endPoint = [0.5, 0, 0]) # id = 9");
            sb.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[12],[0.7, 0, -0.019],[0.86, 0, -0.1],[4]])");
            sb.AppendLine("surfaceByEdges(edges = [1, 2, 10, 9, 3]) # id = 1");
            sb.AppendLine("surfaceByEdges(edges = [6, 7, 8, 4, 5]) # id = 2");
            sb.AppendLine("line(startPoint = 10, endPoint = 11) # id = 11");
            sb.AppendLine(@"translate(startPoint = [0, 0, 0], endPoint = [0, 0.19, 0], copies = 1, collapse = ""False"", extrude = ""True"", keepParametric = ""True"", createSurfaces = ""True"", createSolids = ""True"", curves = [11], surfaces = [1, 2])");
            sb.AppendLine(@"translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.03], copies = 1, collapse = ""False"", extrude = ""True"", keepParametric = ""True"", createSurfaces = ""False"", createSolids = ""False"", points = [24, 23, 10, 11])");
            sb.AppendLine("point(location = [1.11, 0, 0.35]) # id = 29");
            sb.AppendLine(@"translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = ""False"", extrude = ""True"", keepParametric = ""True"", createSurfaces = ""False"", createSolids = ""False"", points = [29])");
            sb.AppendLine(@"translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = ""False"", extrude = ""True"", keepParametric = ""True"", createSurfaces = ""False"", createSolids = ""False"", points = [30])");
            sb.AppendLine("line(startPoint = 25, endPoint = 27) # id = 41");
            sb.AppendLine("line(startPoint = 27, endPoint = 29) # id = 42");
            sb.AppendLine("line(startPoint = 29, endPoint = 28) # id = 43");
            sb.AppendLine("line(startPoint = 28, endPoint = 26) # id = 44");
            sb.AppendLine("line(startPoint = 26, endPoint = 31) # id = 45");
            sb.AppendLine("line(startPoint = 31, endPoint = 25) # id = 46");
            sb.AppendLine("surfaceByEdges(edges = [46, 35, 33, 36, 45]) # id = 16");
            sb.AppendLine("surfaceByEdges(edges = [46, 41, 42, 39, 40]) # id = 17");
            sb.AppendLine("surfaceByEdges(edges = [45, 40, 39, 43, 44]) # id = 18");
            sb.AppendLine("surfaceByEdges(edges = [44, 36, 32, 38]) # id = 19");
            sb.AppendLine("surfaceByEdges(edges = [43, 38, 11, 37, 42]) # id = 20");
            sb.AppendLine("surfaceByEdges(edges = [41, 37, 34, 35]) # id = 21");
            sb.AppendLine("solidBrep(surfaces = [18, 17, 20, 15, 21, 16, 19]) # id = 3");
            sb.AppendLine("point(location = [0.05, 0.14, 0.05]) # id = 32");
            sb.AppendLine("point(location = [0.05, 0.05, 0.05]) # id = 33");
            // With diff = -0.15 the z value is 0.05 − 0.15 = -0.10, so these rebar ends sit 0.05
            // above the lowered end point 4, not at z = 0.05.
            sb.AppendLine(@"point(location = [1.275, 0.14, ""0.05+diff""]) # id = 34");
            sb.AppendLine(@"point(location = [1.275, 0.05, ""0.05+diff""]) # id = 35");
            // Copies curve 10 without extrusion. The offset from [1.275, 0, -0.15] to [1.275,
            // 0.05, -0.10] is (0, 0.05, 0.05), so the copy's end lands on point 35's location. The
            // copies take curve ids 47 and 48, just before the lines noted as 49 and 50.
            sb.AppendLine(@"translate(startPoint = [1.275, 0, ""diff""], endPoint = [1.275, 0.05, ""0.05+diff""], copies = 1, collapse = ""True"", extrude = ""False"", curves = [10])");
            // Same copy with offset (0, 0.14, 0.05), ending at point 34's location [1.275, 0.14,
            // -0.10].
            sb.AppendLine(@"translate(startPoint = [1.275, 0, ""diff""], endPoint = [1.275, 0.14, ""0.05+diff""], copies = 1, collapse = ""True"", extrude = ""False"", curves = [10])");
            // Joins each copied curve's start, points 36 and 38, to the straight rebar start
            // points 33 and 32. This gives two rebar runs, each a line followed by a curve.
            sb.AppendLine("line(startPoint = 36, endPoint = 33) # id = 49");
            sb.AppendLine("line(startPoint = 38, endPoint = 32) # id = 50");

            // The geometry script must run before addShearbeamEnd so that the ids that call refers
            // to already exist.
            ScriptExecuteCommand.Instance.Execute(sb.ToString());
            // Whatever addShearbeamEnd adds comes after the geometry and before the function edit
            // below.
            addShearbeamEnd();

            // Reuses the builder for a separate script. Without Clear, the geometry commands would
            // run a second time.
            sb.Clear();
            // Runs after addShearbeamEnd, so it changes row 3, column 1 of "3_Reinf_function" as
            // that call left it, setting it to 0.04.
            sb.AppendLine(@"functionRecordEdit(name = ""3_Reinf_function"", row = 3, col = 1, value = 0.04)");
            ScriptExecuteCommand.Instance.Execute(sb.ToString());
        }

        /// <summary>
        /// Defines the concrete, elastic, reinforcement and spring materials in one script. It
        /// overrides generated values by name, and the parameter names must match those the
        /// generators produce.
        /// </summary>
        private static void ShearBeam_Static_Materials2()
        {
            var sb = new StringBuilder();
            // The concrete is generated from the EuroCode 2 generator. Strength class and "Mean"
            // are set before materialGeneratorRun so that the run uses them.
            sb.AppendLine(@"material(name = ""Concrete1"", prototype = ""CC3DNonLinCementitious2"", generator = ""EuroCode 2"")");
            sb.AppendLine(@"materialGeneratorEdit(material = ""Concrete1"", parameter = ""StrengthClass"", value = ""20/25"")");
            sb.AppendLine(@"materialGeneratorEdit(material = ""Concrete1"", parameter = ""GenerateFor"", value = ""Mean"")");
            // The materialEdit lines come after the generator run and overwrite the generated
            // values with fixed ones: E = 31720 MPa, Ft = 1.64 MPa, Fc = -28.48 MPa, and Fc
            // reduction 0.8.
            sb.AppendLine(@"materialGeneratorRun(material = ""Concrete1"")");
            sb.AppendLine(@"materialEdit(name = ""Concrete1"", parameter = ""Young's modulus"", value = 31720, unit = ""MPa"")");
            sb.AppendLine(@"materialEdit(name = ""Concrete1"", parameter = ""Tension strength Ft"", value = 1.64, unit = ""MPa"")");
            // Compression strength is given as a negative number, matching a sign convention where
            // compression is negative.
            sb.AppendLine(@"materialEdit(name = ""Concrete1"", parameter = ""Compression strength Fc"", value = -28.48, unit = ""MPa"")");
            sb.AppendLine(@"materialEdit(name = ""Concrete1"", parameter = ""Fc reduction"", value = 0.8)");
            // Elastic1 is given E = 200 GPa after its generator run.
            sb.AppendLine(@"material(name = ""Elastic1"", prototype = ""Elastic"", generator = ""Main"")");
            sb.AppendLine(@"materialGeneratorRun(material = ""Elastic1"")");
            sb.AppendLine(@"materialEdit(name = ""Elastic1"", parameter = ""Young's modulus"", value = 200, unit = ""GPa"")");
            // Reinforcement1 uses E = 208 GPa. Its stress–strain records are in
            // "3_Reinf_function", edited below.
            sb.AppendLine(@"material(name = ""Reinforcement1"", prototype = ""CCReinforcement"", generator = ""EuroCode 2"")");
            sb.AppendLine(@"materialGeneratorRun(material = ""Reinforcement1"")");
            sb.AppendLine(@"materialEdit(name = ""Reinforcement1"", parameter = ""Young's modulus"", value = 208, unit = ""GPa"")");
            // Rows 2 and 3 both hold 560 MPa in column 2, so the curve is flat between their
            // strains.
            sb.AppendLine(@"functionRecordEdit(name = ""3_Reinf_function"", row = 2, col = 2, value = 560, unit = ""MPa"")");
            sb.AppendLine(@"functionRecordEdit(name = ""3_Reinf_function"", row = 3, col = 2, value = 560, unit = ""MPa"")");
            // The row 2 strain equals yield stress over modulus: 560 MPa / 208000 MPa ≈ 0.002692.
            // Changing E or the 560 MPa stress without recomputing this value bends the elastic
            // branch.
            sb.AppendLine(@"functionRecordEdit(name = ""3_Reinf_function"", row = 2, col = 1, value = 0.002692)");
            // Row 3 holds the stress at 560 MPa up to strain 1. The composite NURBS handler later
            // sets this same cell to 0.04.
            sb.AppendLine(@"functionRecordEdit(name = ""3_Reinf_function"", row = 3, col = 1, value = 1)");
            // Spring 1 is created with the generator's values only, with no edits.
            sb.AppendLine(@"material(name = ""Spring 1"", prototype = ""Spring"", generator = ""Main"")");
            sb.AppendLine(@"materialGeneratorRun(material = ""Spring 1"")");
            // All four materials are created in one Execute call, before ShearBeam_BETypes2 can
            // reference Concrete1 and Reinforcement1.
            ScriptExecuteCommand.Instance.Execute(sb.ToString());
        }

        /// <summary>
        /// Creates three element types and assigns them to geometry by id. It expects solids 1 to 3
        /// and curves 47 to 50 from the geometry scripts and the materials from
        /// ShearBeam_Static_Materials2.
        /// </summary>
        private static void ShearBeam_BETypes2()
        {
            var sb = new StringBuilder();
            // Each type is created under a default name and then renamed through its "Name"
            // parameter. Commands after the rename must use the new name.
            sb.AppendLine(@"elementType(name = ""Beam 1"", type = ""BeamType"", material = ""Concrete1"")");
            sb.AppendLine(@"elementTypeEdit(name = ""Beam 1"", parameter = ""Subtype"", value = ""Beam"")");
            sb.AppendLine(@"elementTypeEdit(name = ""Beam 1"", parameter = ""Name"", value = ""Shear beam"")");
            // Uses the new name "Shear beam" and assigns solid 1, the extruded main profile.
            sb.AppendLine(@"elementTypeToGeometryAssign(name = ""Shear beam"", solids = 1)");
            sb.AppendLine(@"elementType(name = ""Plate 1"", type = ""PlateType"", material = ""Concrete1"")");
            sb.AppendLine(@"elementTypeEdit(name = ""Plate 1"", parameter = ""Subtype"", value = ""BasePlate"")");
            sb.AppendLine(@"elementTypeEdit(name = ""Plate 1"", parameter = ""Name"", value = ""Plates"")");
            // Solids 2 and 3 are the extruded small rectangle and the top block built with
            // solidBrep.
            sb.AppendLine(@"elementTypeToGeometryAssign(name = ""Plates"", solids = [2, 3])");
            // The bond type is set while the type is still called "Bar 1". The next line renames
            // it, and the diameter edit already uses "Rebars".
            sb.AppendLine(@"elementType(name = ""Bar 1"", type = ""BarType"", material = ""Reinforcement1"")");
            sb.AppendLine(@"elementTypeEdit(name = ""Bar 1"", parameter = ""ReBondType"", value = ""PerfectBond"")");
            sb.AppendLine(@"elementTypeEdit(name = ""Bar 1"", parameter = ""Name"", value = ""Rebars"")");
            // Sets the profile diameter of the rebar type to 0.026, using its new name.
            sb.AppendLine(@"elementTypeEdit(name = ""Rebars"", parameter = ""ProfileDiameter"", value = 0.026)");
            sb.AppendLine(@"elementTypeToGeometryAssign(name = ""Rebars"", curves = [47, 48, 49, 50])");
            ScriptExecuteCommand.Instance.Execute(sb.ToString());
        }

        /// <summary>
        /// Creates nine solution parameter sets with ids 1 to 9. Each uses an iteration limit of 40
        /// and differs in accuracy factor, linear solver or solution method.
        /// </summary>
        private static void ShearBeam_SolutionParameters2()
        {
            var sb = new StringBuilder();
            // Set 1 keeps the default solver and switches the method subtype to "FullNR", using
            // the iteration with the lowest error.
            sb.AppendLine(@"solutionParameters(name = ""Solution parameters 1"") # id = 1");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 1"", parameter = ""Description"", value = ""This is programmatically generated testing SolutionParameters 1."")");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 1"", parameter = ""IterationLimit"", value = 40)");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 1"", parameter = ""ExtendAccuracyFactor"", value = 1)");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 1"", parameter = ""SolutionMethodSubtype"", value = ""FullNR"")");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 1"", parameter = ""UseIterationWithLowestError"", value = ""True"")");
            sb.AppendLine(@"solutionParameters(name = ""Solution parameters 2"") # id = 2");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 2"", parameter = ""Description"", value = ""This is programmatically generated testing SolutionParameters 2."")");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 2"", parameter = ""IterationLimit"", value = 40)");
            // Set 2 changes only the linear solver and keeps the default accuracy factor, unlike
            // sets 3 to 9. In those sets the factor equals the set number.
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 2"", parameter = ""LinearSolver"", value = ""DCG"")");
            sb.AppendLine(@"solutionParameters(name = ""Solution parameters 3"") # id = 3");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 3"", parameter = ""Description"", value = ""This is programmatically generated testing SolutionParameters 3."")");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 3"", parameter = ""IterationLimit"", value = 40)");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 3"", parameter = ""ExtendAccuracyFactor"", value = 3)");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 3"", parameter = ""LinearSolver"", value = ""DCGN"")");
            sb.AppendLine(@"solutionParameters(name = ""Solution parameters 4"") # id = 4");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 4"", parameter = ""Description"", value = ""This is programmatically generated testing SolutionParameters 4."")");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 4"", parameter = ""IterationLimit"", value = 40)");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 4"", parameter = ""ExtendAccuracyFactor"", value = 4)");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 4"", parameter = ""LinearSolver"", value = ""ICCG"")");
            sb.AppendLine(@"solutionParameters(name = ""Solution parameters 5"") # id = 5");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 5"", parameter = ""Description"", value = ""This is programmatically generated testing SolutionParameters 5."")");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 5"", parameter = ""IterationLimit"", value = 40)");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 5"", parameter = ""ExtendAccuracyFactor"", value = 5)");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 5"", parameter = ""LinearSolver"", value = ""LU"")");
            sb.AppendLine(@"solutionParameters(name = ""Solution parameters 6"") # id = 6");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 6"", parameter = ""Description"", value = ""This is programmatically generated testing SolutionParameters 6."")");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 6"", parameter = ""IterationLimit"", value = 40)");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 6"", parameter = ""ExtendAccuracyFactor"", value = 6)");
            // Sets 6 to 9 use "ArcLength". Set 6 keeps the default linear solver, while sets 7 to
            // 9 pair it with DCG, LUCN and ICCG.
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 6"", parameter = ""SolutionMethod"", value = ""ArcLength"")");
            sb.AppendLine(@"solutionParameters(name = ""Solution parameters 7"") # id = 7");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 7"", parameter = ""Description"", value = ""This is programmatically generated testing SolutionParameters 7."")");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 7"", parameter = ""IterationLimit"", value = 40)");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 7"", parameter = ""ExtendAccuracyFactor"", value = 7)");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 7"", parameter = ""SolutionMethod"", value = ""ArcLength"")");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 7"", parameter = ""LinearSolver"", value = ""DCG"")");
            sb.AppendLine(@"solutionParameters(name = ""Solution parameters 8"") # id = 8");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 8"", parameter = ""Description"", value = ""This is programmatically generated testing SolutionParameters 8."")");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 8"", parameter = ""IterationLimit"", value = 40)");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 8"", parameter = ""ExtendAccuracyFactor"", value = 8)");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 8"", parameter = ""SolutionMethod"", value = ""ArcLength"")");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 8"", parameter = ""LinearSolver"", value = ""LUCN"")");
            sb.AppendLine(@"solutionParameters(name = ""Solution parameters 9"") # id = 9");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 9"", parameter = ""Description"", value = ""This is programmatically generated testing SolutionParameters 9."")");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 9"", parameter = ""IterationLimit"", value = 40)");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 9"", parameter = ""ExtendAccuracyFactor"", value = 9)");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 9"", parameter = ""SolutionMethod"", value = ""ArcLength"")");
            sb.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 9"", parameter = ""LinearSolver"", value = ""ICCG"")");



            // All nine sets are created in one Execute call. Later commands can refer to them by
            // name or by ids 1 to 9 only after this runs.
            ScriptExecuteCommand.Instance.Execute(sb.ToString());
        }
    }
}
