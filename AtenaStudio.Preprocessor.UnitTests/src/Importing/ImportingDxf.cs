/*
 * Runs a DXF import in one sequence on the test thread and then checks the model it leaves. The
 * DXF input is written as plain text to the temp folder inside the test, so it needs no fixture
 * file. Each test starts from a model reset by TestInitialize.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Dxf;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;

namespace AtenaStudio.Preprocessor.UnitTests.Importing
{
    /// <summary>
    /// DXF import as ImportCommand runs it: version check, layers (all kept, scale 1, as the
    /// import dialog opens), then the importer's work and the finalizing of the import.
    /// </summary>
    [TestClass]
    public class ImportingDxf
    {
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Resets the model before each test; the Single() check on imported curves relies on no
        /// curves being left from earlier tests.
        /// </summary>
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

        /// <summary>
        /// A closed LWPOLYLINE rectangle (flag 70 = 1) comes in as one closed curve of four sides.
        /// </summary>
        [TestMethod]
        public void Import_ClosedPolyline_GetsItsClosingSide()
        {
            // Fixed temp file name; the file is deleted once the import has been finalized.
            string filePath = Path.Combine(Path.GetTempPath(), "ImportingDxfRectangle.dxf");
            // Group code and value pairs: $ACADVER AC1032 in the header, then one LWPOLYLINE on
            // layer 0 with 90 = 4 vertices, 70 = 1 closed, and x/y pairs (0,0), (2,0), (2,1),
            // (0,1). Four vertices give three sides, and the closed flag adds the fourth, from
            // (0,1) back to (0,0).
            File.WriteAllLines(filePath, new[]
            {
                "0", "SECTION", "2", "HEADER", "9", "$ACADVER", "1", "AC1032", "0", "ENDSEC",
                "0", "SECTION", "2", "ENTITIES",
                "0", "LWPOLYLINE", "8", "0", "90", "4", "70", "1",
                "10", "0", "20", "0", "10", "2", "20", "0", "10", "2", "20", "1", "10", "0", "20", "1",
                "0", "ENDSEC", "0", "EOF",
            });
            ActiveState.Importing = true;
            // The log is created before the importer, which is constructed with it.
            ActiveState.Log = LoggingCenter.Instance.CreateLog(LogType.DxfImport);

            var importer = new DxfImporter(ActiveState.Log);
            importer.SetPath(filePath);
            // The layers and entities are read only after the version check passes.
            Assert.IsTrue(importer.CheckVersion());
            importer.Scale = 1;
            importer.Layers = importer.LoadLayers();
            // DoWork is called directly with a null sender, so the import runs here rather than on
            // a background thread.
            importer.BackgroundWorker_DoWork(null, new DoWorkEventArgs(null));
            DataCenter.Instance.FinalizeImportingOrDeserializing();
            File.Delete(filePath);

            // Single() fails if the import produced no compound curve or more than one.
            GmCompoundCurve rectangle = DataCenter.Instance.GmCurves.OfType<GmCompoundCurve>().Single();
            Assert.AreEqual(4, rectangle.SegmentCurves.Count);
            Assert.IsTrue(rectangle.IsClosed);
        }
    }
}
