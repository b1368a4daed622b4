/*
 * Applies the same script-replay comparison as the static tests to the example projects in the
 * TRANSPORT folder. The setup and per-test reset match the static class. The analysis type here
 * defaults to transport, but an example can override it, and the two "_stat" examples are run as
 * static. Each check clears the data center, re-adds default items and compares the file through
 * checkCommon.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.UnitTests.Common;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.DeserializingVsScripting
{
    [TestClass]
    public class DeserializingVsScripting_Transport : DeserializingVsScripting
    {
        /// <summary>
        /// Backing field for TestContext, which MSTest assigns before each test.
        /// </summary>
        private TestContext testContextInstance;

        public DeserializingVsScripting_Transport()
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

        /// <summary>
        /// One-time shared setup, run before the first test of this class.
        /// </summary>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            CommonUnitTestsClass.TestClassInitialize();
        }

        [TestCleanup]
        public void TestCleanup()
        {
            CommonUnitTestsClass.TestCleanup();
        }

        [TestInitialize]
        public void TestInitialize()
        {
            // Each test starts from the helper's reset state with default data items added.
            CommonUnitTestsClass.TestInitialize(false);

            DataHelper.AddDefaultItemsToDataCenter(true);
        }

        /// <summary>
        /// Callers pass a different analysis type only for examples that are not transport
        /// analyses; all others fall back to Transport.
        /// </summary>
        private void checkPreTransportExample(string fileName, AtenaStudio.Common.AnalysisType type = AtenaStudio.Common.AnalysisType.Transport)
        {
            // Set before the settings reset and data refill, matching the order used by the static
            // tests.
            Settings.UserPreferences.Instance.AnalysisType = type;
            Settings.ProjectSettings.Instance.SetDefault(false);

            Data.Storage.DataCenter.Instance.Clear(true, true);
            Data.DataHelper.AddDefaultItemsToDataCenter(false);

            // For example, "DVS_humidity" resolves to
            // ..\..\..\..\AtenaExamples_Lnk\Atena-PRE\TRANSPORT\DVS_humidity.pre, relative to the
            // working directory.
            var filePath = System.String.Format("{0}\\{1}.pre",
                "..\\..\\..\\..\\AtenaExamples_Lnk\\Atena-PRE\\TRANSPORT", fileName);

            checkCommon(filePath);
        }

        [TestMethod]
        public void Check_HydratingBridgeSegment_3Dtemp()
        {
            checkPreTransportExample("hydratingBridgeSegment_3Dtemp");
        }

        [TestMethod]
        public void Check_4PointBendingBeam_Stat()
        {
            // Taken from the transport folder but checked as a static analysis.
            checkPreTransportExample("4PointBendingBeam_stat", AtenaStudio.Common.AnalysisType.Static);
        }

        [TestMethod]
        public void Check_4PointBendingBeam_Temp()
        {
            checkPreTransportExample("4PointBendingBeam_temp");
        }

        [TestMethod]
        public void Check_4PointBendingBeam_Fire()
        {
            checkPreTransportExample("4PointBendingBeam_fire");
        }

        [TestMethod]
        public void Check_ContainerRadwaste_Temp()
        {
            checkPreTransportExample("containerRadwaste_temp");
        }

        [TestMethod]
        public void Check_ContainerRadwaste_Stat()
        {
            // Another static example inside the transport folder, so the type is overridden as
            // well.
            checkPreTransportExample("containerRadwaste_stat", AtenaStudio.Common.AnalysisType.Static);
        }

        [TestMethod]
        public void Check_DVS_humidity()
        {
            checkPreTransportExample("DVS_humidity");
        }

        [TestMethod]
        public void Check_Ibeam1DHeatFlow()
        {
            checkPreTransportExample("I-beam_1D_heat_flow");
        }

        [TestMethod]
        public void Check_HydratingConcreteCube()
        {
            checkPreTransportExample("hydrating_concrete_cube");
        }

        [TestMethod]
        public void Check_HydratingBridgePier()
        {
            checkPreTransportExample("hydrating_bridge_pier");
        }
    }
}
