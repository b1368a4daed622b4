/*
 * MSTest tests that load sample .pre projects from an examples folder and check that loading logs
 * no errors or warnings and passes a geometry topology check. Each test method gives a file name
 * to a category helper. The helper builds a relative path under the STATIC, DYNAMIC or CREEP
 * folder and calls deserializePreExample. That method resets the shared singletons, creates a
 * fresh deserializing log on ActiveState, loads the project and asserts on that log. Because
 * DataCenter, MessageCenter, LoggingCenter and ActiveState persist across tests, every load must
 * be preceded by the clearing steps, or one example's data and messages would carry into the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Win32;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.Storage;

using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Data.Scripting;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    /// <summary>
    /// Summary description for DeserializePreExamples
    /// </summary>
    [TestClass]
    public class DeserializePreExamples
    {
        /// <summary>
        ///Get or set the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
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
        /// <summary>
        /// Backing field for TestContext, which the test framework assigns before each test runs.
        /// </summary>
        private TestContext testContextInstance;

        #region Additional test attributes
        //
        // You can use the following additional attributes as you write your tests:
        //
        // Use ClassInitialize to run code before running the first test in the class
        [ClassInitialize()]
        public static void TestClassInitialize(TestContext testContext)
        {
            // The testContext argument is not used; all class-level setup is in the common helper.
            CommonUnitTestsClass.TestClassInitialize();
        }

        // Use TestCleanup to run code after each test has run
        [TestCleanup()]
        public void TestCleanup()
        {
            CommonUnitTestsClass.TestCleanup();
        }

        // Use TestInitialize to run code before running each test
        [TestInitialize()]
        public void TestInitialize()
        {
            // These two flags are set before the common initializer runs, so anything it does
            // already sees the deserializing and batch-import state.
            ActiveState.Deserializing = true;
            ActiveState.BatchImporting = true;

            CommonUnitTestsClass.TestInitialize(false);
        }
        #endregion

        /// <summary>
        /// Each test passes only a file name without extension. For example, "beam1D_solid" becomes
        /// ..\..\..\..\AtenaExamples_Lnk\Atena-PRE\STATIC\beam1D_solid.pre.
        /// </summary>
        [TestMethod]
        public void DeseriliazeStatic_beam_with_carbonation_100years()
        {
            deserializePreStaticExample("beam_with_carbonation_100years");
        }
        [TestMethod]
        public void DeseriliazeStatic_beam_with_chlorides_30years()
        {
            deserializePreStaticExample("beam_with_chlorides_30years");
        }
        [TestMethod]
        public void DeseriliazeStatic_beam1D_solid()
        {
            deserializePreStaticExample("beam1D_solid");
        }
        [TestMethod]
        public void DeseriliazeStatic_bond_cabel_injected_left()
        {
            deserializePreStaticExample("bond_cabel_injected_left");
        }
        [TestMethod]
        public void DeseriliazeStatic_column_CSCF()
        {
            deserializePreStaticExample("column_CSCF");
        }
        [TestMethod]
        public void DeseriliazeStatic_four_point_RC_beam()
        {
            deserializePreStaticExample("four_point_RC_beam");
        }
        [TestMethod]
        public void DeseriliazeStatic_frame_beams1D()
        {
            deserializePreStaticExample("frame_beams1D");
        }
        [TestMethod]
        public void DeseriliazeStatic_frame_solids_beam1D()
        {
            deserializePreStaticExample("frame_solids_beam1D");
        }
        [TestMethod]
        public void DeseriliazeStatic_frame_solids_beam3D()
        {
            deserializePreStaticExample("frame_solids_beam3D");
        }
        [TestMethod]
        public void DeseriliazeStatic_frame_solids_shell2D()
        {
            deserializePreStaticExample("frame_solids_shell2D");
        }
        [TestMethod]
        public void DeseriliazeStatic_interface3D_with_shear()
        {
            deserializePreStaticExample("interface3D_with_shear");
        }
        [TestMethod]
        public void DeseriliazeStatic_interface2D_with_shear()
        {
            deserializePreStaticExample("interface2D_with_shear");
        }
        [TestMethod]
        public void DeseriliazeStatic_punch_axisym()
        {
            deserializePreStaticExample("punch_axisym");
        }
        [TestMethod]
        public void DeseriliazeStatic_shear_beam()
        {
            deserializePreStaticExample("shear_beam");
        }
        [TestMethod]
        public void DeseriliazeStatic_shear_beam_1dbeam()
        {
            deserializePreStaticExample("shear_beam_1dbeam");
        }
        [TestMethod]
        public void DeseriliazeStatic_shear_beam_strengthening_B_fabric_2Dcomposite()
        {
            // The name includes a subfolder, so the path resolves to
            // STATIC\Strengthening\shear_beam_strengthening_B_fabric_2Dcomposite.pre under the
            // examples root.
            deserializePreStaticExample("Strengthening\\shear_beam_strengthening_B_fabric_2Dcomposite");
        }
        [TestMethod]
        public void DeseriliazeStatic_shear_beam_strengthening_B_fabric_shell2D()
        {
            deserializePreStaticExample("Strengthening\\shear_beam_strengthening_B_fabric_shell2D");
        }
        [TestMethod]
        public void DeseriliazeStatic_slab_with_column()
        {
            deserializePreStaticExample("slab_with_column");
        }

        [TestMethod]
        public void DeseriliazeDynamic_camus_3Daccelerogram_melendy_ranch()
        {
            deserializePreDynamicExample("camus_3Daccelerogram_melendy_ranch");
        }
        [TestMethod]
        public void DeseriliazeDynamic_single_degree_free_vibration_dynamic()
        {
            deserializePreDynamicExample("single_degree_free_vibration_dynamic");
        }

        [TestMethod]
        public void DeseriliazeCreep_reinforced_slab_with_spring_support()
        {
            deserializePreCreepExample("reinforced_slab_with_spring_support");
        }
        [TestMethod]
        public void DeseriliazeCreep_slab_with_column_creep()
        {
            deserializePreCreepExample("slab_with_column_creep");
        }

        /// <summary>
        /// The path is relative to the test's working directory, four levels up. No test here
        /// passes testInp, so it stays false and the INP step in deserializePreExample is skipped.
        /// </summary>
        private void deserializePreStaticExample(string fileName, bool testInp = false)
        {
            string pathToPre = string.Format(@"{0}\{1}.pre", @"..\..\..\..\AtenaExamples_Lnk\Atena-PRE\STATIC", fileName);
            deserializePreExample(pathToPre, testInp);
        }

        private void deserializePreDynamicExample(string fileName, bool testInp = false)
        {
            string pathToPre = string.Format(@"{0}\{1}.pre", @"..\..\..\..\AtenaExamples_Lnk\Atena-PRE\DYNAMIC", fileName);
            deserializePreExample(pathToPre, testInp);
        }

        private void deserializePreCreepExample(string fileName, bool testInp = false)
        {
            string pathToPre = string.Format(@"{0}\{1}.pre", @"..\..\..\..\AtenaExamples_Lnk\Atena-PRE\CREEP", fileName);
            deserializePreExample(pathToPre, testInp);
        }

        private void deserializePreTransportExample(string fileName, bool testInp = false)
        {
            string pathToPre = string.Format(@"{0}\{1}.pre", @"..\..\..\..\AtenaExamples_Lnk\Atena-PRE\TRANSPORT", fileName);
            deserializePreExample(pathToPre, testInp);
        }

        /// <summary>
        /// Loads one project and fails the test if loading logs any error or any warning, or if the
        /// geometry topology check fails. With testInp set, it also generates an INP for each
        /// analytic-model task and checks that task's log.
        /// </summary>
        private void deserializePreExample(string filePath, bool testInp = false)
        {
            // Reset shared state first so that leftover data, messages and logs from an earlier
            // test cannot affect this load or the counts asserted below.
            DataCenter.Instance.Clear(false, true);
            MessageCenter.Instance.Clear();
            LoggingCenter.Instance.Clear();
            // The log is created after LoggingCenter is cleared. ActiveState.Log is the log whose
            // counts are asserted after loading.
            ActiveState.Log = LoggingCenter.Instance.CreateLog(LogType.ProjectDeserializing);

            // LoadFromFile receives deserialization callbacks for the data center, the T3d global
            // options and the script manager, with null in the other two slots.
            PreProject.Instance.LoadFromFile(filePath, DataCenter.Instance.Deserialize, T3dGlobalOptions.Instance.DeserializeFrom, null, ScriptManager.Instance.DeserializeFrom,
                null);
            // Both counts must be exactly zero, so even a single warning fails the example. A
            // failed Assert throws, so the topology check below does not run.
            Assert.AreEqual(0, ActiveState.Log.ErrorsCount);
            Assert.AreEqual(0, ActiveState.Log.WarningsCount);

            // Runs only when loading logged no errors and no warnings.
            DeserializeHelper.CheckGeometryTopology();
            if (testInp)
            {
                foreach(AmTask am in DataCenter.Instance.AmTasks)
                {
                    AutoResetEvent localThreadEvent = new AutoResetEvent(true);
                    localThreadEvent.Set();
                    // The callback takes the most recent INP log, assuming it belongs to this
                    // task, and requires zero errors and zero warnings in it.
                    InpGenerator.Instance.CreateInp(am, () =>
                    {
                        Log log = LoggingCenter.Instance.InpLogs.Last();
                        Assert.AreEqual(0, log.ErrorsCount);
                        Assert.AreEqual(0, log.WarningsCount);
                    });
                    localThreadEvent.WaitOne();
                }
            }
        }

        /// <summary>
        /// Loads every .pre file found at any depth under directoryPath, using the same checks as
        /// deserializePreExample but without INP generation. The projectsWithWorkingInp parameter
        /// is not read.
        /// </summary>
        private void deserializePreExamples(string directoryPath, string[] projectsWithWorkingInp = null)
        {
            string extension = ".pre";
            System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(directoryPath);

            // EndsWith here is case-sensitive, so ".PRE" files are not matched. Contains tests the
            // whole path, so a folder named AutoSave excludes every file inside it, while
            // "autosave" in lowercase is not excluded. ToList collects the full file list before
            // any project is loaded.
            foreach (string fi in Directory.EnumerateFiles(directoryPath, "*", SearchOption.AllDirectories).Where(s => s.EndsWith(extension))
                .ToList()
                .Where(f => !f.Contains("AutoSave")))
            {
                // This reset runs for each file, and its first argument is true, unlike the
                // single-file method. An assertion failure stops the loop, so files after the
                // first failure are not checked.
                DataCenter.Instance.Clear(true, true);
                MessageCenter.Instance.Clear();
                LoggingCenter.Instance.Clear();
                ActiveState.Log = LoggingCenter.Instance.CreateLog(LogType.ProjectDeserializing);

                PreProject.Instance.LoadFromFile(fi, DataCenter.Instance.Deserialize, T3dGlobalOptions.Instance.DeserializeFrom, null, ScriptManager.Instance.DeserializeFrom,
                    null);
                Assert.AreEqual(0, ActiveState.Log.ErrorsCount);
                Assert.AreEqual(0, ActiveState.Log.WarningsCount);

                DeserializeHelper.CheckGeometryTopology();
            }
        }

    }
}
