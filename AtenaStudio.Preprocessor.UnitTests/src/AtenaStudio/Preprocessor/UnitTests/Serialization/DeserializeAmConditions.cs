using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Xml.Serialization;
using System.Windows;
using AtenaStudio.Preprocessor.UnitTests.Common;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
   public partial class DeserializeAmConditions
   {

      private TestContext testContextInstance;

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
      #region Additional test attributes
      //You can use the following additional attributes as you write your tests:
      //Use ClassInitialize to run code before running the first test in the class
      [ClassInitialize()]
      public static void TestClassInitialize(TestContext testContext)
      {
         // Runs once, before the first test in this class, to prepare the shared environment.
         CommonUnitTestsClass.TestClassInitialize();
      }
      //Use TestCleanup to run code after each test has run
      [TestCleanup()]
      public void TestCleanup()
      {
         // Runs after every test, so no test leaves shared state behind for the next.
         CommonUnitTestsClass.TestCleanup();
      }
      //Use TestInitialize to run code before running each test
      [TestInitialize()]
      public void TestInitialize()
      {
         // Loading mode is switched on before the shared per-test setup runs, so that setup
         // already starts with it on. Every test in this class therefore reads its conditions as
         // saved project data being loaded.
         Settings.ActiveState.Deserializing = true;
         CommonUnitTestsClass.TestInitialize(false);
      }

      #endregion
   }
}
