/*
 * Checks that global parameters, whether created by script or by calling
 * GlobalParameterCreateCommand directly, store an expression and evaluate it using parameters
 * defined earlier. Another test checks that deleting one parameter also removes every parameter
 * built on it. Two static checks on ExpressionObject cover parsing parameter names out of an
 * expression and limiting which functions an expression may call. Setup and cleanup go through
 * CommonUnitTestsClass in the same way as the other scripting test classes.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.UnitTests.Common;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
  [TestClass]
  public class ScriptingGlobalParameters
  {
    private TestContext testContextInstance;
    public TestContext TestContext
    {
      get { return testContextInstance; }
      set { testContextInstance = value; }
    }

    #region Additional test attributes

    [ClassInitialize]
    public static void TestClassInitialize(TestContext testContext)
    {
      CommonUnitTestsClass.TestClassInitialize();
    }


    [TestCleanup()]
    public void TestCleanup()
    {
      CommonUnitTestsClass.TestCleanup();
    }

    [TestInitialize]
    public void TestInitialize()
    {
      CommonUnitTestsClass.TestInitialize(true);
    }

    #endregion

    [TestMethod]
    public void CreateGlobalParameters()
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("globalParameter(equation = \"a = 1\") # id = 1");
      sb.AppendLine("globalParameter(equation = \"b = a+3\") # id = 2");
      sb.AppendLine("globalParameter(equation = \"c = a*2+b\") # id = 3");

      // --------------------
      ScriptExecuteCommand.Instance.Execute(sb.ToString());

      // --------------------
      Assert.IsTrue(DataCenter.Instance.GlobalParameters.Count == 3);

      var gp1 = DataCenter.Instance.GlobalParameters[1];
      var gp2 = DataCenter.Instance.GlobalParameters[2];
      var gp3 = DataCenter.Instance.GlobalParameters[3];
      Assert.IsTrue(gp1.Expression == "1");
      Assert.IsTrue(gp1.ExpressionResult == 1);
      Assert.IsTrue(gp2.Expression == "a+3");
      Assert.IsTrue(gp2.ExpressionResult == 4);
      Assert.IsTrue(gp3.Expression == "a*2+b");
      Assert.IsTrue(gp3.ExpressionResult == 6);

      // --------------------
      ScriptingCommon.UndoLastAndAsserts(true);
    }


    /// <summary>
    /// The command line hands typed text such as "x=5" to the command as a string
    /// (CommandLineViewModel.Apply); the start-up scripts compute the expression of a parameter
    /// that uses an earlier one.
    /// </summary>
    [TestMethod]
    public void CreateGlobalParametersFromCommandLineText()
    {
      // The raw "name=expression" text goes straight to the command, with no script wrapper. x
      // must exist before y refers to it, which gives y = 5 * 2 = 10.
      GlobalParameterCreateCommand.Instance.Execute("x=5");
      GlobalParameterCreateCommand.Instance.Execute("y=x*2");

      Assert.AreEqual(2, DataCenter.Instance.GlobalParameters.Count);
      // No ids are asserted here, so the parameter is found by its name.
      var y = DataCenter.Instance.GlobalParameters.First(g => g.Name == "y");
      Assert.IsTrue(y.IsValid);
      Assert.AreEqual(10.0, y.ExpressionResult);
    }

    [TestMethod]
    public void DeleteGlobalParameterIncludedInOtherParameters()
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("globalParameter(equation = \"a = 1\") # id = 1");
      sb.AppendLine("globalParameter(equation = \"b = a+1\") # id = 2");
      sb.AppendLine("globalParameter(equation = \"c = b+1\") # id = 3");
      sb.AppendLine("globalParameter(equation = \"d = b+2\") # id = 4");
      sb.AppendLine("globalParameter(equation = \"e = c+d\") # id = 5");
      // Deleting b also removes every parameter that depends on it. c and d use b, and e uses c
      // and d, so the count drops from 5 to 1.
      sb.AppendLine("delete(globalParameters = [2])");

      // --------------------
      ScriptExecuteCommand.Instance.Execute(sb.ToString());

      // --------------------
      Assert.IsTrue(DataCenter.Instance.GlobalParameters.Count == 1);
      // The one remaining parameter is a, still at id 1.
      Assert.IsNotNull(DataCenter.Instance.GlobalParameters[1]);

      // --------------------
      ScriptingCommon.UndoLastAndAsserts(true);
    }

    /// <summary>
    /// Names after "math." are math functions and constants, not global parameters.
    /// </summary>
    [TestMethod]
    public void MathFunctionsAreNotParameterNames()
    {
      // Only "a" is collected as a name. The names after "math." (sqrt, pi) are left out.
      Assert.IsTrue(ExpressionObject.TryFindParameterNamesInExpression("2*math.sqrt(a)+math.pi", out var names, MessageDisplayType.None));
      CollectionAssert.AreEqual(new[] { "a" }, names);
    }

    /// <summary>
    /// An expression may call the math functions only; a call of any other script name, such as
    /// one a project file could hold, is rejected before the expression is run.
    /// </summary>
    [TestMethod]
    public void ExpressionCallsOnlyMathFunctions()
    {
      // The bare cos call, with no "math." prefix, is also accepted.
      Assert.IsTrue(ExpressionObject.CheckExpressionValidity("2*math.sqrt(a)+cos(b)", MessageDisplayType.None));
      // A call to any name outside the allowed math functions makes the whole expression invalid.
      Assert.IsFalse(ExpressionObject.CheckExpressionValidity("eval(chr(49))", MessageDisplayType.None));
    }
  }
}
