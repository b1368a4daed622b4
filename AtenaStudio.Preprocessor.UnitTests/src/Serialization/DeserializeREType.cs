using Microsoft.VisualStudio.TestTools.UnitTesting;

using AtenaStudio.Preprocessor.UnitTests.Common;

using AtenaStudio.Preprocessor.Data;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    /// <summary>
    /// This is a test class for DeserializeREType and is intended
    /// to contain all DeserializeREType Unit Tests
    /// </summary>
    public partial class DeserializeREType
    {
        #region [ Test context ]

        /// <summary>
        ///Gets or sets the test context which provides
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
        private TestContext testContextInstance;

        #endregion

        #region [ Init ]

        /// <summary>
        /// Init unit tests class
        /// </summary>
        /// <param name="testContext">Test context</param>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            // Runs once for the whole class, before any test, and prepares the environment that
            // every test in this class shares.
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Cleanup after each test
        /// </summary>
        [TestCleanup]
        public void TestCleanup()
        {
            // Runs after every test, including failed ones.
            CommonUnitTestsClass.TestCleanup();
        }

        /// <summary>
        /// Init test
        /// </summary>
        [TestInitialize]
        public void TestInitialize()
        {
            // The deserializing flag is set before the shared initialize call, so that the reset
            // and any setup it does already see the application as loading saved data.
            Settings.ActiveState.Deserializing = true;

            // Passing false selects one mode of the shared per-test initialization; its meaning
            // lies in that helper.
            CommonUnitTestsClass.TestInitialize(false);
        }
        #endregion
    }
}
