/*
 * Main-window view model that holds every menu and toolbar command in a dictionary keyed by
 * command name, and hands them to the view through a dynamic member lookup. Command handlers pass
 * work on to the WindowManager, the static Scene, Execution and Analysis objects, or open modal
 * and modeless dialogs. Their can-execute guards read program mode, execution state and the active
 * document type. Changes reported by the WindowManager come back through a single PropertyChanged
 * handler, which re-raises this model's own notifications and rebuilds the title, visibilities,
 * lists and command check marks. Help documents and examples open in the shell, with relative
 * paths resolved against an installation directory read from the registry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Dynamic;
using AtenaStudio.UserInterface;
using AtenaStudio.ObjectModel;
using System.Windows.Input;
using System.Linq;
using AtenaStudio.Graphics;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using AtenaStudio.Utils;
using System.Runtime.InteropServices;
using RennoVex;
using AvalonDock;
using CALMENO.GeometryLibrary;
using AtenaStudio.Properties;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace AtenaStudio.ViewModel
{
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Relative path; openDocument joins it to the installation directory from
        /// getX86InstallationDirectory, so it only resolves if the PDF sits under that directory.
        /// </summary>
        private static readonly string UserManualFilePath = @"Documentation\ATENA Science\ATENA-Science-Studio_Users_manual.pdf";
        private static readonly string AtenaTheoryFilePath = @"Documentation\ATENA Science\ATENA_Theory.pdf";
        private static readonly string AtenaTroubleshootingFilePath = @"Documentation\ATENA Science\ATENA-Troubleshooting.pdf";
        /// <summary>
        /// Joined to the public Documents folder rather than the installation directory, so the
        /// resulting path is rooted and openDirectory skips the registry lookup.
        /// </summary>
        private static readonly string ExamplesDirectoryPath = @"ATENA Examples";
        private static readonly string InputFileDocumentationFilePath = @"Documentation\ATENA Science\ATENA_Input_File_Format.pdf";
        /// <summary>
        /// Subkey read under HKEY_LOCAL_MACHINE in its 32-bit registry view by
        /// getX86InstallationDirectory.
        /// </summary>
        private static readonly string ATENARegistryKeyPath = @"SOFTWARE\ObvatroConsulting\ATENA v5";
        /// <summary>
        /// Name of the string value under that subkey whose content becomes the base directory for
        /// relative documentation paths.
        /// </summary>
        private static readonly string ATENADLLPathRegistryValue = "DLLPathV5";

        /// <summary>
        /// Used as the owner of the About box and closed by the exit command.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Source of project, mode, progress and active-document state; this model subscribes to
        /// its PropertyChanged in the constructor and unsubscribes in Dispose.
        /// </summary>
        private WindowManager windowManager;

        /// <summary>
        /// These four backing fields are written only through their properties, which
        /// setupControlsVisibilities sets from the current program mode.
        /// </summary>
        private Visibility preprocessorCommandVisibility;
        private Visibility runtimeCommandVisibility;
        private Visibility postprocessorCommandVisibility;
        private Visibility analysisControlViewVisibility;

        private string title;
        private Visibility timeColumnVisibility;
        /// <summary>
        /// Replaced by a new list on every setupRecentProjectsList call, so bindings see the change
        /// through the property notification rather than through collection events.
        /// </summary>
        private List<RecentProjectInfo> recentProjectsList;
        /// <summary>
        /// Mirrors whether CurrentOperationLocation is negative, and is recomputed each time the
        /// window manager reports a location change.
        /// </summary>
        private bool isOperationLocationUndefined;

        /// <summary>
        /// Holds the current project's own Diagrams collection, not a copy, so diagrams added to
        /// the project show up here directly.
        /// </summary>
        private ObservableCollection<Diagram> diagramsList;

        /// <summary>
        /// Owned by this model: the property setter disposes the previous instance whenever it is
        /// replaced.
        /// </summary>
        private ViewModelBase activityControlToolbarViewModel;
        private ViewModelBase structureToolboxViewModel;

        /// <summary>
        /// Keys are the member names the view binds to; TryGetMember serves them, and
        /// getRichCommand looks them up again to change check marks and labels.
        /// </summary>
        private Dictionary<string, RelayCommand> availableCommands = new Dictionary<string, RelayCommand>();

        /// <summary>
        /// Commands must exist before any update method runs, because those methods dereference the
        /// looked-up RichCommand without a null check.
        /// </summary>
        public MainWindowViewModel(MainWindow mainWindow, WindowManager windowManager)
        {
            this.mainWindow = mainWindow;
            this.windowManager = windowManager;
            title = Resources.MainWindow_Title;
            // Scene's events are static, so these subscriptions keep this instance reachable until
            // they are removed.
            Scene.ControlModeChanged += Scene_ControlModeChanged;
            Scene.ToolboxPanelChanged += Scene_ToolboxChanged;
            windowManager.PropertyChanged += windowManager_PropertyChanged;
            // Construct commands
            createCommands();
            // Sets the initial visibilities for whatever mode the window manager is already in,
            // since no ProgramMode notification arrives for the starting state.
            setupControlsVisibilities();
            setupRecentProjectsList();
        }

        /// <summary>
        /// Dynamic lookup used when the view binds to a member that is not a real property. For
        /// example "SaveProjectCommand" returns the stored command. An unknown name returns false
        /// with a null result, so the binder reports the member as missing.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            RelayCommand command;
            bool wasFound = availableCommands.TryGetValue(binder.Name, out command);
            result = command;
            return wasFound;
        }

        /// <summary>
        /// Base disposal runs first. Event handlers are then removed so the window manager and
        /// static Scene stop calling into a disposed model. Setting the toolbar view model to null
        /// makes its setter dispose the current one.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            windowManager.PropertyChanged -= windowManager_PropertyChanged;
            Scene.ControlModeChanged -= Scene_ControlModeChanged;
            ActivityControlToolbarViewModel = null;
        }

        /// <summary>
        /// Each entry pairs an execute delegate with an optional can-execute guard. Entries created
        /// as RichCommand also carry IsChecked, Name and Title that update methods change later.
        /// Many project-changing commands share executionIsNotRunningOrPaused, so they are disabled
        /// while an analysis runs or is paused.
        /// </summary>
        private void createCommands()
        {
            availableCommands["CreateNewProjectCommand"] = new RelayCommand(createNewProjectExecute, executionIsNotRunningOrPaused);
            availableCommands["CreateProjectFromInpCommand"] = new RelayCommand(createProjectFromInpExecute, executionIsNotRunningOrPaused);
            availableCommands["CreateProjectFromResultFilesCommand"] = new RelayCommand(createProjectFromResultFilesExecute, executionIsNotRunningOrPaused);
            availableCommands["ExportTo3dPrinterFormatCommand"] = new RelayCommand(exportTo3dPrinterFormatExecute, exportTo3dPrinterFormatCanExecute);
            availableCommands["ClearWorkspaceCommand"] = new RelayCommand(clearWorkspaceExecute, executionIsNotRunningOrPaused);
            availableCommands["AboutCommand"] = new RelayCommand(aboutExecute);
            availableCommands["ChangeThemeColorCommand"] = new RelayCommand(changeThemeColorExecute);
            availableCommands["PropertiesCommand"] = new RelayCommand(propertiesExecute, propertiesCanExecute);
            availableCommands["DataRequestCommand"] = new RelayCommand(dataRequestExecute, outputCommandsCanExecute);
            availableCommands["MonitorRequestCommand"] = new RelayCommand(monitorRequestExecute, outputCommandsCanExecute);
            availableCommands["ExecuteCustomOutputCommandCommand"] = new RelayCommand(executeCustomOutputCommandExecute, outputCommandsCanExecute);
            availableCommands["UpdateMonitorHistoryCommand"] = new RelayCommand(updateMonitorHistoryExecute, outputCommandsCanExecute);
            availableCommands["ExitCommand"] = new RelayCommand(exitExecute);
            availableCommands["UpdateCheckCommand"] = new RelayCommand(updateCheckExecute);
            availableCommands["ShowWindowCommand"] = new RelayCommand(showWindowExecute, showWindowCanExecute);

            // All six panel commands share one execute method, which picks the panel from the
            // command parameter. Only the five RichCommand entries below get check marks from
            // updateSceneToolboxRelatedItems; this plain RelayCommand does not.
            availableCommands["ShowStructureToolboxPanelCommand"] = new RelayCommand(showStructureToolboxPanelExecute, showStructureToolboxPanelCanExecute);
            availableCommands["ShowViewSettingsToolboxCommand"] = new RichCommand(showStructureToolboxPanelExecute, showStructureToolboxPanelCanExecute);
            availableCommands["ShowVisibleDomainToolboxCommand"] = new RichCommand(showStructureToolboxPanelExecute, showStructureToolboxPanelCanExecute);
            availableCommands["ShowLabelsSignalToolboxCommand"] = new RichCommand(showStructureToolboxPanelExecute, showStructureToolboxPanelCanExecute);
            availableCommands["ShowSelectionManagerCommand"] = new RichCommand(showStructureToolboxPanelExecute, showStructureToolboxPanelCanExecute);
            availableCommands["ShowViewManagerCommand"] = new RichCommand(showStructureToolboxPanelExecute, showStructureToolboxPanelCanExecute);

            availableCommands["OutputOptionsCommand"] = new RelayCommand(outputOptionsExecute, outputCommandsCanExecute);
            availableCommands["AddNewDiagramCommand"] = new RelayCommand(addNewDiagramExecute);
            availableCommands["AddNewStructureWindowCommand"] = new RelayCommand(addNewStructureWindowExecute);
            availableCommands["RefreshStructureWindowsCommand"] = new RelayCommand(refreshStructureWindowsExecute);
            availableCommands["DefaultLayoutCommand"] = new RelayCommand(defaultLayoutExecute, defaultLayoutCanExecute);
            availableCommands["SaveLayoutCommand"] = new RelayCommand(saveLayoutExecute);
            availableCommands["LoadLayoutCommand"] = new RelayCommand(loadLayoutExecute, loadLayoutCanExecute);
            availableCommands["SetLayoutAsDefaultCommand"] = new RelayCommand(setLayoutAsDefaultExecute);
            availableCommands["ResetDefaultLayoutCommand"] = new RelayCommand(resetDefaultLayoutExecute, resetDefaultLayoutCanExecute);
            availableCommands["OpenProjectCommand"] = new RelayCommand(openProjectExecute, executionIsNotRunningOrPaused);
            availableCommands["SaveProjectCommand"] = new RelayCommand(saveProjectExecute, saveProjectCanExecute);
            availableCommands["SaveProjectAsCommand"] = new RelayCommand(saveProjectAsExecute, saveProjectCanExecute);

            // The initial Name and Title match the state that updateStartPauseResumeUIItems resets
            // to before applying the current execution state.
            availableCommands["StartPauseAnalysisCommand"] = new RichCommand(startPauseAnalysisExecute, startPauseAnalysisCanExecute) { Name = "Start", Title = "Start analysis" };
            // The three stop-method commands and the general interrupt command below are
            // RichCommands, so setCheckStatesOfInterruptAnalysisCommands can show which stop
            // method is pending.
            availableCommands["InterruptAnalysisASAPCommand"] = new RichCommand(interruptAnalysisASAPExecute, interruptAnalysisCanExecute);
            availableCommands["InterruptAnalysisAfterIterationCommand"] = new RichCommand(interruptAnalysisAfterIterationExecute, interruptAnalysisCanExecute);
            availableCommands["InterruptAnalysisAfterStepCommand"] = new RichCommand(interruptAnalysisAfterStepExecute, interruptAnalysisCanExecute);
            availableCommands["ProjectPropertiesCommand"] = new RelayCommand(projectPropertiesExecute, projectPropertiesCanExecute);
            availableCommands["InterruptAnalysisCommand"] = new RichCommand(interruptAnalysisExecute, interruptAnalysisCanExecute);

            // Scene mode commands are RichCommands so updateSceneControlRelatedItems can check the
            // one that matches Scene.ControlMode, giving radio-button-like toolbar behaviour.
            availableCommands["SelectCommand"] = new RichCommand(selectExecute, selectCanExecute);
            availableCommands["DragCommand"] = new RichCommand(dragExecute, dragCanExecute);
            availableCommands["RotateCommand"] = new RichCommand(rotateExecute, structureToolboxCommandCanExecute);
            availableCommands["PanCommand"] = new RichCommand(panExecute, structureToolboxCommandCanExecute);
            availableCommands["ZoomWindowCommand"] = new RichCommand(zoomWindowExecute, structureToolboxCommandCanExecute);
            availableCommands["LightPositionCommand"] = new RichCommand(lightPositionExecute, structureToolboxCommandCanExecute);

            // Zoom-to-fit and predefined views are one-shot actions rather than modes, so they are
            // plain commands with no check state.
            availableCommands["ZoomToFitCommand"] = new RelayCommand(zoomToFitExecute, structureToolboxCommandCanExecute);
            availableCommands["PredefinedViewCommand"] = new RelayCommand(predefinedViewExecute, structureToolboxCommandCanExecute);

            availableCommands["GotoPreprocessorCommand"] = new RelayCommand(gotoPreprocessorExecute, gotoPreprocessorCanExecute);
            availableCommands["GotoRuntimeCommand"] = new RelayCommand(gotoRuntimeExecute, gotoRuntimeCanExecute);
            availableCommands["GotoPostprocessorCommand"] = new RelayCommand(gotoPostprocessorExecute, gotoPostprocessorCanExecute);

            availableCommands["CopyToClipboardCommand"] = new RelayCommand(copyToClipboardExecute, copyToClipboardCanExecute);
            availableCommands["OpenRecentProjectCommand"] = new RelayCommand(openRecentProjectExecute, openRecentProjectCanExecute);

            availableCommands["TurboModeCommand"] = new RichCommand(turboModeExecute, turboModeCanExecute);
            availableCommands["ShowAnalysisStepsManagerCommand"] = new RelayCommand(showAnalysisStepsManagerExecute, showAnalysisStepsManagerCanExecute);

            availableCommands["OpenDiagramCommand"] = new RelayCommand(openDiagramExecute, openDiagramCanExecute);

            availableCommands["AddNewConvergenceDiagramWindowCommand"] = new RelayCommand(addNewConvergenceDiagramWindowExecute);
            availableCommands["ShowDiagramManagerCommand"] = new RelayCommand(showDiagramManagerExecute);

            availableCommands["EmailNotificationsCommand"] = new RelayCommand(emailNotificationsExecute, emailNotificationsCanExecute);

            availableCommands["RemoveMonitorCommand"] = new RelayCommand(removeMonitorExecute, outputCommandsCanExecute);

            availableCommands["ShowUserManualCommand"] = new RelayCommand(showUserManualExecute);
            availableCommands["ShowTheoryCommand"] = new RelayCommand(showTheoryExecute);
            availableCommands["ShowTroubleshootingCommand"] = new RelayCommand(showTroubleshootingExecute);
            availableCommands["ShowExamplesCommand"] = new RelayCommand(showExamplesExecute);
            availableCommands["ShowInputFileDocumentationCommand"] = new RelayCommand(showInputFileDocumentationExecute);
        }

        /// <summary>
        /// Returns null both for an unknown name and for an entry that is a plain RelayCommand,
        /// such as "ShowStructureToolboxPanelCommand". Callers use the result directly, so the
        /// names they pass must be RichCommand keys from createCommands.
        /// </summary>
        private RichCommand getRichCommand(string commandName)
        {
            RelayCommand command;
            availableCommands.TryGetValue(commandName, out command);
            return command as RichCommand;
        }

        /// <summary>
        /// Builds the window identifier as the enum name, an underscore and the diagram's GUID
        /// string, for example "GeneralDiagram_" followed by the GUID. A parameter that is not a
        /// Diagram is ignored.
        /// </summary>
        private void openDiagramExecute(object param)
        {
            Diagram diagram = param as Diagram;
            if (diagram == null) return;
            DocumentWindows docTypes = DocumentWindows.GeneralDiagram;

            windowManager.ShowWindow(docTypes.ToString() + "_" + diagram.GetGuidString());
        }

        private bool openDiagramCanExecute(object param)
        {
            return true;
        }

        private void createNewProjectExecute(object param)
        {
            windowManager.CreateProject("New project", true, true);
        }

        private void createProjectFromInpExecute(object param)
        {
            windowManager.CreateProjectFromInpFile();
        }

        private void createProjectFromResultFilesExecute(object param)
        {
            windowManager.CreateProjectFromResultFiles();
        }

        private void exportTo3dPrinterFormatExecute(object param)
        {
            windowManager.ExportTo3dPrinterFormat();
        }

        /// <summary>
        /// 3D printer export is offered only while a structure window is the active document.
        /// </summary>
        private bool exportTo3dPrinterFormatCanExecute(object param)
        {
            return windowManager.ActiveDocument is StructureWindow;
        }

        /// <summary>
        /// True when no execution exists or its state is anything other than Running or Paused, for
        /// example Finished. Used as the guard for commands that replace the project or switch
        /// program mode.
        /// </summary>
        private bool executionIsNotRunningOrPaused(object param)
        {
            return Execution.Current == null || (Execution.Current.State != ExecutionState.Running && Execution.Current.State != ExecutionState.Paused);
        }

        private void clearWorkspaceExecute(object param)
        {
            windowManager.ClearWorkspace();
        }

        private void aboutExecute(object param)
        {
            // The main window is passed to the About box; ShowDialog blocks until the box closes.
            AboutBox aboutBox = new AboutBox(mainWindow);
            aboutBox.ShowDialog();
        }

        /// <summary>
        /// Cancelling the colour dialog leaves the theme unchanged.
        /// </summary>
        private void changeThemeColorExecute(object param)
        {
            var dlg = new System.Windows.Forms.ColorDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Copies the WinForms colour into a WPF colour channel by channel, alpha included,
                // because the two colour types are distinct.
                ThemeFactory.ChangeColors(System.Windows.Media.Color.FromArgb(dlg.Color.A, dlg.Color.R, dlg.Color.G, dlg.Color.B));
            }
        }

        private void propertiesExecute(object param)
        {
            windowManager.OpenPropertiesDialog();
        }

        /// <summary>
        /// Enabled only when a document is active and the properties dialog reports support for
        /// that document's runtime type.
        /// </summary>
        private bool propertiesCanExecute(object param)
        {
            return windowManager.ActiveDocument != null && PropertiesDialog.SupportsDocumentType(windowManager.ActiveDocument.GetType());
        }

        private void dataRequestExecute(object param)
        {
            // Shown modeless with Show, unlike the monitor and custom-output dialogs, which block
            // with ShowDialog.
            DataRequestDialog dataRequestDialog = new DataRequestDialog();
            dataRequestDialog.Show();
        }

        private void monitorRequestExecute(object param)
        {
            MonitorRequestDialog monitorRequestDialog = new MonitorRequestDialog();
            monitorRequestDialog.ShowDialog();
        }

        private void updateMonitorHistoryExecute(object param)
        {
            MonitorDataSupplementViewModel.UpdateMonitorHistoryFromPreviousSteps();
        }

        private void executeCustomOutputCommandExecute(object param)
        {
            CustomOutputCommandDialog dlg = new CustomOutputCommandDialog();
            dlg.ShowDialog();
        }

        /// <summary>
        /// Output-related commands need postprocessor mode and no running or paused execution. The
        /// parameter is passed on but the inner check ignores it.
        /// </summary>
        private bool outputCommandsCanExecute(object param)
        {
            return windowManager.ProgramMode == ProgramMode.Postprocessor && executionIsNotRunningOrPaused(param);
        }

        private void exitExecute(object param)
        {
            mainWindow.Close();
        }

        /// <summary>
        /// Any exception from the update check is shown to the user as an information message
        /// containing the exception text instead of escaping the command.
        /// </summary>
        private void updateCheckExecute(object param)
        {
            try
            {
                PostProcess.RunUpdateCheck(false);
            }
            catch (Exception ex)
            {
                WindowManager.ReportMessage(ex.Message, "Check for updates", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
            }
        }

        /// <summary>
        /// The parameter is a tool or document window identifier. A null, empty or non-string
        /// parameter does nothing.
        /// </summary>
        private void showWindowExecute(object param)
        {
            string toolOrDocShow = param as string;
            if (!string.IsNullOrEmpty(toolOrDocShow)) windowManager.ShowWindow(toolOrDocShow);
        }

        /// <summary>
        /// Only the "SelectionWindow" parameter is restricted, to postprocessor mode; every other
        /// value, including null, leaves the command enabled.
        /// </summary>
        private bool showWindowCanExecute(object param)
        {
            return param as string != "SelectionWindow" || windowManager.ProgramMode == ProgramMode.Postprocessor;//cant select a selection when preprocessing (resp. runtime)
        }

        /// <summary>
        /// The parameter's string form must be a StructureToolboxPanel member name; Enum.Parse
        /// throws for anything else. A null parameter returns early.
        /// </summary>
        private void showStructureToolboxPanelExecute(object param)
        {
            if (param == null)
                return;

            StructureToolboxPanel requestedPanel = (StructureToolboxPanel)Enum.Parse(typeof(StructureToolboxPanel), param.ToString());
            windowManager.ShowStructureToolboxPanel(requestedPanel);
            // Check marks are refreshed right away so the panel buttons reflect Scene.ToolboxPanel
            // after the switch.
            updateSceneToolboxRelatedItems();
        }

        private bool showStructureToolboxPanelCanExecute(object param)
        {
            return true;
        }

        private void startPauseAnalysisExecute(object param)
        {
            windowManager.StartPauseResumeAnalysis();
            // Forces WPF to re-run every CanExecute guard, since starting or pausing changes the
            // execution state that many guards read.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Enabled whenever an analysis exists, whatever its state; the label set by
        /// updateStartPauseResumeUIItems says whether the click starts, pauses, resumes or
        /// restarts.
        /// </summary>
        private bool startPauseAnalysisCanExecute(object param)
        {
            return Analysis.Current != null;
        }

        /// <summary>
        /// General interrupt command. With no stop method pending it asks for one through a dialog;
        /// with one pending it withdraws it. Either way the check marks are then resynchronised.
        /// </summary>
        private void interruptAnalysisExecute(object param)
        {
            if (Execution.Current != null)
            {
                if (Execution.Current.StopMethod == StopExecutionMethod.None)
                {
                    //Interrupt method wasn't set in the menu
                    InterruptAnalysisMethodDialog dlg = new InterruptAnalysisMethodDialog();
                    // Only an accepted dialog sets a stop method; cancelling leaves StopMethod at
                    // None.
                    if (dlg.ShowDialog() == true)
                    {
                        Execution.Current.Stop(dlg.StopMethod);
                    }
                }
                else
                {
                    //Interrupt Method was set by ASAP,After step/Iteration commands and the run
                    //already polls it: the command, shown checked, withdraws it (None)
                    Execution.Current.Stop(StopExecutionMethod.None);
                }
                setCheckStatesOfInterruptAnalysisCommands();
            }
        }

        /// <summary>
        /// Toggles the ASAP stop method. If ASAP is already pending the stop is withdrawn;
        /// otherwise ASAP replaces whatever was pending. For example, a pending AfterStep becomes
        /// ASAP, after which only the ASAP and general interrupt commands show checked.
        /// </summary>
        private void interruptAnalysisASAPExecute(object param)
        {
            if (Execution.Current != null)
            {
                Execution.Current.Stop(Execution.Current.StopMethod == StopExecutionMethod.ASAP
                    ? StopExecutionMethod.None
                    : StopExecutionMethod.ASAP);
                setCheckStatesOfInterruptAnalysisCommands();
            }
        }

        /// <summary>
        /// All interrupt commands need a running execution; a paused or finished one disables them.
        /// </summary>
        private bool interruptAnalysisCanExecute(object param)
        {
            return Execution.Current != null && Execution.Current.State == ExecutionState.Running;
        }

        /// <summary>
        /// Same toggle as the ASAP command, for the after-iteration stop method: pressing it while
        /// AfterIteration is pending sets None.
        /// </summary>
        private void interruptAnalysisAfterIterationExecute(object param)
        {
            if (Execution.Current != null)
            {
                Execution.Current.Stop(Execution.Current.StopMethod == StopExecutionMethod.AfterIteration
                    ? StopExecutionMethod.None
                    : StopExecutionMethod.AfterIteration);
                setCheckStatesOfInterruptAnalysisCommands();
            }
        }

        /// <summary>
        /// Same toggle pattern for the after-step stop method.
        /// </summary>
        private void interruptAnalysisAfterStepExecute(object param)
        {
            if (Execution.Current != null)
            {
                Execution.Current.Stop(Execution.Current.StopMethod == StopExecutionMethod.AfterStep
                    ? StopExecutionMethod.None
                    : StopExecutionMethod.AfterStep);
                setCheckStatesOfInterruptAnalysisCommands();
            }
        }

        /// <summary>
        /// The dialog edits the current project through its view model. Changes go to the window
        /// manager only when the dialog is accepted and the view model reports the project as
        /// modifiable. Whether the project type changed is passed along with them.
        /// </summary>
        private void projectPropertiesExecute(object param)
        {
            ProjectPropertiesDialog dlg = new ProjectPropertiesDialog();
            ProjectPropertiesViewModel vm = new ProjectPropertiesViewModel(windowManager.CurrentProject);

            dlg.DataContext = vm;
            if (dlg.ShowDialog() == true && !vm.ProjectCanNotBeModified)
            {
                windowManager.UpdateChangesInProject(vm.ProjectTypeChanged);
            }
        }

        private bool projectPropertiesCanExecute(object param)
        {
            return windowManager.CurrentProject != null;
        }

        /// <summary>
        /// The WaitCursor in the using block stays active for the whole redraw and is disposed even
        /// if the refresh throws.
        /// </summary>
        private void refreshStructureWindowsExecute(object param)
        {
            using (new WaitCursor())
            {
                windowManager.RefreshAllStructureWindows(StructureWindowRedrawMode.Manual);
            }
        }

        /// <summary>
        /// The layout applied depends on the current program mode, as the called method's name
        /// indicates.
        /// </summary>
        private void defaultLayoutExecute(object param)
        {
            windowManager.SetDefaultLayoutAccordingToProgramMode();
        }

        private bool defaultLayoutCanExecute(object param)
        {
            return true;
        }

        private void saveLayoutExecute(object param)
        {
            windowManager.SaveLayout();
        }

        private void loadLayoutExecute(object param)
        {
            windowManager.LoadLayout();
        }

        private bool loadLayoutCanExecute(object param)
        {
            return true;
        }

        private void setLayoutAsDefaultExecute(object param)
        {
            windowManager.SetLayoutAsDefault();
        }

        private void resetDefaultLayoutExecute(object param)
        {
            windowManager.ResetDefaultLayout();
        }

        private bool resetDefaultLayoutCanExecute(object param)
        {
            return true;
        }

        private void openProjectExecute(object param)
        {
            windowManager.OpenProject();
        }

        private void saveProjectExecute(object param)
        {
            windowManager.SaveProject();
        }

        private void saveProjectAsExecute(object param)
        {
            windowManager.SaveProjectAs();
        }

        private bool saveProjectCanExecute(object param)
        {
            return windowManager.CurrentProject != null;
        }

        private void outputOptionsExecute(object param)
        {
            OutputOptionsDialog dlg = new OutputOptionsDialog();
            dlg.ShowDialog();
        }

        private void addNewDiagramExecute(object param)
        {
            // General diagrams and convergence diagrams use the same window-manager call,
            // differing in document type and in the boolean flag passed.
            windowManager.AddNewDiagramWindow(DocumentWindows.GeneralDiagram, true);
        }

        private void addNewConvergenceDiagramWindowExecute(object param)
        {
            windowManager.AddNewDiagramWindow(DocumentWindows.IterationConvergenceDiagram, false);
        }

        private void addNewStructureWindowExecute(object param)
        {
            windowManager.AddNewStructureWindow(null);
        }

        /// <summary>
        /// Shared guard for scene tools: they act on a structure window's scene, so they are
        /// enabled only when one is the active document.
        /// </summary>
        private bool structureToolboxCommandCanExecute(object param)
        {
            return windowManager.ActiveDocument is StructureWindow;
        }

        private void showDiagramManagerExecute(object param)
        {
            DiagramManager dlg = new DiagramManager();
            dlg.Show();
        }

        #region SCENE COMMANDS

        /// <summary>
        /// Each scene mode command toggles: switchSceneControlMode selects the mode, or clears it
        /// to None if it is already active. The check marks are then resynchronised.
        /// </summary>
        private void selectExecute(object param)
        {
            switchSceneControlMode(Graphics.SceneControlMode.SelectPost);
            updateSceneControlRelatedItems();
        }

        private bool selectCanExecute(object param)
        {
            // Selection also needs PostProcessScene.SelectionEnabled, so it can be disabled even
            // with a structure window active.
            return PostProcessScene.SelectionEnabled && structureToolboxCommandCanExecute(null);
        }

        private void dragExecute(object param)
        {
            switchSceneControlMode(Graphics.SceneControlMode.Drag);
            updateSceneControlRelatedItems();
        }

        private bool dragCanExecute(object param)
        {
            // Same as selection, gated on PostProcessScene.DragEnabled.
            return PostProcessScene.DragEnabled && structureToolboxCommandCanExecute(null);
        }

        private void rotateExecute(object param)
        {
            switchSceneControlMode(Graphics.SceneControlMode.Rotate);
            updateSceneControlRelatedItems();
        }

        private void panExecute(object param)
        {
            switchSceneControlMode(Graphics.SceneControlMode.Pan);
            updateSceneControlRelatedItems();
        }

        private void zoomWindowExecute(object param)
        {
            switchSceneControlMode(Graphics.SceneControlMode.ZoomWindow);
            updateSceneControlRelatedItems();
        }

        private void lightPositionExecute(object param)
        {
            switchSceneControlMode(Graphics.SceneControlMode.LightPosition);
            updateSceneControlRelatedItems();
        }

        private void zoomToFitExecute(object param)
        {
            // Does nothing when the active document is not a structure window.
            var swin = windowManager.ActiveDocument as StructureWindow;
            if (swin != null) swin.Scene.ZoomToFit();
        }

        /// <summary>
        /// The parameter's string form is parsed as a CcPredefinedProjection name. An unparseable
        /// value, or a scene without a post-process object, does nothing. On success the projection
        /// is applied and a redraw is requested.
        /// </summary>
        private void predefinedViewExecute(object param)
        {
            var structureWindow = windowManager.ActiveDocument as StructureWindow;
            CcPredefinedProjection projection;
            if (structureWindow != null && structureWindow.Scene.PostProcessObject != null)
            {
                if (Enum.TryParse(param.ToString(), out projection))
                {
                    structureWindow.Scene.SetPredefinedProjection(projection);
                    structureWindow.Scene.InvokeRedraw(false);
                }
            }
        }

        #endregion SCENE COMMANDS

        private void gotoPreprocessorExecute(object param)
        {
            // The three mode switches only set ProgramMode. The title and visibilities are
            // refreshed by the "ProgramMode" case in windowManager_PropertyChanged.
            windowManager.ProgramMode = ProgramMode.Preprocessor;
        }

        private bool gotoPreprocessorCanExecute(object param)
        {
            return executionIsNotRunningOrPaused(null);
        }

        private void gotoRuntimeExecute(object param)
        {
            windowManager.ProgramMode = ProgramMode.Runtime;
        }

        private bool gotoRuntimeCanExecute(object param)
        {
            return executionIsNotRunningOrPaused(null);
        }

        private void gotoPostprocessorExecute(object param)
        {
            windowManager.ProgramMode = ProgramMode.Postprocessor;
        }

        private bool gotoPostprocessorCanExecute(object param)
        {
            return executionIsNotRunningOrPaused(null);
        }

        /// <summary>
        /// Proposes a bitmap size from the active document's on-screen size, lets the user adjust
        /// it, then asks a structure or diagram window to copy itself at the chosen size.
        /// </summary>
        private void copyToClipboardExecute(object param)
        {
            if (windowManager.ActiveDocument == null) return;

            // The active document's content is expected to be a FrameworkElement; if it is not,
            // the command returns without a dialog.
            FrameworkElement sceneControl = (windowManager.ActiveDocument as DocumentContent).Content as FrameworkElement;

            if (sceneControl == null) return;

            bool isScenePresent = windowManager.ActiveDocument is StructureWindow;
            // For structure windows, device-independent units are converted to physical pixels:
            // 800 units at 144 dpi gives 800 × 144 / 96 = 1200 pixels. Diagram windows use the
            // unscaled units.
            int width = (int)(isScenePresent ? (sceneControl.ActualWidth * HelperFunctions.GetDpiOfPrimaryMonitor() / 96d) : sceneControl.ActualWidth);
            int height = (int)(isScenePresent ? (sceneControl.ActualHeight * HelperFunctions.GetDpiOfPrimaryMonitor() / 96d) : sceneControl.ActualHeight);

            CopyToClipboardDialog dlg = new CopyToClipboardDialog(width, height);

            if (dlg.ShowDialog() == true)
            {
                int xDimension = 0;
                int yDimension = 0;

                xDimension = dlg.XDimension;
                yDimension = dlg.YDimension;

                // At most one of the two branches applies, because a document is either a
                // structure window or a diagram window.
                var swin = windowManager.ActiveDocument as StructureWindow;
                if (swin != null)
                {
                    swin.CopyToClipboard(xDimension, yDimension);
                }

                var dwin = windowManager.ActiveDocument as DiagramWindow;
                if (dwin != null)
                {
                    dwin.diagramView.CopyToClipboard(xDimension, yDimension);
                }
            }
        }

        /// <summary>
        /// Matches the two document types copyToClipboardExecute can copy.
        /// </summary>
        private bool copyToClipboardCanExecute(object param)
        {
            return windowManager.ActiveDocument != null &&
                ((windowManager.ActiveDocument is StructureWindow) ||
                (windowManager.ActiveDocument is DiagramWindow));
        }

        private void openRecentProjectExecute(object param)
        {
            RecentProjectInfo info = param as RecentProjectInfo;
            // A parameter that is not a RecentProjectInfo is ignored.
            if (info != null) windowManager.OpenProject(info.FilePath, false, false);
        }

        /// <summary>
        /// Disabled for the entry that is already open, compared by exact file name string, and for
        /// any non-RecentProjectInfo parameter, since isNewProject stays false. Also disabled while
        /// an execution is running or paused.
        /// </summary>
        private bool openRecentProjectCanExecute(object param)
        {
            RecentProjectInfo info = param as RecentProjectInfo;
            bool isNewProject = false;
            if (info != null)
            {
                isNewProject = windowManager.CurrentProject == null || windowManager.CurrentProject.ProjectFilename != info.FilePath;
            }
            return executionIsNotRunningOrPaused(null) && isNewProject;
        }

        /// <summary>
        /// Flips turbo mode in the window manager. The check mark follows later through the
        /// "IsSetTurboMode" change notification, not here.
        /// </summary>
        private void turboModeExecute(object param)
        {
            RichCommand command = getRichCommand("TurboModeCommand");
            if (command != null)
                windowManager.SetTurboMode(!windowManager.IsSetTurboMode);
        }

        private bool turboModeCanExecute(object param)
        {
            // Turbo mode is available only in runtime mode; defaultLayoutCanExecute returns true,
            // so it adds no further condition.
            return windowManager.ProgramMode == ProgramMode.Runtime && defaultLayoutCanExecute(null);
        }

        private void showAnalysisStepsManagerExecute(object param)
        {
            // Only the parameter "*" turns the boolean passed to the dialog on; null or any other
            // value gives false.
            bool dum = param != null && param.Equals("*");
            StepsManagerDialog sd = new StepsManagerDialog(dum);
            sd.ShowDialog();
        }

        private bool showAnalysisStepsManagerCanExecute(object param)
        {
            return windowManager.ProgramMode == ProgramMode.Postprocessor;
        }

        private void emailNotificationsExecute(object param)
        {
            EmailNotificationsDialog dlg = new EmailNotificationsDialog();
            dlg.ShowDialog();
        }

        /// <summary>
        /// Email notifications can be configured only in runtime mode.
        /// </summary>
        private bool emailNotificationsCanExecute(object param)
        {
            return windowManager.ProgramMode == ProgramMode.Runtime;
        }

        private void removeMonitorExecute(object param)
        {
            RemoveMonitorsDialog dlg = new RemoveMonitorsDialog();
            dlg.ShowDialog();
        }

        private void showUserManualExecute(object param)
        {
            openDocument(UserManualFilePath);
        }

        private void showTheoryExecute(object param)
        {
            openDocument(AtenaTheoryFilePath);
        }

        private void showTroubleshootingExecute(object param)
        {
            openDocument(AtenaTroubleshootingFilePath);
        }

        private void showExamplesExecute(object param)
        {
            // CommonDocuments is the public Documents folder shared by all users.
            string programDataDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            string examplesDocumentsPath = Path.Combine(programDataDirectoryPath, ExamplesDirectoryPath);
            openDirectory(examplesDocumentsPath);
        }

        private void showInputFileDocumentationExecute(object param)
        {
            openDocument(InputFileDocumentationFilePath);
        }

        /// <summary>
        /// Assigning a different instance disposes the previous one first; assigning the same
        /// instance does nothing; assigning null disposes the current one and leaves none.
        /// </summary>
        public ViewModelBase ActivityControlToolbarViewModel
        {
            get { return activityControlToolbarViewModel; }
            set
            {
                if (activityControlToolbarViewModel != value)
                {
                    if (activityControlToolbarViewModel != null)
                        activityControlToolbarViewModel.Dispose();
                    activityControlToolbarViewModel = value;
                    OnPropertyChanged("ActivityControlToolbarViewModel");
                }
            }
        }

        /// <summary>
        /// Same ownership rule as ActivityControlToolbarViewModel: the outgoing view model is
        /// disposed when replaced.
        /// </summary>
        public ViewModelBase StructureToolboxViewModel
        {
            get { return structureToolboxViewModel; }
            set
            {
                if (structureToolboxViewModel != value)
                {
                    if (structureToolboxViewModel != null)
                        structureToolboxViewModel.Dispose();
                    structureToolboxViewModel = value;
                    OnPropertyChanged("StructureToolboxViewModel");
                }
            }
        }

        #region Public Properties
        public string Title
        {
            get { return title; }
            set
            {
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Read-only view of the list; setupRecentProjectsList raises the change notification
        /// whenever it builds a new one.
        /// </summary>
        public IList<RecentProjectInfo> RecentProjectsList => recentProjectsList;

        /// <summary>
        /// False in ProgramMode.None and while an execution is running or paused. It is re-notified
        /// on program mode and execution state changes.
        /// </summary>
        public bool IsEnabledToChangeProgramMode
        {
            get
            {
                bool mainIsStopped = executionIsNotRunningOrPaused(null);
                return windowManager.ProgramMode != ProgramMode.None && mainIsStopped;
            }
        }

        public Visibility PreprocessorCommandVisibility
        {
            get { return preprocessorCommandVisibility; }
            set
            {
                if (preprocessorCommandVisibility != value)
                {
                    preprocessorCommandVisibility = value;
                    OnPropertyChanged("PreprocessorCommandVisibility");
                }
            }
        }

        public Visibility RuntimeCommandVisibility
        {
            get { return runtimeCommandVisibility; }
            set
            {
                if (runtimeCommandVisibility != value)
                {
                    runtimeCommandVisibility = value;
                    OnPropertyChanged("RuntimeCommandVisibility");
                }
            }
        }

        public Visibility PostprocessorCommandVisibility
        {
            get { return postprocessorCommandVisibility; }
            set
            {
                if (postprocessorCommandVisibility != value)
                {
                    postprocessorCommandVisibility = value;
                    OnPropertyChanged("PostprocessorCommandVisibility");
                }
            }
        }

        /// <summary>
        /// When the value actually changes, the time column is recomputed too: hidden for the
        /// Statics module, shown for any other.
        /// </summary>
        public Visibility AnalysisControlViewVisibility
        {
            get { return analysisControlViewVisibility; }
            set
            {
                if (analysisControlViewVisibility != value)
                {
                    analysisControlViewVisibility = value;
                    TimeColumnVisibility = Analysis.AtenaModule == AtenaModule.Statics ? Visibility.Collapsed : Visibility.Visible;
                    OnPropertyChanged("AnalysisControlViewVisibility");
                }
            }
        }

        /// <summary>
        /// The step, sub-step, iteration, time, status, location and progress text properties pass
        /// through window-manager values; windowManager_PropertyChanged raises their notifications.
        /// </summary>
        public int CurrentStepNumber
        {
            get { return windowManager.CurrentStep; }
        }

        public int CurrentSubStepNumber
        {
            get { return windowManager.CurrentSubStep; }
        }

        public int CurrentIterationNumber
        {
            get { return windowManager.CurrentIteration; }
        }

        public double CurrentTime
        {
            get
            {
                // Rounded to Analysis.NumberOfDigitsToRoundingTimeValue digits: with 2 digits,
                // 0.123456 shows as 0.12. Math.Round with no mode rounds midpoints to even.
                return Math.Round(windowManager.CurrentTime, Analysis.NumberOfDigitsToRoundingTimeValue);
            }
        }

        public string CurrentOperationStatus
        {
            get { return windowManager.CurrentOperationStatus; }
        }

        public int CurrentOperationLocation
        {
            get { return windowManager.CurrentOperationLocation; }
        }

        public string ProgressInfoText1
        {
            get { return windowManager.ProgressInfoText1; }
        }

        public string ProgressInfoText2
        {
            get { return windowManager.ProgressInfoText2; }
        }

        public Visibility TimeColumnVisibility
        {
            get { return timeColumnVisibility; }
            set
            {
                if (timeColumnVisibility != value)
                {
                    timeColumnVisibility = value;
                    OnPropertyChanged("TimeColumnVisibility");
                }
            }
        }

        /// <summary>
        /// Lets the recent-projects menu disable itself when the list is missing or empty.
        /// </summary>
        public bool RecentProjectsEnabled
        {
            get { return recentProjectsList != null && recentProjectsList.Count > 0; }
        }

        /// <summary>
        /// Re-notified whenever the diagrams collection changes, so the menu enables as soon as the
        /// first diagram is added.
        /// </summary>
        public bool DiagramsListEnabled
        {
            get { return diagramsList != null && diagramsList.Count > 0; }
        }

        /// <summary>
        /// Raises its notification only on a real change.
        /// </summary>
        public bool IsOperationLocationUndefined
        {
            get { return isOperationLocationUndefined; }
            set
            {
                if (isOperationLocationUndefined != value)
                {
                    isOperationLocationUndefined = value;
                    OnPropertyChanged("IsOperationLocationUndefined");
                }
            }
        }

        public ObservableCollection<Diagram> DiagramsList
        {
            get { return diagramsList; }
            set
            {
                if (diagramsList != value)
                {
                    diagramsList = value;
                    OnPropertyChanged("DiagramsList");
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sorts the window manager's recent-project entries by UTC save time, newest first, and
        /// keeps at most MaxRecentProjectsCount. With 12 entries and a maximum of 5, the five most
        /// recently saved remain.
        /// </summary>
        private void setupRecentProjectsList()
        {
            recentProjectsList = new List<RecentProjectInfo>();
            recentProjectsList.AddRange(windowManager.RecentProjects.OrderByDescending(pair => pair.Value.UTCSaveTime)//order from the most recent
                                                                    .Take(windowManager.MaxRecentProjectsCount)//limited amount
                                                                    .Select(pair => pair.Value));//get the "value" of the pair
            // Both notifications are needed because the enabled flag is computed from the list and
            // has no change event of its own.
            OnPropertyChanged(() => RecentProjectsList);
            OnPropertyChanged(() => RecentProjectsEnabled);
        }

        /// <summary>
        /// Points DiagramsList at the current project's collection, or at null when no project is
        /// open, then refreshes the enabled flag.
        /// </summary>
        private void setupDiagramsList()
        {
            if (windowManager.CurrentProject == null)
            {
                DiagramsList = null;
            }
            else
            {
                DiagramsList = windowManager.CurrentProject.Diagrams;
                if (DiagramsList != null)
                {
                    // Subscribes to the collection's own changes so DiagramsListEnabled is
                    // re-notified on every add or remove, not only when the project changes.
                    DiagramsList.CollectionChanged += (object s, NotifyCollectionChangedEventArgs e) => { OnPropertyChanged(() => DiagramsListEnabled); };
                }
            }
            OnPropertyChanged(() => DiagramsListEnabled);
        }

        /// <summary>
        /// The two Scene handlers keep the toolbar check marks in step with mode or panel changes
        /// that start outside this model.
        /// </summary>
        private void Scene_ControlModeChanged(object sender, EventArgs e)
        {
            updateSceneControlRelatedItems();
        }

        private void Scene_ToolboxChanged(object sender, EventArgs e)
        {
            updateSceneToolboxRelatedItems();
        }

        /// <summary>
        /// Translates window-manager property changes into this model's notifications and UI
        /// updates. Names with no case are ignored.
        /// </summary>
        private void windowManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName))
            {
                // A null or empty property name means every property changed, so the same blanket
                // notification is passed on.
                OnPropertyChanged(string.Empty);
            }
            else
            {
                switch (e.PropertyName)
                {
                    case "CurrentProject":
                        setupDiagramsList();
                        break;
                    case "RecentProjectsList":
                        setupRecentProjectsList();
                        break;
                    case "ProjectName":
                        setupMainWindowTitle();
                        break;
                    case "ProgramMode":
                        setupMainWindowTitle();
                        setupControlsVisibilities();
                        // Mode changes affect whether switching mode is allowed, so that computed
                        // property is re-notified too.
                        OnPropertyChanged(() => IsEnabledToChangeProgramMode);
                        break;
                    case "CurrentExecutionState":
                        // Updates the start/pause label, the interrupt command's enabled state and
                        // the stop-method check marks for the new execution state.
                        updateStartPauseResumeUIItems();
                        OnPropertyChanged(() => IsEnabledToChangeProgramMode);
                        break;
                    case "CurrentStep":
                        OnPropertyChanged(() => CurrentStepNumber);
                        break;
                    case "CurrentSubStep":
                        OnPropertyChanged(() => CurrentSubStepNumber);
                        break;
                    case "CurrentIteration":
                        OnPropertyChanged(() => CurrentIterationNumber);
                        break;
                    case "CurrentTime":
                        OnPropertyChanged(() => CurrentTime);
                        break;
                    case "CurrentOperationLocation":
                        OnPropertyChanged(() => CurrentOperationLocation);
                        // A negative location, such as -1, is treated as undefined.
                        IsOperationLocationUndefined = CurrentOperationLocation < 0;
                        break;
                    case "ProgressInfoText1":
                        OnPropertyChanged(() => ProgressInfoText1);
                        break;
                    case "ProgressInfoText2":
                        OnPropertyChanged(() => ProgressInfoText2);
                        break;
                    case "CurrentOperationStatus":
                        OnPropertyChanged(() => CurrentOperationStatus);
                        break;
                    case "ActiveDocument":
                        UpdateMenuAndToolbarAccordingToActiveDocument();
                        break;
                    case "IsSetTurboMode":
                        // Keeps the turbo-mode check mark equal to the window manager's actual
                        // setting after every change, whichever path caused it.
                        getRichCommand("TurboModeCommand").IsChecked = windowManager.IsSetTurboMode;
                        break;
                }
            }
        }

        /// <summary>
        /// With no project name the plain application title is used. Otherwise the title is the
        /// project name, followed by "*" when the project has unsaved changes, then " - ", the
        /// application title and the mode in brackets unless the mode is None.
        /// </summary>
        private void setupMainWindowTitle()
        {
            if (string.IsNullOrEmpty(windowManager.ProjectName))
            {
                Title = Resources.MainWindow_Title;
                return;
            }

            string projectPart = windowManager.ProjectName;
            if (windowManager.CurrentProject != null && windowManager.CurrentProject.NeedToSave)
                projectPart += "*";

            string programModePart = windowManager.ProgramMode != ProgramMode.None ?
                " [" + EnumToStringConverter.ConvertValue(windowManager.ProgramMode) + "]" : String.Empty;
            Title = projectPart + " - " + Resources.MainWindow_Title + programModePart;
        }

        /// <summary>
        /// The command that would switch to the current mode is hidden and the others are shown;
        /// the analysis control view is visible only in runtime mode. With no mode, all four are
        /// collapsed.
        /// </summary>
        private void setupControlsVisibilities()
        {
            switch (windowManager.ProgramMode)
            {
                case ProgramMode.Preprocessor:
                    PreprocessorCommandVisibility = Visibility.Collapsed;
                    RuntimeCommandVisibility = PostprocessorCommandVisibility = Visibility.Visible;
                    AnalysisControlViewVisibility = Visibility.Collapsed;
                    break;
                case ProgramMode.Postprocessor:
                    PostprocessorCommandVisibility = PreprocessorCommandVisibility = Visibility.Collapsed;
                    RuntimeCommandVisibility = Visibility.Visible;
                    AnalysisControlViewVisibility = Visibility.Collapsed;
                    break;
                case ProgramMode.Runtime:
                    RuntimeCommandVisibility = PreprocessorCommandVisibility = Visibility.Collapsed;
                    PostprocessorCommandVisibility = Visibility.Visible;
                    AnalysisControlViewVisibility = Visibility.Visible;
                    break;
                default:
                    PreprocessorCommandVisibility = RuntimeCommandVisibility = Visibility.Collapsed;
                    PostprocessorCommandVisibility = Visibility.Collapsed;
                    AnalysisControlViewVisibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Called when the active document changes: refreshes scene-mode check marks and rebuilds
        /// both toolbar view models for the new document.
        /// </summary>
        public void UpdateMenuAndToolbarAccordingToActiveDocument()
        {
            updateSceneControlRelatedItems();
            updateActivityControlToolbar();
            updateModelViewStyleToolbar();
        }

        private void updateActivityControlToolbar()
        {
            StructureWindow swin = windowManager.ActiveDocument as StructureWindow;
            // A real activity toolbar needs an active structure window whose scene has a
            // post-process object, plus a current analysis. Otherwise an EmptyViewModel
            // placeholder is used, so the binding never sees null.
            if (swin != null && swin.Scene != null && swin.Scene.PostProcessObject != null && Analysis.Current != null)
                ActivityControlToolbarViewModel = new ActivityControlViewModel(swin.Scene);
            else
                ActivityControlToolbarViewModel = new EmptyViewModel<ActivityControlViewModel>();
        }

        /// <summary>
        /// Uses the same conditions as the activity toolbar to choose between a real structure
        /// toolbox view model and an empty placeholder.
        /// </summary>
        private void updateModelViewStyleToolbar()
        {
            if (StructureToolboxViewModel != null)
                StructureToolboxViewModel.Dispose();

            // The new view model receives the window and its post-process object, so it is tied to
            // this particular document.
            StructureWindow swin = windowManager.ActiveDocument as StructureWindow;
            if (swin != null && swin.Scene != null && swin.Scene.PostProcessObject != null && Analysis.Current != null)
                StructureToolboxViewModel = new StructureToolboxViewModel(swin, swin.Scene.PostProcessObject);
            else
                StructureToolboxViewModel = new EmptyViewModel<StructureToolboxViewModel>();

        }

        /// <summary>
        /// All five panel commands are cleared, then the one matching Scene.ToolboxPanel is
        /// checked, so at most one shows checked. StructureToolboxPanel.None leaves all unchecked.
        /// </summary>
        private void updateSceneToolboxRelatedItems()
        {
            RichCommand viewSettingsCommand = getRichCommand("ShowViewSettingsToolboxCommand");
            RichCommand visibleDomainCommand = getRichCommand("ShowVisibleDomainToolboxCommand");
            RichCommand labelsSignalCommand = getRichCommand("ShowLabelsSignalToolboxCommand");
            RichCommand selManagerCommand = getRichCommand("ShowSelectionManagerCommand");
            RichCommand viewManagerCommand = getRichCommand("ShowViewManagerCommand");

            viewSettingsCommand.IsChecked = visibleDomainCommand.IsChecked = labelsSignalCommand.IsChecked = selManagerCommand.IsChecked = viewManagerCommand.IsChecked = false;

            switch (Scene.ToolboxPanel)
            {
                case StructureToolboxPanel.ViewSettings:
                    viewSettingsCommand.IsChecked = true;
                    break;
                case StructureToolboxPanel.VisibleDomain:
                    visibleDomainCommand.IsChecked = true;
                    break;
                case StructureToolboxPanel.LabelsSignal:
                    labelsSignalCommand.IsChecked = true;
                    break;
                case StructureToolboxPanel.Selections:
                    selManagerCommand.IsChecked = true;
                    break;
                case StructureToolboxPanel.ViewManager:
                    viewManagerCommand.IsChecked = true;
                    break;
                case StructureToolboxPanel.None:
                    break;
            }
        }

        /// <summary>
        /// All six mode commands are cleared, then the one matching Scene.ControlMode is checked,
        /// but only while a structure window is active.
        /// </summary>
        private void updateSceneControlRelatedItems()
        {
            RichCommand selCommand = getRichCommand("SelectCommand");
            RichCommand dragCommand = getRichCommand("DragCommand");
            RichCommand panCommand = getRichCommand("PanCommand");
            RichCommand rotCommand = getRichCommand("RotateCommand");
            RichCommand zoomCommand = getRichCommand("ZoomWindowCommand");
            RichCommand lightCommand = getRichCommand("LightPositionCommand");

            selCommand.IsChecked = dragCommand.IsChecked = panCommand.IsChecked =
                rotCommand.IsChecked = zoomCommand.IsChecked = lightCommand.IsChecked = false;

            if (windowManager.ActiveDocument is StructureWindow)
            {
                switch (Scene.ControlMode)
                {
                    // These modes have no command in this group, so every mode button stays
                    // unchecked.
                    case Graphics.SceneControlMode.SelectPre:
                    case Graphics.SceneControlMode.Place:
                    case Graphics.SceneControlMode.ZoomIn:
                    case Graphics.SceneControlMode.ZoomOut:
                    case Graphics.SceneControlMode.ZoomWheel:
                        break;
                    case Graphics.SceneControlMode.Rotate:
                        rotCommand.IsChecked = true;
                        break;
                    case Graphics.SceneControlMode.Pan:
                        panCommand.IsChecked = true;
                        break;
                    case Graphics.SceneControlMode.SelectPost:
                        selCommand.IsChecked = true;
                        break;
                    case Graphics.SceneControlMode.Drag:
                        dragCommand.IsChecked = true;
                        break;
                    case Graphics.SceneControlMode.ZoomWindow:
                        zoomCommand.IsChecked = true;
                        break;
                    case Graphics.SceneControlMode.LightPosition:
                        lightCommand.IsChecked = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Pressing the button of the active mode returns the scene to None, for example Pan
        /// followed by Pan. Pressing any other mode's button switches to that mode.
        /// </summary>
        private void switchSceneControlMode(Graphics.SceneControlMode toSwitch)
        {
            Graphics.Scene.ControlMode = Graphics.Scene.ControlMode != toSwitch ? toSwitch : Graphics.SceneControlMode.None;
        }

        /// <summary>
        /// Each specific command is checked only when its stop method is pending; the general
        /// interrupt command is checked for any pending method. For example, AfterIteration checks
        /// that command and the general one. With no execution the marks are left as they are.
        /// </summary>
        private void setCheckStatesOfInterruptAnalysisCommands()
        {
            if (Execution.Current != null)
            {
                getRichCommand("InterruptAnalysisASAPCommand").IsChecked = Execution.Current.StopMethod == StopExecutionMethod.ASAP;
                getRichCommand("InterruptAnalysisAfterIterationCommand").IsChecked = Execution.Current.StopMethod == StopExecutionMethod.AfterIteration;
                getRichCommand("InterruptAnalysisAfterStepCommand").IsChecked = Execution.Current.StopMethod == StopExecutionMethod.AfterStep;
                getRichCommand("InterruptAnalysisCommand").IsChecked = Execution.Current.StopMethod != StopExecutionMethod.None;
            }
        }

        /// <summary>
        /// Resets the label to Start first, so states without a case, and a missing analysis, show
        /// "Start". Finished shows "Restart", Running shows "Pause" and Paused shows "Resume".
        /// </summary>
        private void updateStartPauseResumeUIItems()
        {
            RichCommand prCommand = getRichCommand("StartPauseAnalysisCommand");
            prCommand.Name = "Start";
            prCommand.Title = "Start analysis";
            if (Analysis.Current == null) return;
            switch (Analysis.Current.ExecutionState)
            {
                case ExecutionState.Finished:
                    prCommand.Name = "Restart";
                    prCommand.Title = "Restart analysis";
                    break;
                case ExecutionState.Running:
                    prCommand.Name = "Pause";
                    prCommand.Title = "Pause analysis";
                    break;
                case ExecutionState.Paused:
                    prCommand.Name = "Resume";
                    prCommand.Title = "Resume analysis";
                    break;
                default:
                    break;
            }
            // The interrupt command's enablement depends on the Running state, so its
            // CanExecuteChanged is raised explicitly after the state changes.
            getRichCommand("InterruptAnalysisCommand").RaiseLastCanExecuteChanged();
            setCheckStatesOfInterruptAnalysisCommands();
        }

        /// <summary>
        /// Reads HKEY_LOCAL_MACHINE through the 32-bit registry view, so the same key is found
        /// whether the process runs as 32 or 64 bit. If the key or value is missing or empty, the
        /// application's base directory is returned instead.
        /// </summary>
        private string getX86InstallationDirectory()
        {
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                if (hklm != null)
                {
                    using (RegistryKey subKey = hklm.OpenSubKey(ATENARegistryKeyPath))
                    {
                        if (subKey != null)
                        {
                            string regKey = subKey.GetValue(ATENADLLPathRegistryValue) as string;
                            if (!string.IsNullOrEmpty(regKey))
                            {
                                return regKey;
                            }
                        }
                    }
                }
            }
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Relative paths are joined to the installation directory; rooted paths are used as given.
        /// A missing file is reported and nothing is started.
        /// </summary>
        private void openDocument(string path)
        {
            string fullDocumentPath = path;
            if (!Path.IsPathRooted(path))
            {
                string x86InstallationDir = getX86InstallationDirectory();
                fullDocumentPath = Path.Combine(x86InstallationDir, path);
            }
            if (!File.Exists(fullDocumentPath))
            {
                WindowManager.ReportMessage($"Document \"{fullDocumentPath}\" doesn't exists!", "Can not open document");
                return;
            }
            try
            {
                // UseShellExecute opens the file with the application associated with its type.
                // Any failure is reported as a message instead of being thrown.
                Process.Start(new ProcessStartInfo(fullDocumentPath) { UseShellExecute = true });
            }
            catch (Exception)
            {
                WindowManager.ReportMessage($"Can not open document \"{fullDocumentPath}\".", "Can not open document");
            }
        }

        /// <summary>
        /// Works like openDocument, but checks for a directory and lets the shell open the folder.
        /// </summary>
        private void openDirectory(string path)
        {
            string fullDocumentPath = path;
            if (!Path.IsPathRooted(path))
            {
                string x86InstallationDir = getX86InstallationDirectory();
                fullDocumentPath = Path.Combine(x86InstallationDir, path);
            }
            if (!Directory.Exists(fullDocumentPath))
            {
                WindowManager.ReportMessage($"Directory \"{fullDocumentPath}\" doesn't exists!", "Can not open directory");
                return;
            }
            try
            {
                Process.Start(new ProcessStartInfo(fullDocumentPath) { UseShellExecute = true });
            }
            catch (Exception)
            {
                WindowManager.ReportMessage($"Can not open directory \"{fullDocumentPath}\".", "Can not open directory");
            }
        }

        #endregion
    }
}
