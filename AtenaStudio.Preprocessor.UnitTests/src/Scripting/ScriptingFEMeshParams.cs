/*
 * Runs preprocessor scripts through ScriptExecuteCommand.Instance and checks what they leave in
 * DataCenter.Instance. Each script builds a small geometric model, then creates, edits and assigns
 * one or two FE mesh parameter sets of four kinds: size, type, advanced and extrusion. Each test
 * builds its script, executes it in one call, looks the set up by entry and checks it from both
 * sides: the set's GeometryEntities hold the geometry, and each geometry's matching property
 * points back to the set. Repeated edits of one parameter show that only the last value is kept,
 * and that values set before a switch of definition or unit survive it. Most tests end with
 * ScriptingCommon.UndoLastAndAsserts; one instead round-trips through DeserializeHelper and checks
 * the text the point writes.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.UnitTests.Serialization;
using System.Text;
using System.Linq;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
    /// <summary>
    /// MSTest runs the three hooks below around these tests. No test uses a return value from the
    /// script call; every check reads the shared DataCenter.Instance afterwards.
    /// </summary>
    [TestClass]
    public class ScriptingFEMeshParams
    {
        /// <summary>
        /// MSTest calls this once, before the first test of the class runs. The TestContext
        /// argument is not used, and the class-wide setup is handed to CommonUnitTestsClass.
        /// </summary>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Runs after every test, including one whose asserts failed, and hands the per-test
        /// teardown to CommonUnitTestsClass.
        /// </summary>
        [TestCleanup]
        public void TestCleanup()
        {
            CommonUnitTestsClass.TestCleanup();
        }

        /// <summary>
        /// Runs before every test. The tests look their sets up by entry 1 or 2 and their geometry
        /// by low ids, so their expectations depend on the state this call leaves behind. Here it
        /// is always passed true.
        /// </summary>
        [TestInitialize]
        public void TestInitialize()
        {
            CommonUnitTestsClass.TestInitialize(true);
        }

        [TestMethod]
        public void CreateFEMeshSizeParams_Point()
        {
            // The script is built one statement per line, and the whole text goes to the executor
            // in a single call.
            StringBuilder scriptBuilder = new StringBuilder();
            // The trailing "# id = n" on a statement is script text that records the id the
            // statement is expected to produce. Later statements refer to those ids, for example
            // edges 3, 4 and 5 for surface 1.
            scriptBuilder.AppendLine("line(startPoint = [1.8, -1.1, 0], endPoint = [0.9, -1.8, 0]) # id = 1");
            // A bare number such as startPoint = 2 stands where other statements give a coordinate
            // triple. The line therefore starts from an existing point rather than a new location.
            scriptBuilder.AppendLine("line(startPoint = 2, endPoint = [0.4, -0.4, 0]) # id = 2");
            scriptBuilder.AppendLine("line(startPoint = 3, endPoint = [-0.7, -0.3, 0]) # id = 3");
            scriptBuilder.AppendLine("line(startPoint = 4, endPoint = [1, 1.3, 0]) # id = 4");
            // Both ends are existing points, so this line closes the three-edge loop that surface
            // 1 is built from on the next line.
            scriptBuilder.AppendLine("line(startPoint = 5, endPoint = 3) # id = 5");
            scriptBuilder.AppendLine("surfaceByEdges(edges = [3, 4, 5]) # id = 1");
            // No surfaceByEdges creates surface 2 or edges 6 to 8, and no line creates points 6 to
            // 8, yet later statements use all of them. They come from this single translated copy
            // of surface 1, made with extrude set to False.
            scriptBuilder.AppendLine("translate(startPoint = [0, -1.2, -0.5], endPoint = [0, -1.5, 0.5], copies = 1, collapse = \"True\", extrude = \"False\", surfaces = [1])");
            scriptBuilder.AppendLine("line(startPoint = 5, endPoint = 7) # id = 9");
            scriptBuilder.AppendLine("line(startPoint = 6, endPoint = 4) # id = 10");
            scriptBuilder.AppendLine("line(startPoint = 8, endPoint = 3) # id = 11");
            // Surfaces 3, 4 and 5 are the side faces. Together with surface 1 and its copy,
            // surface 2, they bound the volume.
            scriptBuilder.AppendLine("surfaceByEdges(edges = [10, 3, 8, 11]) # id = 3");
            scriptBuilder.AppendLine("surfaceByEdges(edges = [11, 5, 7, 9]) # id = 4");
            scriptBuilder.AppendLine("surfaceByEdges(edges = [10, 4, 6, 9]) # id = 5");
            // A solid built from five surfaces. The asserts expect GmSolids.Count to be exactly 1
            // afterwards.
            scriptBuilder.AppendLine("solidBrep(surfaces = [2, 3, 4, 5, 1]) # id = 1");

            // type = "Size" chooses the size family, so the set is found in
            // DataCenter.Instance.FEMeshSizeParams. gmType = "Point" fixes TargetGmType, which is
            // asserted as GmObjectType.Point.
            scriptBuilder.AppendLine("feMeshParams(name = \"FEMeshSizePoint\", type = \"Size\", gmType = \"Point\")");
            // Automatic naming is switched off before the Name edit. The final asserts expect
            // AutomaticName false together with the user name.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshSizePoint\", parameter = \"AutomaticName\", value = \"False\")");
            // Once renamed, the set is addressed as "My point". Every later statement in this
            // script uses the new name, not the name it was created with.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshSizePoint\", parameter = \"Name\", value = \"My point\")");
            // Uniform with Size 0.5 is a stage that later edits overwrite. The asserts expect
            // UserDefined and 0.511, so only the last edit of each parameter counts.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"My point\", parameter = \"SizeDefinition\", value = \"Uniform\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"My point\", parameter = \"Size\", value = 0.5)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"My point\", parameter = \"SizeDefinition\", value = \"UserDefined\")");
            // The unit is set before the final size, and the assert expects the number 0.511 with
            // unit "cm". The size is stored as written, together with its unit.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"My point\", parameter = \"SizeUnit\", value = \"cm\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"My point\", parameter = \"Size\", value = 0.511)");
            // The factor is switched on and then set to the integer 2. The assert compares it with
            // the double 2.0.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"My point\", parameter = \"IsUsedFactor\", value = \"True\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"My point\", parameter = \"Factor\", value = 2)");
            scriptBuilder.AppendLine("feMeshParamsToGeometryAssign(name = \"My point\", points = [5, 8])");

            // Script execute.
            ScriptExecuteCommand.Instance.Execute(scriptBuilder.ToString());

            // Asserts.
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 1);
            // Ten edits to the same set still leave one entry, because edits change the existing
            // set rather than adding new ones.
            Assert.AreEqual(DataCenter.Instance.FEMeshSizeParams.Count, 1);

            // Fem Size Params.
            FEMeshSizeParams femSizeParams = DataCenter.Instance.FEMeshSizeParams[1];
            // The set is read from entry 1, and its name must be the renamed value, not the name
            // given at creation.
            Assert.AreEqual(femSizeParams.Name, "My point");
            Assert.AreEqual(femSizeParams.AutomaticName, false);
            Assert.AreEqual(femSizeParams.TargetGmType, GmObjectType.Point);
            Assert.AreEqual(femSizeParams.SizeDefinition, FEMeshSizeDefinition.UserDefined);
            // An exact double comparison. The script's 0.511 must parse to the same double as the
            // C# literal, or this assert fails.
            Assert.AreEqual(femSizeParams.Size, 0.511);
            Assert.AreEqual(femSizeParams.SizeUnit, "cm");
            Assert.AreEqual(femSizeParams.IsUsedFactor, true);
            Assert.AreEqual(femSizeParams.Factor, 2.0);

            // The set's GeometryEntities must hold the exact point instances from
            // DataCenter.Instance.GmPoints. The two asserts below check the reverse link from each
            // point.
            Assert.IsTrue(femSizeParams.GeometryEntities.Contains(DataCenter.Instance.GmPoints[5]));
            Assert.IsTrue(femSizeParams.GeometryEntities.Contains(DataCenter.Instance.GmPoints[8]));

            // FEM Size Params assigned.
            Assert.AreEqual(DataCenter.Instance.GmPoints[5].FEMeshSizeParams, femSizeParams);
            // Point 8 comes from the translate copy, so it carries the set just as the directly
            // drawn point 5 does.
            Assert.AreEqual(DataCenter.Instance.GmPoints[8].FEMeshSizeParams, femSizeParams);
            
            // Kept last, so every check above sees the state the script left, before this shared
            // helper runs.
            ScriptingCommon.UndoLastAndAsserts();
        }

        /// <summary>
        /// A user-defined point mesh size of 0.1 m is saved and opened with its unit, and the
        /// point writes it to the mesher input.
        /// </summary>
        [TestMethod]
        public void UserDefinedMeshSize_SavedAndOpened_KeepsItsUnitAndIsWritten()
        {
            // Statements are joined with "\n" and carry no "# id" notes. The point at the origin
            // is the only point, so the assignment uses points = [1], and GmPoints[1] is read
            // below. The script never edits SizeUnit.
            ScriptExecuteCommand.Instance.Execute(
                "point(location = [0, 0, 0])\n" +
                "feMeshParams(name = \"Fine\", type = \"Size\", gmType = \"Point\")\n" +
                "feMeshParamsEdit(name = \"Fine\", parameter = \"SizeDefinition\", value = \"UserDefined\")\n" +
                "feMeshParamsEdit(name = \"Fine\", parameter = \"Size\", value = 0.1)\n" +
                "feMeshParamsToGeometryAssign(name = \"Fine\", points = [1])");

            // The script runs first and the asserts last, so every check below reads data that has
            // passed through this serialization helper, which is called with true.
            DeserializeHelper.SerializeDeserialize(true);

            // Single() throws unless exactly one size set exists, so it also serves as the count
            // check that other tests make with Count.
            FEMeshSizeParams sizeParams = DataCenter.Instance.FEMeshSizeParams.Single();
            // The script never sets SizeUnit, so "m" is the unit the set holds without an explicit
            // edit, and it must still hold after the round trip.
            Assert.AreEqual("m", sizeParams.SizeUnit);
            // Unlike the exact comparisons in the other tests, this one allows a 1e-12 tolerance
            // around 0.1.
            Assert.AreEqual(0.1, sizeParams.Size, 1e-12);
            // The size 0.1 must appear with three decimals as "0.100". The leading space in "
            // size" keeps a longer word ending in "size" from matching.
            StringAssert.Contains(DataCenter.Instance.GmPoints[1].T3dString(true), " size 0.100");
        }

        /// <summary>
        /// Builds four open lines and a curve size set. It checks that values stored under one mesh
        /// definition survive a switch to another.
        /// </summary>
        [TestMethod]
        public void CreateFEMeshSizeParams_Curve()
        {
            StringBuilder scriptBuilder = new StringBuilder();
            // Four chained lines give curves 1 to 4. No surfaces are built, so only curves can be
            // targets.
            scriptBuilder.AppendLine("line(startPoint = [1.1, -1.8, 0], endPoint = [0.4, -1.7, 0]) # id = 1");
            scriptBuilder.AppendLine("line(startPoint = 2, endPoint = [0, -0.6, 0]) # id = 2");
            scriptBuilder.AppendLine("line(startPoint = 3, endPoint = [-1.1, 0.6, 0]) # id = 3");
            scriptBuilder.AppendLine("line(startPoint = 4, endPoint = [-0.7, 1.8, 0]) # id = 4");

            // gmType = "Curve" makes the set a FEMeshSizeCurveParams. The cast below depends on
            // that subclass.
            scriptBuilder.AppendLine("feMeshParams(name = \"FEMeshSizeCurve\", type = \"Size\", gmType = \"Curve\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshSizeCurve\", parameter = \"AutomaticName\", value = \"False\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshSizeCurve\", parameter = \"Name\", value = \"Curve params\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"FEMeshDefinition\", value = \"Density\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"DensityDefinition\", value = \"UserDefined\")");
            // Density 2 is stored while FEMeshDefinition is Density.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"Density\", value = 2)");
            // Switching to Count does not clear the density. The asserts still expect
            // DensityDefinition UserDefined and Density 2.0 alongside Count 3.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"FEMeshDefinition\", value = \"Count\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"Count\", value = 3)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"Equidistant\", value = \"True\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"IsUsedFactor\", value = \"True\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"Factor\", value = 2)");
            // Only curves 1 and 2 receive the set. Curves 3 and 4 stay unassigned and are not
            // checked.
            scriptBuilder.AppendLine("feMeshParamsToGeometryAssign(name = \"Curve params\", curves = [1, 2])");

            // Script execute.
            ScriptExecuteCommand.Instance.Execute(scriptBuilder.ToString());

            // Asserts.
            Assert.AreEqual(DataCenter.Instance.FEMeshSizeParams.Count, 1);
            // as yields null if entry 1 is another subclass. The next line would then throw
            // NullReferenceException instead of failing with an assert message.
            FEMeshSizeCurveParams femSizeParams = DataCenter.Instance.FEMeshSizeParams[1] as FEMeshSizeCurveParams;
            Assert.AreEqual(femSizeParams.Name, "Curve params");
            Assert.AreEqual(femSizeParams.AutomaticName, false);
            Assert.AreEqual(femSizeParams.TargetGmType, GmObjectType.Curve);
            Assert.AreEqual(femSizeParams.FEMeshDefinition, FEMeshDefinition.Count);
            Assert.AreEqual(femSizeParams.DensityDefinition, FEMeshDensityDefinition.UserDefined);
            Assert.AreEqual(femSizeParams.Density, 2.0);
            // Count is compared with the integer 3, matching the integer value in the script.
            Assert.AreEqual(femSizeParams.Count, 3);
            Assert.AreEqual(femSizeParams.Equidistant, true);
            Assert.AreEqual(femSizeParams.IsUsedFactor, true);
            Assert.AreEqual(femSizeParams.Factor, 2.0);

            // Both assigned curves must be in GeometryEntities, and each must point back to this
            // set.
            Assert.IsTrue(femSizeParams.GeometryEntities.Contains(DataCenter.Instance.GmCurves[1]));
            Assert.IsTrue(femSizeParams.GeometryEntities.Contains(DataCenter.Instance.GmCurves[2]));

            // FEM Size Params assigned.
            Assert.AreEqual(DataCenter.Instance.GmCurves[1].FEMeshSizeParams, femSizeParams);
            Assert.AreEqual(DataCenter.Instance.GmCurves[2].FEMeshSizeParams, femSizeParams);

            ScriptingCommon.UndoLastAndAsserts();
        }

        [TestMethod]
        public void CreateFEMeshSizeParams_Surface()
        {
            StringBuilder scriptBuilder = new StringBuilder();
            // Seven lines form two quadrilaterals that share edge 1. Surface 1 uses edges 7, 6, 5,
            // 1, and surface 2 uses edges 2, 3, 4, 1.
            scriptBuilder.AppendLine("line(startPoint = [1.9, -0.2, 0], endPoint = [1.1, -2, 0]) # id = 1");
            scriptBuilder.AppendLine("line(startPoint = 2, endPoint = [-1.8, 0.5, 0]) # id = 2");
            scriptBuilder.AppendLine("line(startPoint = 3, endPoint = [0.4, 1.5, 0]) # id = 3");
            scriptBuilder.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            scriptBuilder.AppendLine("line(startPoint = 1, endPoint = [3.2, -1.6, 0]) # id = 5");
            scriptBuilder.AppendLine("line(startPoint = 5, endPoint = [2.3, -2.7, 0]) # id = 6");
            scriptBuilder.AppendLine("line(startPoint = 6, endPoint = 2) # id = 7");
            scriptBuilder.AppendLine("surfaceByEdges(edges = [7, 6, 5, 1]) # id = 1");
            scriptBuilder.AppendLine("surfaceByEdges(edges = [2, 3, 4, 1]) # id = 2");

            // gmType = "Surface" makes the set a FEMeshSizeSurfaceParams, which is the type cast
            // at the assert stage.
            scriptBuilder.AppendLine("feMeshParams(name = \"FEMeshSizeSurface\", type = \"Size\", gmType = \"Surface\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshSizeSurface\", parameter = \"AutomaticName\", value = \"False\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshSizeSurface\", parameter = \"Name\", value = \"Surface params\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"SizeDefinition\", value = \"Uniform\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"Size\", value = 0.5)");
            // The unit dm is set while the definition is still Uniform. The assert still expects
            // "dm" after the switch to UserDefined and the new size 0.32.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"SizeUnit\", value = \"dm\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"SizeDefinition\", value = \"UserDefined\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"Size\", value = 0.32)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"Equidistant\", value = \"True\")");
            // IsUsedFactor goes True, False, True. Only the final True is asserted.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"IsUsedFactor\", value = \"True\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"IsUsedFactor\", value = \"False\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"IsUsedFactor\", value = \"True\")");
            // A factor of 0 is accepted and asserted as 0.0. Zero is stored like any other factor
            // value.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"Factor\", value = 0)");
            // Both surfaces share edge 1, yet each is assigned and checked separately.
            scriptBuilder.AppendLine("feMeshParamsToGeometryAssign(name = \"Surface params\", surfaces = [1, 2])");

            // Script execute.
            ScriptExecuteCommand.Instance.Execute(scriptBuilder.ToString());

            // Asserts.
            Assert.AreEqual(DataCenter.Instance.FEMeshSizeParams.Count, 1);
            // Entry 1 must be a FEMeshSizeSurfaceParams, otherwise femSizeParams is null and the
            // next line throws.
            FEMeshSizeSurfaceParams femSizeParams = DataCenter.Instance.FEMeshSizeParams[1] as FEMeshSizeSurfaceParams;
            Assert.AreEqual(femSizeParams.Name, "Surface params");
            Assert.AreEqual(femSizeParams.AutomaticName, false);
            Assert.AreEqual(femSizeParams.TargetGmType, GmObjectType.Surface);
            Assert.AreEqual(femSizeParams.SizeDefinition, FEMeshSizeDefinition.UserDefined);
            Assert.AreEqual(femSizeParams.Size, 0.32);
            Assert.AreEqual(femSizeParams.SizeUnit, "dm");
            Assert.AreEqual(femSizeParams.Equidistant, true);
            Assert.AreEqual(femSizeParams.IsUsedFactor, true);
            Assert.AreEqual(femSizeParams.Factor, 0.0);

            // Surfaces 1 and 2 must both be in GeometryEntities, and each must refer back to the
            // set.
            Assert.IsTrue(femSizeParams.GeometryEntities.Contains(DataCenter.Instance.GmSurfaces[1]));
            Assert.IsTrue(femSizeParams.GeometryEntities.Contains(DataCenter.Instance.GmSurfaces[2]));

            // FEM Size Params assigned.
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[1].FEMeshSizeParams, femSizeParams);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[2].FEMeshSizeParams, femSizeParams);

            ScriptingCommon.UndoLastAndAsserts();
        }

        [TestMethod]
        public void CreateFEMeshSizeParams_Solid()
        {
            StringBuilder scriptBuilder = new StringBuilder();
            // Seven lines form two quadrilaterals that share edge 3. Surface 1 uses edges 7, 1, 2,
            // 3, and surface 2 uses edges 4, 5, 6, 3.
            scriptBuilder.AppendLine("line(startPoint = [1.2, -2, 0], endPoint = [2.1, -1, 0]) # id = 1");
            scriptBuilder.AppendLine("line(startPoint = 2, endPoint = [1, 0.1, 0]) # id = 2");
            scriptBuilder.AppendLine("line(startPoint = 3, endPoint = [0, -0.9, 0]) # id = 3");
            scriptBuilder.AppendLine("line(startPoint = 4, endPoint = [-0.8, 0, 0]) # id = 4");
            scriptBuilder.AppendLine("line(startPoint = 5, endPoint = [0.3, 0.8, 0]) # id = 5");
            scriptBuilder.AppendLine("line(startPoint = 6, endPoint = 3) # id = 6");
            scriptBuilder.AppendLine("line(startPoint = 1, endPoint = 4) # id = 7");
            scriptBuilder.AppendLine("surfaceByEdges(edges = [7, 1, 2, 3]) # id = 1");
            scriptBuilder.AppendLine("surfaceByEdges(edges = [4, 5, 6, 3]) # id = 2");
            // With extrude and createSolids both True, one translation of the two surfaces yields
            // two solids. The assert checks GmSolids.Count 2.
            scriptBuilder.AppendLine("translate(startPoint = [0, -3.1, 0.3], endPoint = [0, -3, 1.3], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [1, 2])");

            scriptBuilder.AppendLine("feMeshParams(name = \"FEMeshSizeSolid\", type = \"Size\", gmType = \"Solid\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshSizeSolid\", parameter = \"AutomaticName\", value = \"False\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshSizeSolid\", parameter = \"Name\", value = \"Solid params\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Solid params\", parameter = \"SizeDefinition\", value = \"UserDefined\")");
            // Here the size 3.2 is set before the unit. The assert still expects 3.2, not 320 or
            // 0.032, so changing the unit does not rescale the stored number.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Solid params\", parameter = \"Size\", value = 3.2)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Solid params\", parameter = \"SizeUnit\", value = \"cm\")");
            // Equidistant is also set on the solid size set and asserted true.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Solid params\", parameter = \"Equidistant\", value = \"True\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Solid params\", parameter = \"IsUsedFactor\", value = \"True\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Solid params\", parameter = \"Factor\", value = 2)");
            // One set goes to both extruded solids, and both solids must refer back to it.
            scriptBuilder.AppendLine("feMeshParamsToGeometryAssign(name = \"Solid params\", solids = [1, 2])");

            // Script execute.
            ScriptExecuteCommand.Instance.Execute(scriptBuilder.ToString());

            // Asserts.
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 2);
            // After a size set for solids is created, there is still only one size set in total.
            Assert.AreEqual(DataCenter.Instance.FEMeshSizeParams.Count, 1);
            // The solid subclass is FEMeshSizeSolidParams. The cast is null for any other
            // subclass.
            FEMeshSizeSolidParams femSizeParams = DataCenter.Instance.FEMeshSizeParams[1] as FEMeshSizeSolidParams;
            Assert.AreEqual(femSizeParams.Name, "Solid params");
            Assert.AreEqual(femSizeParams.AutomaticName, false);
            Assert.AreEqual(femSizeParams.TargetGmType, GmObjectType.Solid);
            Assert.AreEqual(femSizeParams.SizeDefinition, FEMeshSizeDefinition.UserDefined);
            Assert.AreEqual(femSizeParams.Size, 3.2);
            Assert.AreEqual(femSizeParams.SizeUnit, "cm");
            Assert.AreEqual(femSizeParams.Equidistant, true);
            Assert.AreEqual(femSizeParams.IsUsedFactor, true);
            Assert.AreEqual(femSizeParams.Factor, 2.0);

            Assert.IsTrue(femSizeParams.GeometryEntities.Contains(DataCenter.Instance.GmSolids[1]));
            Assert.IsTrue(femSizeParams.GeometryEntities.Contains(DataCenter.Instance.GmSolids[2]));

            // FEM Size Params assigned.
            Assert.AreEqual(DataCenter.Instance.GmSolids[1].FEMeshSizeParams, femSizeParams);
            Assert.AreEqual(DataCenter.Instance.GmSolids[2].FEMeshSizeParams, femSizeParams);

            ScriptingCommon.UndoLastAndAsserts();
        }

        [TestMethod]
        public void CreateFEMeshTypeParams_Surface()
        {
            StringBuilder scriptBuilder = new StringBuilder();
            scriptBuilder.AppendLine("line(startPoint = [1.1, 0.1, 0], endPoint = [0.4, -1.3, 0]) # id = 1");
            scriptBuilder.AppendLine("line(startPoint = 2, endPoint = [-1.8, 0.3, 0]) # id = 2");
            scriptBuilder.AppendLine("line(startPoint = 3, endPoint = [-0.3, 2, 0]) # id = 3");
            scriptBuilder.AppendLine("line(startPoint = 1, endPoint = 4) # id = 4");
            scriptBuilder.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            scriptBuilder.AppendLine("line(startPoint = [2.5, -1.2, 0], endPoint = [1.9, -2.9, 0]) # id = 5");
            scriptBuilder.AppendLine("line(startPoint = 6, endPoint = [3.3, -2, 0]) # id = 6");
            scriptBuilder.AppendLine("line(startPoint = 7, endPoint = [2.7, -0.5, 0]) # id = 7");
            scriptBuilder.AppendLine("line(startPoint = 5, endPoint = 8) # id = 8");
            scriptBuilder.AppendLine("surfaceByEdges(edges = [5, 6, 7, 8]) # id = 2");

            // type = "Type" puts the set in DataCenter.Instance.FEMeshTypeParams, which is
            // separate from the size sets.
            scriptBuilder.AppendLine("feMeshParams(name = \"FEMeshTypeSurface\", type = \"Type\", gmType = \"Surface\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSurface\", parameter = \"AutomaticName\", value = \"False\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSurface\", parameter = \"Name\", value = \"Surface params\")");
            // Quad is set to False and asserted false.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"Quad\", value = \"False\")");
            // StructuredMesh goes Yes, No, NotUsed. The assert expects NotUsed, the last value.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"StructuredMesh\", value = \"Yes\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"StructuredMesh\", value = \"No\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"StructuredMesh\", value = \"NotUsed\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"IsUsedDiagonal\", value = \"True\")");
            // The diagonal option is switched on and then given Positive. Both values are
            // asserted.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"DiagonalDefinition\", value = \"Positive\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"IsUsedIso\", value = \"True\")");
            // IsoYesNo is set to No, and IsoTriaQuad is set to Tria and then Quad. The assert
            // expects Quad, the last value.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"IsoYesNo\", value = \"No\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"IsoTriaQuad\", value = \"Tria\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"IsoTriaQuad\", value = \"Quad\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"IsUsedIsoDir\", value = \"True\")");
            // The three components of the single surface iso direction, asserted exactly as 1.1,
            // 2.2 and 3.3.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"IsoDirX\", value = 1.1)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"IsoDirY\", value = 2.2)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"IsoDirZ\", value = 3.3)");
            scriptBuilder.AppendLine("feMeshParamsToGeometryAssign(name = \"Surface params\", surfaces = [1, 2])");

            // Script execute.
            ScriptExecuteCommand.Instance.Execute(scriptBuilder.ToString());

            // Asserts.
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 2);
            Assert.AreEqual(DataCenter.Instance.FEMeshTypeParams.Count, 1);
            // Entry 1 of FEMeshTypeParams must be a FEMeshTypeSurfaceParams for the asserts below
            // to run.
            FEMeshTypeSurfaceParams femTypeParams = DataCenter.Instance.FEMeshTypeParams[1] as FEMeshTypeSurfaceParams;
            Assert.AreEqual(femTypeParams.Name, "Surface params");
            Assert.AreEqual(femTypeParams.AutomaticName, false);
            Assert.AreEqual(femTypeParams.TargetGmType, GmObjectType.Surface);
            Assert.AreEqual(femTypeParams.Quad, false);
            Assert.AreEqual(femTypeParams.StructuredMesh, FEMeshYesNoNotUsedDefinition.NotUsed);
            Assert.AreEqual(femTypeParams.IsUsedDiagonal, true);
            Assert.AreEqual(femTypeParams.DiagonalDefinition, FEMeshDiagonalDefinition.Positive);
            Assert.AreEqual(femTypeParams.IsUsedIso, true);
            Assert.AreEqual(femTypeParams.IsoYesNo, FEMeshYesNoDefinition.No);
            Assert.AreEqual(femTypeParams.IsoTriaQuad, FEMeshTriaQuadDefinition.Quad);
            Assert.AreEqual(femTypeParams.IsUsedIsoDir, true);
            Assert.AreEqual(femTypeParams.IsoDirX, 1.1);
            Assert.AreEqual(femTypeParams.IsoDirY, 2.2);
            Assert.AreEqual(femTypeParams.IsoDirZ, 3.3);

            // Both surfaces are in GeometryEntities. The reverse link is read from
            // FEMeshTypeParams, a property separate from FEMeshSizeParams on the same surface.
            Assert.IsTrue(femTypeParams.GeometryEntities.Contains(DataCenter.Instance.GmSurfaces[1]));
            Assert.IsTrue(femTypeParams.GeometryEntities.Contains(DataCenter.Instance.GmSurfaces[2]));

            // FEM Type Params assigned.
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[1].FEMeshTypeParams, femTypeParams);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[2].FEMeshTypeParams, femTypeParams);

            ScriptingCommon.UndoLastAndAsserts();
        }

        [TestMethod]
        public void CreateFEMeshTypeParams_Solid()
        {
            StringBuilder scriptBuilder = new StringBuilder();
            // The second arc starts at point 2 and ends at point 1, both given by id. The two arcs
            // together bound surface 1.
            scriptBuilder.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [1.9, -1, 0], interiorPoint = [1.4, -2, 0], endPoint = [0.2, -0.1, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 1");
            scriptBuilder.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = 2, interiorPoint = [1, 0.4, 0], endPoint = 1, createCircle = \"False\", createCircularSurface = \"False\") # id = 2");
            scriptBuilder.AppendLine("surfaceByEdges(edges = [1, 2]) # id = 1");
            // One extruded surface gives one solid. The assert checks GmSolids.Count 1.
            scriptBuilder.AppendLine("translate(startPoint = [0, -1.4, -0.3], endPoint = [0, -1.4, 0.8], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [1])");

            // This set is never renamed. All edits use the creation name, and the asserts expect
            // that name with AutomaticName still true.
            scriptBuilder.AppendLine("feMeshParams(name = \"FEMeshTypeSolid\", type = \"Type\", gmType = \"Solid\")");
            // IsUsedIso goes True, then False, then True across the edits below. The final value
            // asserted is true.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSolid\", parameter = \"IsUsedIso\", value = \"True\")");

            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSolid\", parameter = \"Hexa\", value = \"False\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSolid\", parameter = \"IsUsedIso\", value = \"False\")");
            // StructuredMesh goes Yes, No, NotUsed, No. The assert expects No, the last value, not
            // NotUsed.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSolid\", parameter = \"StructuredMesh\", value = \"Yes\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSolid\", parameter = \"StructuredMesh\", value = \"No\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSolid\", parameter = \"StructuredMesh\", value = \"NotUsed\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSolid\", parameter = \"StructuredMesh\", value = \"No\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSolid\", parameter = \"IsUsedIso\", value = \"True\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSolid\", parameter = \"IsoYesNo\", value = \"No\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSolid\", parameter = \"IsUsedIsoDir\", value = \"True\")");
            // Solid sets take two iso direction vectors, IsoDir1 and IsoDir2, where the surface
            // set takes one. Negative components such as -0.1 are stored and asserted as given.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSolid\", parameter = \"IsoDir1X\", value = 1.1)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSolid\", parameter = \"IsoDir1Y\", value = 2.2)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSolid\", parameter = \"IsoDir1Z\", value = 3.3)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSolid\", parameter = \"IsoDir2X\", value = -0.1)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSolid\", parameter = \"IsoDir2Y\", value = -0.2)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshTypeSolid\", parameter = \"IsoDir2Z\", value = -0.3)");

            // Create materail, run generator assign to element and geometry
            scriptBuilder.AppendLine("material(name = \"Concrete\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            scriptBuilder.AppendLine("materialGeneratorRun(material = \"Concrete\")");
            scriptBuilder.AppendLine("elementType(name = \"Unspecified\", type = \"ProxyType\", material = \"Concrete\")");
            // No assert below checks the material or the element type. They only set up the state
            // of solid 1 before the mesh set is assigned.
            scriptBuilder.AppendLine("elementTypeToGeometryAssign(name = \"Unspecified\", solids = [1])");

            // The mesh set is assigned after the element type, as the last statement of the
            // script.
            scriptBuilder.AppendLine("feMeshParamsToGeometryAssign(name = \"FEMeshTypeSolid\", solids = [1])");

            // Script execute.
            ScriptExecuteCommand.Instance.Execute(scriptBuilder.ToString());

            // Asserts.
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 1);
            Assert.AreEqual(DataCenter.Instance.FEMeshTypeParams.Count, 1);
            // Entry 1 of FEMeshTypeParams must be a FEMeshTypeSolidParams for the property reads
            // below.
            FEMeshTypeSolidParams femTypeParams = DataCenter.Instance.FEMeshTypeParams[1] as FEMeshTypeSolidParams;
            Assert.AreEqual(femTypeParams.Name, "FEMeshTypeSolid");
            // AutomaticName is never edited in this script, so true is its value when a set is
            // created.
            Assert.AreEqual(femTypeParams.AutomaticName, true);
            Assert.AreEqual(femTypeParams.TargetGmType, GmObjectType.Solid);
            Assert.AreEqual(femTypeParams.Hexa, false);
            Assert.AreEqual(femTypeParams.IsUsedIso, true);
            Assert.AreEqual(femTypeParams.StructuredMesh, FEMeshYesNoNotUsedDefinition.No);
            Assert.AreEqual(femTypeParams.IsoYesNo, FEMeshYesNoDefinition.No);
            Assert.AreEqual(femTypeParams.IsUsedIsoDir, true);
            Assert.AreEqual(femTypeParams.IsoDir1X, 1.1);
            Assert.AreEqual(femTypeParams.IsoDir1Y, 2.2);
            Assert.AreEqual(femTypeParams.IsoDir1Z, 3.3);
            Assert.AreEqual(femTypeParams.IsoDir2X, -0.1);
            Assert.AreEqual(femTypeParams.IsoDir2Y, -0.2);
            Assert.AreEqual(femTypeParams.IsoDir2Z, -0.3);

            Assert.IsTrue(femTypeParams.GeometryEntities.Contains(DataCenter.Instance.GmSolids[1]));

            // FEM Type Params assigned.
            Assert.AreEqual(DataCenter.Instance.GmSolids[1].FEMeshTypeParams, femTypeParams);

            ScriptingCommon.UndoLastAndAsserts();
        }

        [TestMethod]
        public void CreateFEMeshAdvancedParams_PointCurve()
        {
            StringBuilder scriptBuilder = new StringBuilder();
            // Five standalone points take ids 1 to 5, ahead of any line.
            scriptBuilder.AppendLine("point(location = [1.9, -1.7, 0]) # id = 1");
            scriptBuilder.AppendLine("point(location = [1, -1.4, 0]) # id = 2");
            scriptBuilder.AppendLine("point(location = [1.2, -0.6, 0]) # id = 3");
            scriptBuilder.AppendLine("point(location = [-0.2, 0.1, 0]) # id = 4");
            scriptBuilder.AppendLine("point(location = [-0.3, 0.4, 0]) # id = 5");

            // The following lines chain from points 7 and 8, ids that come after the five
            // standalone points.
            scriptBuilder.AppendLine("line(startPoint = [1.5, -1.3, 0], endPoint = [0.5, -2, 0]) # id = 1");
            scriptBuilder.AppendLine("line(startPoint = 7, endPoint = [0.7, 0.6, 0]) # id = 2");
            scriptBuilder.AppendLine("line(startPoint = 8, endPoint = [-1.1, 1.3, 0]) # id = 3");

            scriptBuilder.AppendLine("feMeshParams(name = \"FEMeshAdvancedPoint\", type = \"Advanced\", gmType = \"Point\")");
            // SlaveMasterDef goes Master, MasterNoSlave, NoMaster before the rename, using the
            // creation name. The assert expects NoMaster.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshAdvancedPoint\", parameter = \"SlaveMasterDef\", value = \"Master\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshAdvancedPoint\", parameter = \"SlaveMasterDef\", value = \"MasterNoSlave\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshAdvancedPoint\", parameter = \"SlaveMasterDef\", value = \"NoMaster\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshAdvancedPoint\", parameter = \"AutomaticName\", value = \"False\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshAdvancedPoint\", parameter = \"Name\", value = \"Point params\")");
            // Points 1, 2 and 3 receive the set. Points 4 and 5 stay unassigned and are not
            // checked.
            scriptBuilder.AppendLine("feMeshParamsToGeometryAssign(name = \"Point params\", points = [1, 2, 3])");

            // A second advanced set in the same script. It becomes entry 2 of
            // FEMeshAdvancedParams, alongside the point set in entry 1.
            scriptBuilder.AppendLine("feMeshParams(name = \"FEMeshAdvancedCurve\", type = \"Advanced\", gmType = \"Curve\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshAdvancedCurve\", parameter = \"AutomaticName\", value = \"False\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshAdvancedCurve\", parameter = \"Name\", value = \"Curve params\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"SlaveMasterDef\", value = \"Slave\")");
            // The mirror option is switched on and then given an id, a weak/simple choice and an
            // octree choice. All of these are asserted.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"IsUsedMirror\", value = \"True\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"MirrorId\", value = 1)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"MirrorWeakSimple\", value = \"Weak\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"MirrorOctree\", value = \"Yes\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"IsUsedDuplicate\", value = \"True\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"DuplicateId\", value = 1)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"IsUsedTransition\", value = \"True\")");
            // Both transition definitions are UserDefined. TransitionFactor2 is then edited four
            // times, and the assert expects 1.72, the last value.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"TransitionDefinition1\", value = \"UserDefined\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"TransitionDefinition2\", value = \"UserDefined\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"TransitionFactor1\", value = 3.5)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"TransitionFactor2\", value = 3.2)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"TransitionFactor2\", value = 1)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"TransitionFactor2\", value = 1.5)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Curve params\", parameter = \"TransitionFactor2\", value = 1.72)");
            scriptBuilder.AppendLine("feMeshParamsToGeometryAssign(name = \"Curve params\", curves = [1, 2, 3])");

            // Script execute.
            ScriptExecuteCommand.Instance.Execute(scriptBuilder.ToString());

            // Asserts.
            Assert.AreEqual(DataCenter.Instance.FEMeshAdvancedParams.Count, 2);
            // Entry 1 is cast to the point subclass and entry 2 to the curve subclass. This
            // follows the order in which the script creates them.
            FEMeshAdvancedPointParams femPointParams = DataCenter.Instance.FEMeshAdvancedParams[1] as FEMeshAdvancedPointParams;
            Assert.AreEqual(femPointParams.Name, "Point params");
            Assert.AreEqual(femPointParams.AutomaticName, false);
            Assert.AreEqual(femPointParams.TargetGmType, GmObjectType.Point);
            Assert.AreEqual(femPointParams.SlaveMasterDef, FEMeshSlaveMasterDefinition.NoMaster);

            Assert.IsTrue(femPointParams.GeometryEntities.Contains(DataCenter.Instance.GmPoints[1]));
            Assert.IsTrue(femPointParams.GeometryEntities.Contains(DataCenter.Instance.GmPoints[2]));
            Assert.IsTrue(femPointParams.GeometryEntities.Contains(DataCenter.Instance.GmPoints[3]));

            // FEM Point Params assigned.
            Assert.AreEqual(DataCenter.Instance.GmPoints[1].FEMeshAdvancedParams, femPointParams);
            Assert.AreEqual(DataCenter.Instance.GmPoints[2].FEMeshAdvancedParams, femPointParams);
            Assert.AreEqual(DataCenter.Instance.GmPoints[3].FEMeshAdvancedParams, femPointParams);

            // Curve set checks. Each edited field must hold the last value the script gave it.
            FEMeshAdvancedCurveParams femCurveParams = DataCenter.Instance.FEMeshAdvancedParams[2] as FEMeshAdvancedCurveParams;
            Assert.AreEqual(femCurveParams.Name, "Curve params");
            Assert.AreEqual(femCurveParams.AutomaticName, false);
            Assert.AreEqual(femCurveParams.TargetGmType, GmObjectType.Curve);
            Assert.AreEqual(femCurveParams.SlaveMasterDef, FEMeshSlaveMasterDefinition.Slave);
            Assert.AreEqual(femCurveParams.IsUsedMirror, true);
            Assert.AreEqual(femCurveParams.MirrorId, 1);
            Assert.AreEqual(femCurveParams.MirrorWeakSimple, FEMeshWeakSimpleDefinition.Weak);
            Assert.AreEqual(femCurveParams.MirrorOctree, FEMeshYesNoNotUsedDefinition.Yes);
            Assert.AreEqual(femCurveParams.IsUsedDuplicate, true);
            Assert.AreEqual(femCurveParams.DuplicateId, 1);
            Assert.AreEqual(femCurveParams.IsUsedTransition, true);
            Assert.AreEqual(femCurveParams.TransitionDefinition1, FEMeshUserDefaultDefinition.UserDefined);
            Assert.AreEqual(femCurveParams.TransitionDefinition2, FEMeshUserDefaultDefinition.UserDefined);
            Assert.AreEqual(femCurveParams.TransitionFactor1, 3.5);
            Assert.AreEqual(femCurveParams.TransitionFactor2, 1.72);

            // All three curves must be in GeometryEntities, and each must point back through
            // FEMeshAdvancedParams.
            Assert.IsTrue(femCurveParams.GeometryEntities.Contains(DataCenter.Instance.GmCurves[1]));
            Assert.IsTrue(femCurveParams.GeometryEntities.Contains(DataCenter.Instance.GmCurves[2]));
            Assert.IsTrue(femCurveParams.GeometryEntities.Contains(DataCenter.Instance.GmCurves[3]));

            // FEM Curve Params assigned.
            Assert.AreEqual(DataCenter.Instance.GmCurves[1].FEMeshAdvancedParams, femCurveParams);
            Assert.AreEqual(DataCenter.Instance.GmCurves[2].FEMeshAdvancedParams, femCurveParams);
            Assert.AreEqual(DataCenter.Instance.GmCurves[3].FEMeshAdvancedParams, femCurveParams);

            ScriptingCommon.UndoLastAndAsserts();
        }

        [TestMethod]
        public void CreateFEMeshAdvancedParams_Surface()
        {
            StringBuilder scriptBuilder = new StringBuilder();
            scriptBuilder.AppendLine("line(startPoint = [-0.4, -0.1, 0], endPoint = [1.4, -0.1, 0]) # id = 1");
            scriptBuilder.AppendLine("line(startPoint = 2, endPoint = [0.6, 1.7, 0]) # id = 2");
            scriptBuilder.AppendLine("line(startPoint = 3, endPoint = [-1.5, 1.8, 0]) # id = 3");
            scriptBuilder.AppendLine("line(startPoint = 4, endPoint = [-2.1, 1.4, 0]) # id = 4");
            scriptBuilder.AppendLine("line(startPoint = 1, endPoint = 5) # id = 5");
            scriptBuilder.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4, 5]) # id = 1");

            scriptBuilder.AppendLine("feMeshParams(name = \"FEMeshAdvancedSurface\", type = \"Advanced\", gmType = \"Surface\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshAdvancedSurface\", parameter = \"AutomaticName\", value = \"False\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshAdvancedSurface\", parameter = \"Name\", value = \"Surface params\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"SlaveMasterDef\", value = \"Slave\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"IsUsedMirror\", value = \"True\")");
            // MirrorId goes 2 then 1, and DuplicateId goes 2, 3, 1. The asserts expect 1 for both,
            // the last values.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"MirrorId\", value = 2)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"MirrorId\", value = 1)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"MirrorWeakSimple\", value = \"Weak\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"MirrorOctree\", value = \"Yes\")");
            // MirrorSmooth is set here for the surface set. The curve test never sets it.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"MirrorSmooth\", value = \"No\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"IsUsedDuplicate\", value = \"True\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"DuplicateId\", value = 2)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"DuplicateId\", value = 3)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"DuplicateId\", value = 1)");
            // The origin is switched on and then given its three coordinates, asserted as 1.1, 2.2
            // and 3.3.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"IsUsedOrigin\", value = \"True\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"OriginX\", value = 1.1)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"OriginY\", value = 2.2)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"OriginZ\", value = 3.3)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"IsUsedEpsilon\", value = \"True\")");
            // The value is written in exponent form. The assert compares it with 0.00003, and both
            // literals denote the same double.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Surface params\", parameter = \"Epsilon\", value = 3E-05)");
            // The statement ends with a trailing space inside the script text. The asserts expect
            // the assignment to take effect anyway.
            scriptBuilder.AppendLine("feMeshParamsToGeometryAssign(name = \"Surface params\", surfaces = [1]) ");

            // Script execute.
            ScriptExecuteCommand.Instance.Execute(scriptBuilder.ToString());

            // Asserts.
            Assert.AreEqual(DataCenter.Instance.FEMeshAdvancedParams.Count, 1);
            // Entry 1 of FEMeshAdvancedParams must be a FEMeshAdvancedSurfaceParams for the reads
            // below.
            FEMeshAdvancedSurfaceParams femSurfaceParams = DataCenter.Instance.FEMeshAdvancedParams[1] as FEMeshAdvancedSurfaceParams;
            Assert.AreEqual(femSurfaceParams.Name, "Surface params");
            Assert.AreEqual(femSurfaceParams.AutomaticName, false);
            Assert.AreEqual(femSurfaceParams.TargetGmType, GmObjectType.Surface);
            Assert.AreEqual(femSurfaceParams.SlaveMasterDef, FEMeshSlaveMasterDefinition.Slave);
            Assert.AreEqual(femSurfaceParams.IsUsedMirror, true);
            Assert.AreEqual(femSurfaceParams.MirrorId, 1);
            Assert.AreEqual(femSurfaceParams.MirrorWeakSimple, FEMeshWeakSimpleDefinition.Weak);
            Assert.AreEqual(femSurfaceParams.MirrorOctree, FEMeshYesNoNotUsedDefinition.Yes);
            Assert.AreEqual(femSurfaceParams.MirrorSmooth, FEMeshYesNoNotUsedDefinition.No);
            Assert.AreEqual(femSurfaceParams.IsUsedDuplicate, true);
            Assert.AreEqual(femSurfaceParams.DuplicateId, 1);
            Assert.AreEqual(femSurfaceParams.IsUsedOrigin, true);
            Assert.AreEqual(femSurfaceParams.OriginX, 1.1);
            Assert.AreEqual(femSurfaceParams.OriginY, 2.2);
            Assert.AreEqual(femSurfaceParams.OriginZ, 3.3);
            Assert.AreEqual(femSurfaceParams.IsUsedEpsilon, true);
            Assert.AreEqual(femSurfaceParams.Epsilon, 0.00003);

            Assert.IsTrue(femSurfaceParams.GeometryEntities.Contains(DataCenter.Instance.GmSurfaces[1]));

            // FEM Surface Params assigned.
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[1].FEMeshAdvancedParams, femSurfaceParams);

            ScriptingCommon.UndoLastAndAsserts();
        }

        [TestMethod]
        public void CreateFEMeshExtrusionParams_Solid()
        {
            StringBuilder scriptBuilder = new StringBuilder();
            scriptBuilder.AppendLine("line(startPoint = [0.4, -1.5, 0], endPoint = [1.9, -1.5, 0]) # id = 1");
            scriptBuilder.AppendLine("line(startPoint = 2, endPoint = [1.8, -0.1, 0]) # id = 2");
            scriptBuilder.AppendLine("line(startPoint = 3, endPoint = [0.4, 0, 0]) # id = 3");
            scriptBuilder.AppendLine("line(startPoint = 1, endPoint = 4) # id = 4");
            scriptBuilder.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            // A single extruded surface gives solid 1, the only solid that is assigned below.
            scriptBuilder.AppendLine("translate(startPoint = [0, -0.9, -0.1], endPoint = [0, -0.9, 0.9], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [1])");

            // type = "Extrusion" puts the set in DataCenter.Instance.FEMeshExtrusionParams.
            scriptBuilder.AppendLine("feMeshParams(name = \"FEMeshExtrusionSolid\", type = \"Extrusion\", gmType = \"Solid\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshExtrusionSolid\", parameter = \"AutomaticName\", value = \"False\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"FEMeshExtrusionSolid\", parameter = \"Name\", value = \"Solid params\")");
            // ExtrusionDefinition goes SurfaceId, SurfaceNumber, SurfaceId. The surface id 1 is
            // stored under SurfaceId, then the definition goes to SurfaceNumber and the number 2
            // is stored.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Solid params\", parameter = \"ExtrusionDefinition\", value = \"SurfaceId\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Solid params\", parameter = \"ExtrusionDefinition\", value = \"SurfaceNumber\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Solid params\", parameter = \"ExtrusionDefinition\", value = \"SurfaceId\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Solid params\", parameter = \"ExtrudeSurfaceId\", value = 1)");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Solid params\", parameter = \"ExtrusionDefinition\", value = \"SurfaceNumber\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Solid params\", parameter = \"ExtrudeSurfaceNumber\", value = 2)");
            // The weak/simple and octree choices are set and asserted as Weak and No.
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Solid params\", parameter = \"ExtrudeWeakSimple\", value = \"Weak\")");
            scriptBuilder.AppendLine("feMeshParamsEdit(name = \"Solid params\", parameter = \"ExtrudeOctree\", value = \"No\")");

            // Create materail, run generator assign to element and geometry
            scriptBuilder.AppendLine("material(name = \"Concrete\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            scriptBuilder.AppendLine("materialGeneratorRun(material = \"Concrete\")");
            scriptBuilder.AppendLine("elementType(name = \"Unspecified\", type = \"ProxyType\", material = \"Concrete\")");
            scriptBuilder.AppendLine("elementTypeToGeometryAssign(name = \"Unspecified\", solids = [1])");
            // This element type assignment gives no geometry list and sits between two identical
            // assignments to solid 1. The sequence ends by assigning solid 1 again, and nothing
            // below checks element types.
            scriptBuilder.AppendLine("elementTypeToGeometryAssign(name = \"Unspecified\")");
            scriptBuilder.AppendLine("elementTypeToGeometryAssign(name = \"Unspecified\", solids = [1])");

            // The extrusion set is assigned last, after the element type statements.
            scriptBuilder.AppendLine("feMeshParamsToGeometryAssign(name = \"Solid params\", solids = [1])");

            // Script execute.
            ScriptExecuteCommand.Instance.Execute(scriptBuilder.ToString());

            // Asserts.
            Assert.AreEqual(DataCenter.Instance.FEMeshExtrusionParams.Count, 1);
            // Entry 1 of FEMeshExtrusionParams must be a FEMeshExtrusionSolidParams for the
            // asserts below.
            FEMeshExtrusionSolidParams femExtrusionParams = DataCenter.Instance.FEMeshExtrusionParams[1] as FEMeshExtrusionSolidParams;
            Assert.AreEqual(femExtrusionParams.Name, "Solid params");
            Assert.AreEqual(femExtrusionParams.AutomaticName, false);
            Assert.AreEqual(femExtrusionParams.TargetGmType, GmObjectType.Solid);
            Assert.AreEqual(femExtrusionParams.ExtrusionDefinition, FEMeshExtrusionDefinition.SurfaceNumber);
            // ExtrudeSurfaceId is still 1 while the definition is SurfaceNumber. Switching the
            // definition keeps the value stored under the other definition.
            Assert.AreEqual(femExtrusionParams.ExtrudeSurfaceId, 1);
            Assert.AreEqual(femExtrusionParams.ExtrudeSurfaceNumber, 2);
            Assert.AreEqual(femExtrusionParams.ExtrudeWeakSimple, FEMeshWeakSimpleDefinition.Weak);
            Assert.AreEqual(femExtrusionParams.ExtrudeOctree, FEMeshYesNoNotUsedDefinition.No);

            Assert.IsTrue(femExtrusionParams.GeometryEntities.Contains(DataCenter.Instance.GmSolids[1]));

            // FEM Extrusion Params assigned.
            Assert.AreEqual(DataCenter.Instance.GmSolids[1].FEMeshExtrusionParams, femExtrusionParams);

            // Runs only after all checks on the extrusion set and solid 1 have passed, like the
            // other tests that end this way.
            ScriptingCommon.UndoLastAndAsserts();
        }
    }
}
