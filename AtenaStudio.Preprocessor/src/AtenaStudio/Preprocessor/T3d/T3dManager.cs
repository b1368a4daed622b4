/*
 * Runs a T3D preview through one application-wide instance. PreviewInp checks that an .inp file
 * holds T3D data, builds a Project from it and calls RunExecution. RunExecution disposes the
 * previous Analysis and FE models, resets every model view, then creates and starts a new Analysis
 * on the WPF dispatcher. When Analysis reports a new instance, RegisterAnalysisEvents attaches
 * handlers to it; they collect error, message and output text into three StringBuilders and, when
 * the run ends, stop the busy state, write protocol files if asked and redraw the viewports. The
 * project, the builders and the protocol flag are shared by these steps, so RunExecution has to
 * follow CreateAtenaProjectFromINP.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.ObjectModel;
using RennoVex;

using MessageBox = AtenaStudio.Preprocessor.Messaging.MessageBoxExt;

namespace AtenaStudio.Preprocessor.T3d
{
    /// <summary>
    /// Holds the current Project and the text produced by its analysis; the three protocol strings
    /// are set through the base class SetProperty.
    /// </summary>
    public sealed class T3dManager : ObservableObject
    {
        private static T3dManager _instance;
        private PreWindowManager _windowManager;
        /// <summary>
        /// Built by CreateAtenaProjectFromINP; RunExecution does nothing while it is null, and its
        /// err, log and out paths are where protocol files are written and deleted.
        /// </summary>
        private Project _atenaProject;
        /// <summary>
        /// Copied from RunExecution's argument and read later by the Finished and
        /// FinishedThroughError handlers to decide whether protocol files are written.
        /// </summary>
        private bool _createProtocolFiles;
        /// <summary>
        /// Replaced at the start of each RunExecution and filled by the ErrorSent, MessageSent,
        /// OutputSent and ExecutionErrorOccured handlers; they are null before the first run and
        /// after DisposeAll.
        /// </summary>
        private StringBuilder _errorBuilder, _messageBuilder, _outputBuilder;
        private string _errLog, _msgLog, _outLog;
        /// <summary>
        /// Fixed path of the temporary copy in the roaming data folder, overwritten by every
        /// CreateTempInp call.
        /// </summary>
        private readonly string _tempFileName = $@"{AppFoldersHelper.PreprocessorRoamingDataFolder}\temp.inp";
        /// <summary>
        /// Private, so the static constructor is the only place an instance is created.
        /// </summary>
        private T3dManager()
        {
            // Subscribing for analysis
            // Analysis is singleton so NewInstanceCreated event will be invoked as early as possible
            Analysis.NewInstanceCreated += (s, e) => { RegisterAnalysisEvents(); };
            _windowManager = PreWindowManager.Instance;
        }

        /// <summary>
        /// Runs once before the type is first used, so Instance always returns the same non-null
        /// object.
        /// </summary>
        static T3dManager()
        {
            _instance = new T3dManager();
        }

        public static T3dManager Instance { get { return _instance; } }

        #region Properties

        /// <summary>
        /// When true, each stage and analysis event is echoed through MessageCenter; the step,
        /// iteration and state handlers are attached only if it is true when an analysis registers.
        /// </summary>
        public bool DebugEvents { get; set; }

        /// <summary>
        /// Gets and sets the error protocol content.
        /// </summary>
        public string ErrLog { get { return _errLog; } set { SetProperty(ref _errLog, value); } }

        /// <summary>
        /// Gets and sets the message protocol content.
        /// </summary>
        public string MsgLog { get { return _msgLog; } set { SetProperty(ref _msgLog, value); } }

        /// <summary>
        /// Gets and sets the output protocol content.
        /// </summary>
        public string OutLog { get { return _outLog; } set { SetProperty(ref _outLog, value); } }

        #endregion

        /// <summary>
        /// Returns silently for a null or empty name and shows an error box, without running
        /// anything, when AnalyzeInp finds no line starting with T3D_GENERATE.
        /// </summary>
        public void PreviewInp(string inpFileName, AtenaModule module)
        {
            if (string.IsNullOrEmpty(inpFileName))
                return;

            // Check if inp has T3D data
            AnalyzeInp(inpFileName, out var showMesh, out var isMeshed);

            if (!showMesh)
            {
                MessageBox.Error("No T3D data!", "Selected file doesn't contain any T3D data.");
                return;
            }

            // geometryOnly is false here, so CreateTempInp copies the file up to and including its
            // first RETURN line, and isMeshed becomes true whatever AnalyzeInp reported.
            var geometryOnly = false;
            if (!string.IsNullOrEmpty(inpFileName))
            {
                CreateTempInp(inpFileName, geometryOnly);
                isMeshed = !geometryOnly;
            }

            DebugEvents = false;

            // The project is built from the original file name; isMeshed is passed on as
            // RunExecution's showMesh flag.
            CreateAtenaProjectFromINP(inpFileName, module);
            RunExecution(isMeshed);
        }

        /// <summary>
        /// Creates project file (AtenaStudio.ObjectModel.Project)
        /// from an input file (.inp).
        /// </summary>
        /// <param name="file">Input file path located on a secondary storage.</param>
        /// <param name="module">Enumeration which corresponds with DLL name (e.g. Atena2D, etc.).</param>
        /// <param name="defaultDirectory">Default project directory if no default 
        /// project locations are defined in the application settings.</param>
        public void CreateAtenaProjectFromINP(string file, AtenaModule module, string defaultDirectory = null)
        {
            // The previous project is disposed before being replaced.
            _atenaProject?.Dispose();

            if (PreWindowManager.Instance.AtenaCustomCommandDialogIsOpen)
                PreWindowManager.Instance.CloseDialog(PreWindowManager.Instance.AtenaCustomCommandDialog);

            if (DebugEvents)
                MessageCenter.Instance.EventMessage("Project.CreateFromINP() called");

            _atenaProject = Project.CreateFromINP(file, module, defaultDirectory);
        }

        /// <summary>
        /// Executes specific analysis. Creates protocol files on request.
        /// </summary>
        public void RunExecution(bool showMesh, bool createProtocolFiles = false, Action analysisFinishListener = null)
        {
            // With no project there is nothing to analyse and no protocol paths, so the call
            // returns without touching the current state.
            if (_atenaProject == null)
                return;

            _createProtocolFiles = createProtocolFiles;

            if (DebugEvents)
                MessageCenter.Instance.EventMessage("Analysis.CurentDispose() called");

            // Deinitialize Analysis.Current instance before its recreation
            if (Analysis.Current != null)
            {
                Analysis.Current.Dispose();
                Analysis.Current = null;
            }

            // Deinitialize FENodes and FEElements from memory due to old analysis execution
            // but don't delete wrappers so InteractiveObject architecture will be preserved.
            if (DebugEvents)
                MessageCenter.Instance.EventMessage("Execution.DeleteFEModels() called");

            Execution.DeleteFEModels();
            // Clears the protocol strings and deletes the old err, log and out files so nothing
            // stale survives a failed run; file errors are ignored.
            DeleteProtocolFiles();

            // Icreate string builders which hold command message, error, etc
            _errorBuilder = new StringBuilder();
            _messageBuilder = new StringBuilder();
            _outputBuilder = new StringBuilder();

            // Reset previous model views
            foreach (var mv in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
            {
                // In every model view the FE-or-T3D layer is allowed and shown, while FE mesh
                // display follows showMesh.
                mv.PreScene.Settings.CanShowFEOrT3dModel = true;
                mv.PreScene.Settings.ShowFEOrT3dModel = true;
                mv.PreScene.Settings.ShowFEModel = showMesh;
                mv.PreScene.Settings.CanShowFEModel = showMesh;

                // A post-processing object from an earlier run would show old results, so it is
                // disposed and cleared.
                if (mv.PostScene.PostProcessObject != null)
                {
                    mv.PostScene.PostProcessObject.Dispose();
                    mv.PostScene.PostProcessObject = null;
                }
            }

            // Redraws the views with the reset settings before the busy state starts.
            RefreshAllScenes();

            // Show busy state while execution
            ActiveState.StartBusyState();

            // Start execution
            if (DebugEvents)
                MessageCenter.Instance.EventMessage("Analysis.CreateNewFromProject() called");

            // Creates the analysis that becomes Analysis.Current and copies the project's module
            // type to it; later steps read Analysis.Current, so this must come first.
            Analysis.CreateNewFromProject(_atenaProject, System.Windows.Application.Current.Dispatcher);
            Analysis.AtenaModule = _atenaProject.ProjectType;

            // Set CurrentDirectory to properly find Atena Engine DLL
            Environment.CurrentDirectory = _atenaProject.ProjectDirectory;
            if (DebugEvents)
                MessageCenter.Instance.EventMessage("Execution.LoadAtenaDLLs() called");

            // The DLL name comes from the module type. On failure the busy state is stopped and
            // finishAnalysis resets the preview flags, so the created analysis is never started.
            if (!Execution.LoadAtenaDLLs(Analysis.GetAtenaModelNameString(Analysis.AtenaModule)))
            {
                // The message says the program will terminate; the run is abandoned and the busy
                // state is cleared after the box is closed.
                System.Windows.MessageBox.Show("Following DLL coudn't be found: " + Analysis.GetAtenaModelNameString(Analysis.AtenaModule) + System.Environment.NewLine + System.Environment.NewLine + "The program is going to be terminated.", 
                    "Can't load dynamic library", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                ActiveState.StopBusyState();
                finishAnalysis();
                return;
            }

            if (DebugEvents)
                MessageCenter.Instance.EventMessage("Analysis.Current.Start() called");

            Analysis analysis = Analysis.Current;

            // Subscribe Task Status changed
            analysis.TaskChanged += (task, status, note) =>
            {
                // Each new task restarts a 0 to 100 progress bar labelled with the task note; the
                // value is set to -1 when the status is Started and to 0 otherwise.
                ProgressReporterController.Instance.StartNumericCustom(0, 100, note);
                ProgressReporterController.Instance.SetValue(status == TaskStatus.Started ? -1 : 0);
            };

            analysis.TaskProgressChanged += (task, location, text1, text2) =>
            {
                // The reported location is passed straight through as the progress value.
                ProgressReporterController.Instance.SetValue(location);
            };

            // User interrupt, error and normal finish all run finishAnalysis; only a normal finish
            // calls analysisFinishListener. These handlers come in addition to the ones from
            // RegisterAnalysisEvents.
            analysis.InterruptedByUser += () => { finishAnalysis(); };
            analysis.Finished += () => { finishAnalysis(); analysisFinishListener?.Invoke(); };
            analysis.FinishedThroughError += () => { finishAnalysis(); };

            // Lets the busy-state cancel action stop the running execution.
            ActiveState.CancelBuildingFEMeshPreview = cancelAnalysis;

            Analysis.Current.Start(false, 1);
        }

        /// <summary>
        /// Clears the mesh-preview building and cancelling flags, refreshes the cancel command and
        /// updates the FE mesh settings view models; used at every end of a run and when the DLL
        /// fails to load.
        /// </summary>
        private void finishAnalysis()
        {
            ActiveState.BuildingFEMeshPreview = false;
            ActiveState.CancellingBuildFEMeshPreview = false;
            ProgressReporterController.Instance.RefreshCancelCommand();

            PreWindowManager.Instance.FEMeshSettingsVM.UpdateViewModels();
        }

        /// <summary>
        /// Returns true only when an Execution is current and a command-break stop was sent to it;
        /// false means there was nothing to cancel.
        /// </summary>
        private bool cancelAnalysis()
        {
            if (Execution.Current != null)
            {
                Execution.Current.Stop(StopExecutionMethod.CommandBreak);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Disposes everything that has been created. Okay on logout/application close.
        /// </summary>
        public void DisposeAll()
        {
            // Drops the collected protocol text; RunExecution creates new builders before the next
            // run.
            _errorBuilder = null;
            _messageBuilder = null;
            _outputBuilder = null;

            _atenaProject?.Dispose();

            if (Analysis.Current != null)
            {
                // Analysis created delegate Execution.OnInstanceCreated method
                // which refreshes current FE model state
                Analysis.Current.Dispose();
                Analysis.Current = null;
            }

            // Deinitialize FENodes and FEElements from memory
            // but don't delete wrappers so InteractiveObject architecture will be preserved.
            Execution.DeleteFEModels();
        }

        #region Private Methods

        /// <summary>
        /// Tests trimmed, lower-cased lines. hasT3dData needs a line starting with t3d_generate;
        /// isMeshed also needs lines starting with region and t3d_end and no line starting with
        /// return. Example: T3D_GENERATE, REGION, T3D_END and RETURN give hasT3dData true and
        /// isMeshed false. The whole file is read, and File.ReadAllLines throws for a missing or
        /// unreadable file.
        /// </summary>
        private void AnalyzeInp(string fileName, out bool hasT3dData, out bool isMeshed)
        {
            isMeshed = false;
            hasT3dData = false;

            bool hasRegion = false, hasEndT3d = false, hasReturn = false;
            var lines = File.ReadAllLines(fileName);
            foreach (var line in lines)
            {
                var nLine = line.Trim().ToLowerInvariant();

                if (nLine.StartsWith("t3d_generate"))
                    hasT3dData = true;

                if (nLine.StartsWith("region"))
                    hasRegion = true;

                if (nLine.StartsWith("t3d_end"))
                    hasEndT3d = true;

                if (nLine.StartsWith("return"))
                    hasReturn = true;
            }

            isMeshed = hasT3dData && hasRegion && hasEndT3d && !hasReturn;
        }

        /// <summary>
        /// Accepts .inp files. Geometry only = return all lines before T3D_END. Full version returns whole file 
        /// content until RETURN word.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="geometryOnly"></param>
        private void CreateTempInp(string fileName, bool geometryOnly)
        {
            // Lines are copied in their original form; only the test uses the trimmed, lower-cased
            // text. Example: lines A, T3D_END, B, RETURN, C give A, RETURN with geometryOnly, and
            // A, T3D_END, B, RETURN without it.
            var lines = File.ReadAllLines(fileName);

            var sb = new StringBuilder();
            foreach (var line in lines)
            {
                var nline = line.Trim().ToLowerInvariant();

                if (nline.StartsWith("t3d_end") && geometryOnly)
                {
                    sb.AppendLine("RETURN");
                    break;
                }

                if (nline.StartsWith("return"))
                {
                    sb.AppendLine(line);
                    break;
                }

                sb.AppendLine(line);
            }

            File.WriteAllText(_tempFileName, sb.ToString());
        }

        /// <summary>
        /// The bound strings get the cleaned text while the files get the raw text; write failures
        /// are ignored.
        /// </summary>
        private void CreateProtocolFiles()
        {
            ErrLog = ToProtocolText(_errorBuilder.ToString());
            MsgLog = ToProtocolText(_messageBuilder.ToString());
            OutLog = ToProtocolText(_outputBuilder.ToString());

            try
            {
                File.WriteAllText(_atenaProject.ErrFileFullPath, _errorBuilder.ToString());
                File.WriteAllText(_atenaProject.LogFileFullPath, _messageBuilder.ToString());
                File.WriteAllText(_atenaProject.OutFileFullPath, _outputBuilder.ToString());
            }
            catch { }
        }

        /// <summary>
        /// Example: "\n\nabc\n\ndef" becomes NewLine + "abc" + NewLine + "def", and dropping the
        /// first two characters, one "\r\n" on Windows, leaves "abc\r\ndef". Text shorter than two
        /// characters is returned unchanged.
        /// </summary>
        private static string ToProtocolText(string text)
        {
            var result = text.Replace("\n\n", Environment.NewLine);
            return result.Length >= 2 ? result.Remove(0, 2) : result;
        }

        private void DeleteProtocolFiles()
        {
            ErrLog = string.Empty;
            MsgLog = string.Empty;
            OutLog = string.Empty;

            try
            {
                File.Delete(_atenaProject.ErrFileFullPath);
                File.Delete(_atenaProject.LogFileFullPath);
                File.Delete(_atenaProject.OutFileFullPath);
            }
            catch { }
        }

        private void PrepareToPostProcess()
        {
            Analysis.Current?.PrepareToPostprocess();
        }

        #region Underneath

        /// <summary>
        /// Shared redraw used before a run, after each command and at every finish.
        /// </summary>
        private void RefreshAllScenes()
        {
            PreWindowManager.Instance.RedrawAllViewports(true, false);
        }

        /// <summary>
        /// Called from the NewInstanceCreated subscription, so handlers are attached to each new
        /// Analysis.Current as it appears.
        /// </summary>
        private void RegisterAnalysisEvents()
        {
            // Guard clause for NullRef while binding to null
            if (Analysis.Current == null)
                return;

            if (DebugEvents)
                MessageCenter.Instance.EventMessage("Analysis.NewInstanceCreated");

            var analysis = Analysis.Current;

            analysis.ModelCreated += () =>
            {
                // Once the engine model exists, the project takes the analysis Guid and its old
                // result files are cleared.
                _atenaProject.Guid = analysis.Guid;
                _atenaProject.ClearResultFiles();

                if (DebugEvents)
                    MessageCenter.Instance.EventMessage("Analysis.ModelCreated");
            };

            // Urgent and non-urgent errors are handled alike: shown in the message center and
            // added as a line to the error protocol.
            analysis.ExecutionErrorOccured += (errorMessage, isUrgent) =>
            {
                MessageCenter.Instance.ErrorMessage("Execution error in T3D", errorMessage);
                _errorBuilder.AppendLine(errorMessage);
            };

            analysis.Finished += () =>
            {
                if (DebugEvents)
                    MessageCenter.Instance.EventMessage("Analysis.Finished");

                // The busy state ends before protocol files are written, the views are redrawn and
                // a missing active step is created.
                ActiveState.StopBusyState();

                if (_createProtocolFiles)
                    CreateProtocolFiles();

                RefreshAllScenes();

                // If current step is not filled (in memory) then create it
                if (analysis.ActiveStep == null || !analysis.ActiveStep.ModelInMemory)
                    analysis.ActiveStep = AnalysisStep.CreateCurrent();
            };

            analysis.FinishedThroughError += () =>
            {
                if (DebugEvents)
                    MessageCenter.Instance.EventMessage("Analysis.FinishedThroughError");

                ActiveState.StopBusyState();

                if (_createProtocolFiles)
                    CreateProtocolFiles();

                RefreshAllScenes();

                // In debug mode the error file is written even when protocol files were not
                // requested.
                if (DebugEvents)
                { 
                    try { File.WriteAllText(_atenaProject.ErrFileFullPath, _errorBuilder.ToString()); }
                    catch { }
                }
            };

            analysis.ErrorSent += (text) =>
            {
                if (DebugEvents)
                    MessageCenter.Instance.EventMessage("Analysis.ErrorSent", text);

                // Engine text is appended as is; ToProtocolText later turns each double "\n" into
                // a line break.
                _errorBuilder.Append(text);
            };

            analysis.MessageSent += (text) =>
            {
                if (DebugEvents)
                    MessageCenter.Instance.EventMessage("Analysis.MessageSent", text);

                _messageBuilder.Append(text);
            };

            analysis.OutputSent += (text) =>
            {
                if (DebugEvents)
                    MessageCenter.Instance.EventMessage("Analysis.OutputSent", text);

                _outputBuilder.Append(text);
            };

            analysis.CommandExecutionFinished += (success) =>
            {
                if (DebugEvents)
                    MessageCenter.Instance.EventMessage("Analysis.CommandExecutionFinished");

                RefreshAllScenes();
            };

            if (DebugEvents)
            {
                analysis.BeginStep += () => { MessageCenter.Instance.EventMessage("Analysis.BeginStep"); };
                analysis.EndStep += () => { MessageCenter.Instance.EventMessage("Analysis.EndStep"); };
                analysis.BeginIteration += () => { MessageCenter.Instance.EventMessage("Analysis.BeginIteration"); };
                analysis.EndIteration += () => { MessageCenter.Instance.EventMessage("Analysis.EndIteration"); };
                analysis.StateChanged += (state) => { MessageCenter.Instance.EventMessage("Analysis.StateChanged changed to " + state.ToString()); };
            }
        }

        #endregion

        #endregion
    }
}
