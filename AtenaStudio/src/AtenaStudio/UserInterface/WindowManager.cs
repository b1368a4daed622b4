/*
 * Coordinates the docking workspace of the studio. It creates, tracks and closes the document and
 * tool windows hosted in an AvalonDock DockingManager, loads and saves a layout for each program
 * mode, and opens, creates and saves projects. The instance publishes itself through the static
 * CurrentInstance, so the static ReportMessage overloads can log to the project in silent mode. A
 * change of ProgramMode drives the main sequence: save, load or drop analysis data, apply a
 * layout, then rebuild view models. Restored layouts rebuild each window from its saved name,
 * while onDocumentClosed keeps the structure and diagram lists in step with the docking manager.
 */
using AtenaStudio.ObjectModel;
using AtenaStudio.Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using AvalonDock;
using System.Xml;
using System.Windows.Input;
using AtenaStudio.Utils;
using CALMENO.GeometryLibrary;
using System.Xml.Linq;
using System.Runtime.InteropServices;
using AtenaStudio.ViewModel;
using System.Windows.Threading;
using RennoVex;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Implements INotifyPropertyChanged for the project, mode, progress and step values, and most
    /// setters raise the event only when the value really changes. The event handlers of each
    /// Analysis instance are wired by registerAnalysisEvents, and they feed progress, protocol
    /// text, redraws and the end-of-run handling in OnAnalysisTerminated.
    /// </summary>
    public class WindowManager : INotifyPropertyChanged, IDisposable
    {
        #region Definition of members and constructor

        /// <summary>
        /// The docking host passed to the constructor. Every window that is shown, closed, saved or
        /// restored goes through it, and its MainDocumentPane is swapped for a moment when a new
        /// structure or diagram window is added.
        /// </summary>
        private DockingManager dockingManager;

        /// <summary>
        /// Cached view model of the ViewSettings toolbox panel. The StructureToolboxViewModel
        /// getter creates it lazily, and updateStructureToolboxWindow disposes and replaces it
        /// whenever that panel is rebuilt.
        /// </summary>
        private StructureToolboxViewModel structureToolboxViewModel;

        /// <summary>
        /// Single instances of the input and tool windows. Each field is set when createNewDocument
        /// or createNewToolWindow builds that window and stays null until then. Of these, only
        /// inputWindow is reset to null, by onDocumentClosed.
        /// </summary>
        private InputWindow inputWindow;
        private StructureToolboxWindow structureToolboxWindow;
        /// <summary>
        /// All open structure documents in creation order. createNewDocument adds them and
        /// onDocumentClosed removes them. Index 0 is the window activateMainDocument picks in
        /// Runtime and Postprocessor mode.
        /// </summary>
        private List<StructureWindow> structureWindows = new List<StructureWindow>();
        /// <summary>
        /// All open diagram documents, kept the same way as structureWindows. Monitor, iteration
        /// and model events refresh each of them.
        /// </summary>
        private List<DiagramWindow> diagramWindows = new List<DiagramWindow>();
        private ProtocolWindow messageWindow;
        private ProtocolWindow outputWindow;
        private ProtocolWindow errorWindow;
        private StepsWindow stepsWindow;
        private MonitorsWindow monitorsWindow;

        /// <summary>
        /// The properties dialog that is open at the moment, or null.
        /// createViewModelsForOpenWindows rebinds it when a new model replaces the data it shows.
        /// </summary>
        private PropertiesDialog propertiesDialog;

        private Project currentProject;
        private string projectName;
        /// <summary>
        /// The current mode. Only the ProgramMode setter changes it, and that setter runs the full
        /// save, data, layout and view model sequence.
        /// </summary>
        private ProgramMode programMode;
        private string currentOperationStatus;
        /// <summary>
        /// Progress position bound by the status bar: -1 when a task has started with no known
        /// progress, 0 when no task runs, otherwise the location sent by TaskProgressChanged.
        /// </summary>
        private int currentOperationLocation;
        private string progressInfoText1;
        private string progressInfoText2;

        /// <summary>
        /// The structure and diagram documents that were active last. They are used when no
        /// document of that kind is active now, for the toolbox and for the email screenshots, and
        /// onDocumentClosed clears each one when its window closes.
        /// </summary>
        private StructureWindow lastActiveStructureWindow;
        private DiagramWindow lastActiveDiagramWindow;
        
        /// <summary>
        /// Cache for getHashedTextForTask, so each TaskID is converted to text at most once.
        /// </summary>
        private Dictionary<TaskID, string> taskDescriptions = new Dictionary<TaskID, string>();

        /// <summary>
        /// Recent projects keyed by the lower-cased project file path, so one project appears once
        /// even when it was opened through paths that differ in case.
        /// </summary>
        private Dictionary<string, RecentProjectInfo> recentProjects = new Dictionary<string, RecentProjectInfo>();

        /// <summary>
        /// Upper bound on the entries saveRecentFilesList writes. The dictionary in memory is not
        /// trimmed to it.
        /// </summary>
        public readonly int MaxRecentProjectsCount = 10;
        public readonly string RecentProjectsListFilename = "recentProjectsList.xml";

        public readonly bool ShowExecutionErrorMessageBox;

        /// <summary>
        /// Wait cursor that spans a step switch. The ActiveStepBeginChanged handler creates it and
        /// the ActiveStepChanged handler disposes it.
        /// </summary>
        private WaitCursor tempWaitCursor;

        /// <summary>
        /// Whether turbo mode has closed all windows for a faster run. SetTurboMode(false) and
        /// SetLayoutAccordingToProgramMode both reset it.
        /// </summary>
        private bool isSetTurboMode;

        /// <summary>
        /// Settings for the end-of-run notification. sendEmailNotification needs both, and the
        /// request callback sets the flag back to false afterwards.
        /// </summary>
        private bool emailNotificationsEnabled;
        private string reportEmailAddress;

        /// <summary>
        /// UserLayoutFileName is a bare file name used only as the suggestion in the save dialog.
        /// The three mode layout names are full paths in the resources directory.
        /// </summary>
        private readonly string UserLayoutFileName;
        private readonly string PreprocessorLayoutFileName;
        private readonly string RuntimeLayoutFileName;
        private readonly string PostprocessorLayoutFileName;

        /// <summary>
        /// Base address for the notification request. sendEmailNotification appends a query string
        /// with address, subject, body and version to it.
        /// </summary>
        public static readonly string AtenaRuntimeMailNotificationServerUri = "http://atena-runtime.example/atena-runtime-mail.php";

        /// <summary>
        /// The constructor works in this order: static instance, layout files, recent projects,
        /// docking manager handlers. This way the first Loaded event already finds the default
        /// layout files on disk.
        /// </summary>
        public WindowManager(DockingManager dockingManager)
        {
            // The static instance is set first, so static ReportMessage can already write to the
            // log.
            CurrentInstance = this;

            // The start page is shown by default whenever the mode becomes None.
            this.dockingManager = dockingManager;
            ShowStartPage = true;

            // prepare layout file names and be sure that necessary directories and files exist
            UserLayoutFileName = "userLayout.xml";
            // The three mode layouts live in the roaming resources folder, so they are kept per
            // user and can be overwritten by SetLayoutAsDefault.
            string resourcesDirectory = WindowManager.GetResourcesDirectory();
            PreprocessorLayoutFileName = Path.Combine(resourcesDirectory, "preprocessorLayout.xml");
            RuntimeLayoutFileName = Path.Combine(resourcesDirectory, "runtimeLayout.xml");
            PostprocessorLayoutFileName = Path.Combine(resourcesDirectory, "postprocessorLayout.xml");
            // The default layouts are copied from resources only when missing, so user-saved
            // defaults survive a restart.
            if (!Directory.Exists(resourcesDirectory))
            {
                Directory.CreateDirectory(resourcesDirectory);
            }
            if (!File.Exists(PreprocessorLayoutFileName))
            {
                WindowManager.WriteTextToFile(Properties.Resources.PreprocessorLayout, PreprocessorLayoutFileName);
            }
            if (!File.Exists(RuntimeLayoutFileName))
            {
                WindowManager.WriteTextToFile(Properties.Resources.RuntimeLayout, RuntimeLayoutFileName);
            }
            if (!File.Exists(PostprocessorLayoutFileName))
            {
                WindowManager.WriteTextToFile(Properties.Resources.PostprocessorLayout, PostprocessorLayoutFileName);
            }
            
            // The recent list is read before any project is saved. saveRecentFilesList writes the
            // whole dictionary, so reading first keeps earlier entries in the file.
            loadRecentProjects();

            // Loaded applies the layout for the current mode. DeserializationCallback rebuilds
            // each window while a layout file is restored. ActiveDocumentChanged tracks the active
            // scene and diagram for the toolbox and screenshots.
            dockingManager.Loaded += dockingManager_Loaded;
            dockingManager.DeserializationCallback += dockingManager_DeserializationCallback;
            dockingManager.ActiveDocumentChanged += dockingManager_ActiveDocumentChanged;

            // Each new Analysis instance needs its own event hooks. The old handlers stay attached
            // to the previous instance.
            Analysis.NewInstanceCreated += (s, e) =>
                {
                    OnPropertyChanged("CurrentExecutionState");
                    registerAnalysisEvents();
                };
        }

        /// <summary>Gets local application data directory. Can be used for configuration and projects.
        /// Directory: "%LOCAL_APP_DATA%/Obvatro_Consulting/Atena"</summary>
        public static string GetLocalApplicationDataDirectory()
        {
            // Each call creates the folder when it is missing, so callers can combine file names
            // with the returned path directly. The recent list falls back to this folder when the
            // roaming file does not exist.
            string atenaPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            atenaPath = Path.Combine(atenaPath, "Obvatro_Consulting");
            atenaPath = Path.Combine(atenaPath, "Atena");
            if (!Directory.Exists(atenaPath))
            {
                Directory.CreateDirectory(atenaPath);
            }
            return atenaPath;
        }

        /// <summary>Gets roaming application data directory. Can be used only for configuration.
        /// Directory: "%APP_DATA%/Obvatro_Consulting/AtenaStudio/Postprocessor"</summary>
        public static string GetRoamingApplicationDataDirectory()
        {
            // Like the local folder, each call creates the folder when needed. The recent list and
            // the layout resources are kept under it.
            string atenaPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            atenaPath = Path.Combine(atenaPath, "Obvatro_Consulting");
            atenaPath = Path.Combine(atenaPath, "AtenaStudio");
            atenaPath = Path.Combine(atenaPath, "Postprocessor");
            if (!Directory.Exists(atenaPath))
            {
                Directory.CreateDirectory(atenaPath);
            }
            return atenaPath;
        }

        /// <summary>Gets resources directory for application layouts.
        /// Directory: "%APP_DATA%/Obvatro_Consulting/AtenaStudio/Postprocessor/Resources"</summary>
        public static string GetResourcesDirectory()
        {
            // Built on GetRoamingApplicationDataDirectory, so both levels are created on demand.
            string applicationDir = GetRoamingApplicationDataDirectory();
            string resourcesDir = Path.Combine(applicationDir, "Resources");

            if (!Directory.Exists(resourcesDir))
            {
                Directory.CreateDirectory(resourcesDir);
            }
            return resourcesDir;
        }

        /// <summary>Gets directory for user defined views.
        /// Directory: "%APP_DATA%/Obvatro_Consulting/AtenaStudio/Postprocessor/Views""</summary>
        public static string GetViewsDirectory()
        {
            string applicationDir = GetRoamingApplicationDataDirectory();
            // The sub-folder name is the Project constant for default view templates.
            string viewsDir = Path.Combine(applicationDir, Project.ATENA_DEFAULT_VIEW_TEMPLATES_DIRECTORY_NAME);

            if (!Directory.Exists(viewsDir))
            {
                Directory.CreateDirectory(viewsDir);
            }
            return viewsDir;
        }

        /// <summary>
        /// Writes text to a file and replaces any content the file had, since StreamWriter opens
        /// the path for overwriting. A failure is reported through ReportMessage and not thrown, so
        /// the constructor and ResetDefaultLayout carry on even when a layout file cannot be
        /// written.
        /// </summary>
        public static void WriteTextToFile(string text, string destinationFile)
        {
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(destinationFile);
                sw.Write(text);
            }
            catch (Exception exc)
            {
                ReportMessage(exc.Message, "Can't write text to file", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
            finally
            {
                // The writer is closed in finally, so the file handle is released when Write
                // throws as well.
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        /// <summary>Gets instance of <see cref="WindowManager"/>. Warning: null value can be returned!</summary>
        public static WindowManager CurrentInstance
        {
            // Set once by the constructor. The private setter keeps other classes from replacing
            // the published instance.
            get;
            private set;
        }

        /// <summary>
        /// The central message box for WPF callers. Many callers drive a loop or a choice from the
        /// return value, so in silent mode defaultResult decides what happens. Example:
        /// askToSaveChangesInCurrentProject passes OK as the default, which is not Yes, so a silent
        /// run does not save.
        /// </summary>
        public static MessageBoxResult ReportMessage(string messageBoxText, string caption, MessageBoxButton button = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.Error, MessageBoxResult defaultResult = MessageBoxResult.OK)
        {
            // In silent mode nothing is shown. The message goes to the log when a project is open,
            // and the default result is returned as if chosen.
            if (MainWindow.Parameters.HasFlag(CommandLineParameters.Silent))
            {
                // Logging needs a project, because writeMessage appends to the project's message
                // file as well as to the message window.
                if (CurrentInstance != null && CurrentInstance.CurrentProject != null)
                {
                    CurrentInstance.writeMessage(caption + ": " + messageBoxText);
                }
                return defaultResult;
            }
            return MessageBox.Show(messageBoxText, caption, button, icon, defaultResult);
        }

        /// <summary>
        /// Windows Forms overload used by tryToSaveLockedProtocolFiles for its Retry/Cancel boxes.
        /// It logs in silent mode in the same way as the WPF overload.
        /// </summary>
        public static System.Windows.Forms.DialogResult ReportMessage(string messageBoxText, string caption, System.Windows.Forms.MessageBoxButtons button,
            System.Windows.Forms.MessageBoxIcon icon)
        {
            if (MainWindow.Parameters.HasFlag(CommandLineParameters.Silent))
            {
                if (CurrentInstance != null && CurrentInstance.CurrentProject != null)
                {
                    CurrentInstance.writeMessage(caption + ": " + messageBoxText);
                }
                // Silent mode always answers OK, so retry loops driven by this overload end after
                // one try.
                return System.Windows.Forms.DialogResult.OK;
            }
            return System.Windows.Forms.MessageBox.Show(messageBoxText, caption, button, icon);
        }

        #endregion

        #region Properties and other methods

        /// <summary>
        /// Loaded is raised after the docking manager has loaded and the mode layout was applied.
        /// AnalysisTerminated is raised at the end of OnAnalysisTerminated. TurboModeChanged
        /// carries the new turbo state.
        /// </summary>
        public event EventHandler Loaded;
        public event EventHandler AnalysisTerminated;
        public event Action<bool> TurboModeChanged;

        /// <summary>
        /// Read whenever the mode becomes None, in the layout switch and in ClearWorkspace, to
        /// decide whether the Start document opens.
        /// </summary>
        public bool ShowStartPage
        {
            get;
            set;
        }

        /// <summary>
        /// Read-only for other classes. Only setCurrentProject and clearProject change the field.
        /// </summary>
        public Project CurrentProject
        {
            get
            {
                return currentProject;
            }
        }

        public Dictionary<string, RecentProjectInfo> RecentProjects
        {
            get
            {
                return recentProjects;
            }
        }

        /// <summary>
        /// currentProject_NeedToSaveChanged raises the notification again without a new value, so
        /// bindings re-read the name whenever the project's save state changes.
        /// </summary>
        public string ProjectName
        {
            get
            {
                return projectName;
            }
            set
            {
                if (projectName != value)
                {
                    projectName = value;
                    OnPropertyChanged("ProjectName");
                }
            }
        }

        /// <summary>
        /// Taken from the docking manager. This class raises PropertyChanged("ActiveDocument")
        /// itself when the active document changes, a scene's post-process object changes, or a
        /// scene finishes loading.
        /// </summary>
        public ManagedContent ActiveDocument
        {
            get
            {
                return dockingManager.ActiveDocument;
            }
        }

        /// <summary>
        /// Assigning the mode that is already set does nothing. Callers that need a full reload,
        /// such as updateWindowsAccordingToNewProject and UpdateChangesInProject, set None first.
        /// </summary>
        public ProgramMode ProgramMode
        {
            get
            {
                return programMode;
            }
            set
            {
                if (programMode != value)
                {
                    // Changing mode first saves the project while a model is still loaded, so
                    // scenes and layout are written in their current state. If no model is loaded
                    // there is nothing valid to save, so the dirty flag is dropped instead of
                    // prompting later.
                    using (WaitCursor wc = new WaitCursor())
                    {
                        bool hasLoadedModel = this.hasLoadedModel();
                        if (currentProject != null && hasLoadedModel)
                        {
                            SaveProject();
                        }

                        if (currentProject != null && !hasLoadedModel)
                        {
                            currentProject.NeedToSave = false;
                        }

                        // This order matters: the mode must be set before the analysis data is
                        // loaded, and the data before the layout, because the layout's windows
                        // build view models from the data.
                        programMode = value;
                        loadAnalysisData();
                        SetLayoutAccordingToProgramMode();
                        prepareUIToShowData();
                    }
                    OnPropertyChanged("ProgramMode");
                }
            }
        }

        public bool IsSetTurboMode
        {
            get
            {
                return isSetTurboMode;
            }
            private set
            {
                if (isSetTurboMode != value)
                {
                    isSetTurboMode = value;
                    OnPropertyChanged("IsSetTurboMode");
                }
            }
        }

        public bool EmailNotificationsEnabled
        {
            get
            {
                return emailNotificationsEnabled;
            }
            set
            {
                if (emailNotificationsEnabled != value)
                {
                    emailNotificationsEnabled = value;
                    OnPropertyChanged("EmailNotificationsEnabled");
                }
            }
        }

        public string ReportEmailAddress
        {
            get
            {
                return reportEmailAddress;
            }
            set
            {
                if (reportEmailAddress != value)
                {
                    reportEmailAddress = value;
                    OnPropertyChanged("ReportEmailAddress");
                }
            }
        }

        /// <summary>
        /// The step counters are read directly from the current analysis and are 0 when none
        /// exists. No field backs them, so the BeginStep and BeginIteration handlers raise their
        /// change notifications explicitly.
        /// </summary>
        public int CurrentStep
        {
            get
            {
                return Analysis.Current == null ? 0 : Analysis.Current.LastStepNumber;
            }
        }

        public int CurrentSubStep
        {
            get
            {
                return Analysis.Current == null ? 0 : Analysis.Current.LastSubStepNumber;
            }
        }

        public int CurrentIteration
        {
            get
            {
                return Analysis.Current == null ? 0 : Analysis.Current.LastIterationNumber;
            }
        }

        public double CurrentTime
        {
            get
            {
                return Analysis.Current == null ? 0 : Analysis.Current.LastStepTime;
            }
        }

        /// <summary>
        /// Status line text. It is set from task notes and by the analysis end handlers, and
        /// OnAnalysisTerminated sends it as the email text.
        /// </summary>
        public string CurrentOperationStatus
        {
            get
            {
                return currentOperationStatus;
            }
            set
            {
                if (currentOperationStatus != value)
                {
                    currentOperationStatus = value;
                    OnPropertyChanged("CurrentOperationStatus");
                }
            }
        }

        /// <summary>
        /// Bound progress position; see the field for the meaning of -1 and 0.
        /// </summary>
        public int CurrentOperationLocation
        {
            get
            {
                return currentOperationLocation;
            }
            set
            {
                if (currentOperationLocation != value)
                {
                    currentOperationLocation = value;
                    OnPropertyChanged("CurrentOperationLocation");
                }
            }
        }

        /// <summary>
        /// Two free text lines of the progress display. A task state change clears both, and
        /// TaskProgressChanged sets them.
        /// </summary>
        public string ProgressInfoText1
        {
            get
            {
                return progressInfoText1;
            }
            set
            {
                if (progressInfoText1 != value)
                {
                    progressInfoText1 = value;
                    OnPropertyChanged("ProgressInfoText1");
                }
            }
        }

        public string ProgressInfoText2
        {
            get
            {
                return progressInfoText2;
            }
            set
            {
                if (progressInfoText2 != value)
                {
                    progressInfoText2 = value;
                    OnPropertyChanged("ProgressInfoText2");
                }
            }
        }

        /// <summary>
        /// These getters return null until the window has been created by a layout restore or by
        /// ShowWindow.
        /// </summary>
        public InputWindow InputWindow
        {
            get
            {
                return inputWindow;
            }
        }

        public ProtocolWindow OutputWindow
        {
            get
            {
                return outputWindow;
            }
        }

        public ProtocolWindow ErrorWindow
        {
            get
            {
                return errorWindow;
            }
        }

        public ProtocolWindow MessageWindow
        {
            get
            {
                return messageWindow;
            }
        }

        public StepsWindow StepsWindow
        {
            get
            {
                return stepsWindow;
            }
        }

        public MonitorsWindow MonitorsWindow
        {
            get
            {
                return monitorsWindow;
            }
        }

        /// <summary>
        /// The live list is returned. A caller that may open or close windows while enumerating
        /// should take a copy first, as RefreshAllStructureWindows does.
        /// </summary>
        public IEnumerable<StructureWindow> StructureWindows
        {
            get
            {
                return structureWindows;
            }
        }

        public IEnumerable<DiagramWindow> DiagramWindows
        {
            get
            {
                return diagramWindows;
            }
        }

        /// <summary>
        /// Lazily creates the ViewSettings view model for the referenced structure window. While no
        /// model is loaded the field stays null, so the next read tries again.
        /// updateStructureToolboxWindow can dispose and replace the cached instance at any time.
        /// </summary>
        public StructureToolboxViewModel StructureToolboxViewModel
        {
            get
            {
                if (structureToolboxViewModel == null)
                {
                    StructureWindow referencedStructureWindow = getReferencedStructureWindow();
                    StructureToolboxPanel showingPanel = Graphics.Scene.ToolboxPanel;

                    if (hasLoadedModel(referencedStructureWindow))
                    {
                        structureToolboxViewModel = new StructureToolboxViewModel(referencedStructureWindow, referencedStructureWindow.Scene.PostProcessObject);
                    }
                    else
                    {
                        structureToolboxViewModel = null;
                    }
                }
                return structureToolboxViewModel;
            }
        }

        /// <summary>
        /// Redraws each structure window whose scene wants this reason. Example: on AfterIteration,
        /// a scene whose RedrawMode is AfterStep is skipped unless a forced redraw is pending,
        /// while a Manual call redraws every scene.
        /// </summary>
        public void RefreshAllStructureWindows(StructureWindowRedrawMode redrawReason)
        {
            // The loop runs over a copy, because a redraw may close or add windows.
            StructureWindow[] docs = structureWindows.ToArray();

            foreach (StructureWindow win in docs)
            {
                // A manual redraw temporarily forces redraw on every scene and then restores each
                // scene's own setting. Otherwise a scene redraws only when its mode matches the
                // reason or a forced redraw is pending.
                bool forced = redrawReason == StructureWindowRedrawMode.Manual;
                if (forced || win.Scene.ForcedRedrawPending || redrawReason == win.Scene.RedrawMode)
                {
                    bool enabledRedraw = win.Scene.IsEnabledForceRedraw;
                    if (forced)
                    {
                        win.Scene.IsEnabledForceRedraw = true;
                    }
                    win.Redraw(true, true);
                    if (forced)
                    {
                        win.Scene.IsEnabledForceRedraw = enabledRedraw;
                    }
                }
            }
        }

        /// <summary>
        /// Passes the element groups of each loaded scene to the project, so its default activities
        /// follow the current model. Scenes without a post-process object are skipped.
        /// </summary>
        public void RefreshDefaultActivities()
        {
            foreach (StructureWindow win in structureWindows)
            {
                if (win.Scene.PostProcessObject != null)
                {
                    Analysis.Current.ParentProject.UpdateDefaultActivities(win.Scene.PostProcessObject.GetAllElementGroups());
                }
            }
        }

        /// <summary>
        /// Only sets a flag on each loaded scene, and the post-process object recomputes its
        /// annotations later. The loop runs over a copy, so windows closing meanwhile do not break
        /// it.
        /// </summary>
        public void UpdateCutPlaneAnnotations()
        {
            foreach (StructureWindow win in structureWindows.ToArray())
            {
                if (win != null && win.Scene != null && win.Scene.PostProcessObject != null)
                {
                    win.Scene.PostProcessObject.NeedToRecalculatePlaneAnnotations = true;
                }
            }
        }

        /// <summary>
        /// Applies changed project settings. When the project type changed, the project is set up
        /// again from the same instance: mode None, which saves first if a model is loaded, then
        /// setCurrentProject, which builds a new analysis and loads the module library for the new
        /// type.
        /// </summary>
        public void UpdateChangesInProject(bool projectTypeChanged)
        {
            if (projectTypeChanged)
            {
                if (currentProject != null)
                {
                    // A cleared guid forces the binary files to be rewritten for the new project
                    // type.
                    currentProject.Guid = Guid.Empty; // reset guid to indicate, that binary files will be written again
                    currentProject.ClearResultFiles();
                }

                ProgramMode = ProgramMode.None;
                setCurrentProject(currentProject);
            }

            if (currentProject != null)
            {
                ProjectName = currentProject.Name;
            }
            else
            {
                ProjectName = string.Empty;
            }

            OnPropertyChanged("CurrentProject");

            // The protocol windows reload only the files whose project paths differ from the files
            // they hold.
            ReloadProtocolWindows();
        }

        /// <summary>
        /// Compares each protocol window's loaded file with the project's path and reloads only on
        /// a mismatch. Calling it again is cheap, and the editor text of unchanged files is kept.
        /// Without a project nothing happens.
        /// </summary>
        public void ReloadProtocolWindows()
        {
            if (currentProject == null)
            {
                return;
            }

            if (inputWindow != null)
            {
                if (currentProject.InpFileFullPath != inputWindow.LoadedFile)
                {
                    inputWindow.LoadFile(currentProject.InpFileFullPath);
                }
            }

            if (outputWindow != null)
            {
                if (currentProject.OutFileFullPath != outputWindow.LoadedFile)
                {
                    outputWindow.LoadFile(currentProject.OutFileFullPath);
                }
            }

            if (messageWindow != null)
            {
                if (currentProject.LogFileFullPath != messageWindow.LoadedFile)
                {
                    messageWindow.LoadFile(currentProject.LogFileFullPath);
                }
            }

            if (errorWindow != null)
            {
                if (currentProject.ErrFileFullPath != errorWindow.LoadedFile)
                {
                    errorWindow.LoadFile(currentProject.ErrFileFullPath);
                }
            }
        }

        /// <summary>
        /// Yields only the tool windows created so far, in the order toolbox, steps, monitors. The
        /// protocol windows come from GetAllProtocolWindows.
        /// </summary>
        public IEnumerable<DockableContent> GetAllToolWindows()
        {
            if (structureToolboxWindow != null)
            {
                yield return structureToolboxWindow;
            }

            if (stepsWindow != null)
            {
                yield return stepsWindow;
            }

            if (monitorsWindow != null)
            {
                yield return monitorsWindow;
            }
        }

        /// <summary>
        /// Yields the output, message and error windows that exist, in that order.
        /// </summary>
        public IEnumerable<DockableContent> GetAllProtocolWindows()
        {
            if (outputWindow != null)
            {
                yield return outputWindow;
            }

            if (messageWindow != null)
            {
                yield return messageWindow;
            }

            if (errorWindow != null)
            {
                yield return errorWindow;
            }
        }

        /// <summary>
        /// The result of the cast is used directly, so each window yielded by GetAllToolWindows
        /// must implement IToolWindow.
        /// </summary>
        public void ClearToolWindows()
        {
            foreach (DockableContent win in GetAllToolWindows())
            {
                (win as IToolWindow).ClearContent();
            }
        }

        /// <summary>
        /// Same rule as ClearToolWindows: each protocol window must implement IToolWindow.
        /// </summary>
        public void ClearProtocolWindows()
        {
            foreach (DockableContent win in GetAllProtocolWindows())
            {
                (win as IToolWindow).ClearContent();
            }
        }

        /// <summary>
        /// Each Close raises onDocumentClosed, which removes the window from its list and disposes
        /// its data context.
        /// </summary>
        public void CloseAllDocumentWindows()
        {
            foreach (DocumentContent doc in dockingManager.GetAllDocuments())
            {
                doc.Close();
            }
        }

        /// <summary>
        /// Shows a window by its layout name and creates it when the docking manager has none. The
        /// name must be one createNewWindow recognises, such as "Start", "Error" or
        /// "StructureToolbox".
        /// </summary>
        public void ShowWindow(string name)
        {
            ManagedContent win = dockingManager.GetManagedContent(name);
            // An existing toolbox is refreshed before it is shown, so it reflects the referenced
            // structure window.
            if (win == structureToolboxWindow)
            {
                updateStructureToolboxWindow();
            }
            if (win == null)
            {
                win = createNewWindow(name);
                // A Steps or Monitors pane made here gets the view models a layout load gives it.
                if (win is StepsWindow || win is MonitorsWindow)
                {
                    createViewModelsForOpenWindows();
                }
            }
            win.Show(dockingManager);
            win.Focus();
        }

        /// <summary>
        /// Opens the toolbox when it is not on screen, then switches the panel. The panel is stored
        /// in a static of Scene, so all scenes share it and updateStructureToolboxWindow reads it
        /// again.
        /// </summary>
        public void ShowStructureToolboxPanel(StructureToolboxPanel panel)
        {
            if (structureToolboxWindow == null || structureToolboxWindow.State == DockableContentState.Hidden
                || structureToolboxWindow.State == DockableContentState.None)
            {
                ShowWindow("StructureToolbox");
            }
            
            Graphics.Scene.ToolboxPanel = panel;
            updateStructureToolboxWindow();
        }

        /// <summary>
        /// Replaces the whole workspace with a layout file. CloseAll fires onDocumentClosed for
        /// each document, RestoreLayout rebuilds the windows through
        /// dockingManager_DeserializationCallback, and then the Steps and Monitors panes get fresh
        /// view models. When the file is missing it returns false and leaves the workspace
        /// untouched.
        /// </summary>
        public bool LoadLayout(string filename)
        {
            if (dockingManager != null && File.Exists(filename))
            {
                dockingManager.CloseAll();
                dockingManager.RestoreLayout(filename);
                createViewModelsForOpenWindows();
                activateMainDocument();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets the mode layout to its built-in default but keeps the user's structure and
        /// diagram windows. Example: with two user diagrams and a default layout that creates one
        /// convergence diagram, the list becomes [convergence, user1, user2], and one Close at
        /// index 0 leaves the two user diagrams.
        /// </summary>
        public void SetDefaultLayoutAccordingToProgramMode()
        {
            List<StructureWindow> structureWindowsList = new List<StructureWindow>();
            List<DiagramWindow> diagramWindowsList = new List<DiagramWindow>();

            // The open windows are taken out of the lists before the default layout is reloaded.
            // The reload closes all content, and that would otherwise dispose or remove them
            // through onDocumentClosed.
            structureWindowsList = structureWindows.ToList();
            diagramWindowsList = diagramWindows.ToList();
                              
            structureWindows.Clear();
            diagramWindows.Clear();
            if (CurrentProject != null)
            {
                // The project's diagram list is emptied as well. AddNewDiagramWindow below adds
                // each kept diagram back to it.
                CurrentProject.Diagrams.Clear();
            }

            ResetDefaultLayout();

            // These counts are taken after ResetDefaultLayout, so they hold only the windows the
            // default layout created itself. Those are the windows closed below, leaving the
            // re-added user windows.
            int numberOfStructureWindows = structureWindows.Count;
            int numberOfDiagramWindows = diagramWindows.Count;

            foreach (DiagramWindow diagram in diagramWindowsList)
            {
                if (diagram != null)
                {
                    DocumentWindows DiagramWindowType = DocumentWindows.GeneralDiagram;

                    // The diagram kind is recovered from the window name. Checks that come later
                    // override earlier ones, so a name containing several enum names ends up as
                    // the last one matched.
                    if (diagram.Name.Contains(DocumentWindows.ConvergenceSummaryDiagram.ToString()))
                    {
                        DiagramWindowType = DocumentWindows.ConvergenceSummaryDiagram;
                    }
                    if (diagram.Name.Contains(DocumentWindows.IterationConvergenceDiagram.ToString()))
                    {
                        DiagramWindowType = DocumentWindows.IterationConvergenceDiagram;
                    }
                    if (diagram.Name.Contains(DocumentWindows.StepConvergenceDiagram.ToString()))
                    {
                        DiagramWindowType = DocumentWindows.StepConvergenceDiagram;
                    }
                    if (diagram.Name.Contains(DocumentWindows.LDDiagram.ToString()))
                    {
                        DiagramWindowType = DocumentWindows.LDDiagram;
                    }

                    // A window passed in is shown again without creating a new document.
                    // AddNewDiagramWindow does not add it to diagramWindows, so the Add on the
                    // next line is needed.
                    AddNewDiagramWindow(DiagramWindowType, false, diagram);
                    diagramWindows.Add(diagram);
                }
            }
            foreach (StructureWindow structure in structureWindowsList)
            {
                if (structure != null)
                {
                    // As with the diagrams, AddNewStructureWindow only shows the passed window, so
                    // the next line registers it again.
                    AddNewStructureWindow(structure);
                    structureWindows.Add(structure);
                }
            }

            if (diagramWindowsList.Count != 0)
            {
                // The windows are always closed at index 0. Closing one removes it from the list
                // through onDocumentClosed, so the next of the layout-created windows moves to the
                // front.
                for (int k = 0; k < numberOfDiagramWindows; k++)
                {
                    diagramWindows[0].Close();
                }

            }
            if (structureWindowsList.Count != 0)
            {
                for (int k = 0; k < numberOfStructureWindows; k++)
                {
                    structureWindows[0].Close();
                }
            }

            // The main document for the mode is activated after the closes, so the focus does not
            // land on a window that was closed.
            activateMainDocument();

        }

        /// <summary>
        /// Chooses the layout: the project's own layout file when allowed and saved in a matching
        /// mode, otherwise the mode default. A project stored in Preprocessor uses its layout only
        /// in Preprocessor. One stored in Runtime or Postprocessor uses it in any mode but
        /// Preprocessor.
        /// </summary>
        public void SetLayoutAccordingToProgramMode(bool showProjectLayout = true)
        {
            bool succeeded = true;

            // turbo reset
            if (IsSetTurboMode)
            {
                IsSetTurboMode = false;
                if (TurboModeChanged != null)
                {
                    TurboModeChanged(false);
                }
            }

            string filePath = null;
            bool layoutSet = false;

            // set the last project layout
            if (showProjectLayout && currentProject != null && currentProject.HasLayoutFile)
            {
                if ((ProgramMode == ProgramMode.Preprocessor && currentProject.ActiveProgramMode == ProgramMode.Preprocessor) ||
                    (ProgramMode != ProgramMode.Preprocessor && (currentProject.ActiveProgramMode == ProgramMode.Runtime || currentProject.ActiveProgramMode == ProgramMode.Postprocessor)))
                {
                    // The assignment inside the call records which file was tried, so the error
                    // message can show it.
                    layoutSet = LoadLayout(filePath = currentProject.LayoutFileFullPath);
                }
            }

            // set the layout for current program mode
            if (!layoutSet)
            {
                switch (ProgramMode)
                {
                    // Mode None reads no layout file and shows only the optional start page.
                    case ProgramMode.None:
                        dockingManager.CloseAll();
                        if (ShowStartPage)
                        {
                            ShowWindow("Start");
                        }
                        break;
                    case ProgramMode.Preprocessor:
                        succeeded = LoadLayout(filePath = PreprocessorLayoutFileName);
                        break;
                    case ProgramMode.Runtime:
                        succeeded = LoadLayout(filePath = RuntimeLayoutFileName);
                        break;
                    case ProgramMode.Postprocessor:
                        succeeded = LoadLayout(filePath = PostprocessorLayoutFileName);
                        break;
                }
            }
            
            // The error is reported only for a failed mode layout. In Default mode, or when the
            // project layout loaded, succeeded stays true.
            if (!succeeded)
            {
                string fileInfo = (filePath != null ? Environment.NewLine + "(" + filePath + ")" : string.Empty);
                ReportMessage("Couldn't load layout from file." + fileInfo, "Error while loading layout", 
                    MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
            }
        }
        /// <summary>
        /// Saves the current layout wherever the user chooses. Neither the mode defaults nor the
        /// project layout change.
        /// </summary>
        public void SaveLayout()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Layout files (*.xml)|*.xml";
            dialog.FileName = UserLayoutFileName;
            if ((bool)dialog.ShowDialog())
            {
                this.dockingManager.SaveLayout(dialog.FileName);
            }
        }
        public void SaveLayout(string layoutFilePath)
        {
            this.dockingManager.SaveLayout(layoutFilePath);
        }
        /// <summary>
        /// A layout picked by the user is applied without any mode check. The result of LoadLayout
        /// is not read, so a file that has vanished meanwhile does nothing.
        /// </summary>
        public void LoadLayout()
        {
            OpenFileDialog openLayoutDialog = new OpenFileDialog();
            openLayoutDialog.Filter = "Layout files (*.xml; *.layout)|*.xml;*.layout|All files (*.*)|*.*";
            if ((bool)openLayoutDialog.ShowDialog())
            {
                LoadLayout(openLayoutDialog.FileName);
            }
        }

        /// <summary>
        /// Overwrites the per-user default of the current mode with the present arrangement.
        /// ResetDefaultLayout brings back the built-in one.
        /// </summary>
        public void SetLayoutAsDefault()
        {
            switch (ProgramMode)
            {
                case ProgramMode.None:
                    return;
                case ProgramMode.Preprocessor:
                    dockingManager.SaveLayout(PreprocessorLayoutFileName);
                    break;
                case ProgramMode.Runtime:
                    dockingManager.SaveLayout(RuntimeLayoutFileName);
                    break;
                case ProgramMode.Postprocessor:
                    dockingManager.SaveLayout(PostprocessorLayoutFileName);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rewrites the current mode's layout file from the embedded resource and applies it,
        /// skipping the project layout (showProjectLayout false). In mode None no file is written
        /// and only the start page logic runs.
        /// </summary>
        public void ResetDefaultLayout()
        {
            switch (ProgramMode)
            {
                case ProgramMode.Preprocessor:
                    WindowManager.WriteTextToFile(Properties.Resources.PreprocessorLayout, PreprocessorLayoutFileName);
                    break;
                case ProgramMode.Runtime:
                    WindowManager.WriteTextToFile(Properties.Resources.RuntimeLayout, RuntimeLayoutFileName);
                    break;
                case ProgramMode.Postprocessor:
                    WindowManager.WriteTextToFile(Properties.Resources.PostprocessorLayout, PostprocessorLayoutFileName);
                    break;
            }

            SetLayoutAccordingToProgramMode(false);
        }

        /// <summary>
        /// With no argument a new structure document is created, and createNewDocument registers it
        /// in structureWindows. A window passed in is only shown again, so the caller must keep it
        /// registered.
        /// </summary>
        public void AddNewStructureWindow(StructureWindow structureWindow = null)
        {
            StructureWindow structureWin = structureWindow;
            if (structureWin == null)
            {
                structureWin = createNewDocument(DocumentWindows.Structure) as StructureWindow;
            }

            // The current main pane is remembered, so it can be restored after Show has placed the
            // window.
            DocumentPane mainPane = dockingManager.MainDocumentPane;

            // The new window is put into the pane that already holds the first structure window,
            // so windows of one kind share a tab group. MainDocumentPane is swapped only for the
            // duration of Show and is then restored.
            DocumentPane paneToSet = getDocumentPaneOf(structureWindows.FirstOrDefault());
            if (paneToSet != null)
            {
                dockingManager.MainDocumentPane = paneToSet;
            }
            structureWin.Show(dockingManager);
            structureWin.Focus();
            if (mainPane != null)
            {
                dockingManager.MainDocumentPane = mainPane;
            }
        }

        /// <summary>
        /// Closing goes through onDocumentClosed, so the window lists stay correct. An unknown name
        /// is ignored.
        /// </summary>
        public void CloseDocumentWithName(string name)
        {
            var doc = dockingManager.GetDocumentContent(name);
            if (doc != null)
            {
                doc.Close();
            }
        }

        /// <summary>
        /// Makes a diagram visible so it can be rendered. A floating window with the same
        /// DataContext, or a document pane holding the diagram (selected now if it was not), means
        /// it is left in place and false is returned. Otherwise it is moved into a new floating
        /// window and true is returned, and the caller later passes previousPane and tabIndex to
        /// AttachDiagramWindowToPane.
        /// </summary>
        public bool PrepareDiagramWindowToRender(DiagramWindow diagramWindow, bool finallyKeepHidden,
            out DocumentPane previousPane, out int tabIndex)
        {
            previousPane = null;
            tabIndex = -1;

            if (diagramWindow != null)
            {
                DocumentFloatingWindow subWindow = dockingManager.FloatingWindows.FirstOrDefault(
                    window => window.DataContext == diagramWindow.DataContext) as DocumentFloatingWindow;
                if (subWindow != null)
                {
                    return false;
                }

                previousPane = diagramWindow.ContainerPane as DocumentPane;
                if (previousPane != null && previousPane.SelectedValue == diagramWindow)
                {
                    return false;
                }
                if (previousPane != null)
                {
                    previousPane.SelectedValue = diagramWindow;
                    diagramWindow.UpdateLayout();
                    return false;
                }

                tabIndex = previousPane != null ? previousPane.Items.IndexOf(diagramWindow) : -1;
                // Close removes the window from diagramWindows through onDocumentClosed, so it is
                // added back before being shown floating.
                diagramWindow.Close();
                diagramWindows.Add(diagramWindow);
                // The true argument shows the window floating, so it can be rendered outside the
                // pane.
                diagramWindow.Show(dockingManager, true);

                DocumentFloatingWindow parentFloatingWindow = diagramWindow.ContainerPane.Parent as DocumentFloatingWindow;
                // Hiding the floating host keeps the render off screen when the caller asks for
                // that.
                if (parentFloatingWindow != null && finallyKeepHidden)
                {
                    parentFloatingWindow.Hide();
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reverses PrepareDiagramWindowToRender: closes the floating host and inserts the window
        /// into destPane at tabIndex. When the window is not in a floating host it returns false
        /// and changes nothing.
        /// </summary>
        public bool AttachDiagramWindowToPane(DiagramWindow diagramWindow, DocumentPane destPane, int tabIndex)
        {
            var subWindow = diagramWindow.ContainerPane.Parent as DocumentFloatingWindow;
            if (subWindow != null)
            {
                subWindow.Close();
                // A window that had no document pane before rendering goes to the main one.
                destPane = destPane ?? dockingManager.MainDocumentPane;
                // A tabIndex of -1 or one past the end both fall into Add, so the window goes
                // last.
                if (tabIndex < 0 || destPane.Items.Count <= tabIndex)
                {
                    destPane.Items.Add(diagramWindow);
                }
                else
                {
                    destPane.Items.Insert(tabIndex, diagramWindow);
                }
                diagramWindows.Add(diagramWindow);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates a diagram document, or shows the one passed in again, next to the existing
        /// diagrams. It registers the Diagram with the project and can open the properties dialog.
        /// The returned window has already loaded its data through UpdateData.
        /// </summary>
        public DiagramWindow AddNewDiagramWindow(DocumentWindows diagramType, 
            bool openDiagramProperties, DiagramWindow diagramWindow = null)
        {
            if (diagramWindow == null)
            {
                diagramWindow = createNewDocument(diagramType) as DiagramWindow;
            }

            DocumentPane mainPane = dockingManager.MainDocumentPane;
            // This uses the same pane trick as AddNewStructureWindow, but for diagrams, so new
            // diagrams open next to existing ones.
            DocumentPane paneToSet = getDocumentPaneOf(diagramWindows.FirstOrDefault());
            if (paneToSet != null)
            {
                dockingManager.MainDocumentPane = paneToSet;
            }
            diagramWindow.Show(dockingManager);
            diagramWindow.Focus();
            if (mainPane != null)
            {
                dockingManager.MainDocumentPane = mainPane;
            }

            // The diagram title is copied from the window title after adjustDocumentTitle may have
            // added a number, so a saved diagram keeps its unique name.
            diagramWindow.Diagram.Title = diagramWindow.Title;
            if (CurrentProject != null)
            {
                CurrentProject.Diagrams.Add(diagramWindow.Diagram);
            }

            if (openDiagramProperties)
            {
                // When the new-diagram dialog is cancelled, the window is closed and the diagram
                // is removed again, so an abandoned diagram is never saved with the project.
                Action cancelHandler = new Action(() =>
                {
                    diagramWindow.Close();
                    if (CurrentProject != null)
                    {
                        CurrentProject.Diagrams.Remove(diagramWindow.Diagram);
                    }
                });
                openPropertiesDialog("Define new diagram", diagramWindow, false, cancelHandler);
            }

            // The data is loaded after the properties dialog, so the diagram shows the series
            // chosen there.
            diagramWindow.UpdateData();
            return diagramWindow;
        }

        /// <summary>
        /// Copies the original diagram's properties into a fresh general diagram and shows it.
        /// copyOfDiagram hands back the new Diagram, so the caller can use it without going through
        /// the window.
        /// </summary>
        public DiagramWindow AddNewDiagramWindowAsCopyOf(Diagram originalDiagram, out Diagram copyOfDiagram)
        {
            DiagramWindow diagramWindow = createNewDocument(DocumentWindows.GeneralDiagram) as DiagramWindow;
            // The loop below indexes both diagrams with the original's count, so after
            // CopyProperties the copy must hold at least as many complex series.
            ObjectMirror.CopyProperties(originalDiagram, diagramWindow.Diagram);
            // A complex series takes its expression only once it knows its diagram, as in DiagramPropertiesViewModel.SaveState.
            for (int i = 0; i < originalDiagram.DiagramComplexSeries.Count; ++i)
            {
                diagramWindow.Diagram.DiagramComplexSeries[i].SetDiagram(diagramWindow.Diagram);
                diagramWindow.Diagram.DiagramComplexSeries[i].Expression = originalDiagram.DiagramComplexSeries[i].Expression;
            }
            // The check avoids "X - Copy - Copy" when a copy is copied. The later numbering from
            // adjustDocumentTitle still keeps the titles distinct.
            if (!originalDiagram.Title.EndsWith(" - Copy"))
            {
                diagramWindow.Diagram.Title += " - Copy";
            }
            copyOfDiagram = diagramWindow.Diagram;
            return AddNewDiagramWindow(DocumentWindows.GeneralDiagram, false, diagramWindow);
        }

        /// <summary>
        /// Opens the properties of the active document with an Apply button. For structure windows,
        /// selectedTabIndex and resultType preselect a tab and a kind of result.
        /// </summary>
        public void OpenPropertiesDialog(int selectedTabIndex = 0, ResultType? resultType = null)
        {
            openPropertiesDialog(null, dockingManager.ActiveDocument, true, null, selectedTabIndex, resultType);
        }

        /// <summary>
        /// Shows the open dialog and passes the chosen file on. The ASCII, existence,
        /// running-analysis and already-open checks all happen in OpenProject(string).
        /// </summary>
        public void OpenProject()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = string.Format("Atena project file (*{0})|*{0}|All files (*.*)|*.*", Project.ProjectFileExtension);

            MessageBoxResult messageBoxResult;
            do
            {
                messageBoxResult = MessageBoxResult.Cancel;
                if ((bool)dialog.ShowDialog())
                {
                    OpenProject(dialog.FileName);
                }
            } while (messageBoxResult == MessageBoxResult.OK);
        }

        /// <summary>
        /// Needs a current project, because it reads that project's file name.
        /// </summary>
        public void SaveProject()
        {
            SaveProject(currentProject.ProjectFilename);
        }

        /// <summary>
        /// Asks for a target and saves there. A name or folder with non-ASCII characters is not
        /// saved and gives a warning. Cancel on the warning shows the file dialog again, while OK,
        /// or cancelling the file dialog, ends without saving.
        /// </summary>
        public void SaveProjectAs()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = string.Format("Atena project file (*{0})|*{0}", Project.ProjectFileExtension);

            MessageBoxResult messageBoxResult;
            do
            {
                messageBoxResult = MessageBoxResult.OK;
                if ((bool)dialog.ShowDialog())
                {
                    if (!IsEqualToCStringA(dialog.FileName))
                    {
                        string fileName = Path.GetFileName(dialog.FileName);
                        string filePath = Path.GetDirectoryName(dialog.FileName);
                        if (!IsEqualToCStringA(fileName))
                        {
                            messageBoxResult = ReportMessage("Filename of project: \"" + PostProcess.ModifyToCStringA(fileName) + "\" contains unsupported (non ASCII) characters.\n" +
                            "Please replace unrecognized characters in filename by standard characters. Otherwise the project will not be opened next time.", "Save project as", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK);
                        }
                        else if (!IsEqualToCStringA(filePath))
                        {
                            messageBoxResult = ReportMessage("Path of project: \"" + PostProcess.ModifyToCStringA(dialog.FileName) + "\" contains unsupported (non ASCII) characters.\n" +
                            "Please move project to directory, whose path contains only standard characters. Otherwise the project will not be opened next time.", "Save project as", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK);
                        }
                    }
                    else
                    {
                        SaveProject(dialog.FileName);
                    }
                }
            } while (messageBoxResult == MessageBoxResult.Cancel);
        }

        /// <summary>
        /// Asks for an input file and builds a project from it. On a non-ASCII warning, OK shows
        /// the file dialog again and Cancel ends. After a successful create, the loop ends because
        /// the result stays Cancel.
        /// </summary>
        public void CreateProjectFromInpFile()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = string.Format("Analysis control file (*{0})|*{0}|All files (*.*)|*.*", Project.InputFileExtension);

            MessageBoxResult messageBoxResult;
            do
            {
                messageBoxResult = MessageBoxResult.Cancel;
                if ((bool)dialog.ShowDialog())
                {
                    if (!IsEqualToCStringA(dialog.FileName))
                    {
                        string fileName = Path.GetFileName(dialog.FileName);
                        string filePath = Path.GetDirectoryName(dialog.FileName);
                        if (!IsEqualToCStringA(fileName))
                        {
                            messageBoxResult = ReportMessage("Filename of input file: \"" + PostProcess.ModifyToCStringA(fileName) + "\" contains unsupported (non ASCII) characters.\n" +
                            "Please replace unrecognized characters in filename by standard characters.", "Can not create project from input file", MessageBoxButton.OKCancel, MessageBoxImage.Error, MessageBoxResult.OK);
                        }
                        else if (!IsEqualToCStringA(filePath))
                        {
                            messageBoxResult = ReportMessage("Path of input file: \"" + PostProcess.ModifyToCStringA(dialog.FileName) + "\" contains unsupported (non ASCII) characters.\n" +
                            "Please move input file to directory, whose path contains only standard characters.", "Can not create project from input file", MessageBoxButton.OKCancel, MessageBoxImage.Error, MessageBoxResult.OK);
                        }
                    }
                    else
                    {
                        CreateProjectFromInpFile(dialog.FileName);
                    }
                }
            } while (messageBoxResult == MessageBoxResult.OK);
        }

        /// <summary>
        /// Builds a project from the input file and shows the new-project dialog with both the
        /// folder and the input file fixed.
        /// </summary>
        public void CreateProjectFromInpFile(string inpFile, AtenaModule? module = null, string defaultDirectory = null)
        {
            CreateProject("New project from input file", false, false, Project.CreateFromINP(inpFile, module, defaultDirectory));
        }

        /// <summary>
        /// Allows several files. Only dialog.FileName, the first selected file, goes through the
        /// non-ASCII check, and all selected names go to CreateProjectFromResultFiles.
        /// </summary>
        public void CreateProjectFromResultFiles()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "All files (*.*)|*.*";
            dialog.Multiselect = true;

            MessageBoxResult messageBoxResult;
            do
            {
                messageBoxResult = MessageBoxResult.Cancel;
                if ((bool)dialog.ShowDialog())
                {
                    if (!IsEqualToCStringA(dialog.FileName))
                    {
                        string fileName = Path.GetFileName(dialog.FileName);
                        string filePath = Path.GetDirectoryName(dialog.FileName);
                        if (!IsEqualToCStringA(fileName))
                        {
                            messageBoxResult = ReportMessage("Filename of result file: \"" + PostProcess.ModifyToCStringA(fileName) + "\" contains unsupported (non ASCII) characters.\n" +
                            "Please replace unrecognized characters in result filename by standard characters.", "Can not create project from result files", MessageBoxButton.OKCancel, MessageBoxImage.Error, MessageBoxResult.OK);
                        }
                        else if (!IsEqualToCStringA(filePath))
                        {
                            messageBoxResult = ReportMessage("Path of result files: \"" + PostProcess.ModifyToCStringA(dialog.FileName) + "\" contains unsupported (non ASCII) characters.\n" +
                            "Please move result files to directory, whose path contains only standard characters.", "Can not create project from result files", MessageBoxButton.OKCancel, MessageBoxImage.Error, MessageBoxResult.OK);
                        }
                    }
                    else
                    {
                        CreateProjectFromResultFiles(dialog.FileNames);
                    }
                }
            } while (messageBoxResult == MessageBoxResult.OK);
        }

        /// <summary>
        /// Builds a project from the result files and shows the new-project dialog with the folder
        /// fixed and the input file editable.
        /// </summary>
        public void CreateProjectFromResultFiles(string[] resultFiles)
        {
            CreateProject("New project from result files", false, true, Project.CreateFromResultFiles(resultFiles));
        }

        /// <summary>
        /// Shows the new-project dialog, filled from defaultProject when one is given, and makes
        /// the dialog's project current when it closes with OK. With the execute command-line flags
        /// the dialog confirms itself on Loaded, so unattended runs need no input. A running or
        /// paused analysis blocks it.
        /// </summary>
        public void CreateProject(string dialogTitle = "New project",
            bool enableSetDirectory = true, bool enableSetInpFile = true, Project defaultProject = null)
        {
            if (!filesExistAndExecutionIsNotRunning())
            {
                return;
            }

            NewProjectDialog dialog = new NewProjectDialog();
            NewProjectViewModel viewModel = dialog.DataContext as NewProjectViewModel;
            viewModel.DialogTitle = dialogTitle;
            viewModel.CanNotChangeProjectDirectory = !enableSetDirectory;
            viewModel.CanNotChangeInpFile = !enableSetInpFile;
            if (defaultProject != null)
            {
                viewModel.Project = defaultProject;
                viewModel.SelectedProjectType = defaultProject.ProjectType;
                viewModel.ProjectName = defaultProject.Name;
                viewModel.Location = defaultProject.ProjectDirectory;
                viewModel.CreateDirectoryForProject = false;
                viewModel.InputFile = defaultProject.InpFileName;
            }
            if (MainWindow.Parameters.HasAny(CommandLineParameters.BatchExecute | CommandLineParameters.Execute))
            {
                dialog.Loaded += (s, e) => viewModel.OnOKExecute();
            }
            if ((bool)dialog.ShowDialog())
            {
                Project newProject = viewModel.Project;
                setCurrentProject(newProject);
            }
        }

        /// <summary>
        /// Checks the preconditions and shows the create-or-open dialog. The dialog result is not
        /// read here, so any create or open happens inside the dialog and its view model.
        /// </summary>
        public void CreateProjectOrOpenProject(string inputFile, IEnumerable<FileInfo> correspondingProjectFiles,
            AtenaModule? module, string defaultDirectory)
        {
            if (!filesExistAndExecutionIsNotRunning())
            {
                return;
            }

            CreateOrOpenProjectDialog dialog = new CreateOrOpenProjectDialog();
            NewOrOpenProjectViewModel viewModel = new NewOrOpenProjectViewModel(inputFile, correspondingProjectFiles, module, defaultDirectory);
            dialog.DataContext = viewModel;
            dialog.ShowDialog();
        }

        /// <summary>
        /// forceToOpen skips the already-open check, so the same file is loaded again from disk and
        /// replaces the in-memory state.
        /// </summary>
        public void ReopenCurrentProject()
        {
            if (currentProject != null)
            {
                OpenProject(currentProject.ProjectFilename, true);
            }
        }

        /// <summary>
        /// The checks come in this order: ASCII name and path, file exists and no analysis runs,
        /// not already open unless forced. Then the project is loaded, its module may be
        /// overridden, protocol files may be emptied, and the project becomes current and is
        /// recorded as recent. dontUpdateProgramMode keeps the present mode and windows.
        /// </summary>
        public void OpenProject(string projectFile, bool forceToOpen = false, bool dontUpdateProgramMode = false, AtenaModule? module = null)
        {
            // The whole path is checked first, and only then the file name and folder on their
            // own, to tell which part to fix. If neither part fails alone, opening continues.
            if (!IsEqualToCStringA(projectFile))
            {
                string fileName = Path.GetFileName(projectFile);
                string filePath = Path.GetDirectoryName(projectFile);
                if (!IsEqualToCStringA(fileName))
                {
                    ReportMessage("Filename of a project: \"" + PostProcess.ModifyToCStringA(fileName) + "\" contains unsupported (non ASCII) characters.\n" +
                        "Please replace unrecognized characters in the filename by standard characters.", "Can not open project", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    return;
                }
                else if (!IsEqualToCStringA(filePath))
                {
                    ReportMessage("Path of a project: \"" + PostProcess.ModifyToCStringA(filePath) + "\" contains unsupported (non ASCII) characters.\n" +
                        "Please move the project to a directory, whose path contains only standard characters.", "Can not open project", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    return;
                }
            }
            if (!filesExistAndExecutionIsNotRunning(projectFile))
            {
                return;
            }

            if (currentProject != null && currentProject.ProjectFilename == projectFile && !forceToOpen)
            {
                ReportMessage("Project is already open.", "Can not open project", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                return;
            }

            // A null result is reported as a missing or incompatible file.
            Project project = Project.LoadFromFile(projectFile);
            if (project != null)
            {
                if (module.HasValue)
                {
                    project.ProjectType = module.Value;
                }

                // With the overwrite parameter, existing protocol files are emptied before
                // opening. Files that do not exist are left missing.
                if (MainWindow.Parameters.HasFlag(CommandLineParameters.Overwrite))
                {
                    try
                    {
                        if (File.Exists(project.OutFileFullPath))
                        {
                            File.WriteAllText(project.OutFileFullPath, string.Empty);
                        }
                        if (File.Exists(project.ErrFileFullPath))
                        {
                            File.WriteAllText(project.ErrFileFullPath, string.Empty);
                        }
                        if (File.Exists(project.LogFileFullPath))
                        {
                            File.WriteAllText(project.LogFileFullPath, string.Empty);
                        }
                    }
                    catch (IOException exc)
                    {
                        ReportMessage(string.Format("Protocol files cannot be cleared because of:\n\n{0}", exc.Message), "Protocol files error", 
                            MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    }
                }

                // setCurrentProject clears the previous project first, which can show its save
                // question.
                setCurrentProject(project, dontUpdateProgramMode);
                updateCurrentProjectInRecentProjectsList();

                // An opened project is never left in run-time mode. It goes to postprocessor to
                // show any stored results.
                if (ProgramMode == ProgramMode.Runtime)
                {
                    ProgramMode = ProgramMode.Postprocessor;
                }
            }
            else
            {
                ReportMessage("Can't open project." + Environment.NewLine + "Project file doesn't exist or has invalid (incompatible) format.", "Can not open project",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }

        /// <summary>
        /// Writes the project in this order: input editor text, docking layout next to the project
        /// file, protocol texts, then the project file with scenes, scene views and report and
        /// animation settings. Each section is handed to SaveToFile as a callback taking an
        /// XmlWriter. Without a current project only the input text is saved.
        /// </summary>
        public void SaveProject(string filename)
        {
            if (inputWindow != null)
            {
                inputWindow.SaveFile();
            }

            if (currentProject != null)
            {
                // An existing layout name is reused. Otherwise it is derived from the project
                // file, e.g. "bridge" plus Project.LayoutFileExtension for a project file named
                // bridge.
                string layoutFilePath = currentProject.LayoutFileName;
                if (string.IsNullOrEmpty(layoutFilePath))
                {
                    layoutFilePath = Path.GetFileNameWithoutExtension(filename) + Project.LayoutFileExtension;
                }

                // The layout file goes in the same folder as the target project file, including
                // when saving to a new location.
                string layoutFile = Path.Combine(Path.GetDirectoryName(filename), layoutFilePath);
                dockingManager.SaveLayout(layoutFile);
                // If SaveLayout produced no file, a null layout name is stored, so HasLayoutFile
                // later falls back to the mode defaults.
                if (!File.Exists(layoutFile))
                {
                    layoutFilePath = null;
                }

                // The protocol editor texts are flushed to their files before the project file is
                // written. Each write can be retried while the file is locked.
                tryToSaveLockedProtocolFiles();

                // Scenes are written only when structure windows exist. Each scene is tagged with
                // its window title, which setupStructureWindow reads back on restore.
                Action<XmlWriter> sceneSerialization = null;

                if (structureWindows.Count > 0)
                {
                    sceneSerialization = writer =>
                    {
                        writer.WriteStartElement("Scenes");
                        foreach (StructureWindow structureWindow in structureWindows)
                        {
                            structureWindow.Scene.Serialize(writer, null, structureWindow.Title);
                        }
                        writer.WriteEndElement();
                    };
                }

                Action<XmlWriter> sceneViewSerialization = null;

                var sceneViews = SceneViewManager.SceneViews.Where(view => !view.IsDefault && view.Scene != null);
                // Only non-default views bound to a scene are saved. With none, the serializer
                // stays null and no Views element is written.
                if (sceneViews.Count() > 0)
                {
                    sceneViewSerialization = writer =>
                    {
                        writer.WriteStartElement("Views");
                        // This stores the number of non-changeable activities, which are the
                        // default ones.
                        writer.WriteAttributeString("DefaultActivities", Analysis.Current.ParentProject.Activities.Where(a => !a.CanChange).Count().ToString());
                        foreach (SceneView view in sceneViews)
                        {
                            view.Serialize(writer);
                        }
                        writer.WriteEndElement();
                    };
                }

                Action<XmlWriter> reportSettingsSerialization = writer =>
                {
                    ReportCreatorViewModel.Serialize(writer);
                };

                Action<XmlWriter> animationSettingsSerialization = writer =>
                {
                    AnimationCreatorViewModel.Serialize(writer);
                };

                currentProject.SaveToFile(filename, layoutFilePath, ProgramMode,
                    sceneSerialization, sceneViewSerialization, reportSettingsSerialization, animationSettingsSerialization);

                // Saving refreshes the project's time in the recent list, which moves it to the
                // top.
                updateCurrentProjectInRecentProjectsList();
            }
        }

        /// <summary>
        /// Exports the post-process model of the referenced structure window to the 3D printer
        /// format. On a non-ASCII warning, Cancel shows the dialog again and OK ends. A missing
        /// structure window gives a warning with the same Cancel-to-retry choice.
        /// </summary>
        public void ExportTo3dPrinterFormat()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = string.Format("3d printer format (*{0})|*{0}", Project.Printer3dFileExtension);

            MessageBoxResult messageBoxResult;
            do
            {
                messageBoxResult = MessageBoxResult.OK;
                if ((bool)dialog.ShowDialog())
                {
                    string fileName = Path.GetFileName(dialog.FileName);
                    string filePath = Path.GetDirectoryName(dialog.FileName);
                    if (!IsEqualToCStringA(dialog.FileName))
                    {
                        if (!IsEqualToCStringA(fileName))
                        {
                            messageBoxResult = ReportMessage("Filename of 3d printer file: \"" + PostProcess.ModifyToCStringA(fileName) + "\" contains unsupported (non ASCII) characters.\n" +
                            "Please replace unrecognized characters in filename by standard characters. Otherwise the project will not be opened next time.", "Save project as", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK);
                        }
                        else if (!IsEqualToCStringA(filePath))
                        {
                            messageBoxResult = ReportMessage("Path of 3d printer file: \"" + PostProcess.ModifyToCStringA(dialog.FileName) + "\" contains unsupported (non ASCII) characters.\n" +
                            "Please move project to directory, whose path contains only standard characters. Otherwise the project will not be opened next time.", "Save project as", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK);
                        }
                    }
                    else
                    {
                        StructureWindow structureWindow = getReferencedStructureWindow();
                        if (structureWindow == null)
                        {
                            messageBoxResult = ReportMessage("Active structure window was not found.\n" +
                                "Please select structure window from which will be exported 3d printer file", "Export 3d printer file",
                                MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK);
                            continue;
                        }

                        PostProcess pp = structureWindow.Scene.PostProcessObject;
                        
                        if (pp != null)
                        {
                            using (WaitCursor wc = new WaitCursor())
                            {
                                try
                                {
                                    // The export needs VBO drawing. A redraw is needed when VBO
                                    // was off or cracks are shown.
                                    bool needRedraw = (pp.CracksStyle != CracksDrawingStyle.Invisible) || !pp.UseVBO;
                                    pp.UseVBO = true;
                                    pp.ExportingTo3DPrinterFormat = true;
                                    if (needRedraw) 
                                    {
                                        structureWindow.Scene.InvokeRedraw();
                                    }
                                    // The base name is given without an extension, and the
                                    // extension is passed separately. The messages below list the
                                    // files expected from it.
                                    pp.ExportTo3dPrinterFormat(Path.Combine(filePath, Path.GetFileNameWithoutExtension(fileName)), Project.Printer3dFileExtension);
                                    // With iso-area scalars the message names files numbered from
                                    // 1 to the threshold count minus 1. Example: a colour scale
                                    // with 5 thresholds is reported as "<name>_(1-4).<ext>".
                                    // Visible cracks add a "<name>_cracks.<ext>" entry.
                                    if (pp.AreDisplayedScalars && pp.ScalarDrawIsoAreas)
                                    {
                                        //try to write the correspoding file names
                                        string outputFile = Path.GetFileNameWithoutExtension(fileName)
                                            + "_(1-" + (pp.GetColorScaleSettings(ResultType.Scalar).NumberOfThresholds - 1) + ")." + Project.Printer3dFileExtension;

                                        if (pp.CracksStyle != CracksDrawingStyle.Invisible)
                                        {
                                            outputFile = outputFile + "\" and \"" + Path.GetFileNameWithoutExtension(fileName) + "_cracks." + Project.Printer3dFileExtension;
                                        }

                                        ReportMessage(string.Format("Structure was successfully exported to files: \"{0}\".", outputFile),
                                            "Exported to 3D printer format", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                                    }
                                    else
                                    {
                                        string outputFile = Path.GetFileNameWithoutExtension(fileName) + "." + Project.Printer3dFileExtension;
                                        if (pp.CracksStyle != CracksDrawingStyle.Invisible)
                                        {
                                            outputFile = outputFile + "\" and \"" + Path.GetFileNameWithoutExtension(fileName) + "_cracks." + Project.Printer3dFileExtension;
                                        }

                                        ReportMessage(string.Format("Structure was successfully exported to file(s): \"{0}\".", outputFile),
                                            "Exported to 3D printer format", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    ReportMessage(exc.Message, "Output command execution error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                                }
                                finally
                                {
                                    // The export flag is always reset and the scene redrawn, so
                                    // the normal view returns after both success and failure.
                                    pp.ExportingTo3DPrinterFormat = false;
                                    structureWindow.Scene.InvokeRedraw();
                                }
                            }
                        }
                        else
                        {
                            // No result model is loaded in the window, so there is no drawn structure to write.
                            ReportMessage("The structure window shows no result model: no 3d printer file was written.", "Export 3d printer file",
                                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                        }
                    }
                }
            } while (messageBoxResult == MessageBoxResult.Cancel); 
        }

        /// <summary>
        /// Writes the editor text of each existing protocol window to its file, with a Retry/Cancel
        /// box while a write throws IOException. Cancel skips that file and moves on to the next.
        /// In silent mode the box answers OK, so each failing file is tried once.
        /// </summary>
        private void tryToSaveLockedProtocolFiles()
        {
            if (outputWindow != null)
            {
                System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.DialogResult.Cancel;
                // The loop ends on a successful write (break) or when the user picks Cancel. Retry
                // goes round again.
                do
                { 
                    try
                    {
                        currentProject.WriteTextToOutputFile(outputWindow.textEditor.Text);
                        break;
                    }
                    catch (IOException)
                    {
                        dialogResult = ReportMessage("Can not write to file '" + currentProject.OutFileFullPath + "'", "Can't load file",
                  System.Windows.Forms.MessageBoxButtons.RetryCancel, System.Windows.Forms.MessageBoxIcon.Error);
                        continue;
                    }
                } while (dialogResult == System.Windows.Forms.DialogResult.Retry);
            }

            if (messageWindow != null)
            {
                System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.DialogResult.Cancel;
                do
                {
                    try
                    {
                        currentProject.WriteTextToMessageFile(messageWindow.textEditor.Text);
                        break;
                    }
                    catch (IOException)
                    {
                        dialogResult = ReportMessage("Can not write to file '" + currentProject.LogFileFullPath + "'", "Can't load file",
                            System.Windows.Forms.MessageBoxButtons.RetryCancel, System.Windows.Forms.MessageBoxIcon.Error);
                        continue;
                    }
                } while (dialogResult == System.Windows.Forms.DialogResult.Retry);
            }

            if (errorWindow != null)
            {
                System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.DialogResult.Cancel;
                do
                {
                    try
                    {
                        currentProject.WriteTextToErrorFile(errorWindow.textEditor.Text);
                        break;
                    }
                    catch (IOException)
                    {
                        dialogResult = ReportMessage("Can not write to file '" + currentProject.ErrFileFullPath + "'", "Can't load file",
                            System.Windows.Forms.MessageBoxButtons.RetryCancel, System.Windows.Forms.MessageBoxIcon.Error);
                        continue;
                    }
                } while (dialogResult == System.Windows.Forms.DialogResult.Retry);
            }
        }

        /// <summary>
        /// One command for the run button: start, pause, resume or restart, depending on the
        /// execution state. With no execution yet, a new analysis starts.
        /// </summary>
        public void StartPauseResumeAnalysis()
        {
            if (Execution.Current == null)
            {
                startAnalysis();
                return;
            }
            // The same command toggles pause and resume while a run is active. Ready starts a new
            // run, and Finished rebuilds the analysis before starting.
            switch (Execution.Current.State)
            {
                case ExecutionState.Running:
                    Execution.Current.Pause();
                    break;
                case ExecutionState.Paused:
                    Execution.Current.Resume();
                    break;
                case ExecutionState.Ready:
                    startAnalysis();
                    break;
                case ExecutionState.Finished:
                    restartAnalysis();
                    break;
            }
        }

        /// <summary>
        /// Closes the project with its save question, then closes all windows and sets mode None.
        /// If the mode changed, the layout step may already open the start page, and ShowWindow
        /// then only brings it forward.
        /// </summary>
        public void ClearWorkspace()
        {
            using (WaitCursor wc = new WaitCursor())
            {
                clearProject(false);
                resetWorkspace();
                if (ShowStartPage)
                {
                    ShowWindow("Start");
                }
            }
        }

        /// <summary>
        /// Returns at once when the requested state is already set, so no save and no layout reload
        /// happen.
        /// </summary>
        public void SetTurboMode(bool setFlag)
        {
            if (IsSetTurboMode == setFlag)
            {
                return;
            }

            using (WaitCursor wc = new WaitCursor())
            {
                // Turbo mode saves and then closes every window, so nothing redraws during the
                // run. Leaving it restores the layout and refreshes the data the windows missed.
                if (setFlag)
                {
                    if (hasLoadedModel())
                    {
                        SaveProject();
                    }
                    ClearToolWindows();
                    dockingManager.CloseAll();
                }
                else
                {
                    SetLayoutAccordingToProgramMode();
                    foreach (DiagramWindow diagram in diagramWindows)
                    {
                        diagram.Refresh();
                    }
                    RefreshDefaultActivities();
                    updateStructureToolboxWindow();
                }
            }

            // The flag is set only after the windows have been switched, so handlers of
            // TurboModeChanged see the final window state.
            IsSetTurboMode = setFlag;
            if (TurboModeChanged != null)
            {
                TurboModeChanged(setFlag);
            }
        }

        #endregion

        #region Analysis events

        /// <summary>
        /// Subscribes to every event of the current analysis. It is called from the
        /// NewInstanceCreated handler in the constructor, so each instance is wired once. Without
        /// an analysis it does nothing.
        /// </summary>
        private void registerAnalysisEvents()
        {
            if (Analysis.Current == null)
            {
                return;
            }

            Analysis analysis = Analysis.Current;

            // Each new model takes the analysis guid and clears old results, because results on
            // disk belong to the previous model.
            analysis.ModelCreated += () =>
            {
                currentProject.Guid = analysis.Guid;
                currentProject.ClearResultFiles();
                // The Steps and Monitors view models are rebuilt for the new model, and the
                // diagrams reread their monitors.
                createViewModelsForOpenWindows();
                foreach (var diagram in diagramWindows)
                {
                    diagram.Refresh();
                }
                foreach (StructureWindow win in structureWindows)
                {
                    var pp = win.Scene.PostProcessObject;
                    // The view settings are reset only when the model dimension actually changed,
                    // so an unchanged model keeps the user's view.
                    if (pp != null && pp.RefreshFeModelDimension())
                    {
                        pp.FixViewCenterCoords = false;
                        pp.LightsOn = pp.Is3D;
                        updateStructureToolboxWindow();
                    }
                }
            };

            analysis.MonitorsUpdated += () =>
            {
                foreach (var diagram in diagramWindows)
                {
                    diagram.Refresh();
                }
            };

            // The step, sub-step, time and iteration displays refresh at the start of each step,
            // and the default activities follow the model.
            analysis.BeginStep += () =>
            {
                OnPropertyChanged("CurrentStep");
                OnPropertyChanged("CurrentSubStep");
                OnPropertyChanged("CurrentTime");
                OnPropertyChanged("CurrentIteration");
                RefreshDefaultActivities();
            };

            // Only scenes set to redraw after each step, or with a forced redraw pending, redraw
            // here.
            analysis.EndStep += () =>
            {
                RefreshAllStructureWindows(StructureWindowRedrawMode.AfterStep);
            };

            analysis.BeginIteration += () =>
            {
                OnPropertyChanged("CurrentIteration");
                OnPropertyChanged("CurrentTime");
            };

            // At each iteration end the diagrams refresh, the cut plane annotations are flagged,
            // and scenes set to AfterIteration redraw.
            analysis.EndIteration += () =>
            {
                foreach (var diagram in diagramWindows)
                {
                    diagram.Refresh();
                }
                UpdateCutPlaneAnnotations();
                RefreshAllStructureWindows(StructureWindowRedrawMode.AfterIteration);
            };

            // The monitors get a final update before OnAnalysisTerminated, so the diagrams
            // refreshed there include the last values.
            analysis.Finished += () =>
            {
                analysis.UpdateMonitors();
                CurrentOperationStatus = "Analysis completed";
                OnAnalysisTerminated();
            };

            // After a command run every scene redraws as for a manual refresh, whatever its redraw
            // mode.
            analysis.CommandExecutionFinished += (success) =>
            {
                RefreshAllStructureWindows(redrawReason: StructureWindowRedrawMode.Manual);
            };

            // An end with errors also brings the Error window forward before the common end
            // handling.
            analysis.FinishedThroughError += () =>
            {
                analysis.UpdateMonitors();
                CurrentOperationStatus = "Analysis finished with errors";
                ShowWindow("Error");
                OnAnalysisTerminated();
            };

            analysis.InterruptedByUser += () =>
            {
                analysis.UpdateMonitors();
                CurrentOperationStatus = "Analysis interrupted";

                MessageBoxResult messageBoxResult = MessageBoxResult.None;
                // The save question appears only when the last step was cut off mid-way. A step
                // that completed is saved without asking, and with no step nothing is saved.
                if (analysis.LastStep != null)
                {
                    if (analysis.LastStep.State == AnalysisStepState.Interrupted)
                    {
                        messageBoxResult = ReportMessage(Environment.NewLine + "Do you want to save last interrupted step?", "Save last step",
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.OK);
                    }
                    else
                    {
                        messageBoxResult = MessageBoxResult.Yes;
                    }
                }
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    analysis.SaveCurrentlyComputedStep();
                }
                OnAnalysisTerminated();
            };

            analysis.StateChanged += (ExecutionState executionState) =>
            {
                OnPropertyChanged("CurrentExecutionState");
            };

            // Protocol text from the analysis goes to both the project file and the matching
            // window.
            analysis.OutputSent += text =>
            {
                WriteOutput(text);
            };

            analysis.MessageSent += text =>
            {
                writeMessage(text);
            };

            analysis.ErrorSent += text =>
            {
                writeError(text);
            };

            analysis.ActiveStepBeginChanged += (stepToActivate, stepToDeactivate) =>
            {
                // The wait cursor spans from the start of the step switch to ActiveStepChanged,
                // where it is disposed.
                tempWaitCursor = new WaitCursor();
            };

            analysis.ActiveStepChanged += (stepToActivate, stepToDeactivate) =>
                {
                    if (tempWaitCursor != null)
                    {
                        tempWaitCursor.Dispose();
                        tempWaitCursor = null;
                    }
                    
                    // Only postprocessor mode reacts to a new active step. The diagrams move to
                    // the step, and each scene drops results that are no longer available and
                    // reloads its post-process object.
                    if (ProgramMode == ProgramMode.Postprocessor)
                    {
                        RefreshDefaultActivities();

                        foreach (DiagramWindow window in diagramWindows)
                        {
                            window.diagramView.ActiveStep = stepToActivate;
                        }
                        
                        foreach (StructureWindow window in structureWindows)
                        {
                            window.Scene.ProcessUnavailableDisplayedResults();
                            window.Scene.RecalculateCutPlaneAnnotations();
                            // Scenes showing a default activity keep their postprocess object, and
                            // the activity is reapplied below. Other scenes rebuild theirs.
                            bool noActivity = window.Scene.CurrentActivity == null || window.Scene.CurrentActivity.CanChange || window.Scene.PostProcessObject == null;
                            window.Scene.UpdatePostProcessObject(noActivity);
                            if (window.Scene.CurrentActivity != null && !window.Scene.CurrentActivity.CanChange && window.Scene.PostProcessObject != null)
                            {
                                ActivityControlViewModel.SetVisibleActivity(window.Scene.CurrentActivity, window.Scene.PostProcessObject, window.Scene);
                                window.Scene.InvokeRedraw();
                            }
                        }   
                    }


                };

            analysis.TaskChanged += (task, status, note) =>
            {
                // A task state change clears both progress lines and shows the task note as
                // status.
                ProgressInfoText1 = ProgressInfoText2 = null;
                CurrentOperationStatus = note;
                // -1 marks a task that has just begun with no known progress yet. 0 means it has
                // ended.
                CurrentOperationLocation = status == TaskStatus.Started ? -1 : 0;
            };

            // Progress updates carry the location and the two progress lines.
            analysis.TaskProgressChanged += (task, location, text1, text2) =>
            {
                ProgressInfoText1 = text1;
                ProgressInfoText2 = text2;
                CurrentOperationLocation = location;
            };

            analysis.ExecutionErrorOccured += (errorMessage, isUrgent) =>
                {
                    // Urgent errors are always reported. Others are reported only when not silent
                    // and when the box is enabled.
                    if (isUrgent || (!MainWindow.Parameters.HasFlag(CommandLineParameters.Silent) && ShowExecutionErrorMessageBox))
                    {
                        ReportMessage(errorMessage, "Error in execution", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                    }
                };
        }

        /// <summary>
        /// Appends to the output file unless the project marks it locked, and to the output window
        /// when it exists. activateWindow also brings that window forward. A missing project or
        /// window is skipped.
        /// </summary>
        public void WriteOutput(string output, bool activateWindow = false)
        {
            if (currentProject != null && !currentProject.OutputFileLocked)
            {
                currentProject.AppendTextToOutputFile(output);
            }
            if (outputWindow != null)
            {
                outputWindow.AppendText(output);
                if (activateWindow)
                {
                    outputWindow.Activate();
                }
            }
        }

        /// <summary>
        /// Same pattern as WriteOutput for the message log. It is also where ReportMessage writes
        /// in silent mode.
        /// </summary>
        private void writeMessage(string message)
        {
            if (currentProject != null && !currentProject.MessageFileLocked)
            {
                currentProject.AppendTextToMessageFile(message);
            }
            if (messageWindow != null)
            {
                messageWindow.AppendText(message);
            }
        }

        /// <summary>
        /// Same pattern as WriteOutput for the error log.
        /// </summary>
        private void writeError(string errorText)
        {
            if (currentProject != null && !currentProject.ErrorFileLocked)
            {
                currentProject.AppendTextToErrorFile(errorText);
            }
            if (errorWindow != null)
            {
                errorWindow.AppendText(errorText);
            }
        }

        /// <summary>
        /// Common end of a run, whether finished, failed or interrupted. It closes the project's
        /// streams, resets progress, leaves turbo mode (which restores the layout) or refreshes
        /// activities, redraws every scene, updates the toolbox and command states, may send the
        /// email, and finally raises AnalysisTerminated.
        /// </summary>
        private void OnAnalysisTerminated()
        {
            if (currentProject != null)
            {
                currentProject.CloseStreams();
            }
            CurrentOperationLocation = 0;
            if (IsSetTurboMode)
            {
                SetTurboMode(false);
            }
            else
            {
                RefreshDefaultActivities();
            }
            UpdateCutPlaneAnnotations();
            RefreshAllStructureWindows(redrawReason: StructureWindowRedrawMode.Manual);
            updateStructureToolboxWindow();
            // Commands re-evaluate CanExecute now that the run has ended.
            CommandManager.InvalidateRequerySuggested();
            if (EmailNotificationsEnabled)
            {
                // The window is restored and activated before the notification, so the screenshots
                // below capture a visible window. The pause gives the restore time to repaint.
                if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                {
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                    Thread.Sleep(1500);
                }
                Application.Current.MainWindow.Activate();
                // This flushes pending rendering before the screenshots are taken.
                DoEvents();
                // The current status, e.g. "Analysis completed", becomes the email text.
                sendEmailNotification(CurrentOperationStatus);
            }
            if (AnalysisTerminated != null)
            {
                AnalysisTerminated(this, EventArgs.Empty);
            }
        }

        public static void DoEvents()
        {
            // Invoking an empty action at Background priority returns only after all
            // higher-priority work, such as layout and render, has run.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (Action)(() => { }));
        }

        /// <summary>
        /// Builds the request address from the base address and a query of escaped address,
        /// subject, body and version, then uploads the screenshots with two form fields. Example
        /// body: a project named Bridge with status "Analysis completed" gives
        /// "&lt;b&gt;Bridge&lt;/b&gt; analysis completed.". Nothing is sent without the flag, a
        /// project and an address.
        /// </summary>
        private void sendEmailNotification(string message)
        {
            if (EmailNotificationsEnabled && currentProject != null && !string.IsNullOrEmpty(ReportEmailAddress))
            {
                string projectName = Uri.EscapeUriString(CurrentProject.Name);
                string emailAddress = Uri.EscapeUriString(ReportEmailAddress);
                string subject = Uri.EscapeUriString(projectName.Trim() + " analysis finished");
                string arguments = "?email={0}&subject={1}&body={2}&version={3}";
                string body = Uri.EscapeUriString("<b>" + projectName + "</b> " + message.ToLower() + ".");
                string version = Uri.EscapeUriString(PostProcess.GetProductVersionString() ?? string.Empty);

                string url = string.Format(AtenaRuntimeMailNotificationServerUri + arguments,
                    emailAddress, subject, body, version);

                // The request completion turns notifications off, so each enable sends at most one
                // notice.
                System.Action<string> finishedAction = new System.Action<string>(resultMessage =>
                {
                    EmailNotificationsEnabled = false;
                });

                try
                {
                    AsyncWebRequestHelper requestHelper = new AsyncWebRequestHelper(
                        url, finishedAction, Application.Current.MainWindow.Dispatcher);

                    Dictionary<string, string> postParameters = new Dictionary<string, string>();
                    // Besides the query, the form carries a hash of the address produced by
                    // HelperFunctions.EncodePassword and the licence string.
                    postParameters.Add("emailhash", HelperFunctions.EncodePassword(ReportEmailAddress + "<EMAIL_HASH_SALT>"));
                    postParameters.Add("license", PostProcess.GetLicenceString());
                    Dictionary<string, byte[]> postBinaryData = new Dictionary<string, byte[]>();
                    // Screenshots are optional. A capture failure still lets the notice be sent
                    // without images.
                    try
                    {
                        // When no window of a kind was ever active, the first open one is used,
                        // and the choice is stored back in the field.
                        if (lastActiveStructureWindow == null)
                        {
                            lastActiveStructureWindow = structureWindows.FirstOrDefault();
                        }
                        if (lastActiveStructureWindow != null)
                        {
                            byte[] data = getWindowScreenShot(lastActiveStructureWindow, ImageFormat.Jpeg);
                            postBinaryData["structure"] = data;
                        }
                        if (lastActiveDiagramWindow == null)
                        {
                            lastActiveDiagramWindow = diagramWindows.FirstOrDefault();
                        }
                        // A diagram with zero size cannot be captured, so it is skipped.
                        if (lastActiveDiagramWindow != null &&
                            lastActiveDiagramWindow.diagramView.ActualWidth > 0 && lastActiveDiagramWindow.diagramView.ActualHeight > 0)
                        {
                            byte[] data = getWindowScreenShot(lastActiveDiagramWindow, ImageFormat.Jpeg);
                            postBinaryData["diagram"] = data;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // An exception while creating or starting the request is shown in a message
                    // box, and the notification flag stays set.
                    requestHelper.UploadFiles(url, postBinaryData, "image/jpeg", postParameters);
                }
                catch (Exception exc)
                {
                    ReportMessage("Notification could not be sent. " + Environment.NewLine + exc.Message, "Notification error",
                        MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                }
            }
        }

        /// <summary>
        /// Renders the scene control at its current size into a bitmap and returns it encoded in
        /// the requested format. The bitmap is disposed after encoding.
        /// </summary>
        private byte[] getWindowScreenShot(StructureWindow structureWindow, ImageFormat imageFormat)
        {
            var sceneControl = structureWindow.structureView.SceneControl;
            using (System.Drawing.Bitmap image = sceneControl.TakeScreenshot(sceneControl.Width, sceneControl.Height))
            {
                return ScreenCapture.BitmapToByteArray(image, imageFormat);
            }
        }

        /// <summary>
        /// The size comes from ActualWidth and ActualHeight cut to whole pixels, e.g. 640.7 becomes
        /// 640. sendEmailNotification calls this only for a diagram with a non-zero size.
        /// </summary>
        private byte[] getWindowScreenShot(DiagramWindow diagramWindow, ImageFormat imageFormat)
        {
            var diagramView = diagramWindow.diagramView;
            using (System.Drawing.Bitmap image = diagramView.TakeScreenShot((int)diagramView.ActualWidth, (int)diagramView.ActualHeight))
            {
                return ScreenCapture.BitmapToByteArray(image, imageFormat);
            }
        }

        private byte[] getWindowScreenShot(ImageFormat imageFormat)
        {
            System.Drawing.Rectangle bounds = getWindowRectangle();
            using (System.Drawing.Bitmap image = ScreenCapture.GetScreenShot(bounds.Left, bounds.Top, bounds.Width, bounds.Height))
            {
                return ScreenCapture.BitmapToByteArray(image, imageFormat);
            }
        }

        private System.Drawing.Rectangle getWindowRectangle()
        {
            System.Drawing.Rectangle bounds;
            if (Application.Current.MainWindow.WindowState == System.Windows.WindowState.Maximized)
            {
                bounds = System.Windows.Forms.Screen.GetWorkingArea(
                    new System.Drawing.Point((int)Application.Current.MainWindow.Left, (int)Application.Current.MainWindow.Top));
            }
            else
            {
                bounds = new System.Drawing.Rectangle((int)Application.Current.MainWindow.Left, (int)Application.Current.MainWindow.Top, 
                    (int)Application.Current.MainWindow.ActualWidth, (int)Application.Current.MainWindow.ActualHeight);
            }
            return bounds;
        }

        private string getHashedTextForTask(TaskID task)
        {
            string ret;
            if (taskDescriptions.TryGetValue(task, out ret))
            {
                return ret;
            }

            // Task descriptions are converted once per TaskID and then cached.
            ret = (string)EnumToStringConverter.Instance.Convert(task, typeof(string), null, Thread.CurrentThread.CurrentUICulture);
            
            taskDescriptions[task] = ret;
            return ret;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Empties the workspace but keeps the project object. Setting mode None afterwards runs
        /// the mode switch, which saves only when a model is loaded.
        /// </summary>
        private void resetWorkspace()
        {
            ProjectName = currentProject != null ? currentProject.Name : string.Empty;
            ClearToolWindows();
            ClearProtocolWindows();
            dockingManager.CloseAll();
            ProgramMode = ProgramMode.None;
        }

        /// <summary>
        /// Makes a project current. It replaces the old one, builds a new Analysis, sets the
        /// working folder, loads the module library, sets the window icon and, unless told not to,
        /// switches mode and windows to the project. A null project leaves the default module and
        /// creates no analysis.
        /// </summary>
        private void setCurrentProject(Project project, bool dontUpdateProgramMode = false)
        {
            using (WaitCursor wc = new WaitCursor())
            {
                // The old project is cleared only when it is being replaced. Setting the same
                // instance again keeps its analysis.
                if (currentProject != null && currentProject != project)
                {
                    clearProject(false);
                }

                currentProject = project;
                ProjectName = currentProject != null ? currentProject.Name : string.Empty;
                if (currentProject != null)
                {
                    Analysis.CreateNewFromProject(CurrentProject, Application.Current.Dispatcher);

                    // The working directory is set to the project folder, so relative input paths
                    // resolve there.
                    Environment.CurrentDirectory = currentProject.ProjectDirectory;
                    Analysis.AtenaModule = currentProject.ProjectType;

                    // If the module library cannot be loaded, the application exits with code 1.
                    if (!Execution.LoadAtenaDLLs(Analysis.GetAtenaModelNameString(Analysis.AtenaModule)))
                    {
                        ReportMessage("Following DLL coudn't be found: " + Analysis.GetAtenaModelNameString(Analysis.AtenaModule) + Environment.NewLine +
                            Environment.NewLine + "The program is going to be terminated.", "Can't load dynamic library", MessageBoxButton.OK,
                            MessageBoxImage.Error, MessageBoxResult.OK);

                        Application.Current.Shutdown(1);
                    }
                    // The dirty-state handler is removed again in clearProject.
                    currentProject.NeedToSaveChanged += currentProject_NeedToSaveChanged;
                }
                else
                {
                    Analysis.AtenaModule = AtenaModule.Statics;
                }

                // The icon shows the project's module, or the default module when no project is
                // set.
                Application.Current.MainWindow.Icon = AtenaModuleToImageSourceConverter.Instance.Convert(Analysis.AtenaModule,
                    typeof(ImageSource), null, Thread.CurrentThread.CurrentUICulture) as ImageSource;

                if (!dontUpdateProgramMode)
                {
                    updateWindowsAccordingToNewProject();
                }
                // Scene views are initialised again on each project change, after the windows were
                // updated.
                SceneViewManager.Initialize();
                OnPropertyChanged("CurrentProject");
            }
        }

        /// <summary>
        /// Records the current project with the present UTC time and writes the list at once. A
        /// project without a file name is not listed.
        /// </summary>
        private void updateCurrentProjectInRecentProjectsList()
        {
            if (currentProject == null || currentProject.ProjectFilename == null)
            {
                return;
            }
            // Keys are lower-cased so paths that differ only in case map to one entry. A later
            // save of the same project replaces its entry and time.
            recentProjects[currentProject.ProjectFilename.ToLower()] = new RecentProjectInfo(currentProject.ProjectFilename, currentProject.Name,
                currentProject.ProjectType, DateTime.UtcNow);
            saveRecentFilesList();
            OnPropertyChanged("RecentProjectsList");
        }

        /// <summary>
        /// Tears down the current project and analysis: optional save question, unsubscribe,
        /// dispose, default module and icon, dispose the analysis, delete the FE models, and on
        /// final dispose release Execution. The analysis and the models are cleared even when no
        /// project is open.
        /// </summary>
        private void clearProject(bool disposing)
        {
            if (currentProject != null)
            {
                // On dispose no save prompt is shown, and Execution is finalized as well.
                if (!disposing)
                {
                    askToSaveChangesInCurrentProject();
                }

                currentProject.NeedToSaveChanged -= currentProject_NeedToSaveChanged;
                currentProject.Dispose();
                currentProject = null;

                Analysis.AtenaModule = AtenaModule.Statics;
                // The icon is updated only while a main window exists.
                if (Application.Current.MainWindow != null)
                {
                    Application.Current.MainWindow.Icon = AtenaModuleToImageSourceConverter.Instance.Convert(Analysis.AtenaModule,
                       typeof(ImageSource), null, Thread.CurrentThread.CurrentUICulture) as ImageSource;
                }
            }
            if (Analysis.Current != null)
            {
                Analysis.Current.Dispose();
                Analysis.Current = null;
            }
            Execution.DeleteFEModels();

            if (disposing)
            {
                Execution.FinalDispose();
            }
        }

        /// <summary>
        /// Asks only when the project has unsaved changes, and never in batch execution, where such
        /// changes are dropped.
        /// </summary>
        private void askToSaveChangesInCurrentProject()
        {
            if (currentProject != null && currentProject.NeedToSave && !MainWindow.Parameters.HasFlag(CommandLineParameters.BatchExecute))
            {
                if (ReportMessage(Environment.NewLine + "Do you want to save current project?", "Save project",
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.Yes)
                {
                    SaveProject();
                }
            }
        }
        
        private void currentProject_NeedToSaveChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("ProjectName");
        }

        private void updateWindowsAccordingToNewProject()
        {
            // The old documents close first, and their onDocumentClosed handlers dispose their
            // view models before the new mode creates fresh ones.
            CloseAllDocumentWindows();
            ClearToolWindows();
            ClearProtocolWindows();
            // The mode is forced to Default first, so setting the project's mode below always
            // counts as a change and reloads the layout and data. Projects without a stored mode
            // open in postprocessor if results exist, otherwise in preprocessor.
            ProgramMode = ProgramMode.None;
            
            if (currentProject != null)
            {
                if (currentProject.ActiveProgramMode != ProgramMode.None)
                {
                    ProgramMode = currentProject.ActiveProgramMode;
                }
                else if(currentProject.HasResultFiles)
                {
                    ProgramMode = ProgramMode.Postprocessor;
                }
                else
                {
                    ProgramMode = ProgramMode.Preprocessor; 
                }
                ReloadProtocolWindows();
            }
        }

        /// <summary>
        /// Builds a fresh analysis for the same project and starts it without asking to save again.
        /// Visible groups are reset before the old analysis and FE models are dropped, and the
        /// scenes redraw empty before the new run starts.
        /// </summary>
        private void restartAnalysis()
        {
            // Cancel in the save question keeps the finished analysis and its results.
            if (currentProject != null && (inputWindow == null || inputWindow.AskToSave()))
            {
                using (WaitCursor wc = new WaitCursor())
                {
                    foreach (StructureWindow win in StructureWindows)
                    {
                        if (win.Scene.PostProcessObject != null)
                        {
                            win.Scene.PostProcessObject.ResetVisibleGroups();
                        }
                    }
                    
                    if (Analysis.Current != null)
                    {
                        Analysis.Current.Dispose();
                        Analysis.Current = null;
                    }
                    Execution.DeleteFEModels();
                    
                    RefreshAllStructureWindows(redrawReason: StructureWindowRedrawMode.Manual);
                    Project.ExecutionInProcess = false;
                    Analysis.CreateNewFromProject(CurrentProject, Application.Current.Dispatcher);
                    startAnalysis(false);
                }
            }
        }

        /// <summary>
        /// Starts a run in Runtime mode after clearing protocols, monitors and steps. The mode
        /// switch loads the runtime layout, and if that layout is not loaded yet, Start waits for
        /// the Loaded event.
        /// </summary>
        private void startAnalysis(bool askToSave = true)
        {
            // With no project (the new-project dialog was cancelled), there is no input file either.
            if (currentProject == null || !File.Exists(currentProject.InpFileName))
            {
                ReportMessage("Input file was not specified or doesn't exist!", "Can not start analysis", MessageBoxButton.OK, 
                    MessageBoxImage.Information, MessageBoxResult.OK);
                return;
            }
            // Cancel in the save question stops the start (a restart has asked already).
            if (askToSave && inputWindow != null && !inputWindow.AskToSave())
            {
                return;
            }

            ClearToolWindows();
            ClearProtocolWindows();

            if (Analysis.Current != null)
            {
                Analysis.Current.ResetMonitors();
                Analysis.Current.ClearAllSteps();
            }
            Execution.DeleteFEModels();

            // The old mode is kept to tell whether the switch to Runtime has just replaced the
            // layout.
            ProgramMode oldProgramMode = ProgramMode;
            ProgramMode = ProgramMode.Runtime;
            // An empty property name tells bindings that every property has changed.
            OnPropertyChanged(string.Empty);

            // The working folder is set again right before the run, as in setCurrentProject.
            Environment.CurrentDirectory = currentProject.ProjectDirectory;
            if (Analysis.Current != null)
            {
                // When the mode switch brings a new layout that is not loaded yet, the start is
                // deferred to the Loaded event. The handler is removed before it is added, so it
                // is never attached twice.
                if (!IsSetTurboMode && oldProgramMode != ProgramMode && !dockingManager.IsLoaded)
                {
                    this.Loaded -= StartAnalysis_WindowManagerLoaded;
                    this.Loaded += StartAnalysis_WindowManagerLoaded;
                }
                else
                {
                    Analysis.Current.Start(MainWindow.Parameters.HasFlag(CommandLineParameters.CatchFPInstructs), MainWindow.NumberOfThreads);
                }
            }
        }

        /// <summary>
        /// Deferred start, run from the Loaded event with the same parameters as the direct start
        /// in startAnalysis.
        /// </summary>
        private void StartAnalysis_WindowManagerLoaded(object sender, EventArgs e)
        {
            Analysis.Current.Start(MainWindow.Parameters.HasFlag(CommandLineParameters.CatchFPInstructs), MainWindow.NumberOfThreads);
        }

        /// <summary>
        /// Shows a modal properties dialog for a document. OK and Apply refresh the toolbox panel
        /// and mark the project as changed, and an explicit cancel runs cancelHandler. The using
        /// block disposes the view model when the dialog closes.
        /// </summary>
        private void openPropertiesDialog(string title, ManagedContent forContent, 
            bool hasApplyButton, Action cancelHandler, int selectedTabIndex = 0, ResultType? resultType = null)
        {
            using (DialogViewModel dialogViewModel = createViewModelForPropertyDialog(forContent, resultType))
            {
                // A structure window without a result model has no post-process settings to show.
                if (dialogViewModel == null)
                {
                    ReportMessage("The structure window shows no result model: there are no properties to set.", "Structure properties",
                        MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                    return;
                }
                else
                {
                    dialogViewModel.HasApplyButton = hasApplyButton;
                    dialogViewModel.SelectedTabIndex = selectedTabIndex;
                    EventHandler submitHandler = new EventHandler((s, e) =>
                    {
                        refreshStructureToolboxWindow();
                        if (currentProject != null)
                        {
                            currentProject.NeedToSave = true;
                        }
                    });

                    dialogViewModel.OKExecuted += submitHandler;
                    dialogViewModel.ApplyExecuted += submitHandler;
                }

                // The field keeps the open dialog so createViewModelsForOpenWindows can rebind it
                // when a new model is created while the dialog is open.
                propertiesDialog = new PropertiesDialog();
                propertiesDialog.BindToViewModel(dialogViewModel);

                if (!string.IsNullOrEmpty(title))
                {
                    propertiesDialog.Title = title;
                }

                propertiesDialog.ShowDialog();
                // Only an explicit cancel (false) runs the handler. A dialog closed without a
                // result leaves the new diagram in place.
                if (propertiesDialog.DialogResult == false && cancelHandler != null)
                {
                    cancelHandler();
                }
                propertiesDialog = null;
            }
        }

        /// <summary>
        /// Like openPropertiesDialog, but for a given Diagram. Every result except a cancel that
        /// has a handler marks the project as changed, including a cancel with no handler. A null
        /// diagram does nothing.
        /// </summary>
        public void EditPropertiesOfDiagram(Diagram diagram, Action cancelHandler = null)
        {
            if (diagram == null)
            {
                return;
            }
            using (DiagramPropertiesViewModel dialogViewModel = new DiagramPropertiesViewModel(diagram))
            {
                propertiesDialog = new PropertiesDialog();
                propertiesDialog.BindToViewModel(dialogViewModel);

                propertiesDialog.ShowDialog();
                if (propertiesDialog.DialogResult == false && cancelHandler != null)
                {
                    cancelHandler();
                }
                else if (currentProject != null)
                {
                    currentProject.NeedToSave = true;
                }
                propertiesDialog = null;
            }
        }

        /// <summary>
        /// Picks the structure window that the toolbox, the export and the lazy toolbox view model
        /// work on. Returns null when neither the active document nor the kept last window applies,
        /// and the last window is itself null once it has closed.
        /// </summary>
        private StructureWindow getReferencedStructureWindow()
        {
            StructureWindow referenceWindow = dockingManager.ActiveDocument as StructureWindow;

            // With no active structure document, the last active one is used, but only if the
            // toolbox is set to keep it.
            if (referenceWindow == null &&
                StructureToolboxWindow.KeepReferencedLastActiveStructureWindow && structureWindows.Count > 0)
            {
                referenceWindow = lastActiveStructureWindow;
            }
            return referenceWindow;
        }

        /// <summary>
        /// Returns null for no document, for any type other than structure or diagram, and for a
        /// structure window without a post-process object. openPropertiesDialog reports that last
        /// case.
        /// </summary>
        private DialogViewModel createViewModelForPropertyDialog(ManagedContent activeWindow, ResultType? resultType = null)
        {
            if (activeWindow == null)
            {
                return null;
            }
            DialogViewModel viewModel = null;

            if (activeWindow is StructureWindow)
            {
                StructureWindow structureWin = activeWindow as StructureWindow;
                if (structureWin.Scene.PostProcessObject != null)
                {
                    viewModel = new StructurePropertiesViewModel(structureWin.Scene, currentProject, resultType);
                }
            }
            else if (activeWindow is DiagramWindow)
            {
                viewModel = new DiagramPropertiesViewModel((activeWindow as DiagramWindow).Diagram);
            }

            return viewModel;
        }

        /// <summary>
        /// Replaces the Steps and Monitors view models and disposes the old ones, rebuilds the
        /// toolbox panel and rebinds an open properties dialog. MonitorsViewModel takes the current
        /// mode, so this runs after ProgramMode is set.
        /// </summary>
        private void createViewModelsForOpenWindows()
        {
            StepsViewModel stepsViewModel = null;
            MonitorsViewModel monitorsViewModel = null;


            if (monitorsWindow != null)
            {
                disposeDataContextOf(monitorsWindow);
                monitorsViewModel = new MonitorsViewModel(ProgramMode);
                monitorsWindow.DataContext = monitorsViewModel;
            }

            if (stepsWindow != null)
            {
                disposeDataContextOf(stepsWindow);
                stepsViewModel = new StepsViewModel(this);
                stepsWindow.DataContext = stepsViewModel;
            }
            updateStructureToolboxWindow();

            if (propertiesDialog != null)
            {
                propertiesDialog.BindToViewModel(createViewModelForPropertyDialog(dockingManager.ActiveDocument));
            }
        }

        /// <summary>
        /// In every mode except Postprocessor, computed steps, monitors and FE models are dropped.
        /// Postprocessor prepares the analysis to read stored results instead.
        /// </summary>
        private void loadAnalysisData()
        {
            switch (ProgramMode)
            {
                case ProgramMode.None:
                case ProgramMode.Runtime:
                case ProgramMode.Preprocessor:
                    if (Analysis.Current != null)
                    {
                        Analysis.Current.ClearAllSteps();
                        Analysis.Current.ResetMonitors();
                    }
                    Execution.DeleteFEModels();
                    break;
                case ProgramMode.Postprocessor:
                    if (Analysis.Current != null)
                    {
                        Analysis.Current.PrepareToPostprocess();
                    }
                    break;
            }
        }

        private void prepareUIToShowData()
        {
            createViewModelsForOpenWindows();
            foreach (DiagramWindow diagram in diagramWindows)
            {
                diagram.Refresh();
            }
        }

        /// <summary>
        /// Fills a default convergence diagram. Iteration tracking plots components 0 to 3 of the
        /// convergence monitor, and step tracking plots components 4 to 7 of the per-step monitor.
        /// Without a window or project it does nothing.
        /// </summary>
        private void setupConvergenceDiagram(DiagramWindow diagramWindow, TrackingOptions diagramType)
        {
            if (diagramWindow == null || currentProject == null)
            {
                return;
            }

            Diagram diagram = diagramWindow.Diagram;
            diagram.IsDefaultDiagram = true;
            if (diagramType == TrackingOptions.EachIteration)
            {
                diagram.Title = "Iteration convergence";
                diagram.MonitorType = TrackingOptions.EachIteration;
                // The horizontal label reads "Step / Iteration" when no module is set, otherwise
                // "Time / Iteration".
                diagram.MonitorName = Analysis.AtenaModule == AtenaModule.Statics ? "Step / Iteration" : "Time / Iteration";
                diagram.ComponentIndex = 0;
                diagram.HorizontalAxisLabel = diagram.MonitorName;
                diagram.CreateDiagramSeriesFrom(Analysis.ConvergenceMonitorName, new int[] { 0, 1, 2, 3 });
            }
            else //Step convergence
            {
                diagram.Title = "Step convergence";
                diagram.MonitorType = TrackingOptions.EachStep;
                diagram.MonitorName = "Step";
                diagram.ComponentIndex = 0;
                diagram.HorizontalAxisLabel = "Step";
                diagram.CreateDiagramSeriesFrom(Analysis.ConvergenceMonitorInStepName, new int[] { 4, 5, 6, 7 });
            }

            // The convergence curves are numbered from 1 in series order.
            int curve = 1;
            foreach (DiagramSeries series in diagram.DiagramSeries)
            {
                series.Title = "Criter. " + curve;
                curve++;
            }
            diagram.VerticalAxisLabel = "Convergence criteria";

            if (Analysis.Current != null)
            {
                diagramWindow.diagramView.ActiveStep = Analysis.Current.ActiveStep;
            }
        }

        /// <summary>
        /// Plots components 0 and 3 of the per-step convergence monitor. The series are titled only
        /// when both were created.
        /// </summary>
        private void setupConvergenceSummaryDiagram(DiagramWindow diagramWindow)
        {
            if (diagramWindow == null || currentProject == null)
            {
                return;
            }

            Diagram diagram = diagramWindow.Diagram;
            diagram.IsDefaultDiagram = true;
            diagram.Title = "Convergence summary";
            diagram.MonitorType = TrackingOptions.EachStep;
            diagram.MonitorName = "Step";
            diagram.ComponentIndex = 0;
            diagram.HorizontalAxisLabel = "Step";
            diagram.CreateDiagramSeriesFrom(Analysis.ConvergenceMonitorInStepName, new int[] { 0, 3 });
            if (diagram.DiagramSeries.Count >= 2)
            {
                diagram.DiagramSeries[0].Title = "Iteration count";
                diagram.DiagramSeries[1].Title = "Non-converged step count";
            }
            diagram.VerticalAxisLabel = "Convergence parameters";

            if (Analysis.Current != null)
            {
                diagramWindow.diagramView.ActiveStep = Analysis.Current.ActiveStep;
            }
        }

        /// <summary>
        /// Without an analysis, or with no suitable monitor, it returns early and the diagram keeps
        /// only its title and axis labels.
        /// </summary>
        private void setupLDDiagram(DiagramWindow diagramWindow)
        {
            if (diagramWindow == null || currentProject == null || Analysis.Current == null)
            {
                return;
            }

            Diagram diagram = diagramWindow.Diagram;
            diagram.IsDefaultDiagram = true;
            diagram.Title = "LD Diagram";
            diagram.HorizontalAxisLabel = "Load [MN]";
            diagram.VerticalAxisLabel = "Displacement [m]";

            // The load is the first monitor component in MN. The displacement must be in m and
            // must be tracked at the same frequency (iteration or step), so both series share the
            // same sample points.
            var loadComponent = Analysis.Current.GetAllMonitorComponentsWithoutTime().Where(m => m.Units == "MN").FirstOrDefault();
            if (loadComponent == null)
            {
                ReportMessage("Can not show LD diagram." + Environment.NewLine +
                    "Model does not contain any monitor with appropriate units (MN).", "Can not show LD diagram", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }
            var dispComponent = Analysis.Current.GetAllMonitorComponentsWithoutTime().
                Where(m => m.Units == "m" && m.MonitorEachIteration == loadComponent.MonitorEachIteration).FirstOrDefault();
            if (dispComponent == null)
            {
                ReportMessage("Can not show LD diagram." + Environment.NewLine +
                    "Model does not contain any monitor with appropriate units (m).", "Can not show LD diagram", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }

            diagram.MonitorType = loadComponent.MonitorEachIteration ? TrackingOptions.EachIteration : TrackingOptions.EachStep;
            diagram.MonitorName = loadComponent.ParentMonitor.Name;
            diagram.ComponentIndex = loadComponent.Index;
            diagram.HorizontalAxisLabel = "Load [MN]";
            diagram.CreateDiagramSeriesFrom(dispComponent.ParentMonitor.Name, new int[] { dispComponent.Index });
            if (diagram.DiagramSeries.Count >= 1)
            {
                diagram.DiagramSeries[0].Title = "Displacement";
            }
            diagram.VerticalAxisLabel = "Displacement [m]";

            if (Analysis.Current != null)
            {
                diagramWindow.diagramView.ActiveStep = Analysis.Current.ActiveStep;
            }
        }

        /// <summary>
        /// Null for a null or floating document, so the add methods keep the main document pane.
        /// </summary>
        private DocumentPane getDocumentPaneOf(DocumentContent doc)
        {
            if (doc != null && !doc.IsFloating)
            {
                return doc.ContainerPane as DocumentPane;
            }
            return null;
        }

        /// <summary>
        /// Disposes a window's view model when it is disposable, so closed windows stop listening
        /// to the analysis.
        /// </summary>
        private static void disposeDataContextOf(FrameworkElement element)
        {
            if (element != null)
            {
                IDisposable dataContext = element.DataContext as IDisposable;
                // The main window view model is shared and must not be disposed with a single
                // window.
                if (dataContext != null && !(dataContext is MainWindowViewModel))
                {
                    dataContext.Dispose();
                }
            }
        }

        #endregion

        #region Structure toolbox

        /// <summary>
        /// Refreshes the panel with its present view model, unlike updateStructureToolboxWindow,
        /// which builds a new one.
        /// </summary>
        private void refreshStructureToolboxWindow()
        {
            if (structureToolboxWindow == null)
            {
                return;
            }
            structureToolboxWindow.RefreshCurrentPanel();
        }

        /// <summary>
        /// Builds the view model for the panel stored in Scene.ToolboxPanel against the referenced
        /// structure window and hands both to the toolbox. Without a loaded model every panel gets
        /// null, and panels not listed in the switch get null as well.
        /// </summary>
        private void updateStructureToolboxWindow()
        {
            if (structureToolboxWindow == null)
            {
                return;
            }

            StructureWindow referencedStructureWindow = getReferencedStructureWindow();
            StructureToolboxPanel showingPanel = Graphics.Scene.ToolboxPanel;
            bool hasLoadedModel = this.hasLoadedModel(referencedStructureWindow);
            ViewModelBase viewModelForPanel = null;

            switch (showingPanel)
            {
                case StructureToolboxPanel.ViewSettings:

                    // Only the ViewSettings panel reuses the shared view model, and the old one is
                    // disposed before being replaced. The other panels get a fresh view model each
                    // time.
                    if (structureToolboxViewModel != null)
                    {
                        structureToolboxViewModel.Dispose();
                    }

                    if (hasLoadedModel)
                    {
                        structureToolboxViewModel = new StructureToolboxViewModel(referencedStructureWindow, referencedStructureWindow.Scene.PostProcessObject);
                        viewModelForPanel = structureToolboxViewModel;
                    }
                    else
                    {
                        structureToolboxViewModel = null;
                        viewModelForPanel = structureToolboxViewModel;
                    }
                    break;
                
                case StructureToolboxPanel.Selections:
                    if (hasLoadedModel)
                    {
                        viewModelForPanel = new SelectionViewModel(referencedStructureWindow.Scene);
                    }
                    else
                    {
                        viewModelForPanel = null;
                    }
                    break;

                case StructureToolboxPanel.LabelsSignal:
                    if (hasLoadedModel)
                    {
                        viewModelForPanel = new LabelsSignalViewModel(referencedStructureWindow.Scene);
                    }
                    else
                    {
                        viewModelForPanel = null;
                    }
                    break;

                case StructureToolboxPanel.VisibleDomain:
                    if (hasLoadedModel)
                    {
                        viewModelForPanel = new VisibleDomainViewModel(referencedStructureWindow.Scene);
                    }
                    else
                    {
                        viewModelForPanel = null;
                    }
                    break;

                case StructureToolboxPanel.ViewManager:
                    if (hasLoadedModel)
                    {
                        viewModelForPanel = new SceneViewControlViewModel(referencedStructureWindow.Scene);
                    
                    }
                    else
                    {
                        viewModelForPanel = null;
                    }
                    break;
            }

            structureToolboxWindow.SetPanel(showingPanel, viewModelForPanel);

        }

        /// <summary>
        /// Checks the window the toolbox refers to, as chosen by getReferencedStructureWindow.
        /// </summary>
        private bool hasLoadedModel()
        {
            StructureWindow structureWindow = getReferencedStructureWindow();
            return hasLoadedModel(structureWindow);
        }

        private bool hasLoadedModel(StructureWindow structureWindow)
        {
            // Needs both a scene postprocess object and a global FE model. Either missing means no
            // model is loaded.
            return structureWindow != null && structureWindow.Scene != null &&
                structureWindow.Scene.PostProcessObject != null && PostProcess.FEModelIsSet();
        }

        #endregion

        #region Create new windows

        /// <summary>
        /// Preprocessor activates the input editor, while Runtime and Postprocessor activate the
        /// first structure window. Mode None, or a missing window, activates nothing.
        /// </summary>
        private void activateMainDocument()
        {
            DocumentContent toActivate = null;

            switch (ProgramMode)
            {
                case ProgramMode.Preprocessor:
                    toActivate = inputWindow;
                    break;
                case ProgramMode.Runtime:
                case ProgramMode.Postprocessor:
                    if (structureWindows.Count > 0)
                    {
                        toActivate = structureWindows[0];
                    }
                    break;
            }
            
            if (toActivate != null)
            {
                // A floating document cannot be activated in a pane, so it only gets focus.
                if (!toActivate.IsFloating)
                {
                    toActivate.Activate();
                }
                toActivate.Focus();
            }
        }

        /// <summary>
        /// Null is ignored.
        /// </summary>
        public void ActivateStructureWindow(StructureWindow structureWindow)
        {
            DocumentContent toActivate = structureWindow;
            if (toActivate != null)
            {
                toActivate.Activate();
                toActivate.Focus();
            }
        }

        /// <summary>
        /// Focuses the first document in the main pane, if there is one.
        /// </summary>
        private void activateDocumentInMainDocumentPane()
        {
            if (dockingManager.MainDocumentPane != null)
            {
                var toActivate = dockingManager.Documents.Where(d => d.ContainerPane == dockingManager.MainDocumentPane).FirstOrDefault();
                if (toActivate != null)
                {
                    toActivate.Focus();
                }
            }
        }

        /// <summary>
        /// Factory for all document windows. It sets each window's Name to the text a layout file
        /// stores and createNewWindow parses back, registers structure and diagram windows in their
        /// lists, numbers duplicate titles and hooks onDocumentClosed. parameter carries the guid
        /// part of a restored name.
        /// </summary>
        private DocumentContent createNewDocument(DocumentWindows type, string parameter = null)
        {
            DocumentContent doc = null;

            switch (type)
            {
                case DocumentWindows.Input:
                    {
                        // A new input window replaces the field, so InputWindow returns the latest
                        // one.
                        inputWindow = new InputWindow();
                        
                        if (CurrentProject != null)
                        {
                            inputWindow.LoadFile(CurrentProject.InpFileFullPath);
                        }
                        doc = inputWindow;
                        doc.Name = type.ToString();
                        break;
                    }
                case DocumentWindows.Structure:
                    {
                        StructureWindow structureWin = new StructureWindow();
                        // The context menu shares the main window's data context.
                        structureWin.structureView.structureViewContextMenu.DataContext = Application.Current.MainWindow.DataContext;
                        if (parameter != null)
                        {
                            setupStructureWindow(structureWin, parameter);
                        }
                        structureWin.Scene.PostProcessChanged += (s, e) =>
                        {
                            updateStructureToolboxWindow();
                            OnPropertyChanged("ActiveDocument");
                        };
                        // The scene's full state loads later, on NeedsToLoadInitialState, in
                        // scene_NeedsToLoadInitialState.
                        structureWin.Scene.NeedsToLoadInitialState += scene_NeedsToLoadInitialState;
                        structureWindows.Add(structureWin);
                        doc = structureWin;
                        // The scene guid is appended to the name so that a saved layout can name
                        // this exact window. On restore, createNewWindow splits the guid back off
                        // and passes it to setupStructureWindow to reload the matching scene.
                        doc.Name = type.ToString() + "_" + structureWin.Scene.GetGuidString();
                    }
                    break;
                case DocumentWindows.GeneralDiagram:
                    {
                        DiagramWindow diagram = new DiagramWindow();
                        if (parameter != null)
                        {
                            setupGeneralDiagram(diagram, parameter);
                        }
                        diagramWindows.Add(diagram);
                        doc = diagram;
                        // The diagram guid in the name lets setupGeneralDiagram find the same
                        // Diagram in currentProject.Diagrams when a layout is restored.
                        doc.Name = DocumentWindows.GeneralDiagram.ToString() + "_" + diagram.Diagram.GetGuidString();
                        diagram.UpdateData();
                    }
                    break;
                case DocumentWindows.IterationConvergenceDiagram:
                    {
                        DiagramWindow diagram = new DiagramWindow();
                        setupConvergenceDiagram(diagram, TrackingOptions.EachIteration);
                        diagramWindows.Add(diagram);
                        doc = diagram;
                        // Default diagrams keep a fixed name with no guid, so a restored layout
                        // always rebuilds them from setupConvergenceDiagram and never from saved
                        // diagram data.
                        doc.Name = DocumentWindows.IterationConvergenceDiagram.ToString();
                        diagram.UpdateData();
                    }
                    break;
                case DocumentWindows.StepConvergenceDiagram:
                    {
                        DiagramWindow diagram = new DiagramWindow();
                        setupConvergenceDiagram(diagram, TrackingOptions.EachStep);
                        diagramWindows.Add(diagram);
                        doc = diagram;
                        doc.Name = DocumentWindows.StepConvergenceDiagram.ToString();
                        diagram.UpdateData();
                    }
                    break;
                case DocumentWindows.ConvergenceSummaryDiagram:
                    {
                        DiagramWindow diagram = new DiagramWindow();
                        setupConvergenceSummaryDiagram(diagram);
                        diagramWindows.Add(diagram);
                        doc = diagram;
                        doc.Name = DocumentWindows.ConvergenceSummaryDiagram.ToString();
                        diagram.UpdateData();
                    }
                    break;
                case DocumentWindows.LDDiagram:
                    {
                        DiagramWindow diagram = new DiagramWindow();
                        setupLDDiagram(diagram);
                        diagramWindows.Add(diagram);
                        doc = diagram;
                        doc.Name = DocumentWindows.LDDiagram.ToString();
                        diagram.UpdateData();
                    }
                    break;
                case DocumentWindows.Start:
                    doc = new StartWindow();
                    doc.Name = type.ToString();
                    break;
            }

            // Titles are adjusted after the window is in its list, and adjustDocumentTitle skips
            // the window itself when it looks for duplicates.
            adjustDocumentTitle(doc, type);

            UIElement element = doc.Content as UIElement;
            if (element != null)
            {
                // The content is made focusable, so the Focus calls after Show reach it.
                element.Focusable = true;
            }
            // Every document unregisters itself through onDocumentClosed, which keeps the window
            // lists in step with the docking manager.
            doc.Closed += new EventHandler(onDocumentClosed);
            return doc;
        }

        /// <summary>
        /// Gives a restored structure window the guid from its saved name and reads only its stored
        /// title. A scene without a title becomes "Structure".
        /// </summary>
        private void setupStructureWindow(StructureWindow win, string parameter)
        {
            PostProcessScene scene = win.Scene;
            scene.SetGuid(parameter);
            if (currentProject != null)
            {
                Action<XElement> sceneAction = (sceneElement) =>
                                {
                                    // Only the title is read here. The full scene loads later,
                                    // when NeedsToLoadInitialState fires.
                                    win.Title = scene.DeserializeOnlyTitleFrom(sceneElement) ?? "Structure";
                                };
                currentProject.LoadSceneFromProjectFile(sceneAction, parameter);
            }
        }

        /// <summary>
        /// Loads a scene's saved state when it first needs it. The preprocessor selections and
        /// layers are read and linked with the activities, then the scene element with the scene's
        /// guid is deserialized. Without a project nothing happens.
        /// </summary>
        private void scene_NeedsToLoadInitialState(object sender, EventArgs e)
        {
            PostProcessScene scene = sender as PostProcessScene;
            if (scene == null || currentProject == null)
            {
                return;
            }

            currentProject.LoadPreprocessorSelectionsAndLayers(StringToNicerStringConverter.Instance.Convert);
            currentProject.LinkActivitiesWithSelectionsAndLayers();

            Action<XElement> sceneAction = (sceneElement) =>
            {
                scene.DeserializeFrom(sceneElement, null);
            };
            currentProject.LoadSceneFromProjectFile(sceneAction, scene.GetGuidString());
            // Results that exist only in the postprocessor are switched off in the other modes.
            if (ProgramMode != ProgramMode.Postprocessor && scene.PostProcessObject != null)
            {
                scene.PostProcessObject.TurnOffResultsComputedOnlyInPostProcessor();
            }
            updateStructureToolboxWindow();

            // Scenes saved with optimized-strand data need their flags initialised and all
            // elements selected before drawing.
            if (scene.PostProcessObject != null && (scene.SavedDataLocation[ResultType.Scalar] == DataLocation.OptimizedStrand ||
                scene.SavedDataLocation[ResultType.Vector] == DataLocation.OptimizedStrand))
            {
                scene.PostProcessObject.InitNodalAndElementsOpFlags();
                scene.PostProcessObject.SelectAll(RennoVex.SelectionMode.SelectElement);
            }

            scene.InvokeRedraw();
            OnPropertyChanged("ActiveDocument");
        }

        /// <summary>
        /// Looks up the project diagram whose guid matches the name part. With no match the window
        /// keeps its new, empty diagram.
        /// </summary>
        private void setupGeneralDiagram(DiagramWindow diagramWindow, string parameter)
        {
            if (currentProject == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(parameter))
            {
                Diagram diagram = currentProject.Diagrams.FirstOrDefault(d => d.GetGuidString() == parameter);
                if (diagram != null)
                {
                    diagramWindow.Diagram = diagram;
                }
            }
            if (Analysis.Current != null)
            {
                diagramWindow.diagramView.ActiveStep = Analysis.Current.ActiveStep;
            }
        }

        /// <summary>
        /// Factory for tool windows. Each type sets its single field, so a second call for a type
        /// replaces the reference. Protocol windows load their file only when the project has one.
        /// </summary>
        private DockableContent createNewToolWindow(ToolWindows type, string parameter = null)
        {
            DockableContent win = null;

            switch (type)
            {
                case ToolWindows.Steps:
                    win = stepsWindow = new StepsWindow();
                    break;
                case ToolWindows.Monitors:
                    win = monitorsWindow = new MonitorsWindow();
                    break;
                case ToolWindows.Output:
                    win = outputWindow = new ProtocolWindow() { Title = "Output" };
                    if (currentProject != null && currentProject.HasOutputFile)
                    {
                        outputWindow.LoadFile(currentProject.OutFileFullPath);
                    }
                    break;
                case ToolWindows.Message:
                    win = messageWindow = new ProtocolWindow() { Title = "Message" };
                    if (currentProject != null && currentProject.HasMessageFile)
                    {
                        messageWindow.LoadFile(currentProject.LogFileFullPath);
                    }
                    break;
                case ToolWindows.Error:
                    win = errorWindow = new ProtocolWindow() { Title = "Error" };
                    if (currentProject != null && currentProject.HasErrorFile)
                    {
                        errorWindow.LoadFile(currentProject.ErrFileFullPath);
                    }
                    break;
                case ToolWindows.StructureToolbox:
                    // The toolbox asks for a panel rebuild through UpdatePanelNeeded.
                    win = structureToolboxWindow = new StructureToolboxWindow();
                    structureToolboxWindow.UpdatePanelNeeded += (s, e) =>
                        {
                            updateStructureToolboxWindow();
                        };
                    updateStructureToolboxWindow();
                    break;
            }

            // Clearing the Document flag stops tool windows from being dragged into the document
            // panes.
            win.DockableStyle &= ~DockableStyle.Document;
            win.Name = type.ToString();
            return win;
        }

        /// <summary>
        /// Turns a layout name into a window. Example: "GeneralDiagram_&lt;guid&gt;" splits into
        /// the type GeneralDiagram and the guid parameter, and "Output" has no underscore and
        /// creates the output tool window. A name that matches neither enum gives null.
        /// </summary>
        private ManagedContent createNewWindow(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            //split the name
            string parameter = null;
            // The name is split at the first underscore only, so "Structure_<guid>" yields the
            // type "Structure" and the parameter "<guid>". Any later underscores stay in the
            // parameter. The split limit of 2 keeps parameters that contain underscores whole.
            string[] names = name.Split(new char[] { '_' }, 2);
            if (names.Length > 1)
            {
                parameter = names[1];
                name = names[0];
            }

            DocumentWindows? documentType;
            ToolWindows? toolWindowsType;
            convertStringToWindowType(name, out documentType, out toolWindowsType);

            ManagedContent win = null;

            if (documentType != null)
            {
                win = createNewDocument(documentType.Value, parameter);

            }
            else if (toolWindowsType != null)
            {
                win = createNewToolWindow(toolWindowsType.Value, parameter);
            }

            return win;
        }

        /// <summary>
        /// Only documents of the same group are compared: input with input, structures with
        /// structures, all diagram kinds with each other. Start and other types keep their title.
        /// </summary>
        private void adjustDocumentTitle(DocumentContent document, DocumentWindows type)
        {
            IEnumerable<DocumentContent> documentsToTitleArrange = null;

            switch (type)
            {
                case DocumentWindows.Input:
                    documentsToTitleArrange = new InputWindow[] { inputWindow };
                    break;
                case DocumentWindows.Structure:
                    documentsToTitleArrange = structureWindows;
                    break;
                case DocumentWindows.GeneralDiagram:
                case DocumentWindows.IterationConvergenceDiagram:
                case DocumentWindows.StepConvergenceDiagram:
                case DocumentWindows.ConvergenceSummaryDiagram:
                case DocumentWindows.LDDiagram:
                    documentsToTitleArrange = diagramWindows;
                    break;
            }

            if (documentsToTitleArrange != null)
            {
                int index = 2;
                string appropriateTitle = document.Title;
                // The first window of a kind keeps its title. Later ones get " 2", " 3" and so on,
                // counting from the original title and not from the last suffix. For example, with
                // "Structure" and "Structure 2" open, a new "Structure" becomes "Structure 3".
                while (documentsToTitleArrange.Where(d => d != document).Any(d => d.Title == appropriateTitle))
                {
                    appropriateTitle = document.Title + " " + (index++).ToString();
                }

                document.Title = appropriateTitle;
            }
        }

        /// <summary>
        /// Both outputs stay null when the name matches neither enum. The parse is case-sensitive,
        /// and Enum.TryParse also accepts numeric strings such as "0".
        /// </summary>
        private void convertStringToWindowType(string name, out DocumentWindows? documentType, out ToolWindows? toolWindowsType)
        {
            documentType = null;
            toolWindowsType = null;

            DocumentWindows documentWindowType;
            // Both enums are tried on purpose. If a name parsed in both, createNewWindow would
            // prefer the document type.
            if (Enum.TryParse<DocumentWindows>(name, out documentWindowType))
            {
                documentType = documentWindowType;
            }

            ToolWindows toolWindow;
            if (Enum.TryParse<ToolWindows>(name, out toolWindow))
            {
                toolWindowsType = toolWindow;
            }
        }

        /// <summary>
        /// Returns false after a warning when any named file is missing or an execution is running
        /// or paused. One missing file is named in the message, and several give a general message.
        /// </summary>
        private static bool filesExistAndExecutionIsNotRunning(params string[] files)
        {
            // With no files given, only the running-analysis check applies. A paused run also
            // blocks loading.
            if (files.Any(f => !File.Exists(f)))
            {
                if (files.Length == 1)
                {
                    ReportMessage("File '" + files[0] + "' does not exists!", "Can't load file(s)", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                }
                else
                {
                    ReportMessage("One or more files do not exist!", "Can't load file(s)", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                }
                return false;
            }

            if (Execution.Current != null)
            {
                if (Execution.Current.State == ExecutionState.Running || Execution.Current.State == ExecutionState.Paused)
                {
                    ReportMessage("Analysis in progress!", "Can't load file(s)", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads RecentProject elements with filepath, name, projecttype and utctime attributes.
        /// Any exception, for example from malformed XML, is swallowed, and the entries read before
        /// it are kept.
        /// </summary>
        private void loadRecentProjects()
        {
            // The roaming list is preferred, and the local one is read only as a fallback. Saving
            // always writes the roaming location.
            string recentFilesListPath = Path.Combine(GetRoamingApplicationDataDirectory(), RecentProjectsListFilename);
            if (!File.Exists(recentFilesListPath))
            {
                recentFilesListPath = Path.Combine(GetLocalApplicationDataDirectory(), RecentProjectsListFilename);
                if (!File.Exists(recentFilesListPath))
                {
                    return;
                }
            }

            try
            {
                XElement element = XDocument.Load(recentFilesListPath).Element("RecentProjectsList");
                foreach (var child in element.Elements())
                {
                    if (child.Name.ToString() == "RecentProject")
                    {
                        XAttribute projectPathAttribute = child.Attribute("filepath");
                        XAttribute projectNameAttribute = child.Attribute("name");
                        XAttribute projectTypeAttribute = child.Attribute("projecttype");
                        XAttribute timeAttribute = child.Attribute("utctime");
                        if (projectPathAttribute != null && timeAttribute != null &&
                            projectNameAttribute != null && projectTypeAttribute != null)
                        {
                            string projectPath = projectPathAttribute.Value;
                            DateTime utcTime;
                            AtenaModule projectType;
                            // Entries whose project file no longer exists, or whose time or type
                            // cannot be parsed, are dropped silently.
                            if (File.Exists(projectPath) && DateTime.TryParse(timeAttribute.Value, out utcTime) &&
                                Enum.TryParse<AtenaModule>(projectTypeAttribute.Value, out projectType))
                            {
                                recentProjects[projectPath.ToLower()] = new RecentProjectInfo(projectPath, projectNameAttribute.Value,
                                    projectType, utcTime);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Errors can be caused by incompatible file.
            }
        }

        /// <summary>
        /// Writes the entries sorted by save time, newest first. Times are written with
        /// DateTime.ToString and read back with DateTime.TryParse, both in the current culture, and
        /// write errors are ignored.
        /// </summary>
        private void saveRecentFilesList()
        {
            string recentFilesListPath = Path.Combine(GetRoamingApplicationDataDirectory(), RecentProjectsListFilename);
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "  ";

            try
            {
                using (XmlWriter writer = XmlWriter.Create(recentFilesListPath, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("RecentProjectsList");
                    // Only the 10 most recently saved entries are written
                    // (MaxRecentProjectsCount). Older entries stay in memory until restart.
                    foreach (RecentProjectInfo info in recentProjects.OrderByDescending(pair => pair.Value.UTCSaveTime).Take(MaxRecentProjectsCount).Select(pair => pair.Value))
                    {
                        writer.WriteStartElement("RecentProject");
                        writer.WriteAttributeString("filepath", info.FilePath);
                        writer.WriteAttributeString("name", info.Name);
                        writer.WriteAttributeString("projecttype", info.ProjectType.ToString());
                        writer.WriteAttributeString("utctime", info.UTCSaveTime.ToString());
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
            }
            catch (Exception) { }
        }

        public static bool IsEqualToCStringA(string str)
        {
            // True when converting to an ASCII C string leaves the text unchanged, that is, when
            // it has no characters that conversion alters.
            return PostProcess.ModifyToCStringA(str).Equals(str);
        }

        #endregion

        #region Event handlers of UI

        /// <summary>
        /// Keeps scene activity, the last active windows, the toolbox and the ActiveDocument
        /// binding in step with the docking manager. A document without a Name is not tracked, but
        /// the toolbox still updates.
        /// </summary>
        private void dockingManager_ActiveDocumentChanged(object sender, EventArgs e)
        {
            if (dockingManager.ActiveDocument != null &&  dockingManager.ActiveDocument.Name != null)
            {
                StructureWindow structureWin = dockingManager.ActiveDocument as StructureWindow;
                
                if (structureWin != null)
                {
                    foreach (StructureWindow win in structureWindows)
                    {
                        // Only the newly active scene is marked active. All scenes redraw so that
                        // the inactive ones update their look.
                        win.Scene.IsActive = win == structureWin;
                        win.Redraw(false, true);
                    }
                    lastActiveStructureWindow = structureWin;
                }

                DiagramWindow diagramWin = dockingManager.ActiveDocument as DiagramWindow;
                if (diagramWin != null)
                {
                    lastActiveDiagramWindow = diagramWin;
                }
            }
            updateStructureToolboxWindow();
            OnPropertyChanged("ActiveDocument");
        }

        /// <summary>
        /// The first point where layouts can be restored. The mode layout is applied, then Loaded
        /// is raised, which can start a deferred analysis.
        /// </summary>
        private void dockingManager_Loaded(object sender, RoutedEventArgs e)
        {
            SetLayoutAccordingToProgramMode();
            if (Loaded != null)
            {
                Loaded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Bookkeeping for any closed document: forget it as last active, dispose its view model,
        /// close its scene control and remove it from its list. Only documents are hooked in
        /// createNewDocument, so tool windows never reach this handler.
        /// </summary>
        private void onDocumentClosed(object sender, EventArgs e)
        {
            DocumentContent doc = sender as DocumentContent;
    
            if (doc == lastActiveStructureWindow)
            {
                lastActiveStructureWindow = null;
            }
            if (doc == lastActiveDiagramWindow)
            {
                lastActiveDiagramWindow = null;
            }

            if (doc != null)
            {
                disposeDataContextOf(doc);

                StructureWindow structure = doc as StructureWindow;
                if (structure != null)
                {
                    structure.structureView.SceneControl.OnClose();
                    structureWindows.Remove(structure);
                }

                DiagramWindow diagram = doc as DiagramWindow;
                if (diagram != null)
                {
                    diagramWindows.Remove(diagram);
                }


                if (doc is InputWindow)
                {
                    inputWindow = null;
                }
            }
            // Once the last document is closed, the active document is cleared so toolbox and
            // bindings stop pointing at a closed window.
            if (dockingManager.Documents.Count == 0)
            {
                dockingManager.ActiveDocument = null;
            }

            if (structureWindows.Count == 0)
            {
                updateStructureToolboxWindow();
            }
        }

        private void dockingManager_DeserializationCallback(object sender, DeserializationCallbackEventArgs e)
        {
            // AvalonDock calls this for each content name stored in a layout file. The window is
            // rebuilt from its name alone. An unknown name yields null content.
            ManagedContent win = createNewWindow(e.Name);
            e.Content = win;
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged on the calling thread.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Takes a lambda such as () =&gt; ProjectName and passes the member name found by
        /// Member.Name.
        /// </summary>
        protected void OnPropertyChanged(Expression<Func<object>> property)
        {
            OnPropertyChanged(Member.Name(property));
        }

        #endregion

        #region IDisposable
        
        /// <summary> Dispose of all data depending on instance of <see cref="WindowManager"/>.</summary>
        public void Dispose()
        {
            // Final teardown. The project is cleared without a save prompt and Execution is
            // released, then the post-process objects of scenes that are still open are disposed.
            clearProject(disposing: true);
            disposeAllPostProcessObjects();
        }

        /// <summary>
        /// Only scenes with a post-process object are touched, and the windows themselves stay
        /// open.
        /// </summary>
        private void disposeAllPostProcessObjects()
        {
            foreach (StructureWindow structureWindow in structureWindows)
            {
                if (structureWindow.Scene.PostProcessObject != null)
                {
                    structureWindow.Scene.PostProcessObject.Dispose();
                }
            }
        }

        #endregion
    }
}
