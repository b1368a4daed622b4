/*
 * Tests that run script commands or build element type dialog view models in a 3D static project,
 * then check the element types, the geometry they hold and, in one test, the INP text that
 * TaskInpAndRun.writeInp returns. State is shared through the DataCenter.Instance and
 * PreProject.Instance singletons, which the tests read directly after the scripts run. MSTest
 * calls TestClassInitialize once, then TestInitialize before and TestCleanup after each test, all
 * through CommonUnitTestsClass. The project and its objects therefore come from scratch for every
 * test, so ids such as solid 1 or surface 8 can be relied on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.UnitTests.Common;

namespace AtenaStudio.Preprocessor.UnitTests.InpWriting
{
    /// <summary>
    /// Element types in a 3D static project as their dialogs and the assign command make them:
    /// a changed geometry kind, the surface target's geometry, the interface guard and curve
    /// springs on a polyline.
    /// </summary>
    [TestClass]
    public class ElementTypeDialogs3d
    {
        /// <summary>
        /// MSTest needs this static signature with a TestContext parameter, even though the
        /// parameter is not read here.
        /// </summary>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Runs before each test, so every test starts from the state
        /// CommonUnitTestsClass.TestInitialize sets up rather than from objects a previous test
        /// left.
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
        public void AssignedSolidType_ChangedTo3dShell_ItsSolidIsWrittenInTheShellGroups()
        {
            // The box's solid type becomes a 3D shell after the assignment, as the dialog's
            // geometry combo records it.
            string inp = TaskInpAndRun.writeInp(TaskInpAndRun.modelScript(TaskInpAndRun.YoungConcrete +
                "elementGeometryChange(name = \"Young concrete\", geometryType = \"GeometryShell3D\")\n"));

            // The assertions run after writeInp returns, so they see the DataCenter state and the
            // static ElementType dictionary as the script and the writing left them.
            Assert.IsTrue(DataCenter.Instance.GmSolids[1].HasShellProperties, "The solid takes the type's shell.");
            // The pattern needs numeric TYPE, MATERIAL and GEOMETRY ids and the closing " ;", so a
            // group line written without a geometry would not match.
            StringAssert.Matches(inp, new Regex(@"ELEMENT GROUP ID \d+ NAME ""Young concrete"" TYPE \d+ MATERIAL \d+ GEOMETRY \d+ ;"));
            Assert.IsTrue(ElementType.ElementGroupSolidDictionary.ContainsKey(1), "The solid is in a written shell group.");
        }

        [TestMethod]
        public void ShellSolid_OnlyV3Changed_KeepsItsV1()
        {
            // The 3D shell box, then the shell vectors command with V1 left predefined and V3
            // given by a vector, without top surfaces.
            ScriptExecuteCommand.Instance.Execute(TaskInpAndRun.modelScript(TaskInpAndRun.YoungConcrete +
                "elementGeometryChange(name = \"Young concrete\", geometryType = \"GeometryShell3D\")\n").ToString());
            // V1's definition is captured before the command, because modeV1 = None must leave it
            // as it is and the assertion below compares against it.
            var v1Def = DataCenter.Instance.GmSolids[1].VectorV1Def;
            ScriptExecuteCommand.Instance.Execute("solidsShellVectorsChange(solids = [1], modeV1 = None, vectorV1 = None, modeV3 = \"UserDefined\", vectorV3 = [0, 0, 1], topSurfaces = None)");

            var solid = DataCenter.Instance.GmSolids[1];
            Assert.AreEqual(v1Def, solid.VectorV1Def, "V1 is left as it was.");
            // Only V3 was given, so only V3 turns UserDefined.
            Assert.AreEqual(CALMENO.GeometryLibrary.CcVectorVxDef.UserDefined, solid.VectorV3Def);
        }

        [TestMethod]
        public void BeTypeDialog_SurfaceTargetIn3d_TakesTheLayeredShell()
        {
            ScriptExecuteCommand.Instance.Execute("material(name = \"Concrete\", prototype = \"Elastic\", generator = \"Main\")");
            // The geometry expectations below hold for a 3D project, so the project's space type
            // is checked first.
            Assert.AreEqual(SpaceType.Atena3D, PreProject.Instance.SpaceType);

            // Solid first, so the click on Surface changes the target whatever an earlier dialog
            // left remembered.
            var dialog = new BETypeViewModel(BEMainType.SlabType, ElementTypeCreateCommand.Instance.Stamp);
            dialog.SolidButton = true;
            dialog.SurfaceButton = true;

            // For a surface target in 3D, the dialog must pick the 2D shell and must not offer the
            // plain 2D geometry at all.
            Assert.AreEqual(ElementGeometryType.GeometryShell2D, dialog.SelectedGeometry);
            CollectionAssert.DoesNotContain(dialog.AvailableGeometry, ElementGeometryType.Geometry2D);
        }

        [TestMethod]
        public void InterfaceTypeEdit_AssignedTo3dInterface_CannotBecome2d()
        {
            // Two boxes side by side sharing face 8, an interface on that face and a 3D interface
            // type assigned to it.
            ScriptExecuteCommand.Instance.Execute(
                "line(startPoint = [1.5, -1.7, 0], endPoint = [0.4, -1.9, 0])\n" +
                "line(startPoint = 2, endPoint = [0.8, -1, 0])\n" +
                "line(startPoint = 3, endPoint = [1.8, -0.8, 0])\n" +
                "line(startPoint = 4, endPoint = 1)\n" +
                "line(startPoint = 1, endPoint = [1.2, -2.3, 0])\n" +
                "line(startPoint = 5, endPoint = [0.3, -2.5, 0])\n" +
                "line(startPoint = 6, endPoint = 2)\n" +
                "surfaceByEdges(edges = [6, 7, 1, 5])\n" +
                "surfaceByEdges(edges = [2, 3, 4, 1])\n" +
                "translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [3, 4, 2, 1, 5, 6], curves = [3, 2, 4, 1, 5, 6, 7], surfaces = [2, 1])\n" +
                "interface3d(surfaces = 8)\n" +
                "material(name = \"Interface\", prototype = \"Interface\", generator = \"Main\")\n" +
                "elementType(name = \"Joint\", type = \"Interface3D\", material = \"Interface\")\n" +
                "elementTypeToGeometryAssign(name = \"Joint\", interfaces3d = [1])");
            // Single throws unless exactly one interface type exists, so this also checks that the
            // script made just one.
            ElementType joint = DataCenter.Instance.ElementTypes.InterfaceTypes.Single();
            Assert.AreEqual(1, joint.Interfaces3d.Count());

            // The dialog is built on an existing type with the edit command's stamp, as when an
            // assigned type is edited.
            var edit = new InterfaceTypeViewModel(joint, ElementTypeEditCommand.Instance.Stamp);

            // Disabling the Surface button is the guard that keeps the type 3D. The Solid button
            // stays usable.
            Assert.IsFalse(edit.SurfaceButtonEnabled, "An interface type on 3D interfaces stays 3D.");
            Assert.IsTrue(edit.SolidButtonEnabled);
        }

        [TestMethod]
        public void InterfaceTypeDialog_WithNoInterfaceMaterial_OpensOnThePlaceholder()
        {
            // A new project has no interface material yet.
            var dialog = new InterfaceTypeViewModel(InterfaceMainType.Interface3D, ElementTypeCreateCommand.Instance.Stamp);

            // AreSame compares references, so the selected material must be the very first entry
            // of the list, not an equal copy.
            Assert.AreSame(dialog.AvailableMaterials[0], dialog.SelectedMaterial);
        }

        [TestMethod]
        public void CurveSpringType_AssignedToAPolyline_GoesOnItsSimpleCurves()
        {
            // An open LWPOLYLINE of two sides comes in as one compound curve.
            Importing.ImportMerge.importDxf(null,
                "0", "LWPOLYLINE", "8", "0", "90", "3", "70", "0",
                "10", "0", "20", "0", "10", "2", "20", "0", "10", "2", "20", "1");
            // Single fails unless the import made exactly one compound curve.
            GmCompoundCurve polyline = DataCenter.Instance.GmCurves.OfType<GmCompoundCurve>().Single();

            // The polyline's actual id is put into the script, so the assignment names the
            // compound curve and not one of its segments.
            ScriptExecuteCommand.Instance.Execute(
                "material(name = \"Spring\", prototype = \"Spring\", generator = \"Main\")\n" +
                "elementType(name = \"Curve spring\", type = \"SpringCurveType\", material = \"Spring\")\n" +
                $"elementTypeToGeometryAssign(name = \"Curve spring\", curves = [{polyline.Id}])");

            ElementType spring = DataCenter.Instance.ElementTypes.SpringCurveTypes.Single();
            // Assigning to the compound curve must put the type on its segment curves.
            // AreEquivalent ignores their order.
            CollectionAssert.AreEquivalent(polyline.SegmentCurves, spring.Curves.ToList());
            // Each segment must also point back to the spring type, not only appear in the type's
            // list.
            Assert.IsTrue(polyline.SegmentCurves.All(c => c.SpringType == spring));
        }
    }
}
