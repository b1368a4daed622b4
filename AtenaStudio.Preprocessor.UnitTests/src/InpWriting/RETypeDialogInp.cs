/*
 * Drives the reinforcement type view model as the dialog would, then repeats the steps that add
 * the resulting bar to the model. It assigns the bar to a fresh line and writes the INP for task
 * 1. A regex then checks the bar's ELEMENT TYPE line, which stands in for the dialog's choices.
 */
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.UnitTests.Common;

namespace AtenaStudio.Preprocessor.UnitTests.InpWriting
{
    /// <summary>
    /// What the reinforcement type dialog sets is written to the INP.
    /// </summary>
    [TestClass]
    public class RETypeDialogInp
    {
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

        /// <summary>
        /// Resets the shared model before each test, so the curve count and the ids seen below
        /// start from the same state.
        /// </summary>
        [TestInitialize]
        public void TestInitialize()
        {
            CommonUnitTestsClass.TestInitialize(true);
        }

        /// <summary>
        /// Reinforcement > Bar: a user-defined subtype with its name, a nonlinearity and "Ignore
        /// negative Jacobian" chosen in the dialog; OK adds the bar as the create command does,
        /// and its ELEMENT TYPE line carries the nonlinearity and the flag.
        /// </summary>
        [TestMethod]
        public void BarDialog_UserDefinedSubtypeNonlinearityAndIgnoreFlag_AreWritten()
        {
            // The model script supplies the task that the INP is later written for.
            ScriptExecuteCommand.Instance.Execute(TaskInpAndRun.modelScript().ToString());
            // Predicts the new line's id as the current count plus one; for example, 12 existing
            // curves make the new line curve 13.
            int curve = DataCenter.Instance.GmCurves.Count + 1;
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0.1, 0.2, 0.1], endPoint = [1.9, 0.2, 0.1])");
            var dialog = new RETypeViewModel(REMainType.BarType, ElementTypeCreateCommand.Instance.Stamp);

            dialog.ReSubtypeViewModel.SelectedSubtype = REBarSubtype.UserDefined;
            dialog.ReSubtypeViewModel.UserDefinedSubtype = "Stirrup";
            dialog.SelectedNonLinearity = GeometricalLinearity.Nonlinear;
            dialog.IgnoreNegativeJacobian = true;
            // OK builds the REType from the fields set above; the assertion below confirms that
            // the dialog accepted them.
            dialog.OKCommand.Execute(null);
            Assert.AreEqual(true, dialog.DialogResult);

            REType bar = dialog.REType;
            // Registering the type, its activated functions, then its material, all with the
            // create command's stamp, comes before the script assigns it by name.
            DataCenter.Instance.ElementTypes.Add(bar, true, ElementTypeCreateCommand.Instance.Stamp);
            ElementTypeCreateCommand.AddActivatedFunctionsToDatabase(bar, ElementTypeCreateCommand.Instance.Stamp);
            bar.SetMaterial(dialog.Material, ElementTypeCreateCommand.Instance.Stamp);
            ScriptExecuteCommand.Instance.Execute($"elementTypeToGeometryAssign(name = \"{bar.Name}\", curves = [{curve}])");
            Assert.AreEqual("Stirrup", bar.UserDefinedSubtype);

            // Writes the INP for the task with id 1; its text is then read from Output.
            InpGenerator.Instance.CreateInp(DataCenter.Instance.AmTasks[1], null);
            // \d+ accepts any element type id and [^"]+ any non-empty type name; NONLINEAR and
            // IGNORE_NEGATIVE_JACOBIAN must appear in that order just before the semicolon.
            StringAssert.Matches(InpGenerator.Instance.Output,
                new Regex($@"ELEMENT TYPE ID \d+ NAME ""Reinf# {bar.Id}"" TYPE ""[^""]+"" NONLINEAR IGNORE_NEGATIVE_JACOBIAN ;"));
        }
    }
}
