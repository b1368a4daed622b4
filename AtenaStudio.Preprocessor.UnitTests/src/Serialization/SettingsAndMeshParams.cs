/*
 * Checks that mesh parameters and project settings survive a save and open in memory and reach the
 * INP text. Each test builds a model script on top of TaskInpAndRun.modelScript, runs it through
 * ScriptExecuteCommand, then round-trips the project through saveAndOpen. save serializes the
 * project singletons into a rewound MemoryStream. open empties the data center and resets the
 * global options, so any value a test finds afterwards can only have come from the stream. taskInp
 * then writes the INP of one task so its text can be searched.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.UnitTests.InpWriting;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    /// <summary>
    /// Mesh parameters and project settings as Save and Open keep them and as the INP writes them.
    /// </summary>
    [TestClass]
    public class SettingsAndMeshParams
    {
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            CommonUnitTestsClass.TestClassInitialize();
        }

        [TestInitialize]
        public void TestInitialize()
        {
            CommonUnitTestsClass.TestInitialize(true);
        }

        [TestCleanup]
        public void TestCleanup()
        {
            CommonUnitTestsClass.TestCleanup();
        }

        [TestMethod]
        public void CurveUserDefinedDensity_SaveAndOpen_MesherGetsTheDensity()
        {
            // The appended lines make a curve size parameter defined by a user density of 3 and
            // assign it to curve 1; the whole script runs as one Execute.
            StringBuilder script = TaskInpAndRun.modelScript();
            script.AppendLine(@"feMeshParams(name = ""FEMeshSizeCurve"", type = ""Size"", gmType = ""Curve"")");
            script.AppendLine(@"feMeshParamsEdit(name = ""FEMeshSizeCurve"", parameter = ""FEMeshDefinition"", value = ""Density"")");
            script.AppendLine(@"feMeshParamsEdit(name = ""FEMeshSizeCurve"", parameter = ""DensityDefinition"", value = ""UserDefined"")");
            script.AppendLine(@"feMeshParamsEdit(name = ""FEMeshSizeCurve"", parameter = ""Density"", value = 3)");
            script.AppendLine(@"feMeshParamsToGeometryAssign(name = ""FEMeshSizeCurve"", curves = [1])");
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            saveAndOpen();

            // The leading space makes sure "density" starts as its own word in the INP text.
            StringAssert.Contains(taskInp(), " density 3");
        }

        [TestMethod]
        public void SurfaceOriginAndEpsilon_SaveAndOpen_PatchLineCarriesThem()
        {
            StringBuilder script = TaskInpAndRun.modelScript();
            script.AppendLine(@"feMeshParams(name = ""FEMeshAdvancedSurface"", type = ""Advanced"", gmType = ""Surface"")");
            script.AppendLine(@"feMeshParamsEdit(name = ""FEMeshAdvancedSurface"", parameter = ""IsUsedOrigin"", value = ""True"")");
            script.AppendLine(@"feMeshParamsEdit(name = ""FEMeshAdvancedSurface"", parameter = ""OriginX"", value = 1.5)");
            script.AppendLine(@"feMeshParamsEdit(name = ""FEMeshAdvancedSurface"", parameter = ""OriginY"", value = 2)");
            script.AppendLine(@"feMeshParamsEdit(name = ""FEMeshAdvancedSurface"", parameter = ""IsUsedEpsilon"", value = ""True"")");
            script.AppendLine(@"feMeshParamsEdit(name = ""FEMeshAdvancedSurface"", parameter = ""Epsilon"", value = 0.001)");
            script.AppendLine(@"feMeshParamsToGeometryAssign(name = ""FEMeshAdvancedSurface"", surfaces = [1])");
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            saveAndOpen();

            // The pattern must match within one line, since [^\r\n]* cannot cross a line break:
            // "patch", a number, "normal", then origin 1.5 and, later on the same line, epsilon
            // 0.001. The dots are escaped so they match only a literal dot, and OriginY is not
            // checked.
            StringAssert.Matches(taskInp(), new Regex(@"patch \d+ normal [^\r\n]* origin 1\.5[^\r\n]* epsilon 0\.001"));
        }

        [TestMethod]
        public void MeshOptionsPane_MidNodesConflictChosenFromItsValues_WritesItsPolicy()
        {
            using (var meshOptions = new T3dGlobalOptionsViewModel("Mesh options"))
            {
                // The conflict choice is enabled before a value is set, the same order in which
                // the pane itself would be used.
                meshOptions.IsEnabledMidNodesConflict = true;
                // Takes the last of the available values rather than naming one, so the test keeps
                // working if that list changes.
                T3dMidNodesConflict conflict = meshOptions.AvailableMidNodesConflicts[meshOptions.AvailableMidNodesConflicts.Length - 1];
                meshOptions.MidNodesConflict = conflict;

                // writeInp builds a fresh model from the script and returns its INP text; the
                // expected keyword is built from the chosen value's GetInpName, so it matches
                // whatever that value is.
                StringAssert.Contains(TaskInpAndRun.writeInp(TaskInpAndRun.modelScript()), "REMOVE_NLIN_NODES_POLICY " + conflict.GetInpName());
            }
        }

        /// <summary>
        /// The timer runs as the program started it with auto save on; the project Open reads has
        /// its Auto save off: a change after Open is not saved in a snapshot.
        /// </summary>
        [STATestMethod]
        public void AutoSaveOffInTheOpenedProject_NoSnapshotIsTaken()
        {
            // An interval of 0 minutes plus 1 second makes the timer tick every second; with a
            // report on, a snapshot would post a message that the assertion below can find.
            ProjectSettings.Instance.AutoSaveEnabled = true;
            ProjectSettings.Instance.AutoSaveIntervalMinutes = 0;
            ProjectSettings.Instance.AutoSaveIntervalSeconds = 1;
            ProjectSettings.Instance.AutoSaveSendReport = true;
            // The timer is given the same serializers that save() passes to SaveToWriter.
            PreProject.Instance.StartAutoSave(DataCenter.Instance.Serialize, null, T3dGlobalOptions.Instance.Serialize, null, ScriptManager.Instance.Serialize);
            try
            {
                // Auto save is switched off only after the timer has started, so the project
                // written and read back by saveAndOpen carries "off".
                ProjectSettings.Instance.AutoSaveEnabled = false;
                saveAndOpen();
                // Marks the project as changed, so a snapshot would be due if auto save were still
                // in effect.
                PreProject.Instance.NeedToSave = true;

                // Two ticks of the timer.
                var frame = new DispatcherFrame();
                // A wait of 2.5 seconds covers two ticks of the 1-second auto save timer.
                var wait = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2.5) };
                wait.Tick += (s, e) => { wait.Stop(); frame.Continue = false; };
                wait.Start();
                // PushFrame runs this thread's dispatcher loop until the wait timer clears
                // frame.Continue, so the auto save ticks are processed during the wait instead of
                // the test blocking them.
                Dispatcher.PushFrame(frame);

                Assert.IsFalse(MessageCenter.Instance.Messages.Any(m => m.ShortMessage.Contains("automatically saved")));
            }
            finally
            {
                // The timer is stopped even when the assertion fails, so it does not keep ticking
                // during later tests.
                PreProject.Instance.StopAutoSave();
            }
        }

        /// <summary>
        /// A project saved with its own INP values format, opened after a restart (the project
        /// settings are the preferences' again), writes with its format.
        /// </summary>
        [TestMethod]
        public void TextFormats_SaveAndOpenAfterRestart_KeepTheProjectsFormat()
        {
            var textFormats = new ProjectTextFormatsUSViewModel(false);
            textFormats.InpValuesFormatType = RennoVex.ValueFormatTypes.Fixed;
            textFormats.InpValuesPrecision = 2;
            // With Fixed and a precision of 2, ApplyChanges stores the .NET format string "F2",
            // which means fixed-point with two decimals.
            textFormats.ApplyChanges();
            Assert.AreEqual("F2", ProjectSettings.Instance.InpValuesFormat);

            MemoryStream project = save();
            // Resetting the settings stands in for a restart, so the "F2" checked below can only
            // have been read from the saved project.
            ProjectSettings.Instance.SetDefault(false);
            open(project);

            Assert.AreEqual("F2", ProjectSettings.Instance.InpValuesFormat);
        }

        /// <summary>
        /// INP values format Automatic, chosen on the Text formats page, saved and opened after a
        /// restart: the page opens again and shows Automatic; the opened history, run again on the
        /// default settings, chooses Automatic again.
        /// </summary>
        [TestMethod]
        public void TextFormats_AutomaticSavedAndOpened_ThePageShowsAutomatic()
        {
            var textFormats = new ProjectTextFormatsUSViewModel(false);
            textFormats.InpValuesFormatType = RennoVex.ValueFormatTypes.Automatic;
            textFormats.ApplyChanges();

            MemoryStream project = save();
            // The history is cleared so that, after open, it holds only the lines read from the
            // file.
            ScriptManager.Instance.ClearHistory();
            ProjectSettings.Instance.SetDefault(false);
            open(project);

            // A new view model reads its values from the current settings, so it shows what open
            // restored.
            Assert.AreEqual(RennoVex.ValueFormatTypes.Automatic, new ProjectTextFormatsUSViewModel(false).InpValuesFormatType);
            string history = string.Join(Environment.NewLine, ScriptManager.Instance.ScriptHistory.History);
            ProjectSettings.Instance.SetDefault(false);
            // Replays the opened history on default settings: the history lines alone must set
            // Automatic again.
            ScriptExecuteCommand.Instance.Execute(history);
            Assert.AreEqual(RennoVex.ValueFormatTypes.Automatic, new ProjectTextFormatsUSViewModel(false).InpValuesFormatType);
        }

        /// <summary>
        /// Settings > User preferences, the auto save interval changed, OK (its handler's calls):
        /// the preferred printer settings have no trajectory path, yet the preferences are valid,
        /// applied and saved for the next start.
        /// </summary>
        [TestMethod]
        public void UserPreferences_OkOnDefaults_AppliesAndSaves()
        {
            using (var preferences = new UserPreferencesViewModel(false, null))
            {
                preferences.ProjectAutoSaveUSViewModel.AutoSaveIntervalMinutes = 7;
                // If errors remain, they are joined into the failure message.
                Assert.IsFalse(preferences.HasTrueErrors, string.Join("\n", preferences.Errors));
                Assert.IsTrue(preferences.ValidateAllAndShowMessage());
                preferences.ApplyChanges();
            }
            Assert.AreEqual(7, UserPreferences.Instance.AutoSaveIntervalMinutes);

            // Defaults first, then a load from the file, so the 7 can only come from what
            // ApplyChanges saved.
            UserPreferences.Instance.SetDefault(false);
            UserPreferences.Instance.LoadFromFile();
            Assert.AreEqual(7, UserPreferences.Instance.AutoSaveIntervalMinutes);
        }

        /// <summary>
        /// Save writes the project as File > Save writes it; Open reads it back into an emptied
        /// program as File > Open's worker reads it, then finishes the model.
        /// </summary>
        internal static void saveAndOpen()
        {
            open(save());
        }

        private static MemoryStream save()
        {
            var stream = new MemoryStream();
            // Disposing the writer flushes it into the stream before the position is reset.
            using (var writer = XmlWriter.Create(stream))
            {
                PreProject.Instance.SaveToWriter(writer, DataCenter.Instance.Serialize, null,
                    T3dGlobalOptions.Instance.Serialize, null, ScriptManager.Instance.Serialize);
            }
            // Rewinding lets open read the stream from its start.
            stream.Position = 0;
            return stream;
        }

        private static void open(MemoryStream stream)
        {
            // Emptying the data and resetting the options first keeps stale in-memory values from
            // passing a test.
            DataCenter.Instance.Clear(false, true);
            T3dGlobalOptions.Instance.SetDefault();
            // The Deserializing flag stays set through both the load and
            // FinalizeImportingOrDeserializing, and is cleared only after the model is finished.
            ActiveState.Deserializing = true;
            PreProject.Instance.LoadFromXDocument(XDocument.Load(stream), DataCenter.Instance.Deserialize,
                T3dGlobalOptions.Instance.DeserializeFrom, null, ScriptManager.Instance.DeserializeFrom, null);
            DataCenter.Instance.FinalizeImportingOrDeserializing();
            ActiveState.Deserializing = false;
        }

        private static string taskInp()
        {
            // CreateInp fills InpGenerator.Output for the task at index 1, and that text is read
            // right after.
            InpGenerator.Instance.CreateInp(DataCenter.Instance.AmTasks[1], null);
            return InpGenerator.Instance.Output;
        }
    }
}
