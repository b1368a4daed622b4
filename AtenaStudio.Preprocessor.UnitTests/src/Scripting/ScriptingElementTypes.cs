/*
 * Checks the preprocessor's script commands for element types and their geometries. Each test
 * builds script text, runs it through ScriptExecuteCommand.Instance and then asserts on the model
 * held by DataCenter.Instance. Most tests first draw a small four-sided surface, often extruded by
 * translate into one solid. They then create materials, create an element type, edit its main
 * type, geometry, cells or layers, and assign it to geometry. Lines in one script run in order, so
 * many tests set a parameter more than once and assert that the last value survives. Most tests
 * end with ScriptingCommon.UndoLastAndAsserts(true); the rest check a command, a dialog or XML
 * round-tripping directly.
 */
namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Common;
    using AtenaStudio.Preprocessor.Data.AnalyticModel;
    using AtenaStudio.Preprocessor.Data.ElementGeometries;
    using AtenaStudio.Preprocessor.Data.ElementTypes;
    using AtenaStudio.Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.Data.Materials;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.UnitTests.Common;
    using AtenaStudio.Preprocessor.UnitTests.Serialization;
    using AtenaStudio.Preprocessor.UserInterface;
    using Microsoft.VisualStudio.TestTools.UnitTesting;
    using System;
    using System.Collections.Concurrent;
    using System.Linq;

    /// <summary>
    /// Preprocessor Scripting Element Types Unit Tests Class
    /// </summary>
    [TestClass]
    public class ScriptingElementTypes
    {
        #region Public 属性

        /// <summary>
        /// 获取或设置 TestContext
        /// </summary>
        /// <value>
        /// The test context.
        /// </value>
        public TestContext TestContext
        {
            get
            {
                return this.testContextInstance;
            }

            set
            {
                this.testContextInstance = value;
            }
        }

        #endregion Public 属性

        #region Private And Others

        /// <summary>
        /// Backing store for the TestContext property, which the MSTest runner assigns before the
        /// tests in this class run.
        /// </summary>
        private TestContext testContextInstance;

        #endregion Private And Others

        #region Public 方法

        /// <summary>
        /// Creates and assigns the interface type.
        /// </summary>
        [TestMethod]
        public void CreateAndAssignInterfaceType()
        {
            // The builder collects one script command per line. The text after # on a line is part
            // of the script text, and the assertions below do not read it.
            var script = new System.Text.StringBuilder();
            // The first line gives both ends as coordinate triples. Later lines give startPoint as
            // a single number, and the fourth gives both ends that way; with surfaceByEdges they
            // give the one surface the counts below rely on.
            script.AppendLine("line(startPoint = [1.8, -1.3, 0], endPoint = [-0.3, -1.4, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [-0.1, -0.1, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.5, 0, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [3, 4, 1, 2]) # id = 1");
            // Extrudes the surface by endPoint − startPoint = (0, 0, 1), one unit along z, with
            // createSurfaces and createSolids on. This yields the solid and the extra surfaces
            // that the next translate and interface3d refer to.
            script.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [4, 1, 3, 2], curves = [4, 3, 1, 2], surfaces = [1])");
            // Applies the offset endPoint − startPoint = (−3.3 − (−0.4), −0.5 − (−0.4), 0) =
            // (−2.9, −0.1, 0) to eight points, twelve curves, six surfaces and solid 1. This run
            // has extrude off and copies = 1.
            script.AppendLine("translate(startPoint = [-0.4, -0.4, 0], endPoint = [-3.3, -0.5, 0], copies = 1, collapse = \"False\", extrude = \"False\", points = [2, 3, 4, 1, 7, 5, 6, 8], curves = [1, 2, 4, 3, 6, 5, 7, 8, 10, 9, 11, 12], surfaces = [1, 2, 3, 4, 5, 6], solids = [1])");
            // Builds a 3D interface from surfaces 6 and 9. The test expects exactly one
            // GmInterfaces3d entry from it, which the assignment further down names as
            // interfaces3d = 1.
            script.AppendLine("interface3d(surfaces = [6, 9])");
            // An interface material must exist and have its generator run before the element type
            // names it as its material.
            script.AppendLine("material(name = \"Interface 1\", prototype = \"Interface\", generator = \"Main\")");
            script.AppendLine("materialGeneratorRun(material = \"Interface 1\")");
            // The type starts as Interface2D and is switched to Interface3D two lines later.
            // FEMeshQuadratic is edited before and after the switch (True, False, True), and the
            // assertion expects True, the value of the last edit, made after the switch.
            script.AppendLine("elementType(name = \"Interface 1\", type = \"Interface2D\", material = \"Interface 1\")");
            script.AppendLine("elementTypeEdit(name = \"Interface 1\", parameter = \"FEMeshQuadratic\", value = \"True\")");
            script.AppendLine("elementTypeMainTypeChange(name = \"Interface 1\", mainType = \"Interface3D\")");
            script.AppendLine("elementTypeEdit(name = \"Interface 1\", parameter = \"FEMeshQuadratic\", value = \"False\")");
            script.AppendLine("elementTypeEdit(name = \"Interface 1\", parameter = \"FEMeshQuadratic\", value = \"True\")");
            // Linearity takes the enum member name as a string. The assertion compares it with
            // GeometricalLinearity.Nonlinear, so the text must match a member name.
            script.AppendLine("elementTypeEdit(name = \"Interface 1\", parameter = \"Linearity\", value = \"Nonlinear\")");
            script.AppendLine("elementTypeEdit(name = \"Interface 1\", parameter = \"IgnoreNegativeJacobian\", value = \"True\")");
            script.AppendLine("elementTypeEdit(name = \"Interface 1\", parameter = \"IgnoreElementTypeException\", value = \"True\")");
            // The material is set to "Interface 1" here and replaced by "Interface 2" in the last
            // script line. The assertions check only the final choice.
            script.AppendLine("elementTypeMaterialSet(name = \"Interface 1\", material = \"Interface 1\")");
            // Links the type to interface 1 before the second material exists, so the later
            // material change has to act on a type that is already assigned.
            script.AppendLine("elementTypeToGeometryAssign(name = \"Interface 1\", interfaces3d = 1)");
            script.AppendLine("material(name = \"Interface 2\", prototype = \"Interface\", generator = \"Main\")");
            script.AppendLine("materialGeneratorRun(material = \"Interface 2\")");
            script.AppendLine("elementTypeMaterialSet(name = \"Interface 1\", material = \"Interface 2\")");
            // Runs the whole text as one script. Every assertion below reads the state left after
            // its last line.
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            // One 3D interface, one interface type and two interface materials: exactly what the
            // script creates, so no command made duplicates.
            Assert.IsTrue(DataCenter.Instance.GmInterfaces3d.Count == 1);
            Assert.IsTrue(DataCenter.Instance.ElementTypes.InterfaceTypes.Count == 1);
            Assert.IsTrue(DataCenter.Instance.Materials.Interfaces.Count == 2);
            var inter = DataCenter.Instance.ElementTypes.InterfaceTypes[0];
            Assert.IsTrue(inter.FEMeshQuadratic);
            Assert.IsTrue(inter.Linearity == GeometricalLinearity.Nonlinear);
            Assert.IsTrue(inter.IgnoreNegativeJacobian);
            Assert.IsTrue(inter.IgnoreElementTypeException);
            // Materials[2] is looked up with the value 2; the type's last material, "Interface 2",
            // is the second material the script creates.
            Assert.IsTrue(inter.Material == DataCenter.Instance.Materials[2]);
            // The link is checked from both sides: the type lists one 3D interface, and interface
            // 1 names the type back.
            Assert.IsTrue(Enumerable.Count(inter.Interfaces3d) == 1);
            Assert.IsTrue(DataCenter.Instance.GmInterfaces3d[1].ElementType == inter);
            // Closing step shared by most tests in this class, passed true.
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Creates the and assign spring type.
        /// </summary>
        [TestMethod]
        public void CreateAndAssignSpringType()
        {
            // Builds the same four-sided surface as the interface test, without extrusion, so
            // GmSurfaces holds exactly one surface.
            var script = new System.Text.StringBuilder();
            script.AppendLine("line(startPoint = [1.8, -1.3, 0], endPoint = [-0.3, -1.4, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [-0.1, -0.1, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.5, 0, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [3, 4, 1, 2]) # id = 1");
            script.AppendLine("material(name = \"Spring1\", prototype = \"Spring\", generator = \"Main\")");
            script.AppendLine("materialGeneratorRun(material = \"Spring 1\")");
            // SpringSurfaceType gives a geometry that the assertions read as
            // GeometrySurfaceSpring. The three elementGeometryMaterialSet lines fill its Material1
            // to Material3 slots with the same material.
            script.AppendLine("elementType(name = \"Spring 1\", type = \"SpringSurfaceType\", material = \"Spring1\")");
            script.AppendLine("elementGeometryMaterialSet(name = \"Spring 1\", parameter = \"Material1\", material = \"Spring1\")");
            script.AppendLine("elementGeometryMaterialSet(name = \"Spring 1\", parameter = \"Material2\", material = \"Spring1\")");
            script.AppendLine("elementGeometryMaterialSet(name = \"Spring 1\", parameter = \"Material3\", material = \"Spring1\")");
            // Vector parameters are set one coordinate per command. Here y and z of
            // DirectionVector1 become 1 and are asserted separately.
            script.AppendLine("elementGeometryVectorSet(name = \"Spring 1\", parameter = \"DirectionVector1\", coord = \"y\", value = 1)");
            script.AppendLine("elementGeometryVectorSet(name = \"Spring 1\", parameter = \"DirectionVector1\", coord = \"z\", value = 1)");
            // Assigns the type to surface 1 before the remaining geometry edits. The assertions
            // show that edits made after assignment still land on the type's geometry.
            script.AppendLine("elementTypeToGeometryAssign(name = \"Spring 1\", surfaces = 1)");
            // VectorLength1 is set to 2 and its unit to "cm" in a separate command. The assertions
            // expect 2 and "cm" side by side, so the unit edit leaves the number as entered.
            script.AppendLine("elementGeometryEdit(name = \"Spring 1\", parameter = \"VectorLength1\", value = 2)");
            script.AppendLine("elementGeometryEdit(name = \"Spring 1\", parameter = \"VectorLengthUnit\", value = \"cm\")");
            // ActivateSpring2 is switched on before DirectionVector2 is set. The assertions expect
            // both the flag and x = −1 on the second vector.
            script.AppendLine("elementGeometryEdit(name = \"Spring 1\", parameter = \"ActivateSpring2\", value = \"True\")");
            script.AppendLine("elementGeometryVectorSet(name = \"Spring 1\", parameter = \"DirectionVector2\", coord = \"x\", value = -1)");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            Assert.IsTrue(DataCenter.Instance.ElementTypes.SpringTypes.Count == 1);
            Assert.IsTrue(DataCenter.Instance.GmSurfaces.Count == 1);
            // ElementTypes[1] and GmSurfaces[1] are looked up with 1. The spring type is the only
            // element type and the surface is the only surface at this point.
            var spring = DataCenter.Instance.ElementTypes[1];
            var surf = DataCenter.Instance.GmSurfaces[1];
            // Assignment is checked in both directions: the type's Surfaces contains the surface,
            // and the surface's SpringType is the type.
            Assert.IsTrue(spring.Surfaces.Contains(surf));
            Assert.IsTrue(surf.SpringType == spring);
            // The cast with as gives null for any other geometry class, so the is check runs first
            // and makes a wrong class fail with a clear assertion.
            Assert.IsTrue(spring.Geometry is GeometrySurfaceSpring);
            var geom = spring.Geometry as GeometrySurfaceSpring;
            Assert.IsTrue(geom.DirectionVector1.Y == 1);
            Assert.IsTrue(geom.DirectionVector1.Z == 1);
            Assert.IsTrue(geom.VectorLength1 == 2);
            Assert.IsTrue(geom.VectorLengthUnit == "cm");
            Assert.IsTrue(geom.ActivateSpring2);
            Assert.IsTrue(geom.DirectionVector2.X == -1);
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Changes the type of the spring type.
        /// </summary>
        [TestMethod]
        public void ChangeTypeOfSpringType()
        {
            // Same surface setup as the previous test. Here the spring type's main type is changed
            // twice before any geometry edit.
            var script = new System.Text.StringBuilder();
            script.AppendLine("line(startPoint = [1.8, -1.3, 0], endPoint = [-0.3, -1.4, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [-0.1, -0.1, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.5, 0, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [3, 4, 1, 2]) # id = 1");
            script.AppendLine("material(name = \"Spring1\", prototype = \"Spring\", generator = \"Main\")");
            script.AppendLine("materialGeneratorRun(material = \"Spring 1\")");
            script.AppendLine("elementType(name = \"Spring 1\", type = \"SpringSurfaceType\", material = \"Spring1\")");
            script.AppendLine("elementGeometryMaterialSet(name = \"Spring 1\", parameter = \"Material1\", material = \"Spring1\")");
            script.AppendLine("elementGeometryMaterialSet(name = \"Spring 1\", parameter = \"Material2\", material = \"Spring1\")");
            script.AppendLine("elementGeometryMaterialSet(name = \"Spring 1\", parameter = \"Material3\", material = \"Spring1\")");
            // Goes from surface springs to point springs and then to curve springs. Only the last
            // change is expected to count: the type is asserted to be SpringCurveType.
            script.AppendLine("elementTypeMainTypeChange(name = \"Spring 1\", mainType = \"SpringPointType\")");
            script.AppendLine("elementTypeMainTypeChange(name = \"Spring 1\", mainType = \"SpringCurveType\")");
            // Thickness1 is edited after the final switch, so it has to reach the curve spring
            // geometry. The assertion reads it through GeometryCurveSpring.
            script.AppendLine("elementGeometryEdit(name = \"Spring 1\", parameter = \"Thickness1\", value = 2)");
            script.AppendLine("elementGeometryVectorSet(name = \"Spring 1\", parameter = \"DirectionVector1\", coord = \"y\", value = 1)");
            // Assigns the curve type to curve 4. The assertions do not check this link, only the
            // type and its thickness.
            script.AppendLine("elementTypeToGeometryAssign(name = \"Spring 1\", curves = 4)");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            Assert.IsTrue(DataCenter.Instance.ElementTypes[1] is SpringCurveType);
            // If the geometry is not a GeometryCurveSpring, as yields null and reading Thickness1
            // throws NullReferenceException, which also fails the test.
            Assert.IsTrue((DataCenter.Instance.ElementTypes[1].Geometry as GeometryCurveSpring).Thickness1 == 2);
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Point springs shown alone, then the view ended by a restore that names the curve
        /// springs: every spring type is visible again.
        /// </summary>
        [TestMethod]
        public void TempShowPointSprings_EndedWithOtherMainType_ShowsAllAgain()
        {
            // Three commands are joined with "\n" into one string. They make one spring material,
            // with no generator run, and two spring types named "Point" and "Curve", with no
            // geometry.
            ScriptExecuteCommand.Instance.Execute(
                "material(name = \"Spring\", prototype = \"Spring\", generator = \"Main\")\n" +
                "elementType(name = \"Point\", type = \"SpringPointType\", material = \"Spring\")\n" +
                "elementType(name = \"Curve\", type = \"SpringCurveType\", material = \"Spring\")");
            // The command shows in the window manager's viewports (none here).
            if (PreWindowManager.Instance == null)
                new PreWindowManager(null, null);

            // Starts a temporary view that shows point springs alone. The tuple's bool is true for
            // starting the view and false for ending it.
            SpringTypeMainTypeTempShowCommand.Instance.Execute(new Tuple<SpringMainType, bool>(SpringMainType.SpringPointType, true));
            // Single throws unless exactly one type is named "Curve"; that type must be hidden
            // while only point springs are shown.
            Assert.IsFalse(DataCenter.Instance.ElementTypes.Single(t => t.Name == "Curve").IsVisible);
            // Ends the view with a different main type than the one that started it. The next
            // assertion expects this still to restore every spring type.
            SpringTypeMainTypeTempShowCommand.Instance.Execute(new Tuple<SpringMainType, bool>(SpringMainType.SpringCurveType, false));

            // All is true for an empty sequence, but here both spring types exist, so each must be
            // visible again. The test ends without the shared undo step.
            Assert.IsTrue(DataCenter.Instance.ElementTypes.SpringTypes.All(t => t.IsVisible));
        }

        /// <summary>
        /// Changes the type and edit re type.
        /// </summary>
        [TestMethod]
        public void ChangeTypeAndEditREType()
        {
            // A 0.5 by 0.5 square at z = 0, extruded by one unit along z, gives the solid and the
            // numbered curves that the assignment at the end names.
            var script = new System.Text.StringBuilder();
            script.AppendLine("line(startPoint = [1, 0, 0], endPoint = [0.5, 0, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0.5, 0.5, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1, 0.5, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
            // Each reinforcement material gets "Epsilon u_k" 0.025 and "Parameter k" 1.05 before
            // its generator runs, so the edited values are in place when the generator runs.
            script.AppendLine("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 1\")");
            script.AppendLine("material(name = \"Reinforcement 2\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 2\")");
            // Created as BarType and switched to TendonType on the next line. The assertions
            // expect an RETendonType whose geometry is a GeometryCable.
            script.AppendLine("elementType(name = \"Bar 1\", type = \"BarType\", material = \"Reinforcement 1\")");
            script.AppendLine("elementTypeMainTypeChange(name = \"Bar 1\", mainType = \"TendonType\")");
            // Bond type, profile index and calculator flag are set on the type itself. The
            // assertions later expect IsCalculator to be false.
            script.AppendLine("elementTypeEdit(name = \"Bar 1\", parameter = \"ReBondType\", value = \"CyclicBond\")");
            script.AppendLine("elementTypeEdit(name = \"Bar 1\", parameter = \"ProfileDiameterTypeIndex\", value = 2)");
            script.AppendLine("elementTypeEdit(name = \"Bar 1\", parameter = \"IsCalculator\", value = \"False\")");
            // The area 0.00015 is entered before its unit is changed to "cm^2". The assertions
            // expect 0.00015 and "cm^2" together, so the unit change does not rescale the stored
            // number.
            script.AppendLine("elementGeometryEdit(name = \"Bar 1\", parameter = \"CrossSectionArea\", value = 0.00015)");
            script.AppendLine("elementGeometryEdit(name = \"Bar 1\", parameter = \"CrossSectionAreaUnit\", value = \"cm^2\")");
            // ReinforcementPerimeter is set to 0.02, 0.03 and 0.05, with a unit change between the
            // first two. The assertion expects 0.05, the last value.
            script.AppendLine("elementGeometryEdit(name = \"Bar 1\", parameter = \"ReinforcementPerimeter\", value = 0.02)");
            script.AppendLine("elementGeometryEdit(name = \"Bar 1\", parameter = \"ReinforcementPerimeterUnit\", value = \"cm\")");
            script.AppendLine("elementGeometryEdit(name = \"Bar 1\", parameter = \"ReinforcementPerimeter\", value = 0.03)");
            script.AppendLine("elementGeometryEdit(name = \"Bar 1\", parameter = \"ReinforcementPerimeter\", value = 0.05)");
            script.AppendLine("elementGeometryEdit(name = \"Bar 1\", parameter = \"BarEnd\", value = \"FixedBoth\")");
            script.AppendLine("elementGeometryEdit(name = \"Bar 1\", parameter = \"SlipUnloadCoefficient\", value = 3000000)");
            // Runs the "Bigaj_1999" sub-generator for the type. The next line then writes into
            // "1_Function_for_Bond_Strength", and the assertions expect that function to exist
            // afterwards.
            script.AppendLine("elementTypeSubGeneratorRun(elementType = \"Bar 1\", subGenerator = \"Bigaj_1999\")");
            // Writes row 5 of the function: horizontal 0.00913, vertical 0.25. The assertions read
            // these back at index 4 of HorizontalSeries.Values and VerticalSeries[0].Values, so
            // row 5 is zero-based index 4.
            script.AppendLine("functionRecord(name = \"1_Function_for_Bond_Strength\", row = 5, horizValue = 0.00913, vertValues = 0.25, horizUnit = \"m\")");
            script.AppendLine("elementTypeEdit(name = \"Bar 1\", parameter = \"Linearity\", value = \"Nonlinear\")");
            script.AppendLine("elementTypeEdit(name = \"Bar 1\", parameter = \"IgnoreNegativeJacobian\", value = \"True\")");
            script.AppendLine("elementTypeEdit(name = \"Bar 1\", parameter = \"IgnoreElementTypeException\", value = \"True\")");
            script.AppendLine("elementTypeEdit(name = \"Bar 1\", parameter = \"MinimumFESegmentLength\", value = 0.003)");
            // Subtype is set to UserDefined before UserDefinedSubtype is given text. Both values
            // are asserted.
            script.AppendLine("elementTypeEdit(name = \"Bar 1\", parameter = \"Subtype\", value = \"UserDefined\")");
            script.AppendLine("elementTypeEdit(name = \"Bar 1\", parameter = \"UserDefinedSubtype\", value = \"adfsa\")");
            script.AppendLine("elementTypeEdit(name = \"Bar 1\", parameter = \"Description\", value = \"assss\")");
            // Replaces "Reinforcement 1" with "Reinforcement 2". The assertion compares the type's
            // material with Materials[2].
            script.AppendLine("elementTypeMaterialSet(name = \"Bar 1\", material = \"Reinforcement 2\")");
            // Assigns the tendon type to curves 1, 2 and 10. The assertions expect the type to end
            // with no curves and curves 2 and 10 to have no element type.
            script.AppendLine("elementTypeToGeometryAssign(name = \"Bar 1\", curves = [1, 2, 10])");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            // Reinforcements.Count() counts the two reinforcement materials created above. Every
            // element type count must be 1, because the main-type change replaces the type instead
            // of adding one.
            Assert.AreEqual(DataCenter.Instance.Materials.Reinforcements.Count(), 2);
            Assert.AreEqual(DataCenter.Instance.ElementTypes.Count, 1);
            var et = DataCenter.Instance.ElementTypes[1];
            Assert.IsTrue(et is RETendonType);
            var retEtype = et as RETendonType;
            Assert.IsNotNull(retEtype);
            Assert.IsTrue(retEtype.Geometry is GeometryCable);
            var geom = retEtype.Geometry as GeometryCable;
            Assert.IsFalse(retEtype.IsCalculator);
            // Assert.AreEqual takes the expected value second here. A failure message would swap
            // the "expected" and "actual" labels, but the pass or fail result is the same.
            Assert.AreEqual(geom.CrossSectionArea, 0.00015);
            Assert.AreEqual(geom.CrossSectionAreaUnit, "cm^2");
            Assert.AreEqual(geom.ReinforcementPerimeter, 0.05);
            Assert.AreEqual(geom.BarEnd, REBarEnd.FixedBoth);
            Assert.AreEqual(geom.SlipUnloadCoefficient, 3000000);
            // FirstOrDefault yields null when no function has this name, and the IsNotNull that
            // follows turns that into a clear failure.
            var fun = DataCenter.Instance.AmFunctions.FirstOrDefault(f => f.Name == "1_Function_for_Bond_Strength");
            Assert.IsNotNull(fun);
            Assert.AreEqual(fun.HorizontalSeries.Values[4], 0.00913);
            Assert.AreEqual(fun.VerticalSeries[0].Values[4], 0.25);
            Assert.AreEqual(retEtype.Linearity, GeometricalLinearity.Nonlinear);
            Assert.AreEqual(retEtype.IgnoreNegativeJacobian, true);
            Assert.AreEqual(retEtype.IgnoreElementTypeException, true);
            Assert.AreEqual(retEtype.MinimumFESegmentLength, 0.003);
            Assert.AreEqual(retEtype.Subtype, RETendonSubtype.UserDefined);
            Assert.AreEqual(retEtype.UserDefinedSubtype, "adfsa");
            Assert.AreEqual(retEtype.Description, "assss");
            Assert.AreEqual(retEtype.Material, DataCenter.Instance.Materials[2]);
            // Curves.Count() must be 0 and both named curves must report a null ElementType,
            // matching the assignment traced at the end of the script.
            Assert.IsTrue(retEtype.Curves.Count() == 0);
            Assert.IsTrue(DataCenter.Instance.GmCurves[2].ElementType == null);
            Assert.IsTrue(DataCenter.Instance.GmCurves[10].ElementType == null);
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Changes the function of bond.
        /// </summary>
        [TestMethod]
        public void ChangeFunctionOfBond()
        {
            // A 1 by 1 square at z = 0 extruded by one unit gives the single solid the first
            // assertion counts.
            var script = new System.Text.StringBuilder();
            script.AppendLine("line(startPoint = [0, 0, 0], endPoint = [0, 1, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [1, 1, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1, 0, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [4, 1, 2, 3]) # id = 1");
            script.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
            script.AppendLine("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 1\")");
            // Two bar types share one material, so Materials.Count stays 1 while
            // ElementTypes.Count becomes 2.
            script.AppendLine("elementType(name = \"Bar 1\", type = \"BarType\", material = \"Reinforcement 1\")");
            script.AppendLine("elementType(name = \"Bar 2\", type = \"BarType\", material = \"Reinforcement 1\")");
            // Only "Bar 2" is switched to the "Bond" bond type, and only its geometry is then
            // given the named function for bond strength.
            script.AppendLine("elementTypeEdit(name = \"Bar 2\", parameter = \"ReBondType\", value = \"Bond\")");
            script.AppendLine("elementTypeFunctionSet(name = \"Bar 2\", parameter = \"FunctionForBondStrength\", function = \"2_Function_for_Bond_Strength\")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            Assert.IsTrue(DataCenter.Instance.GmSolids.Count == 1);
            Assert.IsTrue(DataCenter.Instance.Materials.Count == 1);
            Assert.IsTrue(DataCenter.Instance.ElementTypes.Count == 2);
            // The second type is looked up with 2. With as, a type that is not REBarType gives
            // null, and reading Geometry below then throws.
            var et = DataCenter.Instance.ElementTypes[2] as REBarType;
            var fun = DataCenter.Instance.AmFunctions.FirstOrDefault(f => f.Name == "2_Function_for_Bond_Strength");
            Assert.IsNotNull(fun);
            // Compares the function object held by the cable geometry with the function of that
            // name found in AmFunctions.
            Assert.AreEqual((et.Geometry as GeometryCable).FunctionForBondStrength, fun);
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Changes the size and rebar coords of beam.
        /// </summary>
        [TestMethod]
        public void ChangeSizeAndRebarCoordsOfBeam()
        {
            // A 1 by 1 square extruded by one unit along z gives the one solid the beam type is
            // assigned to at the end.
            var script = new System.Text.StringBuilder();
            script.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [0.5, -1, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0.5, 0, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.5, 0, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
            script.AppendLine("material(name = \"Concrete 1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 1\")");
            script.AppendLine("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 1\")");
            script.AppendLine("material(name = \"Concrete 2\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 2\")");
            script.AppendLine("material(name = \"Reinforcement 2\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 2\")");
            // BeamType is switched to GeometryBeam3D before any cross-section edit. The assertions
            // read the geometry as GeometryBeam3D.
            script.AppendLine("elementType(name = \"Beam 1\", type = \"BeamType\", material = \"Concrete 1\")");
            script.AppendLine("elementGeometryChange(name = \"Beam 1\", geometryType = \"GeometryBeam3D\")");
            script.AppendLine("elementTypeEdit(name = \"Beam 1\", parameter = \"FEMeshQuadratic\", value = \"True\")");
            // Adds one rebar with area 0.00038 at s = 0, t = 0. The edits that follow address it
            // as id 1, and the assertions expect exactly one bar.
            script.AppendLine("elementGeometryRebarCoordsAdd(name = \"Beam 1\", material = \"Reinforcement 2\", area = 0.00038, s = 0, t = 0, enabled = \"True\")");
            // CoordS goes to 0.001 and then 0.01, CoordT to −0.01, and AreaST to 0.03, replacing
            // the 0.00038 given at creation. The assertions expect the last value of each.
            script.AppendLine("elementGeometryRebarCoordsEdit(name = \"Beam 1\", id = 1, parameter = \"CoordS\", value = 0.001)");
            script.AppendLine("elementGeometryRebarCoordsEdit(name = \"Beam 1\", id = 1, parameter = \"CoordS\", value = 0.01)");
            script.AppendLine("elementGeometryRebarCoordsEdit(name = \"Beam 1\", id = 1, parameter = \"CoordT\", value = -0.01)");
            script.AppendLine("elementGeometryRebarCoordsEdit(name = \"Beam 1\", id = 1, parameter = \"AreaST\", value = 0.03)");
            // The reference width and height are set before the raster counts and before
            // ReferenceUnit changes to "dm". The assertions still expect 0.4 and 0.5.
            script.AppendLine("elementGeometryEdit(name = \"Beam 1\", parameter = \"ReferenceWidth\", value = 0.4)");
            script.AppendLine("elementGeometryEdit(name = \"Beam 1\", parameter = \"ReferenceHeight\", value = 0.5)");
            // isColumn "True" with 7 sets the columns and "False" with 9 sets the rows. The
            // assertions read these as SolidWidthsNumber 7 and SolidHeightsNumber 9.
            script.AppendLine("elementGeometryRasterSizeSet(name = \"Beam 1\", isColumn = \"True\", value = 7, material = \"Concrete 1\")");
            script.AppendLine("elementGeometryRasterSizeSet(name = \"Beam 1\", isColumn = \"False\", value = 9, material = \"Concrete 1\")");
            script.AppendLine("elementGeometryEdit(name = \"Beam 1\", parameter = \"ReferenceUnit\", value = \"dm\")");
            script.AppendLine("elementTypeToGeometryAssign(name = \"Beam 1\", solids = 1)");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            Assert.IsTrue(DataCenter.Instance.GmSolids.Count == 1);
            Assert.IsTrue(DataCenter.Instance.Materials.Concretes.Count == 2);
            Assert.IsTrue(DataCenter.Instance.Materials.Reinforcements.Count == 2);
            Assert.IsTrue(DataCenter.Instance.ElementTypes.Count == 1);
            var geom = DataCenter.Instance.ElementTypes[1].Geometry as GeometryBeam3D;
            Assert.IsNotNull(geom);
            Assert.AreEqual(geom.ReinforcementBars.Count, 1);
            var bar = geom.ReinforcementBars[0];
            Assert.AreEqual(bar.CoordS, 0.01);
            Assert.AreEqual(bar.CoordT, -0.01);
            Assert.AreEqual(bar.AreaST, 0.03);
            // The width and height are checked within 1e-10 instead of exactly. For example, a
            // width of 0.4 + 5e-11 passes, but 0.4 + 2e-10 fails the second check.
            double eps = 0.0000000001;
            Assert.IsTrue(geom.ReferenceWidth + eps > 0.4);
            Assert.IsTrue(geom.ReferenceWidth - eps < 0.4);
            Assert.IsTrue(geom.ReferenceHeight + eps > 0.5);
            Assert.IsTrue(geom.ReferenceHeight - eps < 0.5);
            Assert.AreEqual(geom.SolidHeightsNumber, 9);
            Assert.AreEqual(geom.SolidWidthsNumber, 7);
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Removes the coords from beam.
        /// </summary>
        [TestMethod]
        public void RemoveCoordsFromBeam()
        {
            // The square is extruded only 0.5 along z. The assertions below look at the beam
            // cross-section and materials, not at the solid's size.
            var script = new System.Text.StringBuilder();
            script.AppendLine("line(startPoint = [1.5, -1.5, 0], endPoint = [0.5, -1.5, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0.5, -0.5, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.5, -0.5, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.5], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
            script.AppendLine("material(name = \"Concrete 1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 1\")");
            script.AppendLine("material(name = \"Concrete 2\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 2\")");
            script.AppendLine("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 1\")");
            script.AppendLine("material(name = \"Reinforcement 2\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 2\")");
            script.AppendLine("elementType(name = \"Beam 1\", type = \"BeamType\", material = \"Concrete 1\")");
            script.AppendLine("elementGeometryChange(name = \"Beam 1\", geometryType = \"GeometryBeam3D\")");
            script.AppendLine("elementTypeEdit(name = \"Beam 1\", parameter = \"FEMeshQuadratic\", value = \"True\")");
            // Two rebars are added, and the edits then name ids 2 and 3. After ids 3 and 1 are
            // deleted one bar is left, so three existed: the two added here plus one that was
            // already there.
            script.AppendLine("elementGeometryRebarCoordsAdd(name = \"Beam 1\", material = \"Reinforcement 1\", area = 0.01, s = 0, t = 0, enabled = \"True\")");
            script.AppendLine("elementGeometryRebarCoordsAdd(name = \"Beam 1\", material = \"Reinforcement 1\", area = 0.01, s = 0, t = 0, enabled = \"True\")");
            // Sets CoordS of bar 2 to 1 and CoordT of bar 3 to 1. Bar 3 is deleted later, so only
            // the CoordS of 1 is asserted.
            script.AppendLine("elementGeometryRebarCoordsEdit(name = \"Beam 1\", id = 2, parameter = \"CoordS\", value = 1)");
            script.AppendLine("elementGeometryRebarCoordsEdit(name = \"Beam 1\", id = 3, parameter = \"CoordT\", value = 1)");
            // Turns the fiber raster off, naming a solid and a rebar material. The assertion
            // expects IsFiberRaster to be false.
            script.AppendLine("elementGeometryIsFiberRasterSet(name = \"Beam 1\", value = \"False\", solidMaterial = \"Concrete 1\", rebarMaterial = \"Reinforcement 1\")");
            // Two solid cells are added and id 2 is disabled. After id 1 is deleted two cells are
            // left, so one existed before. The first cell left, index 0, is expected to be the
            // disabled one.
            script.AppendLine("elementGeometrySolidCoordsAdd(name = \"Beam 1\", material = \"Concrete 1\", area = 0.01, s = 0, t = 0, enabled = \"True\")");
            script.AppendLine("elementGeometrySolidCoordsAdd(name = \"Beam 1\", material = \"Concrete 1\", area = 0.01, s = 0, t = 0, enabled = \"True\")");
            script.AppendLine("elementGeometrySolidCoordsEdit(name = \"Beam 1\", id = 2, parameter = \"Enabled\", value = \"False\")");
            // Width and height go to 1 and then to 2 in crossed order. Each ends at 2 whatever the
            // order of the edits.
            script.AppendLine("elementGeometryEdit(name = \"Beam 1\", parameter = \"ReferenceWidth\", value = 1)");
            script.AppendLine("elementGeometryEdit(name = \"Beam 1\", parameter = \"ReferenceHeight\", value = 1)");
            script.AppendLine("elementGeometryEdit(name = \"Beam 1\", parameter = \"ReferenceHeight\", value = 2)");
            script.AppendLine("elementGeometryEdit(name = \"Beam 1\", parameter = \"ReferenceWidth\", value = 2)");
            // Deletes rebar 3 before rebar 1. The one bar left must keep its own id 2, so deleting
            // does not renumber the remaining bars.
            script.AppendLine("elementGeometryRebarCoordsDelete(name = \"Beam 1\", id = 3)");
            script.AppendLine("elementGeometryRebarCoordsDelete(name = \"Beam 1\", id = 1)");
            script.AppendLine("elementGeometrySolidCoordsDelete(name = \"Beam 1\", id = 1)");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 1);
            Assert.AreEqual(DataCenter.Instance.Materials.Count, 4);
            Assert.AreEqual(DataCenter.Instance.ElementTypes.Count, 1);
            // The GeometryBeam3D is read through GeometryBeam. If as gave null, the first member
            // access would throw and fail the test.
            var geom = DataCenter.Instance.ElementTypes[1].Geometry as GeometryBeam;
            Assert.AreEqual(geom.SolidCell.Count, 2);
            Assert.IsFalse(geom.SolidCell[0].Enabled);
            Assert.AreEqual(geom.ReinforcementBars.Count, 1);
            var bar = geom.ReinforcementBars[0];
            Assert.AreEqual(bar.Id, 2);
            Assert.AreEqual(bar.CoordS, 1);
            Assert.IsFalse(geom.IsFiberRaster);
            Assert.AreEqual(geom.ReferenceWidth, 2);
            Assert.AreEqual(geom.ReferenceHeight, 2);
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Batches the assigning material to beam.
        /// </summary>
        [TestMethod]
        public void BatchAssigningMaterialToBeam()
        {
            // Same square and extrusion as before, with two concrete and two reinforcement
            // materials. The cell assertions rely on "Concrete 1" being the first material
            // created.
            var script = new System.Text.StringBuilder();
            script.AppendLine("line(startPoint = [1, 0, 0], endPoint = [0.5, 0, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0.5, 0.5, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1, 0.5, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
            script.AppendLine("material(name = \"Concrete 1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 1\")");
            script.AppendLine("material(name = \"Concrete 2\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 2\")");
            script.AppendLine("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 1\")");
            script.AppendLine("material(name = \"Reinforcement 2\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 2\")");
            script.AppendLine("elementType(name = \"Beam 1\", type = \"BeamType\", material = \"Concrete 1\")");
            script.AppendLine("elementGeometryChange(name = \"Beam 1\", geometryType = \"GeometryBeam3D\")");
            script.AppendLine("elementTypeEdit(name = \"Beam 1\", parameter = \"FEMeshQuadratic\", value = \"True\")");
            // The value "null" clears a cell. Cells 22, 21, 17 and 18 are emptied first.
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 22, material = \"null\")");
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 21, material = \"null\")");
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 17, material = \"null\")");
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 18, material = \"null\")");
            // Fills every empty cell with "Concrete 2", which includes the four cells just
            // cleared.
            script.AppendLine("elementGeometryMaterialToEmptyCellsAssign(name = \"Beam 1\", material = \"Concrete 2\")");
            // Cell 5 gets "Concrete 2", is cleared, and gets it again; cells 9, 10 and 6 then get
            // "Concrete 2" too.
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 5, material = \"Concrete 2\")");
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 5, material = \"null\")");
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 5, material = \"Concrete 2\")");
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 9, material = \"Concrete 2\")");
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 10, material = \"Concrete 2\")");
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 6, material = \"Concrete 2\")");
            // Clears cells 5, 9, 10 and 6, so these four end up empty.
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 5, material = \"null\")");
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 9, material = \"null\")");
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 10, material = \"null\")");
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 6, material = \"null\")");
            // Gives "Concrete 1" to every cell that holds a material, including cells 17, 18, 21
            // and 22, which held "Concrete 2".
            script.AppendLine("elementGeometryMaterialToAssignedCellsAssign(name = \"Beam 1\", material = \"Concrete 1\")");
            script.AppendLine("elementTypeToGeometryAssign(name = \"Beam 1\", solids = 1)");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            var geom = DataCenter.Instance.ElementTypes[1].Geometry as GeometryBeam;
            // Expected ids: 0 for the four cleared cells 5, 6, 9 and 10, and 1 for cell 0 and for
            // the four cells switched from "Concrete 2" at the last step.
            Assert.AreEqual(geom.SolidMaterialIds[5], 0);
            Assert.AreEqual(geom.SolidMaterialIds[6], 0);
            Assert.AreEqual(geom.SolidMaterialIds[9], 0);
            Assert.AreEqual(geom.SolidMaterialIds[10], 0);
            Assert.AreEqual(geom.SolidMaterialIds[0], 1);
            Assert.AreEqual(geom.SolidMaterialIds[22], 1);
            Assert.AreEqual(geom.SolidMaterialIds[21], 1);
            Assert.AreEqual(geom.SolidMaterialIds[17], 1);
            Assert.AreEqual(geom.SolidMaterialIds[18], 1);
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Changes the size of column and row in fiber raster.
        /// </summary>
        [TestMethod]
        public void ChangeSizeOfColumnAndRowInFiberRaster()
        {
            // Same setup as the previous beam test. Here the raster's row and column sizes are
            // edited instead of its cell materials.
            var script = new System.Text.StringBuilder();
            script.AppendLine("line(startPoint = [1, 0, 0], endPoint = [0.5, 0, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0.5, 0.5, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1, 0.5, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
            script.AppendLine("material(name = \"Concrete 1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 1\")");
            script.AppendLine("material(name = \"Concrete 2\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 2\")");
            script.AppendLine("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 1\")");
            script.AppendLine("material(name = \"Reinforcement 2\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 2\")");
            script.AppendLine("elementType(name = \"Beam 1\", type = \"BeamType\", material = \"Concrete 1\")");
            script.AppendLine("elementGeometryChange(name = \"Beam 1\", geometryType = \"GeometryBeam3D\")");
            script.AppendLine("elementTypeEdit(name = \"Beam 1\", parameter = \"FEMeshQuadratic\", value = \"True\")");
            // Clears cells 37, 38 and 41. None of the assertions reads them.
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 37, material = \"null\")");
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 38, material = \"null\")");
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 41, material = \"null\")");
            // A row has to be checked as user-edited before its size is set. Row index 1 then gets
            // 0.2, asserted as SolidHeightsUserEdited[1] and SolidHeights[1], so rows map to
            // heights.
            script.AppendLine("elementGeometryRasterRowColumnCheck(name = \"Beam 1\", isRow = \"True\", index = 1, isChecked = \"True\")");
            script.AppendLine("elementGeometryRasterRowColumnSet(name = \"Beam 1\", isRow = \"True\", index = 1, value = 0.2)");
            // isRow "False" addresses column index 2, which maps to widths. It gets 0.01 and then
            // 0.07, and the assertion expects the last value in SolidWidths[2].
            script.AppendLine("elementGeometryRasterRowColumnCheck(name = \"Beam 1\", isRow = \"False\", index = 2, isChecked = \"True\")");
            script.AppendLine("elementGeometryRasterRowColumnSet(name = \"Beam 1\", isRow = \"False\", index = 2, value = 0.01)");
            script.AppendLine("elementGeometryRasterRowColumnSet(name = \"Beam 1\", isRow = \"False\", index = 2, value = 0.07)");
            script.AppendLine("elementTypeToGeometryAssign(name = \"Beam 1\", solids = 1)");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            var geom = DataCenter.Instance.ElementTypes[1].Geometry as GeometryBeam;
            Assert.AreEqual(geom.SolidHeightsUserEdited[1], true);
            Assert.AreEqual(geom.SolidHeights[1], 0.2);
            Assert.AreEqual(geom.SolidWidthsUserEdited[2], true);
            Assert.AreEqual(geom.SolidWidths[2], 0.07);
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Uncheck user edit of column in beam.
        /// </summary>
        [TestMethod]
        public void UncheckUserEditColumnInBeam()
        {
            // Materials are created before the geometry here, the reverse of the other tests.
            // Nothing in the type setup depends on that order.
            var script = new System.Text.StringBuilder();
            script.AppendLine("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 1\")");
            script.AppendLine("material(name = \"Concrete 1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 1\")");
            script.AppendLine("line(startPoint = [0.5,-1,0], endPoint = [0,-1,0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0,-0.5,0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [0.5,-0.5,0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.5], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
            script.AppendLine("elementType(name = \"Beam 1\", type = \"BeamType\", material = \"Concrete 1\")");
            script.AppendLine("elementGeometryChange(name = \"Beam 1\", geometryType = \"GeometryBeam3D\")");
            script.AppendLine("elementTypeEdit(name = \"Beam 1\", parameter = \"FEMeshQuadratic\", value = \"True\")");
            // Checks row 0 as user-edited in the first run, so the old height can be read before
            // any size is typed.
            script.AppendLine("elementGeometryRasterRowColumnCheck(name = \"Beam 1\", isRow = \"True\", index = 0, isChecked = \"True\")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            var geom = DataCenter.Instance.ElementTypes[1].Geometry as GeometryBeam;
            Assert.AreEqual(geom.SolidHeightsUserEdited[0], true);
            // Height of row 0 before the user value is entered. The comparison after unchecking
            // uses it.
            var oldHeight = geom.SolidHeights[0];
            // Clear reuses the builder, so each Execute below runs only its one new command. The
            // geom captured above is read again, so the asserts expect the same geometry object to
            // change in place.
            script.Clear();
            script.AppendLine("elementGeometryRasterRowColumnSet(name = \"Beam 1\", isRow = \"True\", index = 0, value = 0.3)");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            Assert.AreEqual(geom.SolidHeights[0], 0.3);
            script.Clear();
            // Unchecking row 0 must clear its user-edited flag; the existing comment below covers
            // what its height must do.
            script.AppendLine("elementGeometryRasterRowColumnCheck(name = \"Beam 1\", isRow = \"True\", index = 0, isChecked = \"False\")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            Assert.AreEqual(geom.SolidHeightsUserEdited[0], false);
            // The recomputed height must move back toward the earlier value. If 0.3 was larger
            // than the old height, the new one must fall below 0.3; otherwise it must not exceed
            // the old height.
            if (oldHeight < 0.3)
                Assert.IsTrue(geom.SolidHeights[0] < 0.3);
            else
                Assert.IsTrue(geom.SolidHeights[0] <= oldHeight);

            // Checks the geometry topology before and after one UndoCommand run. A second
            // UndoCommand run follows before the shared closing step.
            DeserializeHelper.CheckGeometryTopology();
            UndoCommand.Instance.Execute(null);
            DeserializeHelper.CheckGeometryTopology();
            UndoCommand.Instance.Execute(null);
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Creates and edit geometry shell.
        /// </summary>
        [TestMethod]
        public void CreateAndEditGeometryShell()
        {
            // A 0.5 by 0.5 square extruded 0.5 along z. This test never assigns the type to
            // geometry; it only edits the shell settings.
            var script = new System.Text.StringBuilder();
            script.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [1, -1, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [1, -0.5, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.5, -0.5, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.5], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
            script.AppendLine("material(name = \"Concrete 1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 1\")");
            script.AppendLine("material(name = \"Concrete 2\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 2\")");
            script.AppendLine("material(name = \"Concrete 3\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 3\")");
            script.AppendLine("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 1\")");
            script.AppendLine("material(name = \"Reinforcement 2\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 2\")");
            script.AppendLine("elementType(name = \"Beam 1\", type = \"BeamType\", material = \"Concrete 1\")");
            // BeamType is switched to GeometryShell3D. The assertions read the geometry as
            // GeometryShell.
            script.AppendLine("elementGeometryChange(name = \"Beam 1\", geometryType = \"GeometryShell3D\")");
            script.AppendLine("elementTypeEdit(name = \"Beam 1\", parameter = \"FEMeshQuadratic\", value = \"True\")");
            // LocalAxisXDefinition is set to "ByVector" before the x axis components are given.
            // The assertions then expect those components as entered.
            script.AppendLine("elementGeometryEdit(name = \"Beam 1\", parameter = \"LocalAxisXDefinition\", value = \"ByVector\")");
            // Each axis is set one coordinate per command: LocalAxisX becomes (0, 1, 2) and
            // LocalAxisZ becomes (2, 1, 0), checked member by member below.
            script.AppendLine("elementGeometryVectorSet(name = \"Beam 1\", parameter = \"LocalAxisX\", coord = \"x\", value = 0)");
            script.AppendLine("elementGeometryVectorSet(name = \"Beam 1\", parameter = \"LocalAxisX\", coord = \"y\", value = 1)");
            script.AppendLine("elementGeometryVectorSet(name = \"Beam 1\", parameter = \"LocalAxisX\", coord = \"z\", value = 2)");
            script.AppendLine("elementGeometryVectorSet(name = \"Beam 1\", parameter = \"LocalAxisZ\", coord = \"x\", value = 2)");
            script.AppendLine("elementGeometryVectorSet(name = \"Beam 1\", parameter = \"LocalAxisZ\", coord = \"y\", value = 1)");
            script.AppendLine("elementGeometryVectorSet(name = \"Beam 1\", parameter = \"LocalAxisZ\", coord = \"z\", value = 0)");
            // Thickness 0.5 and then 0.6, followed by a unit change to "dm". The assertions expect
            // 0.6 and "dm", so the unit edit keeps the number.
            script.AppendLine("elementGeometryEdit(name = \"Beam 1\", parameter = \"ReferenceThickness\", value = 0.5)");
            script.AppendLine("elementGeometryEdit(name = \"Beam 1\", parameter = \"ReferenceThickness\", value = 0.6)");
            script.AppendLine("elementGeometryEdit(name = \"Beam 1\", parameter = \"ReferenceUnit\", value = \"dm\")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            var geom = DataCenter.Instance.ElementTypes[1].Geometry as GeometryShell;
            Assert.IsNotNull(geom);
            Assert.AreEqual(geom.LocalAxisX.X, 0);
            Assert.AreEqual(geom.LocalAxisX.Y, 1);
            Assert.AreEqual(geom.LocalAxisX.Z, 2);
            Assert.AreEqual(geom.LocalAxisZ.X, 2);
            Assert.AreEqual(geom.LocalAxisZ.Y, 1);
            Assert.AreEqual(geom.LocalAxisZ.Z, 0);
            Assert.AreEqual(geom.ReferenceThickness, 0.6);
            Assert.AreEqual(geom.ReferenceUnit, "dm");
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Sets the rows in shell.
        /// </summary>
        [TestMethod]
        public void SetRowsInShell()
        {
            // Same shell setup as the previous test, with the row count and two row thicknesses
            // edited.
            var script = new System.Text.StringBuilder();
            script.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [1, -1, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [1, -0.5, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.5, -0.5, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.5], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
            script.AppendLine("material(name = \"Concrete 1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 1\")");
            script.AppendLine("material(name = \"Concrete 2\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 2\")");
            script.AppendLine("material(name = \"Concrete 3\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 3\")");
            script.AppendLine("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 1\")");
            script.AppendLine("material(name = \"Reinforcement 2\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 2\")");
            script.AppendLine("elementType(name = \"Beam 1\", type = \"BeamType\", material = \"Concrete 1\")");
            script.AppendLine("elementGeometryChange(name = \"Beam 1\", geometryType = \"GeometryShell3D\")");
            script.AppendLine("elementTypeEdit(name = \"Beam 1\", parameter = \"FEMeshQuadratic\", value = \"True\")");
            // Sets eight rows and names "Concrete 1" for them. The assertion expects
            // SolidThicknessNumber 8.
            script.AppendLine("elementGeometryRowsCountSet(name = \"Beam 1\", value = 8, material = \"Concrete 1\")");
            // Row 0 and row 7, the first and last of the eight zero-based rows, are checked and
            // given 0.1 and 0.2. Both flags and values are asserted.
            script.AppendLine("elementGeometryRasterRowCheck(name = \"Beam 1\", index = 0, isChecked = \"True\")");
            script.AppendLine("elementGeometryRasterRowSet(name = \"Beam 1\", index = 0, value = 0.1)");
            script.AppendLine("elementGeometryRasterRowCheck(name = \"Beam 1\", index = 7, isChecked = \"True\")");
            script.AppendLine("elementGeometryRasterRowSet(name = \"Beam 1\", index = 7, value = 0.2)");
            script.AppendLine("elementTypeToGeometryAssign(name = \"Beam 1\", solids = 1)");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            var geom = DataCenter.Instance.ElementTypes[1].Geometry as GeometryShell;
            Assert.IsNotNull(geom);
            Assert.AreEqual(geom.SolidThicknessNumber, 8);
            Assert.AreEqual(geom.SolidThicknessUserEdited[0], true);
            Assert.AreEqual(geom.SolidThickness[0], 0.1);
            Assert.AreEqual(geom.SolidThicknessUserEdited[7], true);
            Assert.AreEqual(geom.SolidThickness[7], 0.2);
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Sets the materials in shell solid.
        /// </summary>
        [TestMethod]
        public void SetMaterialsInShellSolid()
        {
            // Same shell setup. The cell assertions below trace a chain of material assignments
            // across eight rows.
            var script = new System.Text.StringBuilder();
            script.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [1, -1, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [1, -0.5, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.5, -0.5, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.5], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
            script.AppendLine("material(name = \"Concrete 1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 1\")");
            script.AppendLine("material(name = \"Concrete 2\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 2\")");
            script.AppendLine("material(name = \"Concrete 3\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 3\")");
            script.AppendLine("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 1\")");
            script.AppendLine("material(name = \"Reinforcement 2\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 2\")");
            script.AppendLine("elementType(name = \"Beam 1\", type = \"BeamType\", material = \"Concrete 1\")");
            script.AppendLine("elementGeometryChange(name = \"Beam 1\", geometryType = \"GeometryShell3D\")");
            script.AppendLine("elementTypeEdit(name = \"Beam 1\", parameter = \"FEMeshQuadratic\", value = \"True\")");
            // Gives every cell "Concrete 2", and the row count is then set to 8 with "Concrete 2"
            // as well.
            script.AppendLine("elementGeometryMaterialToAllCellsAssign(name = \"Beam 1\", material = \"Concrete 2\")");
            script.AppendLine("elementGeometryRowsCountSet(name = \"Beam 1\", value = 8, material = \"Concrete 2\")");
            // Clears cells 5 and 4, and the empty-cell fill gives them "Concrete 3".
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 5, material = \"null\")");
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 4, material = \"null\")");
            script.AppendLine("elementGeometryMaterialToEmptyCellsAssign(name = \"Beam 1\", material = \"Concrete 3\")");
            // Gives "Concrete 1" to every filled cell, so all eight now hold "Concrete 1".
            script.AppendLine("elementGeometryMaterialToAssignedCellsAssign(name = \"Beam 1\", material = \"Concrete 1\")");
            // Clears cells 4 and 3, and the empty-cell fill gives them "Concrete 3". Final rows
            // 0–7: 1, 1, 1, 3, 3, 1, 1, 1.
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 4, material = \"null\")");
            script.AppendLine("elementGeometryMaterialToCellAssign(name = \"Beam 1\", index = 3, material = \"null\")");
            script.AppendLine("elementGeometryMaterialToEmptyCellsAssign(name = \"Beam 1\", material = \"Concrete 3\")");
            script.AppendLine("elementTypeToGeometryAssign(name = \"Beam 1\", solids = 1)");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            var geom = DataCenter.Instance.ElementTypes[1].Geometry as GeometryShell;
            Assert.IsNotNull(geom);
            Assert.AreEqual(geom.SolidThicknessNumber, 8);
            // Concretes is indexed from 0 in creation order, so the three materials map to
            // "Concrete 1", "Concrete 2" and "Concrete 3".
            var conc1 = DataCenter.Instance.Materials.Concretes[0];
            var conc2 = DataCenter.Instance.Materials.Concretes[1];
            var conc3 = DataCenter.Instance.Materials.Concretes[2];
            Assert.AreEqual(geom.SolidMaterialIds[0], conc1.Id);
            Assert.AreEqual(geom.SolidMaterialIds[1], conc1.Id);
            Assert.AreEqual(geom.SolidMaterialIds[2], conc1.Id);
            Assert.AreEqual(geom.SolidMaterialIds[3], conc3.Id);
            Assert.AreEqual(geom.SolidMaterialIds[4], conc3.Id);
            Assert.AreEqual(geom.SolidMaterialIds[5], conc1.Id);
            Assert.AreEqual(geom.SolidMaterialIds[6], conc1.Id);
            Assert.AreEqual(geom.SolidMaterialIds[7], conc1.Id);
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Edits the shell reinf layer.
        /// </summary>
        [TestMethod]
        public void EditShellReinfLayer()
        {
            // Same shell setup, with one reinforcement layer that is edited before and after the
            // type is assigned to solid 1.
            var script = new System.Text.StringBuilder();
            script.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [1, -1, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [1, -0.5, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.5, -0.5, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.5], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
            script.AppendLine("material(name = \"Concrete 1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 1\")");
            script.AppendLine("material(name = \"Concrete 2\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 2\")");
            script.AppendLine("material(name = \"Concrete 3\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 3\")");
            script.AppendLine("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 1\")");
            script.AppendLine("material(name = \"Reinforcement 2\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 2\")");
            script.AppendLine("elementType(name = \"Beam 1\", type = \"BeamType\", material = \"Concrete 1\")");
            script.AppendLine("elementGeometryChange(name = \"Beam 1\", geometryType = \"GeometryShell3D\")");
            script.AppendLine("elementTypeEdit(name = \"Beam 1\", parameter = \"FEMeshQuadratic\", value = \"True\")");
            // The first layer added gets id 1, which every edit below names.
            script.AppendLine("elementGeometryReinfLayerAdd(name = \"Beam 1\", material = \"Reinforcement 1\")");
            // The layer's material changes to "Reinforcement 2". The assertion compares it with
            // Reinforcements[1], the second reinforcement in zero-based order.
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"Material\", value = \"Reinforcement 2\")");
            // Location becomes "Bottom", the type is assigned to solid 1, and Location then
            // becomes "Both". The assertion expects "Both", so edits after assignment still apply.
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"Location\", value = \"Bottom\")");
            script.AppendLine("elementTypeToGeometryAssign(name = \"Beam 1\", solids = 1)");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"Location\", value = \"Both\")");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"Enabled\", value = \"False\")");
            // IsCalculator is turned off and back on, and NumberOfProfiles goes from 3 to 4. The
            // assertions expect true and 4.
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"IsCalculator\", value = \"False\")");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"IsCalculator\", value = \"True\")");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"Diameter\", value = 0.01)");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"NumberOfProfiles\", value = 3)");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"NumberOfProfiles\", value = 4)");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"Cover\", value = 0.03)");
            // ReferenceUnit changes to "dm" after the cover is set to 0.03. The assertion still
            // expects 0.03.
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"ReferenceUnit\", value = \"dm\")");
            // Layer vectors are also set per coordinate: x = 2 and y = 1. The assertions check
            // only these two components.
            script.AppendLine("elementGeometryReinfLayerVectorSet(name = \"Beam 1\", id = 1, parameter = \"Vector\", coord = \"x\", value = 2)");
            script.AppendLine("elementGeometryReinfLayerVectorSet(name = \"Beam 1\", id = 1, parameter = \"Vector\", coord = \"y\", value = 1)");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"ActiveInCompression\", value = \"False\")");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"CrossSectionAreaUnit\", value = \"cm^2\")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            var geom = DataCenter.Instance.ElementTypes[1].Geometry as GeometryShell;
            Assert.IsNotNull(geom);
            Assert.AreEqual(geom.ReinforcementLayers.Count, 1);
            var rlayer = geom.ReinforcementLayers[0];
            Assert.AreEqual(rlayer.Material, DataCenter.Instance.Materials.Reinforcements[1]);
            Assert.AreEqual(rlayer.Location, ReinforcementLocation.Both);
            Assert.AreEqual(rlayer.Enabled, false);
            Assert.AreEqual(rlayer.IsCalculator, true);
            Assert.AreEqual(rlayer.Diameter, 0.01);
            Assert.AreEqual(rlayer.NumberOfProfiles, 4);
            Assert.AreEqual(rlayer.Cover, 0.03);
            Assert.AreEqual(rlayer.ReferenceUnit, "dm");
            Assert.AreEqual(rlayer.Vector.X, 2);
            Assert.AreEqual(rlayer.Vector.Y, 1);
            Assert.AreEqual(rlayer.ActiveInCompression, false);
            Assert.AreEqual(rlayer.CrossSectionAreaUnit, "cm^2");
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Deletes the second shell reinf layer.
        /// </summary>
        [TestMethod]
        public void DeleteSecondShellReinfLayer()
        {
            // Same materials as before, but this shell type targets surfaces instead of solids.
            var script = new System.Text.StringBuilder();
            script.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [1, -1, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [1, -0.5, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.5, -0.5, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.5], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
            script.AppendLine("material(name = \"Concrete 1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 1\")");
            script.AppendLine("material(name = \"Concrete 2\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 2\")");
            script.AppendLine("material(name = \"Concrete 3\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 3\")");
            script.AppendLine("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 1\")");
            script.AppendLine("material(name = \"Reinforcement 2\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Epsilon u_k\", value = 0.025)");
            script.AppendLine("materialGeneratorEdit(material = \"Reinforcement 2\", parameter = \"Parameter k\", value = 1.05)");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 2\")");
            script.AppendLine("elementType(name = \"Beam 1\", type = \"BeamType\", material = \"Concrete 1\")");
            // TargetGmType "Surface" comes first, then Geometry2D and then GeometryShell2D. The
            // assertions read the result as GeometryShell.
            script.AppendLine("elementTypeEdit(name = \"Beam 1\", parameter = \"TargetGmType\", value = \"Surface\")");
            script.AppendLine("elementGeometryChange(name = \"Beam 1\", geometryType = \"Geometry2D\")");
            script.AppendLine("elementGeometryChange(name = \"Beam 1\", geometryType = \"GeometryShell2D\")");
            script.AppendLine("elementTypeEdit(name = \"Beam 1\", parameter = \"FEMeshQuadratic\", value = \"True\")");
            // Layer 1 is added and edited, then layer 2 is added and given "Reinforcement 2" and
            // "Bottom", and layer 1 is then deleted.
            script.AppendLine("elementGeometryReinfLayerAdd(name = \"Beam 1\", material = \"Reinforcement 1\")");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"ReferenceUnit\", value = \"mm\")");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"CrossSectionAreaUnit\", value = \"mm^2\")");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"Location\", value = \"Both\")");
            script.AppendLine("elementGeometryReinfLayerAdd(name = \"Beam 1\", material = \"Reinforcement 1\")");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 2, parameter = \"Material\", value = \"Reinforcement 2\")");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 2, parameter = \"Location\", value = \"Bottom\")");
            script.AppendLine("elementGeometryReinfLayerDelete(name = \"Beam 1\", id = 1)");
            // The surfaces are passed as one quoted, comma-separated string instead of a bracketed
            // list.
            script.AppendLine("elementTypeToGeometryAssign(name = \"Beam 1\", surfaces = \"1, 3, 6\")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            var geom = DataCenter.Instance.ElementTypes[1].Geometry as GeometryShell;
            Assert.IsNotNull(geom);
            Assert.AreEqual(geom.ReinforcementLayers.Count, 1);
            var rlayer = geom.ReinforcementLayers[0];
            // The layer left keeps id 2 and the settings of layer 2, so deleting layer 1 neither
            // renumbers nor shifts values between layers.
            Assert.AreEqual(rlayer.Id, 2);
            Assert.AreEqual(rlayer.Material, DataCenter.Instance.Materials.Reinforcements[1]);
            Assert.AreEqual(rlayer.Location, ReinforcementLocation.Bottom);
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// A shell reinf layer added after layer 1 of layers 1 and 2 is deleted gets id 3, not
        /// the id 2 of the layer that is left.
        /// </summary>
        [TestMethod]
        public void AddShellReinfLayerAfterDelete_GetsANewId()
        {
            // The minimal setup for a surface shell type: one concrete material, one reinforcement
            // material, no geometry.
            var script = new System.Text.StringBuilder();
            script.AppendLine("material(name = \"Concrete 1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 1\")");
            script.AppendLine("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 1\")");
            script.AppendLine("elementType(name = \"Beam 1\", type = \"BeamType\", material = \"Concrete 1\")");
            script.AppendLine("elementTypeEdit(name = \"Beam 1\", parameter = \"TargetGmType\", value = \"Surface\")");
            script.AppendLine("elementGeometryChange(name = \"Beam 1\", geometryType = \"Geometry2D\")");
            script.AppendLine("elementGeometryChange(name = \"Beam 1\", geometryType = \"GeometryShell2D\")");
            // Adds layers 1 and 2, deletes layer 1, then adds again. With one layer left, a next
            // id of count + 1 would give 2 a second time.
            script.AppendLine("elementGeometryReinfLayerAdd(name = \"Beam 1\", material = \"Reinforcement 1\")");
            script.AppendLine("elementGeometryReinfLayerAdd(name = \"Beam 1\", material = \"Reinforcement 1\")");
            script.AppendLine("elementGeometryReinfLayerDelete(name = \"Beam 1\", id = 1)");
            script.AppendLine("elementGeometryReinfLayerAdd(name = \"Beam 1\", material = \"Reinforcement 1\")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            var geom = DataCenter.Instance.ElementTypes[1].Geometry as GeometryShell;
            Assert.IsNotNull(geom);
            // Expects ids 2 and 3 in that order: the remaining layer first and the new layer
            // appended after it with a fresh id.
            CollectionAssert.AreEqual(new[] { 2, 3 }, geom.ReinforcementLayers.Select(l => l.Id).ToArray());
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// With the calculator off, editing the number of bars or the cover keeps the distance and
        /// area entered directly.
        /// </summary>
        [TestMethod]
        public void EditShellReinfLayerWithoutCalculator_KeepsEnteredDistanceAndArea()
        {
            // Same minimal shell setup, with one layer whose distance and area are typed in
            // directly.
            var script = new System.Text.StringBuilder();
            script.AppendLine("material(name = \"Concrete 1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 1\")");
            script.AppendLine("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 1\")");
            script.AppendLine("elementType(name = \"Beam 1\", type = \"BeamType\", material = \"Concrete 1\")");
            script.AppendLine("elementTypeEdit(name = \"Beam 1\", parameter = \"TargetGmType\", value = \"Surface\")");
            script.AppendLine("elementGeometryChange(name = \"Beam 1\", geometryType = \"Geometry2D\")");
            script.AppendLine("elementGeometryChange(name = \"Beam 1\", geometryType = \"GeometryShell2D\")");
            script.AppendLine("elementGeometryReinfLayerAdd(name = \"Beam 1\", material = \"Reinforcement 1\")");
            // The calculator is switched off before Distance 0.05 and CrossSectionArea 0.001 are
            // entered. NumberOfProfiles 7 and Cover 0.01 are then edited.
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"IsCalculator\", value = \"False\")");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"Distance\", value = 0.05)");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"CrossSectionArea\", value = 0.001)");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"NumberOfProfiles\", value = 7)");
            script.AppendLine("elementGeometryReinfLayerEdit(name = \"Beam 1\", id = 1, parameter = \"Cover\", value = 0.01)");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            var rlayer = (DataCenter.Instance.ElementTypes[1].Geometry as GeometryShell).ReinforcementLayers[0];
            // Expects 0.05 and 0.001 to survive the later edits to profile count and cover. The
            // test ends without the shared undo step.
            Assert.AreEqual(0.05, rlayer.Distance);
            Assert.AreEqual(0.001, rlayer.CrossSectionArea);
        }

        /// <summary>
        /// A bar type read with a bond law that has no template keeps a bond law it holds, so it
        /// can be saved again.
        /// </summary>
        [TestMethod]
        public void BarTypeReadWithUnknownBondLaw_CanBeSavedAgain()
        {
            // Creates one bar type from a reinforcement material. Its XML is saved, changed and
            // read back.
            var script = new System.Text.StringBuilder();
            script.AppendLine("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Reinforcement 1\")");
            script.AppendLine("elementType(name = \"Bar 1\", type = \"BarType\", material = \"Reinforcement 1\")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            // The writer is disposed at the end of the using statement, which flushes its output
            // into the builder before ToString reads it.
            var saved = new System.Text.StringBuilder();
            using (var writer = System.Xml.XmlWriter.Create(saved))
                DataCenter.Instance.ElementTypes[1].Serialize(writer);
            // Takes the root element of the saved type, the element that
            // REBarType.DeserializeFromProject reads below.
            var element = System.Xml.Linq.XDocument.Parse(saved.ToString()).Root;
            // The null-conditional ?. lets the removal pass when the saved XML has no
            // BondLawGenerator element.
            element.Element("BondLawGenerator")?.Remove();
            // Adds a BondLawGenerator with Name, Prototype and SubName attributes, where Name is a
            // bond law the preprocessor has no template for.
            element.Add(new System.Xml.Linq.XElement("BondLawGenerator", new System.Xml.Linq.XAttribute("Name", "No_such_bond_law"),
                new System.Xml.Linq.XAttribute("Prototype", "CCReinforcement"), new System.Xml.Linq.XAttribute("SubName", "Bond")));
            var loaded = REBarType.DeserializeFromProject(element);
            // The loaded type must not keep the unknown name as its generator name.
            Assert.AreNotEqual("No_such_bond_law", loaded.GenerateBondLawParameter.GeneratorName);
            // Serializes the loaded type into a throwaway builder. The test passes if this
            // finishes without an exception.
            using (var writer = System.Xml.XmlWriter.Create(new System.Text.StringBuilder()))
                loaded.Serialize(writer);
        }

        /// <summary>
        /// The building element type dialog (opened by a Data > Building element types item)
        /// offers only main types it can switch to: each one picked in its combo makes the type of
        /// that kind.
        /// </summary>
        [TestMethod]
        public void BeTypeDialog_EveryOfferedMainType_MakesATypeOfThatKind()
        {
            // One elastic material named "Concrete" is created before the dialog's view model is
            // built.
            ScriptExecuteCommand.Instance.Execute("material(name = \"Concrete\", prototype = \"Elastic\", generator = \"Main\")");
            // Builds the view model for a new ProxyType building element type, with null as its
            // second argument.
            var dialog = new AtenaStudio.Preprocessor.ViewModel.BETypeViewModel(BEMainType.ProxyType, null);

            // Each main type the view model offers is selected in turn. An empty
            // AvailableMainTypes would let the loop pass without checking anything.
            foreach (BEMainType kind in dialog.AvailableMainTypes)
            {
                // Selecting a main type must rebuild ElementType as that kind. The explicit BEType
                // cast throws InvalidCastException if it is not a BEType.
                dialog.SelectedBEType = kind;
                Assert.AreEqual(kind, ((BEType)dialog.ElementType).BEMainType);
            }
        }
        #endregion Public 方法

        #region Tests management

        /// <summary>
        /// Called when [class initialize].
        /// </summary>
        /// <param name="testContext">The test context.</param>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            // Runs once before the first test in this class, as MSTest does for ClassInitialize.
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Called when [test cleanup].
        /// </summary>
        [TestCleanup]
        public void TestCleanup()
        {
            // Runs after each test, including the ones that end without the shared undo step.
            CommonUnitTestsClass.TestCleanup();
        }

        /// <summary>
        /// Called when [test initialize].
        /// </summary>
        [TestInitialize]
        public void TestInitialize()
        {
            // Runs before each test with true, so every test starts from the state this shared
            // setup prepares.
            CommonUnitTestsClass.TestInitialize(true);
        }

        #endregion Tests management
    }
}
