/*
 * Shared set-up, tear-down and result checks for the preprocessor's unit tests.
 * TestClassInitialize prepares folders, scripts and the application once per class. TestInitialize
 * resets culture, selection limits, data, history and settings before each test, and TestCleanup
 * clears flags, any staging model, window manager and table subscriptions afterwards.
 * RunComplexTest adds a stage chosen by _runTestType: either an FE mesh preview run through an
 * external program whose .msg output is checked, or a full analysis whose monitor CSV is compared
 * with a benchmark. Both hand-offs are callbacks, so the checks run when InpGenerator or InpRunner
 * signals completion, not when RunComplexTest returns.
 */
using System.Globalization;

using Microsoft.VisualStudio.TestTools.UnitTesting;

using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.DeserializingVsScripting;
using CALMENO.GeometryLibrary;
using System;
using System.Diagnostics;
using AtenaStudio.Common;
using System.IO;
using System.Text;
using System.Linq;
using System.Reflection;
using AtenaStudio.Preprocessor.Data.AnalyticModel;

namespace AtenaStudio.Preprocessor.UnitTests.Common
{
   public static class CommonUnitTestsClass
   {
      #region Public Methods
      /// <summary>
      /// Call once per test class, before its first test: the program's state and data are
      /// initialized as at its start, without the window layout.
      /// </summary>
      public static void TestClassInitialize()
      {
         // As the program starts (App.OnStartup, MainWindow): the folders beside it, Scripts among
         // them, are copied to the roaming folder, and the start-up scripts register the proxies.
         AppFoldersHelper.VerifyOrCreateFolders();
         AppFoldersHelper.CopyFoldersFromCommonToRoaming();
         // and the folders of the user's own templates are made, as App.OnStartup makes them.
         foreach (var folder in TemplatesManager.GetAllSubFolders())
            Directory.CreateDirectory(folder);
         ScriptManager.Instance.Initialize();
         App.Initialize(true, false);
      }

      public static void TestInitialize(bool addDefaultLayer)
      {
         // This prevents displaying message boxes in unit tests.
         ActiveState.UnitTesting = true;

         // Set culture so that there no problems with decimal numbers etc.
         CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
         CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
         // The Default* properties above cover threads created later, while these two change the
         // running thread. Callbacks and Double.TryParse in the CSV check use the culture of the
         // thread they run on, and en-US makes '.' the decimal point.
         CultureInfo.CurrentCulture = new CultureInfo("en-US");
         CultureInfo.CurrentUICulture = new CultureInfo("en-US");

         // A command's selection filter and limits, left by a test that stopped before its exit.
         ActiveState.SelectPredicate = null;
         // Both limits go back to -1, so a selection cap set by one test's command does not carry
         // into the next.
         Graphics.SelectionManager.Instance.MaxNumberOfSelectedEntities = -1;
         Graphics.SelectionManager.Instance.MaxNumberOfSelectedEntitiesOfOneType = -1;

         // Clear program.
         DataCenter.Instance.Clear(addDefaultLayer, true);
         MessageCenter.Instance.Clear();
         ScriptManager.Instance.ClearHistory();
         Commands.UndoRedo.Instance.ClearAll();
         LoggingCenter.Instance.Clear();
         MessageCenter.Instance.Clear();

         // Reset and set T3dGlobalOptions.
         T3dGlobalOptions.Instance.SetDefault();

         // Reset and set program setings.
         UserPreferences.Instance.SetDefault(false);
         ProjectSettings.Instance.SetDefault(false);
         CcSettings.SetDefaultValues();
         // Defaults are applied first and then these two are overridden, so every test starts as a
         // 3D static project whatever the defaults hold.
         ProjectSettings.Instance.SpaceType = SpaceType.Atena3D;
         ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

         // Subscribe necessary events.
         if (_runTestType == UnitTestType.CompleteAnalysis)
         {
            // The handler is added before each test and removed in TestCleanup under the same
            // condition. Without the removal, each test would add another handler and the CSV
            // check would run once more per earlier test.
            InpRunner.Instance.CalculationWasExited += checkOutputMonitorsData;
         }
      }

