/*
 * Runs the script-replay comparison in checkCommon over each example project in the STATIC folder,
 * with the analysis type set to static. Every test first resets the shared state through the
 * common helper and seeds default data items. checkPreStaticExample then sets the analysis type,
 * resets project settings, clears the data center and re-adds default items before the file is
 * compared. Each test method supplies only a file name, optionally prefixed with a subfolder.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.UnitTests.Common;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.DeserializingVsScripting
{
    [TestClass]
    public class DeserializingVsScripting_Static : DeserializingVsScripting
    {
        /// <summary>
        /// Backing field for TestContext, which the MSTest framework sets on each test instance.
        /// </summary>
        private TestContext testContextInstance;

        public DeserializingVsScripting_Static()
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
        /// Runs once before any test in this class, and uses the shared helper's one-time setup.
        /// </summary>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Runs after every test, so state left by one example does not carry into the next.
        /// </summary>
        [TestCleanup]
        public void TestCleanup()
        {
            CommonUnitTestsClass.TestCleanup();
        }

        [TestInitialize]
        public void TestInitialize()
        {
            // Per-test reset through the shared helper, then default items are added to the data
            // center.
            CommonUnitTestsClass.TestInitialize(false);

            DataHelper.AddDefaultItemsToDataCenter(true);
        }

        /// <summary>
        /// Settings and data are reset again inside each check, in this order, so the replay starts
        /// from an empty data center holding only default items under static analysis.
        /// </summary>
        private void checkPreStaticExample(string fileName)
        {
            Settings.UserPreferences.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Static;
            Settings.ProjectSettings.Instance.SetDefault(false);

            Data.Storage.DataCenter.Instance.Clear(true, true);
            Data.DataHelper.AddDefaultItemsToDataCenter(false);

            // Resolved relative to the test run's working directory. For example, "punch_axisym"
            // becomes ..\..\..\..\AtenaExamples_Lnk\Atena-PRE\STATIC\punch_axisym.pre.
            var filePath = System.String.Format("{0}\\{1}.pre",
                "..\\..\\..\\..\\AtenaExamples_Lnk\\Atena-PRE\\STATIC", fileName);

            // No extra names are passed, so only the fixed exclusion lists in checkCommon apply.
            checkCommon(filePath);
        }

        [TestMethod]
        public void Check_PunchAxisym()
        {
            checkPreStaticExample("punch_axisym");
        }

        [TestMethod]
        public void Check_ShearBeam()
        {
            checkPreStaticExample("shear_beam");
        }

        [TestMethod]
        public void Check_ShearBeam_1dbeam()
        {
            checkPreStaticExample("shear_beam_1dbeam");
        }

        [TestMethod]
        public void Check_Strengthening_6_lamellas()
        {
            // The subfolder is part of the name, giving
            // ...\STATIC\Strengthening\shear_beam_strengthening_A_6_lamellas.pre.
            checkPreStaticExample("Strengthening\\shear_beam_strengthening_A_6_lamellas");
        }

        [TestMethod]
        public void Check_Strengthening_8_lamellas()
        {
            checkPreStaticExample("Strengthening\\shear_beam_strengthening_A_8_lamellas");
        }

        [TestMethod]
        public void Check_Strengthening_Shell2D()
        {
            checkPreStaticExample("Strengthening\\shear_beam_strengthening_B_fabric_shell2D");
        }

        [TestMethod]
        public void Check_Strengthening_Shell3D()
        {
            checkPreStaticExample("Strengthening\\shear_beam_strengthening_B_fabric_shell3D");
        }

        [TestMethod]
        public void Check_Strengthening_2D()
        {
            checkPreStaticExample("Strengthening\\shear_beam_strengthening_B_fabric_2Dcomposite");
        }

        [TestMethod]
        public void Check_ShearWallWithRoundOpening()
        {
            checkPreStaticExample("shear_wall_with_round_opening");
        }

        [TestMethod]
        public void Check_Beam1dSolid()
        {
            checkPreStaticExample("beam1D_solid");
        }

        [TestMethod]
        public void Check_SlabWithColumn()
        {
            checkPreStaticExample("slab_with_column");
        }

        [TestMethod]
        public void Check_Interface3DWithShear()
        {
            checkPreStaticExample("interface3D_with_shear");
        }

        [TestMethod]
        public void Check_Interface2DWithShear()
        {
            // The two-dimensional counterpart of the interface example above, run through the same
            // static check.
            checkPreStaticExample("interface2D_with_shear");
        }
    }
}
