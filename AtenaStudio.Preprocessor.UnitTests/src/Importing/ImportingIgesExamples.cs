/*
 * Imports IGES files into the shared data center by calling the importer's background work handler
 * directly, so the whole import runs synchronously on the test thread. After each import, the test
 * asserts that the log holds no errors and passes the data through the serialize/deserialize
 * helper. Two tests write tiny IGES files to the temp folder: one checks how exponents written
 * with D are read, and the other cancels an import midway. The remaining tests load named example
 * files. Setup fixes the culture to en-US and turns on the importing flags, and cleanup clears the
 * data and turns the flags off again.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.IO;
using System.Linq;

namespace AtenaStudio.Preprocessor.UnitTests.Importing
{
    [TestClass]
    public class ImportingIgesExamples
    {
        private TestContext testContextInstance;

        public ImportingIgesExamples()
        {
        }

        public TestContext TestContext
        {
            get
            {
                return testContextInstance;
            }
            set
            {
                testContextInstance = value;
            }
        }

        [TestCleanup]
        public void TestCleanup()
        {
            // Clears the shared singletons so state from one test never leaks into the next; the
            // settings below are put back to a static 3D project, which the demo licence allows.
            Data.Storage.DataCenter.Instance.Clear(true, true);

            Settings.ActiveState.Importing = false;
            Settings.ActiveState.BatchImporting = false;
            Settings.ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Static;
            Settings.ProjectSettings.Instance.SpaceType = Settings.SpaceType.Atena3D;
        }

        [TestInitialize]
        public void TestInitialize()
        {
            // Starts each test with an initialized script manager and an empty script history.
            Data.Scripting.ScriptManager.Instance.Initialize();
            Data.Scripting.ScriptManager.Instance.ScriptHistory.Clear();

            // Sets en-US for the current thread and as the default for new threads, so
            // culture-dependent number parsing and formatting use '.' as the decimal separator on
            // any machine.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-US");
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = new System.Globalization.CultureInfo("en-US");
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("en-US");

            // Both flags stay on for the whole test and are turned off in TestCleanup.
            Settings.ActiveState.Importing = true;
            Settings.ActiveState.BatchImporting = true;

            Messaging.MessageCenter.Instance.Clear();

            // A default layer exists before any import adds geometry.
            Data.DataHelper.AddDefaultLayer();
        }

        private void importIgesExample(string fileName)
        {
            // prepare
            var filePath = System.String.Format("{0}{1}{2}",
                Helpers.AppFoldersHelper.PreprocessorIgesExamplesFolder, fileName, ".igs");
            // Fails with the missing path in the message, before the importer is ever reached.
            if (!File.Exists(filePath))
                Assert.IsTrue(false, System.String.Format("File not found: {0}", filePath));
            importIges(filePath);
        }

        private void importIges(string filePath)
        {
            // Data, messages and logs are cleared first so that the error count checked below
            // comes from this file alone.
            Data.Storage.DataCenter.Instance.Clear(true, true);
            Messaging.MessageCenter.Instance.Clear();
            Logging.LoggingCenter.Instance.Clear();

            // The same log is kept in ActiveState and passed to the importer, so the assert below
            // reads what the importer wrote.
            Settings.ActiveState.Log = Logging.LoggingCenter.Instance.CreateLog(Logging.LogType.IgesImport, null);

            // act
            var importer = new Iges.IgesImporter(Settings.ActiveState.Log);
            importer.SetPath(filePath);
            // The handler is called with a null sender and an empty-string argument in place of
            // running the worker; the import has finished by the time it returns.
            System.ComponentModel.DoWorkEventArgs e = new System.ComponentModel.DoWorkEventArgs("");
            importer.BackgroundWorker_DoWork(null, e);
            
            // Called once the import body has returned, before the log is checked and the data is
            // round-tripped.
            Data.Storage.DataCenter.Instance.FinalizeImportingOrDeserializing();

            // assert - ActiveState.Log
            Assert.AreEqual(Settings.ActiveState.Log.Errors.Count, 0);

            Serialization.DeserializeHelper.SerializeDeserialize(false);
        }

        /// <summary>
        /// A number whose mantissa ends in 1 before the D exponent keeps that digit: the point
        /// 2.1D0, 0.1D1 lands at (2.1, 1).
        /// </summary>
        [TestMethod]
        public void Import_PointWithDExponents()
        {
            string filePath = Path.Combine(Path.GetTempPath(), "ImportingIgesPoint.igs");
            // Fixed-column IGES lines: S start, G global, two D lines per entity, P parameter data
            // and a T line counting each section. The global "1H,,1H;;" sets ',' and ';' as the
            // delimiters, and entity 116 is a point. The parameters give X = 2.1 × 10^0 = 2.1, Y =
            // 0.1 × 10^1 = 1 and Z = 0.
            File.WriteAllLines(filePath, new[]
            {
                "One point".PadRight(72) + "S      1",
                "1H,,1H;;".PadRight(72) + "G      1",
                "     116       1       0       0       0       0       0       000000000D      1",
                "     116       0       0       1       0                               0D      2",
                "116,2.1D0,0.1D1,0.;".PadRight(64) + "       1P      1",
                "S      1G      1D      2P      1".PadRight(72) + "T      1",
            });
            importIges(filePath);
            File.Delete(filePath);

            // Single fails unless the import produced exactly one point.
            var point = Data.Storage.DataCenter.Instance.GmPoints.Single();
            Assert.AreEqual(2.1, point.X, 1e-12);
            Assert.AreEqual(1.0, point.Y, 1e-12);
        }

        /// <summary>
        /// Cancel pressed once the first of two points is read: the import adds no point.
        /// </summary>
        [TestMethod]
        public void Import_CancelledWhileLoading_AddsNothing()
        {
            string filePath = Path.Combine(Path.GetTempPath(), "ImportingIgesCancelled.igs");
            // Two point entities, with directory entries at D1 and D3 pointing to parameter lines
            // P1 and P2. The terminate line therefore counts four D lines and two P lines.
            File.WriteAllLines(filePath, new[]
            {
                "Two points".PadRight(72) + "S      1",
                "1H,,1H;;".PadRight(72) + "G      1",
                "     116       1       0       0       0       0       0       000000000D      1",
                "     116       0       0       1       0                               0D      2",
                "     116       2       0       0       0       0       0       000000000D      3",
                "     116       0       0       1       0                               0D      4",
                "116,1.,0.,0.;".PadRight(64) + "       1P      1",
                "116,2.,0.,0.;".PadRight(64) + "       3P      2",
                "S      1G      1D      4P      2".PadRight(72) + "T      1",
            });
            // The setup is done by hand rather than through importIges, because the importer
            // instance must exist before the run so the handler can cancel it.
            Data.Storage.DataCenter.Instance.Clear(true, true);
            Settings.ActiveState.Log = Logging.LoggingCenter.Instance.CreateLog(Logging.LogType.IgesImport, null);
            var importer = new Iges.IgesImporter(Settings.ActiveState.Log);
            importer.SetPath(filePath);
            // The progress reaches 7 when the first point's parameter line has been read.
            System.ComponentModel.PropertyChangedEventHandler cancel = (s, a) =>
            {
                // CancelAsync only sets CancellationPending, and it throws if the worker does not
                // support cancellation. The import loop has to notice the flag itself.
                if (a.PropertyName == "Value" && Messaging.ProgressReporterController.Instance.Value == 7)
                    importer.BackgroundWorker.CancelAsync();
            };
            Messaging.ProgressReporterController.Instance.PropertyChanged += cancel;
            var e = new System.ComponentModel.DoWorkEventArgs("");
            importer.BackgroundWorker_DoWork(null, e);
            // Unhooked so that later tests using the shared progress controller are not cancelled.
            Messaging.ProgressReporterController.Instance.PropertyChanged -= cancel;
            File.Delete(filePath);

            // The run must report cancellation and keep nothing, not even the first point, which
            // was already read.
            Assert.IsTrue(e.Cancel);
            Assert.AreEqual(0, Data.Storage.DataCenter.Instance.GmPoints.Count);
        }

        [TestMethod]
        public void Import_Cube()
        {
            // Looks for "cube.igs" in the preprocessor's IGES examples folder and fails straight
            // away if it is missing.
            importIgesExample("cube");
        }

        [TestMethod]
        public void Import_LBar()
        {
            importIgesExample("LBar");
        }

        [TestMethod]
        public void Import_ShearBeam3D()
        {
            importIgesExample("ShearBeam3D");
        }

        [TestMethod]
        public void Import_ShearWallCASH()
        {
            importIgesExample("ShearWallCASH");
        }

        [TestMethod]
        public void Import_spline()
        {
            importIgesExample("spline");
        }

        [TestMethod]
        public void Import_tubbing()
        {
            importIgesExample("tubbing");
        }

        [TestMethod]
        public void Import_tunnel()
        {
            // The last example file; it goes through the same import, error check and round trip
            // as the others.
            importIgesExample("tunnel");
        }
    }
}