      public static void TestCleanup()
      {
         // Reset flags. Just in case.
         ActiveState.Deserializing = false;
         ActiveState.BatchImporting = false;
         ActiveState.Importing = false;
         ActiveState.UnitTesting = false;
         // An import stopped midway (still in batch mode): its staging model is emptied and let
         // go, with its batch mode and log.
         if (ActiveState.DataCenterBatchMode)
         {
            DataCenter.ActivateHelpingInstance();
            DataCenter.Instance.Clear(false, false);
         }
         // Deactivation runs in both cases, so a helping instance is dropped even when batch mode
         // was already off.
         DataCenter.DeactivateHelpingInstance();
         ActiveState.DataCenterBatchMode = false;
         ActiveState.Log = null;

         // A window manager made by a test for its command (tests run without one) goes after
         // that command's exit, so later tests run without one again.
         if (UserInterface.PreWindowManager.Instance != null)
         {
            // The active command is exited first, while the window manager it ran with still
            // exists.
            ActiveState.ActiveInteractiveCommand?.Exit();
            UserInterface.PreWindowManager.Instance.Dispose();
            // Instance is static, so its setter is invoked through reflection with a null target.
            // Later tests then see null, as the check above expects.
            typeof(UserInterface.PreWindowManager).GetProperty(nameof(UserInterface.PreWindowManager.Instance)).SetValue(null, null);
         }

         // The data tables a test's commands showed are let go, as the program's table pane lets
         // an outgoing table go (tests have none), and the lambdas of the test's window manager
         // stop following selections: later tests run on other threads.
         var tables = (Delegate)typeof(DataCenter).GetField(nameof(DataCenter.SelectOrUnselectAllWasDone), BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
         // The event's backing field is read directly. It is null when nothing subscribed, and the
         // empty array then makes the loop do nothing. Only handlers whose target is a
         // CollectionUserControl are disposed; the as-cast skips all others.
         foreach (Delegate table in tables?.GetInvocationList() ?? new Delegate[0])
            (table.Target as UserInterface.CollectionUserControl)?.Dispose();
         // Nulling the static event field drops every handler at once, not just those of the
         // disposed controls.
         typeof(UserInterface.CollectionUserControl).GetField(nameof(UserInterface.CollectionUserControl.SelectedRowsChanged), BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

         // Unsubscribe necessary events.
         if (_runTestType == UnitTestType.CompleteAnalysis)
         {
            InpRunner.Instance.CalculationWasExited -= checkOutputMonitorsData;
         }
      }

      public static void RunComplexTest()
      {
         // With Basic nothing more runs. The other two values start work whose checks finish later
         // in callbacks.
         switch (_runTestType)
         {
            case UnitTestType.Basic:
               break;
            case UnitTestType.FEMeshPreview:
               testFEMeshPreview();
               break;
            case UnitTestType.CompleteAnalysis:
               testAnalysis();
               break;
         }
      }

      #endregion

      #region Private Methods

      /// <summary>
      /// Handler for InpRunner.CalculationWasExited that compares the monitor CSV the calculation
      /// wrote with a benchmark CSV. Both paths come from TestedProjectFilePath: a project named
      /// beam gives BENCHMARKS\beam.csv and beam_1_AtenaCalculation\beam.csv in the project's
      /// folder.
      /// </summary>
      private static void checkOutputMonitorsData(AmTask task)
      {
         string resultMonitorsFile = Path.GetDirectoryName(TestedProjectFilePath);
         string testedProjectName = Path.GetFileNameWithoutExtension(TestedProjectFilePath);

         string refMonitorCsvPath = $"{resultMonitorsFile}\\{"BENCHMARKS"}\\{testedProjectName}.csv";
         string monitorCsvPath = $"{resultMonitorsFile}\\{testedProjectName}_1_AtenaCalculation\\{testedProjectName}.csv";

         try
         {
            int i = 0;
            int j = 0;

            // Any exception, such as a missing file, is caught below and becomes a failed
            // assertion.
            string refFileText = File.ReadAllText(refMonitorCsvPath);
            string fileText = File.ReadAllText(monitorCsvPath);

            // Line breaks and spaces are removed and only ';' splits values, so the rows of a
            // table run together into one flat token list. RemoveEmptyEntries drops the empty
            // tokens that doubled or trailing separators would leave.
            string cleanRefFileText = refFileText.Replace("\n", "").Replace("\r", "").Replace(" ", "");
            fileText = fileText.Replace("\n", "").Replace("\r", "").Replace(" ", "");
            string[] refNumbers = cleanRefFileText.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            string[] numbers = fileText.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

            // Each pass handles one table: both lists advance to their next token starting with
            // eight dashes, and the tables are compared from there.
            while (true)
            {
               int separatorIndex = findSeparator(i, refNumbers);
               int separatorIndex1 = findSeparator(j, numbers);
               // Running out of tables in both files at once ends the check. Running out in only
               // one means the table counts differ.
               if (separatorIndex < 0 && separatorIndex1 < 0)
               {
                  break;
               }
               else if (separatorIndex < 0 || separatorIndex1 < 0)
               {
                  Assert.IsFalse(true, "Reference monitor .csv file has a different count of data tables than a currently calculated monitor .csv file.");
                  break;
               }

               bool bIterateColumn = false;
               // i and j start just after the separators and advance together, so the n-th value
               // after one separator is compared with the n-th value after the other.
               i = separatorIndex + 1;
               j = separatorIndex1 + 1;
               for (; i < refNumbers.Length && j < numbers.Length; i++, j++)
               {
                  string refNumber = refNumbers[i].RemoveWhitespace();
                  string number = numbers[j].RemoveWhitespace();

                  // A NaN pair is accepted without the numeric comparison and marks that data has
                  // begun.
                  if (refNumber == "NaN" && number == "NaN")
                  {
                     bIterateColumn = true;
                     continue;
                  }

                  double refNumberDbl;
                  double numberDbl;
                  // A non-numeric token after data has started ends this table's pass; non-numeric
                  // tokens before any data, such as headings, are skipped. The next findSeparator
                  // call searches from where i and j stopped.
                  if (Double.TryParse(refNumber, out refNumberDbl) && Double.TryParse(number, out numberDbl))
                  {
                     // With the 1e-5 tolerance, 2.000004 against 2.0 passes and 2.00002 fails.
                     Assert.AreEqual(refNumberDbl, numberDbl, _resultEqualityTolerance);
                     bIterateColumn = true;
                  }
                  else if (bIterateColumn)
                  {
                     // New column begins.
                     break;
                  }
               }
            }
         }
         catch (Exception)
         {
            Assert.IsFalse(true);
         }
      }

      /// <summary>
      /// Returns the index of the first entry at or after startIndex that starts with eight dashes.
      /// It returns -1 if there is none or startIndex is already past the end.
      /// </summary>
      private static int findSeparator(int startIndex, string[] parts)
      {
         for (int i = startIndex; i < parts.Length; i++)
         {
            if (parts[i].StartsWith("--------"))
            {
               return i;
            }
         }

         return -1;
      }

      /// <summary>
      /// Generates the FE mesh input through InpGenerator. When that finishes, invokeFinished runs
      /// the external preview on the generated files, and previewInpFinished then checks the .msg
      /// file the preview produced.
      /// </summary>
      private static void testFEMeshPreview()
      {
         Action previewInpFinished = () =>
         {
            string fileName = InpGenerator.Instance.T3dFileName;
            string woExtension = Path.GetFileNameWithoutExtension(fileName);
            // The .msg file sits beside the T3d file with the same base name, matching the name
            // setupArguments passes to the program.
            string msgFilePath = Path.GetDirectoryName(fileName) + "\\" + woExtension + ".msg";

            string output = string.Empty;
            try
            {
               Assert.IsTrue(File.Exists(msgFilePath));
               output = File.ReadAllText(msgFilePath);
            }
            catch (Exception e)
            {
               Assert.IsFalse(true, $"Exception raised when tried to open t3d.msg file.\n\n{e.Message}");
            }

            // A run passes only if the message file reports finishing and contains neither
            // "Program terminated" nor the CCInpFExc marker.
            Assert.IsTrue(output.Contains("Program finished"), "Doesn't contain \"Program finished\"");
            Assert.IsFalse(output.Contains("Program terminated"), "Contains \"Program terminated\"");
            Assert.IsFalse(output.Contains("CCInpFExc"), "Contains \"CCInpFExc\"");
         };

         Action invokeFinished = () =>
         {
            runPreviewInp(previewInpFinished);
         };

         // Reinforcements are included or left out according to the global T3d option that
         // TestInitialize reset.
         InpGenerator.Instance.CreateInp(T3dMeshModes.FEMesh, T3dGeometryFilter.All, invokeFinished, T3dGlobalOptions.Instance.IncludeReinforcements.Value);
      }

      private static void testAnalysis()
      {
         // The analysis runs on the project's first task; First throws if the project has none.
         AmTask firstTask = DataCenter.Instance.AmTasks.First();

         // The run uses the AtenaStudio calculator in silent and turbo mode, closes when done,
         // overwrites protocol files and uses four threads. Completion arrives through
         // CalculationWasExited.
         firstTask.CalculationSettings.Calculator = CalculatorEnum.AtenaStudio;
         firstTask.CalculationSettings.RunInTurboMode = true;
         firstTask.CalculationSettings.CloseAfterExecutionFinished = true;
         firstTask.CalculationSettings.RunInSilentMode = true;
         firstTask.CalculationSettings.OverwriteProtocolFiles = true;
         firstTask.CalculationSettings.NumberOfThreads = NumberOfThreadsEnum.Four;

         TaskRunCommand.Instance.Execute(firstTask);
      }

      private static void runPreviewInp(Action previewInpFinished)
      {
         string fileName = InpGenerator.Instance.T3dFileName;
         string woExtension = Path.GetFileNameWithoutExtension(fileName);

         // Any T3d warning or error from generation fails the test before the external program
         // starts.
         if (InpGenerator.Instance.T3dWarnings > 0 || InpGenerator.Instance.T3dErrors > 0)
         {
            Assert.IsFalse(true, $"Preview inp {fileName} has T3d errors or warnings");
            return;
         }

         // Look for environment variable "AtenaStudio{year}"
         string year = "2025";
         // The environment variable holds the path to the executable. Without it the test fails
         // instead of starting a process.
         string pathToPreviewExe = Environment.GetEnvironmentVariable($"AtenaStudio{year}");
         if (pathToPreviewExe == null)
         {
            Assert.IsFalse(true, $"Not found an environment variable \"AtenaStudio{year}\".");
            return;
         }

         ProcessStartInfo info = new ProcessStartInfo();
         info.CreateNoWindow = false;
         info.FileName = pathToPreviewExe;
         // UseShellExecute must be false for the redirections below. The working directory is the
         // T3d file's folder, so the bare file names in the arguments resolve there.
         info.UseShellExecute = false;
         info.RedirectStandardOutput = true;
         info.RedirectStandardInput = true;
         info.RedirectStandardError = true;
         info.WorkingDirectory = Path.GetDirectoryName(fileName);
         string arguments = setupArguments(woExtension);
         if (arguments == null)
         {
            return;
         }

         info.Arguments = arguments;

         Process proc = null;
         try
         {
            proc = Process.Start(info);

            if (ActiveState.UnitTesting)
            {
               // Waiting makes the callback read the .msg file only after the process has ended;
               // TestInitialize sets ActiveState.UnitTesting.
               proc.WaitForExit();
            }
         }
         catch
         {
         }
         finally
         {
            proc?.Dispose();
            // The check sits in finally, so it still runs when starting the process threw, and it
            // then judges whatever .msg file is present.
            previewInpFinished?.Invoke();
         }
      }

      private static string setupArguments(string inpWithoutExtension)
      {
         StringBuilder sb = new StringBuilder();
         // For the base name beam, the result ends with /threads 1 /inp "beam.inp" "beam.out"
         // "beam.msg" "beam.err". The module name comes from InpRunner.
         sb.Append($"/M {InpRunner.GetStructuresModule()}");
         sb.Append(" /batch_execute");
         sb.Append(" /o");
         sb.Append(" /catch_fp_instructs");
         sb.Append(" /silent");
         sb.Append($" /threads {1}");
         sb.Append($" /inp \"{inpWithoutExtension}.inp\" \"{inpWithoutExtension}.out\" \"{inpWithoutExtension}.msg\" \"{inpWithoutExtension}.err\"");

         return sb.ToString();
      }
      #endregion

      #region Private Data Members
      /// <summary>
      /// Selects the extra stage RunComplexTest runs, and whether TestInitialize and TestCleanup
      /// manage the CalculationWasExited handler.
      /// </summary>
      private static readonly UnitTestType _runTestType = UnitTestType.Basic;
      /// <summary>
      /// The absolute difference allowed between benchmark and computed monitor values.
      /// </summary>
      private static readonly double _resultEqualityTolerance = 1e-5;
      #endregion

      #region Public Data Members
      /// <summary>
      /// Must be set to the tested project's file path before an analysis check runs, because the
      /// benchmark and result CSV paths come from its folder and name.
      /// </summary>
      public static string TestedProjectFilePath = null;
      #endregion
   }
}
