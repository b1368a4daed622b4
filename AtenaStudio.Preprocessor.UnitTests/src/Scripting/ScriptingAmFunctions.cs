using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;

using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
    /// <summary>
    /// Summary description for ScriptingAmFunctions
    /// </summary>
    [TestClass]
    public class ScriptingAmFunctions
    {
        #region Class variables

        /// <summary>
        /// Test context.
        /// </summary>
        private TestContext testContextInstance;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptingAmFunctions"/> class.
        /// Constructor.
        /// </summary>
        public ScriptingAmFunctions()
        {
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets the test context which provides information about and functionality for the current test run.
        /// </summary>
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
        #endregion

        #region Additional test attributes
        //
        // You can use the following additional attributes as you write your tests:
        //
        // Use ClassInitialize to run code before running the first test in the class
        [ClassInitialize()]
        public static void TestClassInitialize(TestContext testContext)
        {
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
            CommonUnitTestsClass.TestInitialize(true);
        }
        #endregion

        #region CreateAndEditFunction
        /// <summary>
        /// Create function, function records and edit function and its series using the scripts.
        /// Asserts the expected changes in the main data class.
        /// Undo all the changes using the scripts.
        /// </summary>
        [TestMethod]
        public void CreateAndEditFunction()
        {
            StringBuilder scriptContent = new StringBuilder();
            scriptContent.AppendLine("function(name = \"Function1\")");
            // Column 1 is the horizontal series and column 2 the first vertical series. newSimple
            // = "True" is expected to set MustBeMonotone, as asserted below.
            scriptContent.AppendLine("functionEdit(name = \"Function1\", column = 2, newColumnName = \"y-axis\", newUnit = \"m\", newSimple = \"True\")");
            // Rows and columns are 1-based here. Row 2, col 2 becomes Values[1] of the vertical
            // series, so the asserts expect 2 there.
            scriptContent.AppendLine("functionRecordEdit(name = \"Function1\", row = 2, col = 2, value = 2, unit = \"m\")");
            // Adding row 3 makes three rows. This implies a new function starts with two rows,
            // with horizontal values 0 and 1 and a vertical value of 0 in row 1.
            scriptContent.AppendLine("functionRecord(name = \"Function1\", row = 3, horizValue = 2, vertValues = 2, vertUnits = \"m\")");
            // This edits the row added on the line above, so it must come after it. It moves
            // Values[2] from 2 to 3.
            scriptContent.AppendLine("functionRecordEdit(name = \"Function1\", row = 3, col = 2, value = 3, unit = \"m\")");

            // Execute the script
            ScriptExecuteCommand.Instance.Execute(scriptContent.ToString());

            // Assert settings are correct
            Assert.AreEqual(DataCenter.Instance.AmFunctions.Count, 1);
            // AmFunctions is keyed by id, not by position, so the first function created in a
            // fresh test has key 1.
            AmFunction func = DataCenter.Instance.AmFunctions[1];

            // A new function has one vertical column.
            Assert.IsTrue(func.VerticalSeries.Count == 1);

            Assert.IsTrue(func.VerticalSeries[0].Name == "y-axis");
            Assert.IsTrue(func.VerticalSeries[0].Unit == "m");
            Assert.IsTrue(func.VerticalSeries[0].MustBeMonotone == true);
            Assert.IsTrue(func.VerticalSeries[0].Values.Count == 3);
            Assert.IsTrue(func.VerticalSeries[0].Values[0] == 0);
            Assert.IsTrue(func.VerticalSeries[0].Values[1] == 2);
            Assert.IsTrue(func.VerticalSeries[0].Values[2] == 3);

            // The horizontal values are 0 and 1 from the starting rows, plus 2 from the added
            // record.
            Assert.IsTrue(func.HorizontalSeries.Values.Count == 3);
            Assert.IsTrue(func.HorizontalSeries.Values[0] == 0);
            Assert.IsTrue(func.HorizontalSeries.Values[1] == 1);
            Assert.IsTrue(func.HorizontalSeries.Values[2] == 2);

            // Undo all the steps using the scripts and assert.
            ScriptingCommon.UndoLastAndAsserts(true);
        }
        #endregion

        #region GenerateFunctionFromEquation
        /// <summary>
        /// Create function and generate it using an equation.
        /// Asserts the expected changes in the main data class.
        /// Undo all the changes using the scripts.
        /// </summary>
        [TestMethod]
        public void GenerateFunctionFromEquation()
        {
            StringBuilder scriptContent = new StringBuilder();
            scriptContent.AppendLine("function(name = \"Function1\")");
            // The definition has to be switched away from coordinates before functionEquation is
            // applied.
            scriptContent.AppendLine("functionDefinitionChange(name = \"Function1\", isCoordsDefinition = \"False\")");
            scriptContent.AppendLine("functionEquation(name = \"Function1\", equation = \"sin(x) + 2*x\", horizMin = \"-pi\", horizMax = \"pi\", samplesCount = 15)");

            // Execute the script
            ScriptExecuteCommand.Instance.Execute(scriptContent.ToString());

            // Assert settings are correct
            Assert.AreEqual(DataCenter.Instance.AmFunctions.Count, 1);
            AmFunction func = DataCenter.Instance.AmFunctions[1];

            Assert.AreEqual(func.Name, "Function1");
            // With 15 samples from -pi to pi, the step is 2*pi/14. Index 7 is the middle sample, x
            // = 0, where sin(0) + 2*0 = 0. The vertical value is checked at the same index.
            Assert.AreEqual(func.HorizontalSeries.Values.Count, 15);
            Assert.AreEqual(func.HorizontalSeries.Values[7], 0);
            Assert.AreEqual(func.VerticalSeries[0].Values[7], 0);

            // Undo all the steps using the scripts and assert.
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// With one sample the function holds the single point at the lower bound.
        /// </summary>
        [TestMethod]
        public void GenerateFunctionFromEquationWithOneSample()
        {
            StringBuilder scriptContent = new StringBuilder();
            scriptContent.AppendLine("function(name = \"Function1\")");
            scriptContent.AppendLine("functionDefinitionChange(name = \"Function1\", isCoordsDefinition = \"False\")");
            scriptContent.AppendLine("functionEquation(name = \"Function1\", equation = \"2*x\", horizMin = \"1\", horizMax = \"3\", samplesCount = 1)");

            // Execute the script
            ScriptExecuteCommand.Instance.Execute(scriptContent.ToString());

            AmFunction func = DataCenter.Instance.AmFunctions[1];
            Assert.AreEqual(func.HorizontalSeries.Values.Count, 1);
            Assert.AreEqual(func.HorizontalSeries.Values[0], 1);
            Assert.AreEqual(func.VerticalSeries[0].Values[0], 2);

            // Undo all the steps using the scripts and assert.
            ScriptingCommon.UndoLastAndAsserts(true);
        }
        #endregion

        #region ImportFunctionAndMoveRecords
        /// <summary>
        /// Create function by importing a function generated by material generator.
        /// Move the records of the function and remove one.
        /// Undo all the changes using the scripts.
        /// </summary>
        [TestMethod]
        public void ImportFunctionAndMoveRecords()
        {
            StringBuilder scriptContent = new StringBuilder();

            // Create the function using the material generator.
            scriptContent.AppendLine("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            // The generator parameters must be set before materialGeneratorRun, or the run uses
            // whatever values it already has.
            scriptContent.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Epsilon u_k\", value = 0.025)");
            scriptContent.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Parameter k\", value = 1.05)");
            scriptContent.AppendLine("materialGeneratorRun(material = \"Reinforcement 1\")");

            // Create the function and import the displacements function
            scriptContent.AppendLine("function(name = \"Function 1\")");
            // The target must already exist, which is why it is created on the line above. The
            // imported function is the one produced by materialGeneratorRun.
            scriptContent.AppendLine("functionImport(targetFunction = \"Function 1\", importedFunction = \"1_Reinf_function\")");

            // Add two more records and check the function
            scriptContent.AppendLine("functionRecord(name = \"Function 1\", row = 4, horizValue = 0.0428260869565217, vertValues = 454.140786749482, vertUnits = \"MPa\")");
            scriptContent.AppendLine("functionRecord(name = \"Function 1\", row = 5, horizValue = 0.0631521739130435, vertValues = 454.140786749482, vertUnits = \"MPa\")");

            // Move the second and third displacement (rows 3, 2) (swap them) and check the result.
            scriptContent.AppendLine("functionRecordsMove(name = \"Function 1\", rows = \"2, 3\", moveUp = \"False\")");
            // The delete runs after the move, so row 2 refers to the row that is in position 2
            // after the move.
            scriptContent.AppendLine("functionRecordsDelete(name = \"Function 1\", rows = 2)");

            // Execute the script
            ScriptExecuteCommand.Instance.Execute(scriptContent.ToString());

            // Assert settings are correct
            AmFunction func = DataCenter.Instance.AmFunctions[DataCenter.Instance.AmFunctions.LastId];

            // The function is looked up by LastId, because the generator also created functions,
            // so the new function's key is not 1.
            Assert.AreEqual(func.Name, "Function 1");
            Assert.AreEqual(func.HorizontalSeries.Values.Count, 5);
            Assert.IsTrue(func.HorizontalSeries.Values[1] > 0.00210 && func.HorizontalSeries.Values[1] < 0.00220);
            Assert.IsTrue(func.HorizontalSeries.Values[3] > 0.00630 && func.HorizontalSeries.Values[1] < 0.00640);
            Assert.AreEqual(func.VerticalSeries[0].Values.Count, 5);
            Assert.IsTrue(func.VerticalSeries[0].Values[0] == 0);
            // Range checks are used instead of equality, because the generated values are not
            // round numbers.
            Assert.IsTrue(func.VerticalSeries[0].Values[1] > 434.7 && func.VerticalSeries[0].Values[1] < 434.8);
            Assert.IsTrue(func.VerticalSeries[0].Values[3] > 454.1 && func.VerticalSeries[0].Values[3] < 454.2);


            // Undo all the steps using the scripts and assert.
            ScriptingCommon.UndoLastAndAsserts(true);
        }
        #endregion

        #region DeleteTwoFunctionsWhereOneIsUsedByMaterial
        /// <summary>
        /// Create material using material generator. (1_Reinf_function)
        /// Create a new function. Add it to the material.
        /// Remove the function that is not used (1_Reinf_function) and the new function.
        /// Undo the changes using the scripts.
        /// </summary>
        [TestMethod]
        public void DeleteTwoFunctionsWhereOneIsUsedByMaterial()
        {
            StringBuilder scriptContent = new StringBuilder();

            // Create the material with reinforcement model.
            scriptContent.AppendLine("material(name = \"Reinforcement1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            scriptContent.AppendLine("materialGeneratorEdit(material = \"Reinforcement1\", parameter = \"Epsilon u_k\", value = 0.025)");
            scriptContent.AppendLine("materialGeneratorEdit(material = \"Reinforcement1\", parameter = \"Parameter k\", value = 1.05)");
            scriptContent.AppendLine("materialGeneratorRun(material = \"Reinforcement1\")");

            // Create the function which is used by the material
            scriptContent.AppendLine("function(name = \"Function1\")");

            // Delete the displacement functions
            scriptContent.AppendLine("delete(functions = [1,2])");

            // Execute the script
            ScriptExecuteCommand.Instance.Execute(scriptContent.ToString());

            // Assert settings are correct
            Assert.IsTrue(DataCenter.Instance.AmFunctions.ContainsKey(1));
            Assert.IsFalse(DataCenter.Instance.AmFunctions.ContainsKey(2));

            // Undo all the steps using the scripts and assert.
            ScriptingCommon.UndoLastAndAsserts(true);
        }
        #endregion

        #region CopyTwoFunctions
        /// <summary>
        /// Undo the changes using the scripts.
        /// </summary>
        [TestMethod]
        public void CopyTwoFunctions()
        {
            StringBuilder scriptContent = new StringBuilder();

            // Create the material with reinforcement model.
            scriptContent.AppendLine("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            scriptContent.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Epsilon u_k\", value = 0.025)");
            scriptContent.AppendLine("materialGeneratorEdit(material = \"Reinforcement 1\", parameter = \"Parameter k\", value = 1.05)");
            scriptContent.AppendLine("materialGeneratorRun(material = \"Reinforcement 1\")");
            // Line 263 copies "1_Function_for_F_Multiplier", which this script never creates
            // directly. It is expected to come from the generator and prototype steps before the
            // copy.
            scriptContent.AppendLine("materialEdit(name = \"Reinforcement 1\", parameter = \"Material_Prototype\", value = \"CCReinforcementWithTempDepProperties\")");

            // Copy both functions.
            scriptContent.AppendLine("functionCopy(name = \"1_Reinf_function\", newName = \"Function 1\")");
            scriptContent.AppendLine("functionCopy(name = \"1_Function_for_F_Multiplier\", newName = \"Function 2\")");


            // Execute the script
            ScriptExecuteCommand.Instance.Execute(scriptContent.ToString());

            // These stay null if no function has the expected name. The asserts that follow then
            // throw and fail the test.
            AmFunction generatedFunc1 = null;
            AmFunction generatedFunc2 = null;
            AmFunction createdFunc1 = null;
            AmFunction createdFunc2 = null;

            // Get functions
            foreach (AmFunction func in DataCenter.Instance.AmFunctions)
            {
                // An else-if chain is enough because each function has only one name.
                if (func.Name == "1_Reinf_function")
                {
                    generatedFunc1 = func;
                }
                else if (func.Name == "1_Function_for_F_Multiplier")
                {
                    generatedFunc2 = func;
                }
                else if(func.Name == "Function 1")
                {
                    createdFunc1 = func;
                }
                else if(func.Name == "Function 2")
                {
                    createdFunc2 = func;
                }
            }

            // Check series
            Assert.AreEqual(generatedFunc1.HorizontalSeries.Values.Count, createdFunc1.HorizontalSeries.Values.Count);
            Assert.AreEqual(generatedFunc1.HorizontalSeries.Values[0], createdFunc1.HorizontalSeries.Values[0]);
            Assert.AreEqual(generatedFunc1.HorizontalSeries.MustBeMonotone, createdFunc1.HorizontalSeries.MustBeMonotone);
            Assert.AreEqual(generatedFunc1.VerticalSeries[0].Values.Count, createdFunc1.VerticalSeries[0].Values.Count);
            Assert.AreEqual(generatedFunc1.VerticalSeries[0].Values[0], createdFunc1.VerticalSeries[0].Values[0]);
            Assert.AreEqual(generatedFunc1.VerticalSeries[0].MustBeMonotone, createdFunc1.VerticalSeries[0].MustBeMonotone);

            Assert.AreEqual(generatedFunc2.HorizontalSeries.Values.Count, createdFunc2.HorizontalSeries.Values.Count);
            Assert.AreEqual(generatedFunc2.HorizontalSeries.Values[1], createdFunc2.HorizontalSeries.Values[1]);
            Assert.AreEqual(generatedFunc2.HorizontalSeries.MustBeMonotone, createdFunc2.HorizontalSeries.MustBeMonotone);
            Assert.AreEqual(generatedFunc2.VerticalSeries[0].Values.Count, createdFunc2.VerticalSeries[0].Values.Count);
            Assert.AreEqual(generatedFunc2.VerticalSeries[0].Values[1], createdFunc2.VerticalSeries[0].Values[1]);
            Assert.AreEqual(generatedFunc2.VerticalSeries[0].MustBeMonotone, createdFunc2.VerticalSeries[0].MustBeMonotone);
            
            // Undo all the steps using the scripts and assert.
            ScriptingCommon.UndoLastAndAsserts(true);
        }
        #endregion

        #region ChangeSettingsOfFunction
        /// <summary>
        /// Undo the changes using the scripts.
        /// </summary>
        [TestMethod]
        public void ChangeSettingsOfFunction()
        {
            StringBuilder scriptContent = new StringBuilder();

            // Create new function
            scriptContent.AppendLine("function(name = \"Function1\")");
            // The records are added at rows 3 and 4 after the two starting rows, which gives 4
            // rows in total. No vertUnits is passed here.
            scriptContent.AppendLine("functionRecord(name = \"Function1\", row = 3, horizValue = 2, vertValues = 0)");
            scriptContent.AppendLine("functionRecord(name = \"Function1\", row = 4, horizValue = 3, vertValues = 0)");

            // Update ranges
            scriptContent.AppendLine("functionEdit(name = \"Function1\", column = 1, newStandardRanges = \"[0 ; 2]\")");
            // Column 1 takes a standard range and column 2 a limit range. Each is checked on its
            // own series below.
            scriptContent.AppendLine("functionEdit(name = \"Function1\", column = 2, newLimitRanges = \"[0 ; 2]\")");

            // Update properties
            scriptContent.AppendLine("functionEdit(name = \"Function1\", newName = \"Function1-editted\", column = 1, newColumnName = \"x-xx\", newUnit = \"MN\", newSimple = \"True\")");
            // No newSimple is given for column 2, so the vertical series is expected to stay
            // non-monotone.
            scriptContent.AppendLine("functionEdit(name = \"Function1-editted\", column = 2, newColumnName = \"y-yy\", newUnit = \"cm\")");

            // Execute the script
            ScriptExecuteCommand.Instance.Execute(scriptContent.ToString());

            // Assert properties of the function.
            Assert.AreEqual(DataCenter.Instance.AmFunctions.Count, 1);
            AmFunction func = DataCenter.Instance.AmFunctions[1];

            // Check series
            Assert.AreEqual(func.HorizontalSeries.Values.Count, 4);
            Assert.AreEqual(func.VerticalSeries[0].Values.Count, 4);

            Assert.AreEqual(func.Name, "Function1-editted");
            Assert.AreEqual(func.HorizontalSeries.Name, "x-xx");
            Assert.AreEqual(func.HorizontalSeries.Unit, "MN");
            Assert.AreEqual(func.HorizontalSeries.StandardRangesRule.ToString(), "[0;2]");
            Assert.IsTrue(func.HorizontalSeries.MustBeMonotone == true);

            Assert.AreEqual(func.VerticalSeries[0].Name, "y-yy");
            Assert.AreEqual(func.VerticalSeries[0].Unit, "cm");
            Assert.AreEqual(func.VerticalSeries[0].LimitRangesRule.ToString(), "[0;2]");
            // This confirms that newSimple on column 1 did not also change the vertical series.
            Assert.IsFalse(func.VerticalSeries[0].MustBeMonotone == true);


            // Undo all the steps using the scripts and assert.
            ScriptingCommon.UndoLastAndAsserts(true);
        }
        #endregion

        #region TryRenameFunctionByExistingName
        /// <summary>
        /// Undo the changes using the scripts.
        /// </summary>
        [TestMethod]
        public void TryRenameFunctionByExistingName()
        {
            StringBuilder scriptContent = new StringBuilder();

            // Create new functions
            scriptContent.AppendLine("function(name = \"Function 1\")");
            scriptContent.AppendLine("function(name = \"Function 2\")");

            // Update rename (by editing Name attribute
            scriptContent.AppendLine("functionEdit(name = \"Function 2\", newName = \"Function 1\")");

            // Execute the script
            ScriptExecuteCommand.Instance.Execute(scriptContent.ToString());

            // Asserts for the functions
            Assert.AreEqual(DataCenter.Instance.AmFunctions.Count, 2);
            Assert.AreEqual(DataCenter.Instance.AmFunctions[2].Name, "Function 2");

            // There should be only one message
            Assert.IsTrue(MessageCenter.Instance.Messages.Count(m => m.MessageType == MessageType.Warning) == 1);

            // There should be only two scripts.
            Assert.AreEqual(ScriptManager.Instance.ScriptHistory.History.Count, 2);


            // Undo all the steps using the scripts and assert.
            ScriptingCommon.UndoLastAndAsserts(true);
        }
        #endregion

        #region TryCreateFunctionWithSameName
        /// <summary>
        /// Undo the changes using the scripts.
        /// </summary>
        [TestMethod]
        public void TryCreateFunctionWithSameName()
        {
            StringBuilder scriptContent = new StringBuilder();

            // Create new functions
            scriptContent.AppendLine("function(name = \"Function 1\")");
            // A second create with the same name only warns and creates nothing.
            scriptContent.AppendLine("function(name = \"Function 1\")");

            // Execute the script
            ScriptExecuteCommand.Instance.Execute(scriptContent.ToString());

            // Asserts for the functions
            Assert.AreEqual(DataCenter.Instance.AmFunctions.Count, 1);
            Assert.AreEqual(DataCenter.Instance.AmFunctions[1].Name, "Function 1");

            // There should be only one message
            Assert.IsTrue(MessageCenter.Instance.Messages.Count(m => m.MessageType == MessageType.Warning) == 1);

            // There should be only one script.
            Assert.AreEqual(ScriptManager.Instance.ScriptHistory.History.Count, 1);


            // Undo all the steps using the scripts and assert.
            ScriptingCommon.UndoLastAndAsserts(true);
        }
        #endregion

    }
}
