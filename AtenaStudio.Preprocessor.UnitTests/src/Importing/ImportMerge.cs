/*
 * Tests the DXF import into an open project by calling each step directly on the test thread.
 * importDxf writes a small DXF file to the temp folder and lets a test edit the dialog's layers.
 * The importer then fills the helping DataCenter instance, which is pushed into the live instance
 * and finalized. Each test builds its project content through scripts or commands, imports, and
 * then checks the live DataCenter, the undo history or the import log. CommonUnitTestsClass
 * prepares and clears the shared state around every test.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Dxf;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.UnitTests.Common;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.UnitTests.Importing
{
    /// <summary>
    /// A DXF import into an open project as ImportCommand runs it: the import dialog's layers,
    /// the importer filling the staging instance, the merge into the live model and the
    /// finalizing of the import.
    /// </summary>
    [TestClass]
    public class ImportMerge
    {
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            CommonUnitTestsClass.TestClassInitialize();
        }

        [TestInitialize]
        public void TestInitialize()
        {
            CommonUnitTestsClass.TestInitialize(true);
        }

        [TestCleanup]
        public void TestCleanup()
        {
            CommonUnitTestsClass.TestCleanup();
        }

        [TestMethod]
        public void DxfLayerRenamedInTheImportDialog_TakesItsEntitiesUnderTheNewName()
        {
            // The rename reaches the importer because importDxf builds importer.Layers from the
            // dialog's view models only after this callback has run.
            importDxf(dialog => dialog.Layers.Single(l => l.Name == "A").Name = "Walls");

            // Single throws if no layer or more than one layer is called "Walls", so this line
            // also checks that exactly one renamed layer was created.
            Layer walls = DataCenter.Instance.Layers.Single(l => l.Name == "Walls");
            Assert.AreEqual(1, walls.Curves.Count, "The line of file layer A lands on the renamed layer.");
        }

        [TestMethod]
        public void MergedLayer_ItsGeometryCarriesTheLayersNewId()
        {
            // Two layers in the project, so the merged layer's id differs from its staging id.
            ScriptExecuteCommand.Instance.Execute("layer(name = \"Layer 2\")");
            importDxf(null);

            Layer a = DataCenter.Instance.Layers.Single(l => l.Name == "A");
            GmCurve line = a.Curves.Values.Single();
            Assert.AreEqual(a.Id, line.CcGeometry.LayerId, "Respect layers reads the geometry's layer id.");
        }

        [TestMethod]
        public void ImportCleanUp_KeepsTheProjectsOwnUnusedTypesAndMaterials()
        {
            // The material and element type are assigned to no geometry, so they are unused when
            // the import's finalizing runs.
            ScriptExecuteCommand.Instance.Execute(
                "material(name = \"Concrete\", prototype = \"Elastic\", generator = \"Main\")\n" +
                "elementType(name = \"Not yet assigned\", type = \"ProxyType\", material = \"Concrete\")");

            importDxf(null);

            Assert.IsTrue(DataCenter.Instance.ElementTypes.Any(t => t.Name == "Not yet assigned"));
            Assert.IsTrue(DataCenter.Instance.Materials.Any(m => m.Name == "Concrete"));
        }

        [TestMethod]
        public void Import_ChecksTheProjects3dInterfacesExtrudable()
        {
            ScriptExecuteCommand.Instance.Execute(string.Join("\n",
                "line(startPoint = [1.5, -1.5, 0], endPoint = [0.5, -1.5, 0])",
                "line(startPoint = 2, endPoint = [0.5, -0.5, 0])",
                "line(startPoint = 3, endPoint = [1.5, -0.5, 0])",
                "line(startPoint = 4, endPoint = 1)",
                "line(startPoint = 1, endPoint = [1.5, -2, 0])",
                "line(startPoint = 5, endPoint = [0.5, -2, 0])",
                "line(startPoint = 6, endPoint = 2)",
                "surfaceByEdges(edges = [6, 7, 1, 5])",
                "surfaceByEdges(edges = [1, 2, 3, 4])",
                "translate(startPoint = [0, -0.3, 0.3], endPoint = [0, -0.3, 1], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [2, 1])",
                "interface3d(surfaces = 4)"));
            // Confirms the interface exists before the import, so the log check below depends only
            // on the import.
            Assert.AreEqual(1, DataCenter.Instance.GmInterfaces3d.Count);

            importDxf(null);

            // Last() is the log that importDxf created for this import.
            Assert.IsTrue(LoggingCenter.Instance.DxfImportLogs.Last().Records.Any(r => r.ShortMessage.Contains("interfaces 3d")),
                "The import reports its extrudable check of the 3D interface.");
        }

        [TestMethod]
        public void PointCreated_ThenImport_Undo_NextTwoPointsAreCreated()
        {
            PointsCreateCommand.Instance.CurrentPoint.SetLocation(new CcPoint3d(5, 5, 0));
            PointsCreateCommand.Instance.Apply();
            // The import's line brings points 2 and 3, with no undo step of its own.
            importDxf(null);
            // The import records no undo step, so this undo removes point 1 and leaves the 2
            // imported points.
            UndoCommand.Instance.Execute(null);

            PointsCreateCommand.Instance.CurrentPoint.SetLocation(new CcPoint3d(6, 5, 0));
            PointsCreateCommand.Instance.Apply();
            PointsCreateCommand.Instance.CurrentPoint.SetLocation(new CcPoint3d(7, 5, 0));
            PointsCreateCommand.Instance.Apply();

            // 2 imported points plus the 2 created after the undo gives 4.
            Assert.AreEqual(4, DataCenter.Instance.GmPoints.Count, "The undone point's id is not handed out inside the imported ids.");
        }

        /// <summary>
        /// Imports the given entities (by default a line on file layer A): the dialog's layers
        /// (edited by the test, all kept, scale 1), the importer's work in the staging instance,
        /// then the merge and the finalizing, as ImportCommand does when the importer completes.
        /// </summary>
        internal static void importDxf(Action<ImportDialogViewModel> editDialog, params string[] entities)
        {
            // The same temp file name is used on every call; it is overwritten here and deleted at
            // the end.
            string filePath = Path.Combine(Path.GetTempPath(), "ImportMergeLine.dxf");
            // The default entity is a DXF LINE on layer A (group code 8) from (0, 0, 0) to (2, 0,
            // 0) (codes 10/20/30 and 11/21/31).
            if (entities.Length == 0)
                entities = new[] { "0", "LINE", "8", "A", "10", "0", "20", "0", "30", "0", "11", "2", "21", "0", "31", "0" };
            // Each group code and its value go on separate lines: a HEADER with one variable, the
            // ENTITIES section, then ENDSEC and EOF.
            File.WriteAllLines(filePath, new[]
            {
                "0", "SECTION", "2", "HEADER", "9", "$ACADVER", "1", "AC1032", "0", "ENDSEC",
                "0", "SECTION", "2", "ENTITIES",
            }.Concat(entities).Concat(new[] { "0", "ENDSEC", "0", "EOF" }));
            ActiveState.Importing = true;
            ActiveState.DataCenterBatchMode = true;
            ActiveState.Log = LoggingCenter.Instance.CreateLog(LogType.DxfImport);
            DataCenter.ActivateHelpingInstance();
            var importer = new DxfImporter(ActiveState.Log);
            importer.SetPath(filePath);
            // Fails the test here if the header written above is refused, rather than later inside
            // DoWork.
            Assert.IsTrue(importer.CheckVersion());
            var dialog = new ImportDialogViewModel(importer.LoadLayers());
            editDialog?.Invoke(dialog);
            importer.Scale = dialog.Scale;
            // Layers cleared in the dialog are left out, and the others reach the importer under
            // their possibly edited names.
            importer.Layers = dialog.Layers.Where(vm => vm.IsImported).Select(vm => vm.ToLayer()).ToList();
            // DoWork is called directly with a null sender, so the import has finished before the
            // merge below starts.
            importer.BackgroundWorker_DoWork(null, new DoWorkEventArgs(null));
            // The push must come first: after it, DataCenter.Instance is the live instance again,
            // and the finalizing runs on it.
            DataCenter.PushHelpingDataToInstanceAndDeactivate(null);
            DataCenter.Instance.FinalizeImportingOrDeserializing();
            ActiveState.Log = null;
            File.Delete(filePath);
        }
    }
}
