/*
 * Tests that build command scripts for models with several objects of one kind, write the task's
 * INP through TaskInpAndRun.writeInp and search the text with string and regex asserts. Some tests
 * then read DataCenter.Instance for the ids that were actually given, so the expected lines can be
 * formed from them. Three private helpers build the common scripts. beamsOnTwoLines and
 * loadInSecondInterval only return script text. barsInBox runs the base model at once, then counts
 * its curves to know which ids the new lines will take. Each test starts from the state
 * CommonUnitTestsClass sets up and tears down around it.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.UnitTests.Common;

namespace AtenaStudio.Preprocessor.UnitTests.InpWriting
{
    /// <summary>
    /// The task's INP (as TaskInpAndRun writes it) of models holding several of each kind: copies,
    /// two types of a kind, named contacts.
    /// </summary>
    [TestClass]
    public class InpSeveralOfEachKind
    {
        public TestContext TestContext { get; set; }

        /// <summary>
        /// Runs once for the class; the TestContext argument is not read.
        /// </summary>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Runs before each test, so ids such as curves 1 and 2 or solid 1 start anew in every
        /// test.
        /// </summary>
        [TestInitialize]
        public void TestInitialize()
        {
            CommonUnitTestsClass.TestInitialize(true);
        }

        /// <summary>
        /// Runs after each test, whether it passed or failed.
        /// </summary>
        [TestCleanup]
        public void TestCleanup()
        {
            CommonUnitTestsClass.TestCleanup();
        }

        [TestMethod]
        public void TwoBarTypes_EachCurveIsWrittenOnceUnderItsOwnType()
        {
            // The second bar is a new type of the same steel, so the two bars differ only by type.
            string inp = TaskInpAndRun.writeInp(barsInBox("elementType(name = \"Bar 2\", type = \"BarType\", material = \"Steel\")"));

            // Exactly one group line per type shows that neither curve was written twice or under
            // the other bar type.
            Assert.AreEqual(1, Regex.Matches(inp, @"ELEMENT GROUP ID \d+ NAME ""Bar 1"" ").Count);
            Assert.AreEqual(1, Regex.Matches(inp, @"ELEMENT GROUP ID \d+ NAME ""Bar 2"" ").Count);
        }

        [TestMethod]
        public void CopiedSpringAndBarTypes_WriteTheirOwnIdsNamesAndFlags()
        {
            // A point spring on point 1 with springs 1 and 2 given a material, copied (as the
            // Copy button of its table) onto point 2 with its spring 2 switched on; a bar copied
            // onto the second line.
            StringBuilder script = barsInBox("elementTypeCopy(name = \"Bar 1\", newName = \"Bar 2\")");
            script.AppendLine(@"material(name = ""Spring"", prototype = ""Spring"", generator = ""Main"")");
            script.AppendLine(@"elementType(name = ""Spring"", type = ""SpringPointType"", material = ""Spring"")");
            // Both spring materials are set before the assignment and the copy, so the copy starts
            // with them.
            script.AppendLine(@"elementGeometryMaterialSet(name = ""Spring"", parameter = ""Material1"", material = ""Spring"")");
            script.AppendLine(@"elementGeometryMaterialSet(name = ""Spring"", parameter = ""Material2"", material = ""Spring"")");
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Spring"", points = [1])");
            script.AppendLine(@"elementTypeCopy(name = ""Spring"", newName = ""Spring copy"")");
            // Only the copy gets spring 2 switched on; the original keeps what it had.
            script.AppendLine(@"elementGeometryEdit(name = ""Spring copy"", parameter = ""ActivateSpring2"", value = ""True"")");
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Spring copy"", points = [2])");
            string inp = TaskInpAndRun.writeInp(script);

            var spring = DataCenter.Instance.ElementTypes.Single(t => t.Name == "Spring copy");
            // A spring's geometry ids are its type id times 10000 plus the spring's number. For
            // type id 3 that gives 30001 and 30002, named "SE #3 Spring copy 1" and "… 2".
            StringAssert.Contains(inp, $"GEOMETRY ID {spring.Id * 10000 + 1} NAME \"SE #{spring.Id} Spring copy 1\"");
            StringAssert.Contains(inp, $"GEOMETRY ID {spring.Id * 10000 + 2} NAME \"SE #{spring.Id} Spring copy 2\"");
            var bar = DataCenter.Instance.ElementTypes.Single(t => t.Name == "Bar 2");
            // The bar's geometry id is read from GeometryInpId rather than derived, and its name
            // takes the "RE #id" prefix.
            StringAssert.Contains(inp, $"GEOMETRY ID {bar.GeometryInpId} NAME \"RE #{bar.Id} Bar 2\"");
        }

        [TestMethod]
        public void CopiedBondedBarWithAging_WritesItsAgingFunction()
        {
            // A bonded bar with aging switched on, copied (as the Copy button of its table) onto
            // the second line.
            string inp = TaskInpAndRun.writeInp(barsInBox(
                "elementTypeEdit(name = \"Bar 1\", parameter = \"ReBondType\", value = \"Bond\")\n" +
                "elementGeometryEdit(name = \"Bar 1\", parameter = \"IsActiveAging\", value = \"True\")\n" +
                "elementTypeCopy(name = \"Bar 1\", newName = \"Bar 2\")"));

            var bar = DataCenter.Instance.ElementTypes.Single(t => t.Name == "Bar 2");
            // [^;]* cannot cross a ';', so FUNCTION AGING must follow Bar 2's own geometry name
            // before a semicolon comes, not appear in another block.
            StringAssert.Matches(inp, new Regex($@"GEOMETRY ID {bar.GeometryInpId} NAME ""RE #{bar.Id} Bar 2""[^;]*FUNCTION AGING "));
        }

        [TestMethod]
        public void BondedBarWithAging_KeepsItAfterItsBondTypeChanges()
        {
            // Changing the bond type makes a new geometry, which takes the old one's properties.
            string inp = TaskInpAndRun.writeInp(barsInBox(
                "elementTypeEdit(name = \"Bar 1\", parameter = \"ReBondType\", value = \"Bond\")\n" +
                "elementGeometryEdit(name = \"Bar 1\", parameter = \"IsActiveAging\", value = \"True\")\n" +
                "elementTypeEdit(name = \"Bar 1\", parameter = \"ReBondType\", value = \"CyclicBond\")"));

            var bar = DataCenter.Instance.ElementTypes.Single(t => t.Name == "Bar 1");
            StringAssert.Matches(inp, new Regex($@"GEOMETRY ID {bar.GeometryInpId} NAME ""RE #{bar.Id} Bar 1""[^;]*FUNCTION AGING "));
        }

        [TestMethod]
        public void NamedBeamShellContact_WritesItsRowsDistance()
        {
            // A row of Project settings > Fixed beam-shell contacts, and a beam-to-solid contact
            // of that name on the box's base (the static surface list offers it).
            StringBuilder script = TaskInpAndRun.modelScript();
            // A contact row named "Near" with a distance of 0.02 m; the condition below refers to
            // it by that name.
            script.AppendLine(@"projectFixed1dBeam2dShellAdd(contactName = ""Near"", distance = 0.02, radius = 0.5, outsideElement = 0.01, unit = ""m"")");
            script.AppendLine(@"loadCase(name = ""Contacts"", loadType = ""General"", loadCategory = ""Undefined"")");
            script.AppendLine(@"condition(name = ""Beam contact"", subjectType = ""Surface"", conditionType = ""Fixed1dBeamToSolid"", loadCase = ""Contacts"")");
            script.AppendLine(@"conditionEdit(name = ""Beam contact"", parameter = ""ContactName"", value = ""Near"")");
            script.AppendLine(@"conditionToGeometryAssign(name = ""Beam contact"", surfaces = [1])");
            // The load case is added to the interval that modelScript's task defines, so the
            // condition is part of the task being written.
            script.AppendLine(@"intervalLoadCasesAdd(task = ""Task"", interval = ""Interval 1"", loadCases = ""Contacts"")");
            string inp = TaskInpAndRun.writeInp(script);

            // The row's distance must appear as the MAX_DISTANCE value.
            StringAssert.Contains(inp, "MAX_DISTANCE 0.02 ");
        }

        [TestMethod]
        public void Beam1dTypeInTwoDirections_EachGeometryGroupsItsOwnCurve()
        {
            // Curve 2 gets a user-defined V3 of (0, 1, 0) while curve 1 keeps its own, so one type
            // holds two orientations.
            string inp = TaskInpAndRun.writeInp(beamsOnTwoLines(
                "curvesBeamVectorChange(curves = 2, mode = \"UserDefined\", manualV3 = [0, 1, 0])\n"));

            // The GEOMETRY id of every "Beam" group line is captured. Two distinct ids mean each
            // orientation got its own geometry.
            var geometries = Regex.Matches(inp, @"ELEMENT GROUP ID \d+ NAME ""Beam"" TYPE \d+ MATERIAL \d+ GEOMETRY (\d+) ")
                .Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToList();
            Assert.AreEqual(2, geometries.Count);
        }

        [TestMethod]
        public void Two3dBeamTypesWithEdgesFromSurfaces_EachNamesItsOwnWrittenSelections()
        {
            // The box and its copy beside it (solid 2), each under its own 3D beam type, oriented
            // by its front face (at its least y) and its top face.
            ScriptExecuteCommand.Instance.Execute(TaskInpAndRun.modelScript(
                "translate(startPoint = [0, 0, 0], endPoint = [0, 1, 0], copies = 1, collapse = \"False\", extrude = \"False\", solids = [1])\n").ToString());
            // face picks the one surface whose outer vertices all fit. When top is false, they
            // must all lie at y = y0 within 1e-9. When top is true, they need z > 0.2 and y0 ≤ y ≤
            // y0 + 0.4 with the same tolerance. For example, face(1, true) accepts only vertices
            // with y from 1 to 1.4. Single throws unless exactly one surface matches.
            int face(double y0, bool top) => DataCenter.Instance.GmSurfaces.Single(s => s.OuterBoundary.Vertices.All(p =>
                top ? p.Z > 0.2 && p.Y >= y0 - 1e-9 && p.Y <= y0 + 0.4 + 1e-9 : System.Math.Abs(p.Y - y0) < 1e-9)).Id;
            var script = new StringBuilder();
            // Each tuple gives a type name and the solid it is assigned to, so each box has its
            // own 3D beam type.
            foreach (var (name, solid) in new[] { ("Beam A", 1), ("Beam B", 2) })
            {
                script.AppendLine($"elementType(name = \"{name}\", type = \"BeamType\", material = \"Concrete\")");
                script.AppendLine($"elementGeometryChange(name = \"{name}\", geometryType = \"GeometryBeam3D\")");
                script.AppendLine($"elementTypeToGeometryAssign(name = \"{name}\", solids = [{solid}])");
            }
            // The None modes leave V1 and V3 as they are. The front and top lists follow the order
            // of the solids, 1 then 2.
            script.AppendLine($"solidsBeamVectorsChange(solids = [1, 2], modeV1 = None, vectorV1 = None, modeV3 = None, vectorV3 = None, frontSurfaces = [{face(0, false)}, {face(1, false)}], topSurfaces = [{face(0, true)}, {face(1, true)}])");
            string inp = TaskInpAndRun.writeInp(script);

            // For each 3D beam type, its RT selection must be referenced by name, and both its RT
            // and RB selections must be defined at the start of a line; (?m) makes ^ match at
            // every line start.
            foreach (var type in DataCenter.Instance.ElementTypes.BEBeamTypes)
            {
                StringAssert.Contains(inp, $"R_EDGE_TOP_FRONT_NODES_SELECTION \"SelectionBeamCurvesRT{type.Id}\"");
                StringAssert.Matches(inp, new Regex($"(?m)^SELECTION \"SelectionBeamCurvesRT{type.Id}\""));
                StringAssert.Matches(inp, new Regex($"(?m)^SELECTION \"SelectionBeamCurvesRB{type.Id}\""));
            }
        }

        [TestMethod]
        public void TwoShellTypesOnOneSteel_EachSmearedReinforcementHasItsOwnIdAndAWrittenFunction()
        {
            // Two squares side by side, one under a slab and one under a wall of 2D shell
            // geometry, each with a reinforcement layer of the same steel.
            var script = new StringBuilder();
            // Two unit squares, one at x = 0 and one at x = 3, so they do not touch.
            foreach (int x in new[] { 0, 3 })
            {
                // Points and curves 1 to 4, then 5 to 8.
                int n = x > 0 ? 4 : 0;
                script.AppendLine($"line(startPoint = [{x}, 0, 0], endPoint = [{x + 1}, 0, 0])");
                // The line starts at point n + 2, the end of the previous line (point 6 when n =
                // 4), so the edges chain.
                script.AppendLine($"line(startPoint = {n + 2}, endPoint = [{x + 1}, 1, 0])");
                script.AppendLine($"line(startPoint = {n + 3}, endPoint = [{x}, 1, 0])");
                // Closes the square back onto its first point, n + 1.
                script.AppendLine($"line(startPoint = {n + 4}, endPoint = {n + 1})");
                script.AppendLine($"surfaceByEdges(edges = [{n + 1}, {n + 2}, {n + 3}, {n + 4}])");
            }
            script.AppendLine(@"material(name = ""Concrete"", prototype = ""Elastic"", generator = ""Main"")");
            script.AppendLine(@"materialGeneratorRun(material = ""Concrete"")");
            script.AppendLine(@"material(name = ""Steel"", prototype = ""Elastic"", generator = ""Main"")");
            foreach (var (name, surface) in new[] { ("Slab", 1), ("Wall", 2) })
            {
                // The type name doubles as the type's prefix, giving SlabType and WallType.
                script.AppendLine($"elementType(name = \"{name}\", type = \"{name}Type\", material = \"Concrete\")");
                script.AppendLine($"elementTypeEdit(name = \"{name}\", parameter = \"TargetGmType\", value = \"Surface\")");
                script.AppendLine($"elementGeometryChange(name = \"{name}\", geometryType = \"GeometryShell2D\")");
                // Each type gets its own reinforcement layer, both of the same Steel material.
                script.AppendLine($"elementGeometryReinfLayerAdd(name = \"{name}\", material = \"Steel\")");
                script.AppendLine($"elementTypeToGeometryAssign(name = \"{name}\", surfaces = [{surface}])");
            }
            script.AppendLine(@"solutionParameters(name = ""Newton-Raphson"")");
            script.AppendLine(@"task(name = ""Task"")");
            script.AppendLine(@"interval(task = ""Task"", interval = ""Interval 1"")");
            script.AppendLine(@"intervalParametersSet(task = ""Task"", interval = ""Interval 1"", parameters = ""Newton-Raphson"")");
            string inp = TaskInpAndRun.writeInp(script);

            // Captures the id of every smeared-reinforcement material block whose name is R
            // followed by digits.
            var ids = Regex.Matches(inp, @"MATERIAL ID (\d+) NAME ""R\d+"" TYPE ""CCSmearedReinf""")
                .Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.AreEqual(2, ids.Count);
            // Two layers must give two blocks with two different ids, even though both use one
            // steel.
            Assert.AreEqual(2, ids.Distinct().Count(), "One smeared-reinforcement id is defined twice.");
            // Finds a FUNCTION reference at the start of a line indented by three spaces, then
            // requires that function's own definition to be written.
            Match function = Regex.Match(inp, @"\n   FUNCTION (\d+)\s");
            Assert.IsTrue(function.Success);
            StringAssert.Contains(inp, $"FUNCTION ID {function.Groups[1].Value} ", "The smeared reinforcement's stress-strain law is not written.");
        }

        [TestMethod]
        public void SpringOnABeamsCurve_TheCurveIsMeshedInTheBeamGroup()
        {
            // The springs go on curves 1 and 2, which the beam type already holds.
            string inp = TaskInpAndRun.writeInp(beamsOnTwoLines(
                "material(name = \"Spring\", prototype = \"Spring\", generator = \"Main\")\n" +
                "elementType(name = \"Line spring\", type = \"SpringCurveType\", material = \"Spring\")\n" +
                "elementGeometryMaterialSet(name = \"Line spring\", parameter = \"Material1\", material = \"Spring\")\n" +
                "elementTypeToGeometryAssign(name = \"Line spring\", curves = [1, 2])\n"));

            // The beam group's id is taken from its group line, then an output line for that group
            // id must be present.
            Match beam = Regex.Match(inp, @"ELEMENT GROUP ID (\d+) NAME ""Beam"" ");
            Assert.IsTrue(beam.Success);
            StringAssert.Contains(inp, $" elemgroup {beam.Groups[1].Value} output yes");
        }

        [TestMethod]
        public void InterfaceMaterialOfAnUnassigned2dType_IsWrittenIn3d()
        {
            // The 2D interface type is created but never assigned, in the 3D model of modelScript.
            string inp = TaskInpAndRun.writeInp(TaskInpAndRun.modelScript(TaskInpAndRun.YoungConcrete +
                "material(name = \"Interface\", prototype = \"Interface\", generator = \"Main\")\n" +
                "elementType(name = \"Joint\", type = \"Interface2D\", material = \"Interface\")\n"));

            Material material = DataCenter.Instance.Materials.Single(m => m.Name == "Interface");
            // GetInpId gives the material's id for each idealisation. The 3D block must be
            // written, and the plane-stress block must not be.
            StringAssert.Contains(inp, $"MATERIAL ID {material.GetInpId(IdealisationType.THREE_D)} NAME \"Interface\"");
            Assert.IsFalse(inp.Contains($"MATERIAL ID {material.GetInpId(IdealisationType.PLANE_STRESS)} "), "No assigned type names the plane-stress block.");
        }

        [TestMethod]
        public void Unassigned3dBeamType_IsNotPrepared()
        {
            // A 3D beam type that is created but never assigned.
            string inp = TaskInpAndRun.writeInp(TaskInpAndRun.modelScript(TaskInpAndRun.YoungConcrete +
                "elementType(name = \"Beam\", type = \"BeamType\", material = \"Concrete\")\n" +
                "elementGeometryChange(name = \"Beam\", geometryType = \"GeometryBeam3D\")\n"));

            Assert.IsFalse(inp.Contains("PREPARE_CALCULATION"));
        }

        [TestMethod]
        public void UnassignedBondedBarType_IsNotWritten()
        {
            // Beside two assigned bars, so that the reinforcement section is written.
            string inp = TaskInpAndRun.writeInp(barsInBox("elementType(name = \"Bar 2\", type = \"BarType\", material = \"Steel\")")
                .AppendLine("elementType(name = \"Bar\", type = \"BarType\", material = \"Concrete\")")
                .AppendLine("elementTypeEdit(name = \"Bar\", parameter = \"ReBondType\", value = \"Bond\")"));

            // "Bar" is the only bonded type, so any slip function would come from it.
            Assert.IsFalse(inp.Contains("FUNCTION SLIP"), "The bar's bond function is not written.");
        }

        [TestMethod]
        public void LoadCaseWithStepNumbersInTheSecondInterval_IsWritten()
        {
            // Step numbers "1" for the load case in the second interval only.
            string inp = TaskInpAndRun.writeInp(loadInSecondInterval(
                "intervalLoadCaseEdit(task = \"Task\", interval = \"Interval 2\", loadCase = \"Load\", parameter = \"StepNumbersText\", value = \"1\")\n"));

            StringAssert.Matches(inp, new Regex(@"Load CASE ID \d+ NAME ""Load"" "));
        }

        [TestMethod]
        public void LoadCaseInactiveInTheFirstInterval_IsWrittenForTheSecond()
        {
            // "Load" is also added to the first interval but switched off there, so only the
            // second interval uses it.
            string inp = TaskInpAndRun.writeInp(loadInSecondInterval(
                "intervalLoadCasesAdd(task = \"Task\", interval = \"Interval 1\", loadCases = \"Load\")\n" +
                "intervalLoadCaseEdit(task = \"Task\", interval = \"Interval 1\", loadCase = \"Load\", parameter = \"IsActive\", value = \"False\")\n"));

            StringAssert.Matches(inp, new Regex(@"Load CASE ID \d+ NAME ""Load"" "));
        }

        [TestMethod]
        public void TotalPrestressingInBothIntervals_IsWrittenBeforeAndDeletedAfterEach()
        {
            // A total prestressing case added to both intervals.
            string inp = TaskInpAndRun.writeInp(loadInSecondInterval(
                "loadCase(name = \"Prestress\", loadType = \"Prestressing\", loadCategory = \"Prestressing\")\n" +
                "loadCaseEdit(name = \"Prestress\", parameter = \"ApplicationMethod\", value = \"Total\")\n" +
                "intervalLoadCasesAdd(task = \"Task\", interval = \"Interval 1\", loadCases = \"Prestress\")\n" +
                "intervalLoadCasesAdd(task = \"Task\", interval = \"Interval 2\", loadCases = \"Prestress\")\n"));

            // Single checks that just one case has this name and gives the id the regexes need.
            int id = DataCenter.Instance.AmLoadCases.Single(lc => lc.Name == "Prestress").Id;
            // W for its block, D for its delete, in the order of the file.
            string order = string.Concat(Regex.Matches(inp, $@"Load CASE ID {id} NAME ""Prestress"" |DELETE LOAD CASE {id};")
                .Cast<Match>().Select(m => m.Value.StartsWith("DELETE") ? "D" : "W"));
            Assert.AreEqual("WDWD", order);
        }

        /// <summary>
        /// Lines 1 and 2 along X under one 1D beam type "Beam" of elastic concrete, the given
        /// lines, and a task whose one interval uses a solution parameter set.
        /// </summary>
        private static StringBuilder beamsOnTwoLines(string more)
        {
            var script = new StringBuilder();
            script.AppendLine(@"line(startPoint = [0, 0, 0], endPoint = [2, 0, 0])");
            script.AppendLine(@"line(startPoint = [0, 1, 0], endPoint = [2, 1, 0])");
            script.AppendLine(@"material(name = ""Concrete"", prototype = ""Elastic"", generator = ""Main"")");
            script.AppendLine(@"materialGeneratorRun(material = ""Concrete"")");
            script.AppendLine(@"elementType(name = ""Beam"", type = ""BeamType"", material = ""Concrete"")");
            script.AppendLine(@"elementTypeEdit(name = ""Beam"", parameter = ""TargetGmType"", value = ""Curve"")");
            script.AppendLine(@"elementGeometryChange(name = ""Beam"", geometryType = ""GeometryBeam1D"")");
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Beam"", curves = [1, 2])");
            // Append adds no line break, so callers end the text they pass with "\n".
            script.Append(more);
            script.AppendLine(@"solutionParameters(name = ""Newton-Raphson"")");
            script.AppendLine(@"task(name = ""Task"")");
            script.AppendLine(@"interval(task = ""Task"", interval = ""Interval 1"")");
            script.AppendLine(@"intervalParametersSet(task = ""Task"", interval = ""Interval 1"", parameters = ""Newton-Raphson"")");
            return script;
        }

        /// <summary>
        /// The box of TaskInpAndRun whose task has a second interval (each of the default five
        /// steps) with the load case "Load", then the given lines.
        /// </summary>
        private static StringBuilder loadInSecondInterval(string more)
        {
            // The interval lines below name "Task" and "Newton-Raphson", which modelScript
            // defines.
            StringBuilder script = TaskInpAndRun.modelScript();
            script.AppendLine(@"loadCase(name = ""Load"", loadType = ""Forces"", loadCategory = ""Undefined"")");
            script.AppendLine(@"interval(task = ""Task"", interval = ""Interval 2"")");
            script.AppendLine(@"intervalParametersSet(task = ""Task"", interval = ""Interval 2"", parameters = ""Newton-Raphson"")");
            script.AppendLine(@"intervalLoadCasesAdd(task = ""Task"", interval = ""Interval 2"", loadCases = ""Load"")");
            // Append adds no line break, so callers end what they pass with "\n".
            script.Append(more);
            return script;
        }

        /// <summary>
        /// The box of TaskInpAndRun with two lines inside it along X, the first under bar type
        /// "Bar 1" of elastic steel; the given line makes "Bar 2", which takes the second line.
        /// </summary>
        private static StringBuilder barsInBox(string secondBar)
        {
            // The base model is executed right away and is not part of the returned script. The
            // returned lines then run on top of it when the caller writes the INP.
            ScriptExecuteCommand.Instance.Execute(TaskInpAndRun.modelScript().ToString());
            // Assumes the two new lines take the ids right after the existing curves. With 12
            // curves already there, they would be 13 and 14.
            int line = DataCenter.Instance.GmCurves.Count + 1;
            var script = new StringBuilder();
            script.AppendLine(@"line(startPoint = [0.1, 0.1, 0.1], endPoint = [1.9, 0.1, 0.1])");
            script.AppendLine(@"line(startPoint = [0.1, 0.3, 0.1], endPoint = [1.9, 0.3, 0.1])");
            script.AppendLine(@"material(name = ""Steel"", prototype = ""Elastic"", generator = ""Main"")");
            script.AppendLine(@"elementType(name = ""Bar 1"", type = ""BarType"", material = ""Steel"")");
            script.AppendLine($"elementTypeToGeometryAssign(name = \"Bar 1\", curves = [{line}])");
            // AppendLine adds the line break, so callers pass this line without one.
            script.AppendLine(secondBar);
            // Always assigns "Bar 2", so secondBar must create a type of that name.
            script.AppendLine($"elementTypeToGeometryAssign(name = \"Bar 2\", curves = [{line + 1}])");
            return script;
        }
    }
}
