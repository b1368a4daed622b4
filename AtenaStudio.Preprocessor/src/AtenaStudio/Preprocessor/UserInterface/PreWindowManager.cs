/*
 * Coordinates the docked panels and dialogs of the preprocessor window through a single static
 * Instance, which the constructor sets. Panel view models are created on demand by type, tracked
 * in Anchorables and focused by setting IsVisible and IsSelected. Layouts are restored by
 * XmlLayoutSerializer, whose callback rebuilds each panel from its ContentId after closeAll has
 * emptied the list. ShowDialog closes the dialog it last opened before building the next one. The
 * constructor wires static command, script and selection events to viewport redraws and loads the
 * recent-project and recent-import lists; Initialize is then expected to load the default layout.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.T3d;
using AtenaStudio.Preprocessor.ViewModel;
using AvalonDock;
using AvalonDock.Layout;
using AvalonDock.Layout.Serialization;
using AtenaStudio.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Derives from ObservableObject, whose RaisePropertyChanged notifies bindings when
    /// ActiveDocument or Anchorables change; Dispose(bool) is overridden to detach the two named
    /// static event handlers.
    /// </summary>
    public class PreWindowManager : ObservableObject
    {
        #region Properties

        /// <summary>
        /// Assigned as the first step of the constructor, so the most recently constructed manager
        /// is the one reached here; getModelViewVM also reads Anchorables through this property
        /// rather than through this.
        /// </summary>
        public static PreWindowManager Instance { get; private set; }

        /// <summary>
        /// !!!Important instance variable. Do not use private fields or properties getters!!!
        /// </summary>
        private DockingManager dockingManager;

        /// <summary>
        /// !!! Important instance variable. Do not use property getter! Use local - same as dockingManager!!!
        /// </summary>
        private MainMenuViewModel mainMenuVM;

        /// <summary>
        /// !!! Important instance variable. Do not use property getter! Use local - same as dockingManager!!!
        /// </summary>
        private ToolbarsTabViewModel toolbarsTabVM;

        /// <summary>
        /// !!! Important instance variable. Do not use property getter! Use local - same as dockingManager!!!
        /// </summary>
        private CommandLineViewModel commandLineVM;

        /// <summary>
        /// !!! Important instance variable. Do not use property getter! Use local - same as dockingManager!!!
        /// </summary>
        private CursorCoordinatesViewModel cursorCoordinatesVM;

        /// <summary>
        /// !!! Important instance variable. Do not use property getter! Use local - same as dockingManager!!!
        /// </summary>
        private SnapsViewModel snapsVM;

        /// <summary>
        /// The viewport that was active before the current document, captured by the ActiveDocument
        /// setter when a viewport loses focus. GetReferencedModelViewVM falls back to it and
        /// updateModelViewIcons refreshes its icon; closeAll resets it to null.
        /// </summary>
        private ModelViewViewModel previousModelViewVM;

        /// <summary>
        /// This and the following panel fields each hold one instance per panel kind.
        /// createAnchorableWindow disposes the held instance before it builds a replacement and
        /// stores the new one here. Viewports are not kept in a field; they live only in
        /// Anchorables.
        /// </summary>
        private DebugViewerViewModel debugViewerVM;

        private InpPreviewViewModel inputPreviewVM;

        private SourceViewModel sourceVM;

        private ElementsTreeViewModel elementsTreeVM;

        private ProjectTreeViewModel projectTreeVM;

        private CollectionViewModel collectionVM;

        private LayersViewModel layersVM;

        private T3dGlobalOptionsViewModel t3dGlobalOptionsVM;

        private FEMeshSettingsViewModel feMeshSettingsVM;

        private T3dMsgViewModel t3dMsgVM;

        private T3dErrViewModel t3dErrVM;

        private T3dOutViewModel t3dOutVM;

        private ActiveCommandSettingsViewModel activeCommandSettingsVM;

        private ScriptWindowViewModel scriptWindowVM;

        /// <summary>
        /// True while Initialize or Clear runs. createWindow reads it so that viewports restored
        /// from a ContentId such as ModelView_2 skip LoadPreSceneFromProjectFile while the flag is
        /// raised.
        /// </summary>
        private bool initializing;

        /// <summary>
        /// Every open panel, viewports included. The layout callback appends to it, and closeAll
        /// disposes and clears it before a layout is deserialized.
        /// </summary>
        private ObservableCollection<AnchorableViewModel> anchorables;

        private AnchorableViewModel activeDocument;

        /// <summary>
        /// The window most recently opened by ShowDialog. It is cleared by CloseShownDialog, by the
        /// next ShowDialog, or by Dialog_Closed, but only when the window's DataContext is
        /// IDisposable.
        /// </summary>
        private Window shownDialog;

        /// <summary>
        /// Records the DialogTypes value of the last dialog that ShowDialog actually displayed.
        /// </summary>
        private DialogTypes shownDialogType;

        /// <summary>
        /// These getters expose the panel fields as they stand: null until the panel is first
        /// built, and afterwards the last instance created, which stays referenced even after
        /// CloseAnchorableWindow has disposed it.
        /// </summary>
        public DebugViewerViewModel DebugViewerVM
        {
            get { return debugViewerVM; }
        }

        public InpPreviewViewModel InputPreviewVM
        {
            get { return inputPreviewVM; }
        }

        public SourceViewModel SourceVM
        {
            get { return sourceVM; }
        }

        public ElementsTreeViewModel ElementsTreeVM
        {
            get { return elementsTreeVM; }
        }

        public CollectionViewModel CollectionVM
        {
            get { return collectionVM; }
        }

        public MainMenuViewModel MainMenuVM
        {
            get { return mainMenuVM; }
        }

        public ToolbarsTabViewModel ToolbarsTabVM
        {
            get { return toolbarsTabVM; }
        }

        public CommandLineViewModel CommandLineVM
        {
            get { return commandLineVM; }
        }

        public CursorCoordinatesViewModel CursorCoordinatesVM
        {
            get { return cursorCoordinatesVM; }
        }

        public ActiveCommandSettingsViewModel ActiveCommandSettingsVM
        {
            get { return activeCommandSettingsVM; }
        }

        public SnapsViewModel SnapsVM
        {
            get { return snapsVM; }
        }

        public ScriptWindowViewModel ScriptWindowVM
        {
            get { return scriptWindowVM; }
        }

        public LayersViewModel LayersVM
        {
            get { return layersVM; }
        }

        public FEMeshSettingsViewModel FEMeshSettingsVM
        {
            get { return feMeshSettingsVM; }
        }

        public T3dGlobalOptionsViewModel T3dGlobalOptionsVM
        {
            get { return t3dGlobalOptionsVM; }
        }

        /// <summary>
        /// The setter does nothing when the same object is assigned again. Otherwise it remembers
        /// an outgoing viewport before assigning, so updateModelViewIcons can refresh both the old
        /// and the new viewport. UpdateFEMeshSettings also sees the new document through
        /// GetReferencedModelViewVM.
        /// </summary>
        public AnchorableViewModel ActiveDocument
        {
            get { return activeDocument; }
            set
            {
                if (activeDocument != value)
                {
                    // Only a viewport is remembered. Switching from a viewport to, say, the Layers
                    // panel keeps that viewport as previousModelViewVM, so viewport commands still
                    // have a target.
                    if (activeDocument is ModelViewViewModel)
                    {
                        previousModelViewVM = activeDocument as ModelViewViewModel;
                    }

                    activeDocument = value;
                    // Runs after the assignment, so the mesh-settings panel follows the newly
                    // referenced viewport rather than the one just left.
                    UpdateFEMeshSettings();
                    updateModelViewIcons();

                    RaisePropertyChanged("ActiveDocument");
                }
            }
        }

        public ObservableCollection<AnchorableViewModel> Anchorables
        {
            get { return anchorables; }
            set
            {
                // Replacing the collection notifies bindings only when a different instance is
                // assigned.
                if (anchorables != value)
                {
                    anchorables = value;
                    RaisePropertyChanged("Anchorables");
                }
            }
        }

        /// <summary>
        /// A lazy filter over Anchorables that is re-evaluated on each enumeration, so it always
        /// reflects the current list.
        /// </summary>
        public IEnumerable<ModelViewViewModel> AllViewports
        {
            get { return Anchorables.OfType<ModelViewViewModel>(); }
        }

        /// <summary>
        /// Each dialog property below is set by ShowDialog and reset to null by a Closed handler
        /// that ShowDialog attaches. The IsOpen properties therefore mean that a window of that
        /// type is open.
        /// </summary>
        public AboutDialog AboutDialog { get; private set; }

        public TaskDialog TaskDialog { get; private set; }

        public LoadCaseDialog LoadCaseDialog { get; private set; }

        public ConstructionProcessDialog ConstructionProcessDialog { get; private set; }

        public SelectionDialog SelectionDialog { get; private set; }

        public SolutionParametersDialog SolutionParametersDialog { get; private set; }

        public MonitorDialog MonitorDialog { get; private set; }

        public ProfileDialog ProfileDialog { get; private set; }

        public MessagesWindow MessagesDialog { get; private set; }

        public BoundaryConditionsDialog BoundaryConditionsDialog { get; private set; }

        public CustomCommandWindow AtenaCustomCommandDialog { get; private set; }

        public ScriptWindow ScriptDialog { get; private set; }

        public UserPreferencesDialog UserPreferencesDialog { get; private set; }

        public ProjectSettingsDialog ProjectSettingsDialog { get; private set; }

        public ViewportsSettingsDialog ViewportsSettingsDialog { get; private set; }

        public BETypeDialog BETypeDialog { get; private set; }

        public RETypeDialog RETypeDialog { get; private set; }

        public SpringTypeDialog SpringTypeDialog { get; private set; }

        public InterfaceTypeDialog InterfaceTypeDialog { get; private set; }

        public FEMeshSizeParamsDialog FEMeshSizeParamsDialog { get; private set; }

        public FEMeshTypeParamsDialog FEMeshTypeParamsDialog { get; private set; }

        public FEMeshAdvancedParamsDialog FEMeshAdvancedParamsDialog { get; private set; }

        public FEMeshExtrusionParamsDialog FEMeshExtrusionParamsDialog { get; private set; }

        public bool AboutDialogIsOpen
        {
            get { return AboutDialog != null; }
        }

        public bool TaskDialogIsOpen
        {
            get { return TaskDialog != null; }
        }

        public bool LoadCaseDialogIsOpen
        {
            get { return LoadCaseDialog != null; }
        }

        public bool ConstructionProcessDialogIsOpen
        {
            get { return ConstructionProcessDialog != null; }
        }

        public bool SolutionParametersDialogIsOpen
        {
            get { return SolutionParametersDialog != null; }
        }

        public bool MonitorDialogIsOpen
        {
            get { return MonitorDialog != null; }
        }

        public bool BoundaryConditionsDialogIsOpen
        {
            get { return BoundaryConditionsDialog != null; }
        }

        public bool AtenaCustomCommandDialogIsOpen
        {
            get { return AtenaCustomCommandDialog != null; }
        }

        public bool ScriptDialogIsOpen
        {
            get { return ScriptDialog != null; }
        }

        public bool ProjectSettingsDialogIsOpen
        {
            get { return ProjectSettingsDialog != null; }
        }

        public bool ViewportsSettingsDialogIsOpen
        {
            get { return ViewportsSettingsDialog != null; }
        }

        public bool UserPreferencesDialogIsOpen
        {
            get { return UserPreferencesDialog != null; }
        }

        public bool MessagesDialogIsOpen
        {
            get { return MessagesDialog != null; }
        }

        public bool BETypeDialogIsOpen
        {
            get { return BETypeDialog != null; }
        }

        public bool RETypeDialogIsOpen
        {
            get { return RETypeDialog != null; }
        }

        public bool SpringTypeDialogIsOpen
        {
            get { return SpringTypeDialog != null; }
        }

        public bool InterfaceTypeDialogIsOpen
        {
            get { return InterfaceTypeDialog != null; }
        }

        /// <summary>
        /// Combines only the About, UserPreferences, ProjectSettings and Script dialog checks; the
        /// other dialogs do not affect this result.
        /// </summary>
        public bool SomeNonModalDialogIsOpen
        {
            get
            {
                return AboutDialogIsOpen
                       || UserPreferencesDialogIsOpen
                       || ProjectSettingsDialogIsOpen
                       || ScriptDialogIsOpen;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Sets Instance before anything else, then stores the docking manager and toolbar view
        /// model. It creates the command line, cursor coordinates, snaps and main menu view models
        /// immediately; the other panel view models stay null until a layout or
        /// ShowAnchorableWindow builds them.
        /// </summary>
        public PreWindowManager(DockingManager dockingManager, ToolbarsTabViewModel toolbarsTabVM)
        {
            Instance = this;

            this.dockingManager = dockingManager;
            this.toolbarsTabVM = toolbarsTabVM;

            anchorables = new ObservableCollection<AnchorableViewModel>();
            commandLineVM = new CommandLineViewModel();
            cursorCoordinatesVM = new CursorCoordinatesViewModel();
            snapsVM = new SnapsViewModel();
            mainMenuVM = new MainMenuViewModel();

            activeDocument = null;
            previousModelViewVM = null;
            shownDialog = null;

            // A command's ForceToRedraw redraws every viewport, still subject to the
            // CanRedrawViewports check inside RedrawAllViewports.
            BaseCommand.ForceToRedraw += (s, e) =>
            {
                RedrawAllViewports();
            };

            // When an interactive command exits, the command-settings panel is reset to None if it
            // exists, the command line is escaped, and focus moves to the Layers panel.
            // FocusAnchorableWindow ignores null, so this is harmless before the Layers panel
            // exists.
            InteractiveCommand.WasExited += (s, e) =>
            {
                if (ActiveCommandSettingsVM != null)
                {
                    ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.None);
                }

                if (CommandLineVM != null)
                {
                    CommandLineVM.Escape();
                }

                FocusAnchorableWindow(layersVM);
            };

            // After a script runs, beam data is rebuilt for every GmSimpleCurve, followed by one
            // redraw. This happens only if an executed command's type name starts with
            // ElementGeometry, or the element-type main-type change command was among the executed
            // commands.
            ScriptManager.Instance.ScriptWasExecuted += () =>
            {
                if (ScriptManager.Instance.ExecutedCommands.Any(c => c.GetType().Name.StartsWith("ElementGeometry"))
                    || ScriptManager.Instance.ExecutedCommands.Contains(ElementTypeMainTypeChangeCommand.Instance))
                {
                    foreach (GmSimpleCurve curve in DataCenter.Instance.GmCurves.OfType<GmSimpleCurve>())
                        curve.SetupBeamBODataAndRBOs();

                    RedrawAllViewports();
                }
            };

            // On a selection change in the collection grid, the active interactive command is told
            // first. The handler then warns when the newly added geometries are of kinds hidden in
            // every viewport, and finally refreshes the select-all switch and redraws.
            CollectionUserControl.SelectedRowsChanged += (addedItems) =>
            {
                if (ActiveState.ActiveInteractiveCommand != null)
                {
                    ActiveState.ActiveInteractiveCommand.RaiseGeometrySelectionWasChanged();
                }
                if (addedItems != null && addedItems.Count > 0)
                {
                    var viewports = Anchorables.OfType<ModelViewViewModel>();
                    // The warning is checked only when at least one viewport is open. All over an
                    // empty sequence is true, so without this guard every kind would be reported
                    // as hidden.
                    if (viewports.Count() > 0)
                    {
                        var geometries = addedItems.OfType<GmObject>();
                        List<string> hiddenKinds = new List<string>();
                        if (geometries.Any(g => g.GmObjectType == GmObjectType.Point))
                        {
                            // A kind counts as hidden only when every viewport hides it; one
                            // viewport showing points is enough to drop "points". For example,
                            // selecting a point and a curve with ShowPoints off in both viewports
                            // but ShowCurves on in one gives hiddenKinds = ["points"].
                            if (viewports.All(mv => !mv.PreScene.Settings.ShowPoints))
                            {
                                hiddenKinds.Add("points");
                            }
                        }
                        if (geometries.Any(g => g.GmObjectType == GmObjectType.Curve))
                        {
                            if (viewports.All(mv => !mv.PreScene.Settings.ShowCurves))
                            {
                                hiddenKinds.Add("curves");
                            }
                        }
                        if (geometries.Any(g => g.GmObjectType == GmObjectType.Surface))
                        {
                            if (viewports.All(mv => !mv.PreScene.Settings.ShowSurfaces))
                            {
                                hiddenKinds.Add("surfaces");
                            }
                        }
                        if (geometries.Any(g => g.GmObjectType == GmObjectType.Solid))
                        {
                            if (viewports.All(mv => !mv.PreScene.Settings.ShowSolids))
                            {
                                hiddenKinds.Add("solids");
                            }
                        }
                        if (geometries.Any(g => g.GmObjectType == GmObjectType.Interface2d))
                        {
                            if (viewports.All(mv => !mv.PreScene.Settings.ShowInterfaces2d))
                            {
                                hiddenKinds.Add("interfaces 2d");
                            }
                        }
                        if (geometries.Any(g => g.GmObjectType == GmObjectType.Interface3d))
                        {
                            if (viewports.All(mv => !mv.PreScene.Settings.ShowInterfaces3d))
                            {
                                hiddenKinds.Add("interfaces 3d");
                            }
                        }
                        // The kinds are joined by ToStringSeparatedByComma, and the same joined
                        // text fills both {0} slots, in the title and in the message body.
                        if (hiddenKinds.Count > 0)
                        {
                            string msg = hiddenKinds.ToArray().ToStringSeparatedByComma();
                            MessageBoxStd.Show(MessageType.Information,
                                string.Format("Hidden {0} in all viewports", msg),
                                string.Format("Selected {0} are invisible, because all viewports have {0} hidden.", msg));
                        }
                    }
                }
                // These two lines run on every selection change, including one where nothing was
                // added.
                CollectionVM.UpdateSelectAllSwitch();
                RedrawAllViewports();
            };

            // These handlers are named methods rather than lambdas so that Dispose can unsubscribe
            // them.
            GmObject.NameWasChanged += GmObject_NameWasChanged;
            UndoableCommand.UndoRedoDone += UndoableCommand_UndoRedoDone;

            // The recent-file lists are read during construction, before Initialize loads any
            // layout.
            LoadRecentProjects();
            LoadRecentImports();
        }

        #endregion

        #region Windows dialog methods

        /// <summary>
        /// Loads the default layout file with initializing raised, so restored numbered viewports
        /// get empty scenes instead of reading from a project file. If that file does not exist,
        /// LoadLayout leaves the panel list unchanged. Snap properties are then refreshed.
        /// </summary>
        public void Initialize()
        {
            initializing = true;
            LoadLayout(AppFoldersHelper.DefaultLayoutPath);

            if (SnapsVM != null)
            {
                SnapsVM.UpdateAllProperties();
            }

            initializing = false;
        }

        /// <summary>
        /// Resets the window state for a fresh project. It updates material menu visibility,
        /// empties and closes the input preview, drops the three T3d logs, disposes the
        /// post-process objects of all viewports, and marks rendering properties for update.
        /// initializing is held for the duration.
        /// </summary>
        public void Clear()
        {
            initializing = true;

            MainMenuVM.UpdateMaterialsVisibility();

            if (InputPreviewVM != null)
            {
                // The text is cleared before CloseCommand runs, so the preview carries no old
                // content if it is shown again.
                InputPreviewVM.Text = null;
                InputPreviewVM.CloseCommand.Execute(null);
            }

            T3dManager.Instance.MsgLog = null;
            T3dManager.Instance.ErrLog = null;
            T3dManager.Instance.OutLog = null;

            DisposeAllPostProcessObjects();
            UpdateAllRenderingProperties();

            initializing = false;
        }

        /// <summary>
        /// Only sets a flag on each viewport's scene settings; nothing is redrawn here, so callers
        /// need a redraw afterwards to see the change.
        /// </summary>
        public void UpdateAllRenderingProperties()
        {
            var modelViews = Anchorables.OfType<ModelViewViewModel>();

            foreach (var modelView in modelViews)
            {
                modelView.PreScene.Settings.NeedToUpdateRenderingProperties = true;
            }
        }

        /// <summary>
        /// Opens the standard panel set. The viewport comes first because createAnchorableWindow
        /// builds FEMeshSettings only when GetReferencedModelViewVM finds a viewport; without one,
        /// that panel is skipped. Layers is focused last, so it ends up as the selected panel.
        /// </summary>
        private void initializeVMs()
        {
            ShowAnchorableWindow(AnchorableWindows.ModelView);

            ShowAnchorableWindow(AnchorableWindows.ProjectTree);
            ShowAnchorableWindow(AnchorableWindows.Elements);
            ShowAnchorableWindow(AnchorableWindows.T3dGlobalOptions);
            ShowAnchorableWindow(AnchorableWindows.Collection);
            ShowAnchorableWindow(AnchorableWindows.T3dOut);
            ShowAnchorableWindow(AnchorableWindows.T3dMsg);
            ShowAnchorableWindow(AnchorableWindows.T3dErr);
            ShowAnchorableWindow(AnchorableWindows.FEMeshSettings);
            ShowAnchorableWindow(AnchorableWindows.Layers);
        }

        public void ShowAnchorableWindow(AnchorableWindows type)
        {
            // When no viewport exists this branch creates and adds a new one through
            // CreateModelViewVM.
            if (type == AnchorableWindows.ModelView)
            {
                // If any viewport is open, a ModelView request just focuses the referenced one and
                // creates nothing.
                ModelViewViewModel vm = GetReferencedModelViewVM();

                if (vm != null)
                {
                    FocusAnchorableWindow(vm);
                    return;
                }

                FocusAnchorableWindow(CreateModelViewVM());
            }
            else
            {
                // Every other kind is kept at most once in Anchorables, matched by Type. An
                // existing instance is refocused. A null from createAnchorableWindow, which is the
                // FEMeshSettings case with no viewport open, adds and focuses nothing.
                var tmpVm = Anchorables.FirstOrDefault(t => t.Type == type);
                if (tmpVm == null)
                {
                    tmpVm = createAnchorableWindow(type);
                    if (tmpVm == null)
                        return;

                    Anchorables.Add(tmpVm);
                }

                FocusAnchorableWindow(tmpVm);
            }
        }

        /// <summary>
        /// Closes the previously shown dialog, then builds the window for the requested type. Most
        /// types get two Closed handlers: Dialog_Closed, which disposes an IDisposable view model,
        /// and a lambda that nulls the matching property. It then sets DataContext, Owner and
        /// ShowInTaskbar and shows the window modally or modelessly.
        /// </summary>
        public void ShowDialog(DialogTypes type, bool isModal, object viewModel,
            UserControl innerControl1 = null, UserControl innerControl2 = null)
        {
            if (shownDialog != null)
            {
                // Closing the old window runs its Closed handlers, which null its dialog property
                // and may dispose its view model before the new dialog is built.
                shownDialog.Close();
                shownDialog = null;
            }

            switch (type)
            {
                #region SelectTypeDialogs
                // Each case casts viewModel with as, so a view model of the wrong type gives the
                // window a null DataContext rather than an exception.
                case DialogTypes.BEType:
                    {
                        shownDialog = BETypeDialog = new BETypeDialog();
                        BETypeDialog.Closed += Dialog_Closed;
                        BETypeDialog.Closed += (s, e) =>
                        {
                            BETypeDialog = null;
                        };
                        BETypeDialog.DataContext = viewModel as BETypeViewModel;
                        break;
                    }
                case DialogTypes.REType:
                    {
                        shownDialog = RETypeDialog = new RETypeDialog();
                        RETypeDialog.Closed += Dialog_Closed;
                        RETypeDialog.Closed += (s, e) =>
                        {
                            RETypeDialog = null;
                        };
                        RETypeDialog.DataContext = viewModel as RETypeViewModel;
                        break;
                    }
                case DialogTypes.SpringType:
                    {
                        shownDialog = SpringTypeDialog = new SpringTypeDialog();
                        SpringTypeDialog.Closed += Dialog_Closed;
                        SpringTypeDialog.Closed += (s, e) =>
                        {
                            SpringTypeDialog = null;
                        };
                        SpringTypeDialog.DataContext = viewModel as SpringTypeViewModel;
                        break;
                    }
                case DialogTypes.InterfaceType:
                    {
                        shownDialog = InterfaceTypeDialog = new InterfaceTypeDialog();
                        InterfaceTypeDialog.Closed += Dialog_Closed;
                        InterfaceTypeDialog.Closed += (s, e) =>
                        {
                            InterfaceTypeDialog = null;
                        };
                        InterfaceTypeDialog.DataContext = viewModel as InterfaceTypeViewModel;
                        break;
                    }
                #endregion
                #region FEMesh parameters dialogs
                case DialogTypes.FEMeshSizeParams:
                    {
                        shownDialog = FEMeshSizeParamsDialog = new FEMeshSizeParamsDialog();
                        FEMeshSizeParamsDialog.Closed += Dialog_Closed;
                        FEMeshSizeParamsDialog.Closed += (s, e) =>
                        {
                            FEMeshSizeParamsDialog = null;
                        };
                        FEMeshSizeParamsDialog.DataContext = viewModel as FEMeshSizeParamsViewModel;
                        break;
                    }
                case DialogTypes.FEMeshTypeParams:
                    {
                        shownDialog = FEMeshTypeParamsDialog = new FEMeshTypeParamsDialog();
                        FEMeshTypeParamsDialog.Closed += Dialog_Closed;
                        FEMeshTypeParamsDialog.Closed += (s, e) =>
                        {
                            FEMeshTypeParamsDialog = null;
                        };
                        FEMeshTypeParamsDialog.DataContext = viewModel as FEMeshTypeParamsViewModel;
                        break;
                    }
                case DialogTypes.FEMeshAdvancedParams:
                    {
                        shownDialog = FEMeshAdvancedParamsDialog = new FEMeshAdvancedParamsDialog();
                        FEMeshAdvancedParamsDialog.Closed += Dialog_Closed;
                        FEMeshAdvancedParamsDialog.Closed += (s, e) =>
                        {
                            FEMeshAdvancedParamsDialog = null;
                        };
                        FEMeshAdvancedParamsDialog.DataContext = viewModel as FEMeshAdvancedParamsViewModel;
                        break;
                    }
                case DialogTypes.FEMeshExtrusionParams:
                    {
                        shownDialog = FEMeshExtrusionParamsDialog = new FEMeshExtrusionParamsDialog();
                        FEMeshExtrusionParamsDialog.Closed += Dialog_Closed;
                        FEMeshExtrusionParamsDialog.Closed += (s, e) =>
                        {
                            FEMeshExtrusionParamsDialog = null;
                        };
                        FEMeshExtrusionParamsDialog.DataContext = viewModel as FEMeshExtrusionParamsViewModel;
                        break;
                    }
                #endregion
                case DialogTypes.Task:
                    {
                        // Unlike most cases, task.Function is read directly, so this type needs a
                        // non-null AmTaskViewModel.
                        AmTaskViewModel task = viewModel as AmTaskViewModel;
                        shownDialog = TaskDialog = new TaskDialog();
                        TaskDialog.Closed += Dialog_Closed;
                        TaskDialog.Closed += (s, e) =>
                        {
                            TaskDialog = null;
                        };
                        TaskDialog.DataContext = task;
                        TaskDialog.graphView.Function = task.Function;

                        // The optional inner control fills the task's settings area; when none is
                        // given, that area is collapsed instead of being left empty.
                        if (innerControl1 != null)
                        {
                            TaskDialog.Settings.Content = innerControl1;
                        }
                        else
                        {
                            TaskDialog.Settings.Visibility = Visibility.Collapsed;
                        }
                        break;
                    }
                case DialogTypes.LoadCase:
                    {
                        shownDialog = LoadCaseDialog = new LoadCaseDialog();
                        LoadCaseDialog.Closed += Dialog_Closed;
                        LoadCaseDialog.Closed += (s, e) =>
                        {
                            LoadCaseDialog = null;
                        };
                        LoadCaseDialog.DataContext = viewModel as AmLoadCaseViewModel;
                        break;
                    }
                case DialogTypes.ConstructionProcess:
                    {
                        shownDialog = ConstructionProcessDialog = new ConstructionProcessDialog();
                        ConstructionProcessDialog.Closed += Dialog_Closed;
                        ConstructionProcessDialog.Closed += (s, e) =>
                        {
                            ConstructionProcessDialog = null;
                        };
                        ConstructionProcessDialog.DataContext = viewModel as AmConstructionProcessViewModel;
                        break;
                    }
                case DialogTypes.Selection:
                    {
                        shownDialog = SelectionDialog = new SelectionDialog();
                        SelectionDialog.Closed += Dialog_Closed;
                        SelectionDialog.Closed += (s, e) =>
                        {
                            SelectionDialog = null;
                        };
                        SelectionDialog.DataContext = viewModel as AmSelectionViewModel;
                        break;
                    }
                case DialogTypes.SolutionParameters:
                    {
                        shownDialog = SolutionParametersDialog = new SolutionParametersDialog();
                        SolutionParametersDialog.Closed += Dialog_Closed;
                        SolutionParametersDialog.Closed += (s, e) =>
                        {
                            SolutionParametersDialog = null;
                        };
                        SolutionParametersDialog.DataContext = viewModel as AmParametersViewModel;
                        break;
                    }
                case DialogTypes.Monitor:
                    {
                        shownDialog = MonitorDialog = new MonitorDialog();
                        MonitorDialog.Closed += Dialog_Closed;
                        MonitorDialog.Closed += (s, e) =>
                        {
                            MonitorDialog = null;
                        };
                        MonitorDialog.DataContext = viewModel as AmMonitorViewModel;
                        break;
                    }
                case DialogTypes.Profile:
                    {
                        shownDialog = ProfileDialog = new ProfileDialog();
                        ProfileDialog.Closed += Dialog_Closed;
                        ProfileDialog.Closed += (s, e) =>
                        {
                            ProfileDialog = null;
                        };
                        ProfileDialog.DataContext = viewModel as ParametrizedProfileViewModel;

                        // Same pattern as the task dialog: innerControl1 becomes the profile
                        // preview, or the preview container is collapsed.
                        if (innerControl1 != null)
                        {
                            ProfileDialog.PreviewContainer.Content = innerControl1;
                        }
                        else
                        {
                            ProfileDialog.PreviewContainer.Visibility = Visibility.Collapsed;
                        }
                        break;
                    }
                case DialogTypes.BoundaryConditions:
                    {
                        shownDialog = BoundaryConditionsDialog = new BoundaryConditionsDialog();
                        BoundaryConditionsDialog.Closed += Dialog_Closed;
                        BoundaryConditionsDialog.Closed += (s, e) =>
                        {
                            BoundaryConditionsDialog = null;
                        };
                        // The view model is passed uncast and then handed the dialog's condition
                        // container, so this type needs an AmConditionsViewModel.
                        BoundaryConditionsDialog.DataContext = viewModel;
                        (viewModel as AmConditionsViewModel).DataContainer = BoundaryConditionsDialog.ConditionDataContainer;
                        break;
                    }
                // The custom command, About and Messages dialogs do not subscribe Dialog_Closed.
                // Closing them neither disposes their view model nor clears shownDialog; only
                // their own property is nulled.
                case DialogTypes.AtenaCustomCommand:
                    {
                        shownDialog = AtenaCustomCommandDialog = new CustomCommandWindow();
                        AtenaCustomCommandDialog.DataContext = viewModel;
                        AtenaCustomCommandDialog.Closed += (s, e) =>
                        {
                            AtenaCustomCommandDialog = null;
                        };
                        break;
                    }
                case DialogTypes.About:
                    {
                        // The About dialog receives the main window in its constructor and gets no
                        // DataContext here.
                        shownDialog = AboutDialog = new AboutDialog(Application.Current.MainWindow);
                        AboutDialog.Closed += (s, e) =>
                        {
                            AboutDialog = null;
                        };
                        break;
                    }
                case DialogTypes.ProjectSettings:
                    {
                        // vm is dereferenced to select the requested tab, so this type needs a
                        // ProjectSettingsViewModel; a null SelectedTabName leaves the default tab.
                        ProjectSettingsViewModel vm = viewModel as ProjectSettingsViewModel;
                        shownDialog = ProjectSettingsDialog = new ProjectSettingsDialog();
                        ProjectSettingsDialog.Closed += Dialog_Closed;
                        ProjectSettingsDialog.Closed += (s, e) =>
                        {
                            ProjectSettingsDialog = null;
                        };
                        ProjectSettingsDialog.DataContext = viewModel;
                        if (vm.SelectedTabName != null)
                        {
                            ProjectSettingsDialog.SelectTabItem(vm.SelectedTabName);
                        }
                        break;
                    }
                case DialogTypes.ViewportSettings:
                    {
                        shownDialog = ViewportsSettingsDialog = new ViewportsSettingsDialog();
                        ViewportsSettingsDialog.Closed += Dialog_Closed;
                        ViewportsSettingsDialog.Closed += (s, e) =>
                        {
                            ViewportsSettingsDialog = null;
                        };
                        ViewportsSettingsDialog.DataContext = viewModel;
                        break;
                    }
                case DialogTypes.UserPreferences:
                    {
                        // Same as project settings: vm must be a UserPreferencesViewModel, and a
                        // non-null SelectedTabName preselects a tab.
                        UserPreferencesViewModel vm = viewModel as UserPreferencesViewModel;
                        shownDialog = UserPreferencesDialog = new UserPreferencesDialog();
                        UserPreferencesDialog.Closed += Dialog_Closed;
                        UserPreferencesDialog.Closed += (s, e) =>
                        {
                            UserPreferencesDialog = null;
                        };
                        UserPreferencesDialog.DataContext = viewModel;
                        if (vm.SelectedTabName != null)
                        {
                            UserPreferencesDialog.SelectTabItem(vm.SelectedTabName);
                        }
                        break;
                    }
                case DialogTypes.Messages:
                    {
                        shownDialog = MessagesDialog = new MessagesWindow();
                        MessagesDialog.DataContext = viewModel;
                        MessagesDialog.Closed += (s, e) =>
                        {
                            MessagesDialog = null;
                        };
                        break;
                    }
                default:
                    {
                        // An unknown type throws after any previous dialog has already been
                        // closed, so the caller is left with no dialog shown.
                        throw new ArgumentOutOfRangeException("type");
                    }
            }

            if (shownDialog != null)
            {
                // Every case above assigns shownDialog, so any type that reaches this point is
                // shown and recorded.
                shownDialogType = type;

                // Owning the dialog by the main window keeps it above that window, and
                // ShowInTaskbar false keeps it off the taskbar.
                shownDialog.Owner = Application.Current.MainWindow;
                shownDialog.ShowInTaskbar = false;
                if (isModal)
                {
                    // ShowDialog blocks until the window closes, and its Closed handlers have run
                    // by then; code after a modal call can find the dialog property already null.
                    shownDialog.ShowDialog();
                }
                else
                {
                    shownDialog.Show();
                }
            }
        }

        /// <summary>
        /// Closing fires the window's Closed handlers, which clear its dialog property; shownDialog
        /// is cleared only through Dialog_Closed.
        /// </summary>
        public void CloseDialog(Window dialog)
        {
            dialog.Close();
        }

        /// <summary>
        /// Showing and selecting is all that focusing means here; a null view model is ignored.
        /// </summary>
        public void FocusAnchorableWindow(AnchorableViewModel viewModel)
        {
            if (viewModel != null)
            {
                viewModel.IsVisible = true;
                viewModel.IsSelected = true;
            }
        }

        /// <summary>
        /// Builds a new panel view model for the given kind, titled from the Layout resource
        /// strings. The previous instance of that kind is disposed first. The result is not added
        /// to Anchorables here; callers such as ShowAnchorableWindow and CreateModelViewVM do that.
        /// </summary>
        private AnchorableViewModel createAnchorableWindow(AnchorableWindows type)
        {
            AnchorableViewModel vm = null;
            switch (type)
            {
                case AnchorableWindows.ProjectTree:
                    {
                        if (projectTreeVM != null)
                        {
                            projectTreeVM.Dispose();
                        }

                        vm = projectTreeVM = new ProjectTreeViewModel(Layout.ProjectTreeTitle);
                        break;
                    }
                case AnchorableWindows.Elements:
                    {
                        if (elementsTreeVM != null)
                        {
                            elementsTreeVM.Dispose();
                        }

                        vm = elementsTreeVM = new ElementsTreeViewModel(Layout.InputData);
                        break;
                    }
                case AnchorableWindows.T3dErr:
                    {
                        if (t3dErrVM != null)
                        {
                            t3dErrVM.Dispose();
                        }

                        vm = t3dErrVM = new T3dErrViewModel(Layout.T3dErrTitle);
                        break;
                    }
                case AnchorableWindows.T3dOut:
                    {
                        if (t3dOutVM != null)
                        {
                            t3dOutVM.Dispose();
                        }

                        vm = t3dOutVM = new T3dOutViewModel(Layout.T3dOutTitle);
                        break;
                    }
                case AnchorableWindows.T3dMsg:
                    {
                        if (t3dMsgVM != null)
                        {
                            t3dMsgVM.Dispose();
                        }

                        vm = t3dMsgVM = new T3dMsgViewModel(Layout.T3dMsgTitle);
                        break;
                    }
                case AnchorableWindows.Collection:
                    {
                        if (collectionVM != null)
                        {
                            collectionVM.Dispose();
                        }

                        vm = collectionVM = new CollectionViewModel(Layout.DataTable);
                        break;
                    }
                case AnchorableWindows.Layers:
                    {
                        if (layersVM != null)
                        {
                            layersVM.Dispose();
                        }

                        vm = layersVM = new LayersViewModel(Layout.Layers);
                        break;
                    }
                case AnchorableWindows.T3dGlobalOptions:
                    {
                        if (t3dGlobalOptionsVM != null)
                        {
                            t3dGlobalOptionsVM.Dispose();
                        }

                        vm = t3dGlobalOptionsVM = new T3dGlobalOptionsViewModel(Layout.T3dGlobalOptions);
                        break;
                    }
                case AnchorableWindows.FEMeshSettings:
                    {
                        if (feMeshSettingsVM != null)
                        {
                            feMeshSettingsVM.Dispose();
                        }

                        // The mesh-settings panel is bound to the referenced viewport. With no
                        // viewport open, the field and the return value are both null; adjustTitle
                        // ignores a non-viewport kind, so the null passes through it untouched.
                        ModelViewViewModel modelViewVM = GetReferencedModelViewVM();
                        if (modelViewVM != null)
                        {
                            feMeshSettingsVM = new FEMeshSettingsViewModel(Layout.FEMeshSettings, modelViewVM);
                        }
                        else
                        {
                            feMeshSettingsVM = null;
                        }
                        vm = feMeshSettingsVM;
                        break;
                    }
                case AnchorableWindows.ModelView:
                    {
                        // Example: with viewports 1 and 3 open, the new viewport gets id 2. Its
                        // title is numbered separately by adjustTitle.
                        int availableId = findFirstAvailableIdInModelViewVMs();
                        vm = new ModelViewViewModel(Layout.View, availableId);
                        break;
                    }
                case AnchorableWindows.InpPreview:
                    {
                        if (inputPreviewVM != null)
                        {
                            inputPreviewVM.Dispose();
                        }

                        vm = inputPreviewVM = new InpPreviewViewModel(Layout.INPPreview);
                        break;
                    }
                case AnchorableWindows.DebugView:
                    {
                        if (debugViewerVM != null)
                        {
                            debugViewerVM.Dispose();
                        }

                        vm = debugViewerVM = new DebugViewerViewModel(Layout.Debug);
                        break;
                    }
                case AnchorableWindows.Source:
                    {
                        if (sourceVM != null)
                        {
                            sourceVM.Dispose();
                        }

                        vm = sourceVM = new SourceViewModel(Layout.Source);

                        // When the import file exists, its whole text is loaded and its name is
                        // appended to the title; File.Exists returns false for a null path, so no
                        // import means an empty source panel.
                        string path = ActiveState.ImportFilePath;
                        if (File.Exists(path))
                        {
                            sourceVM.Source = File.ReadAllText(path);
                            sourceVM.Title = "Source" + " (" + ActiveState.ImportFileName + ")";
                        }

                        break;
                    }
                case AnchorableWindows.ActiveCommandSettings:
                    {
                        if (activeCommandSettingsVM != null)
                        {
                            activeCommandSettingsVM.Dispose();
                        }

                        vm = activeCommandSettingsVM = new ActiveCommandSettingsViewModel(Layout.CommandSettings);
                        break;
                    }
                case AnchorableWindows.ScriptHistory:
                    {
                        if (scriptWindowVM != null)
                        {
                            scriptWindowVM.Dispose();
                        }

                        vm = scriptWindowVM = new ScriptWindowViewModel(Layout.ScriptHistory);
                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException("type");
            }

            // Only viewports get numbered titles; the other kinds keep their resource title.
            adjustTitle(vm, type);

            return vm;
        }

        /// <summary>
        /// The view model is disposed before removal. Its field, such as layersVM, still refers to
        /// it until the panel is built again.
        /// </summary>
        public void CloseAnchorableWindow(AnchorableViewModel viewModel)
        {
            viewModel.Dispose();
            Anchorables.Remove(viewModel);
        }

        /// <summary>
        /// Finds the document pane that holds the given panel by ContentId and closes every panel
        /// in that pane, optionally sparing the given one. Example: a pane with ModelView_1 and
        /// ModelView_2 and exceptThis set for ModelView_1 closes only ModelView_2. If the panel
        /// sits in no document pane, nothing is closed.
        /// </summary>
        public void CloseAllAnchorableWindows(AnchorableViewModel viewModel, bool exceptThis)
        {
            List<string> names = null;
            foreach (var pane in dockingManager.Layout.Descendents().OfType<LayoutDocumentPane>())
            {
                foreach (var child in pane.Children)
                {
                    if (child.ContentId == viewModel.ContentId)
                    {
                        // The pane's ids are copied into a list, so later removals from
                        // Anchorables do not change what is iterated. The outer loop keeps
                        // scanning, so a later matching pane would replace this list.
                        names = pane.Children.Select(ch => ch.ContentId).ToList();
                        break;
                    }
                }
            }

            if (names == null)
                return;

            foreach (var contentId in names)
            {
                if (exceptThis && viewModel.ContentId == contentId)
                {
                    continue;
                }

                var anchorable = Anchorables.FirstOrDefault(a => a.ContentId == contentId);
                anchorable.Dispose();
                Anchorables.Remove(anchorable);
            }
        }

        /// <summary>
        /// A hidden panel stays in Anchorables and is not disposed, so FocusAnchorableWindow can
        /// show it again with its state intact.
        /// </summary>
        public void HideAnchorableWindow(AnchorableViewModel viewModel)
        {
            viewModel.IsVisible = false;
        }

        public void CloseShownDialog()
        {
            if (shownDialog != null)
            {
                shownDialog.Close();
                shownDialog = null;
            }
        }

        /// <summary>
        /// The DataContext is disposed only when it is IDisposable, and shownDialog is cleared only
        /// in that case; the is check also rules out a null DataContext.
        /// </summary>
        private void Dialog_Closed(object sender, EventArgs e)
        {
            var window = sender as Window;
            if (window != null)
            {
                if (window.DataContext != null && window.DataContext is IDisposable)
                {
                    (window.DataContext as IDisposable).Dispose();
                    shownDialog = null;
                }
            }
        }

        /// <summary>
        /// Disposes and drops every panel before a layout is rebuilt. ActiveDocument is set to
        /// null last and no disposed viewport is kept as previousModelViewVM.
        /// </summary>
        private void closeAll()
        {
            foreach (AnchorableViewModel item in anchorables)
            {
                item.Dispose();
            }

            try
            {
                // Any exception from clearing the collection is swallowed, so a layout load
                // continues even if clearing fails.
                anchorables.Clear();
            }
            catch (Exception) { }

            // Assigning through the setter records the outgoing viewport, runs
            // UpdateFEMeshSettings and refreshes icons. With Anchorables already empty,
            // GetReferencedModelViewVM finds no viewport, so no mesh-settings work is done.
            ActiveDocument = null;
            previousModelViewVM = null;
        }

        #endregion

        #region ModelView

        /// <summary>
        /// Picks the viewport that commands act on: the active document if it is a viewport,
        /// otherwise the last viewport that was active while it is still open, otherwise the first
        /// viewport in the list. Returns null only when no viewport is open.
        /// </summary>
        public ModelViewViewModel GetReferencedModelViewVM()
        {
            if (ActiveDocument is ModelViewViewModel)
            {
                return ActiveDocument as ModelViewViewModel;
            }

            // previousModelViewVM keeps pointing at a viewport after it is closed (a tab's x, or the
            // layout reload of New and Open), so it is used only while it is still open.
            if (previousModelViewVM != null && Anchorables.Contains(previousModelViewVM))
            {
                return previousModelViewVM;
            }

            return Anchorables.FirstOrDefault(d => d is ModelViewViewModel) as ModelViewViewModel;
        }

        public void RedrawAllViewports(bool forceToRedraw = false, bool dontShowWaitCursor = true)
        {
            // While ActiveState.CanRedrawViewports is false, the call is a no-op and the redraw
            // request is not queued here.
            if (!ActiveState.CanRedrawViewports) return;

            // ToArray takes a snapshot, so the loop is not disturbed if Anchorables changes during
            // a redraw; both flags are passed through to each scene.
            foreach (var item in Anchorables.Where(a => a.Type == AnchorableWindows.ModelView).ToArray())
            {
                (item as ModelViewViewModel).PreScene.InvokeRedraw(forceToRedraw, dontShowWaitCursor);
            }
        }

        /// <summary>
        /// StartWaiting and EndWaiting forward to every viewport scene open at the time of the
        /// call, so they are meant to be called as a pair.
        /// </summary>
        public void StartWaiting()
        {
            foreach (var item in Anchorables.Where(a => a.Type == AnchorableWindows.ModelView))
            {
                (item as ModelViewViewModel).PreScene.StartWaiting();
            }
        }

        public void EndWaiting()
        {
            foreach (var item in Anchorables.Where(a => a.Type == AnchorableWindows.ModelView))
            {
                (item as ModelViewViewModel).PreScene.EndWaiting();
            }
        }

        /// <summary>
        /// Toggles one viewport's visibility and selects it when it becomes visible. The id must
        /// belong to an open viewport.
        /// </summary>
        public void SwitchModelViewVisibility(int id)
        {
            var vm = Anchorables.Where(a => a.Type == AnchorableWindows.ModelView).Cast<ModelViewViewModel>().FirstOrDefault(mv => mv.Id == id);
            vm.IsVisible = !vm.IsVisible;
            if (vm.IsVisible)
            {
                vm.IsSelected = true;
            }
        }

        /// <summary>
        /// Always adds a new viewport with the lowest free id and a numbered title, even when
        /// others are open; it does not focus the new viewport.
        /// </summary>
        public AnchorableViewModel CreateModelViewVM()
        {
            AnchorableViewModel viewAnchorable = createAnchorableWindow(AnchorableWindows.ModelView);
            Anchorables.Add(viewAnchorable);
            return viewAnchorable;
        }

        /// <summary>
        /// Returns null for ids of zero or below, or when no open viewport has that id; the Can
        /// methods rely on this null to return false.
        /// </summary>
        private ModelViewViewModel getModelViewVM(int id)
        {
            if (id <= 0)
            {
                return null;
            }

            var modelViews = Instance.Anchorables.Where(a => a.Type == AnchorableWindows.ModelView).Cast<ModelViewViewModel>();
            if (modelViews != null && modelViews.Count() > 0)
            {
                return modelViews.FirstOrDefault(mv => mv.Id == id);
            }

            return null;
        }

        /// <summary>
        /// Searches upward from 1 for the first id no open viewport uses. Example: with ids 1, 2
        /// and 4 open, the loop passes 1 and 2 and returns 3.
        /// </summary>
        private int findFirstAvailableIdInModelViewVMs()
        {
            int id = 1;
            var modelViews = Anchorables.Where(a => a.Type == AnchorableWindows.ModelView).Cast<ModelViewViewModel>();
            if (modelViews != null && modelViews.Count() > 0)
            {
                while (modelViews.Any(vm => vm.Id == id))
                {
                    id++;
                }
            }

            return id;
        }

        /// <summary>
        /// Called after ActiveDocument changes, so both the viewport just left and the newly active
        /// one get UpdateIconSource.
        /// </summary>
        private void updateModelViewIcons()
        {
            if (previousModelViewVM != null)
            {
                previousModelViewVM.UpdateIconSource();
            }

            if (activeDocument != null)
            {
                if (activeDocument is ModelViewViewModel)
                {
                    (activeDocument as ModelViewViewModel).UpdateIconSource();
                }
            }
        }

        /// <summary>
        /// Each viewport toolbar gets a parameterless RaisePropertyChanged, whatever that triggers
        /// in ObservableObject.
        /// </summary>
        public void UpdateModelViewToolbars()
        {
            foreach (var modelViewVM in Anchorables.OfType<ModelViewViewModel>())
            {
                modelViewVM.ToolbarViewModel.RaisePropertyChanged();
            }
        }

        #endregion

        #region Other

        public void UpdateSnapSettings()
        {
            SnapsVM.RaisePropertyChanged();
        }

        /// <summary>
        /// Returns true after finishing grid commands when the open viewports-settings or
        /// user-preferences dialog shows tab index 1. Viewports settings is checked first, and user
        /// preferences only when that dialog is closed, so an open viewports dialog on another tab
        /// returns false.
        /// </summary>
        public bool FinishSharedSettingsCommands()
        {
            if (ViewportsSettingsDialogIsOpen)
            {
                var vm = ViewportsSettingsDialog.DataContext as ViewportsSettingsViewModel;
                if (vm.ViewportsGeneralUSViewModel.SelectedTabIndex == 1) // grid tab is selected
                {
                    vm.ViewportsGeneralUSViewModel.ViewportsGridUSViewModel.FinishAllCommands();
                    return true;
                }
            }
            else if (UserPreferencesDialogIsOpen)
            {
                var vm = UserPreferencesDialog.DataContext as UserPreferencesViewModel;
                if (vm.ViewportsGeneralUSViewModel.SelectedTabIndex == 1) // grid tab is selected
                {
                    vm.ViewportsGeneralUSViewModel.ViewportsGridUSViewModel.FinishAllCommands();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing unless the referenced viewport has a loaded FE model. Otherwise it creates
        /// the mesh-settings panel if missing, rebinds it when the referenced viewport changed, or
        /// just refreshes it. It then notifies every viewport toolbar about CanShowFEModel and
        /// ShowFEModel.
        /// </summary>
        public void UpdateFEMeshSettings()
        {
            if (hasLoadedT3dModel())
            {
                if (feMeshSettingsVM == null)
                {
                    ShowAnchorableWindow(AnchorableWindows.FEMeshSettings);
                }
                else
                {
                    ModelViewViewModel modelViewVM = GetReferencedModelViewVM();
                    if (modelViewVM != null && feMeshSettingsVM.ModelViewVM != modelViewVM)
                    {
                        // Rebinding takes the place of UpdateAllProperties in this branch; the
                        // refresh runs only when the viewport is unchanged or none is found.
                        feMeshSettingsVM.ModelViewVM = modelViewVM;
                    }
                    else
                    {
                        feMeshSettingsVM.UpdateAllProperties();
                    }
                }

                foreach (var viewport in Anchorables.OfType<ModelViewViewModel>())
                {
                    viewport.ToolbarViewModel.RaisePropertyChanged(() => viewport.ToolbarViewModel.CanShowFEModel);
                    viewport.ToolbarViewModel.RaisePropertyChanged(() => viewport.ToolbarViewModel.ShowFEModel);
                }
            }
        }

        /// <summary>
        /// True only if the referenced viewport has a post scene with a post-process object and
        /// RennoVex.PostProcess reports the FE model as set.
        /// </summary>
        private bool hasLoadedT3dModel()
        {
            ModelViewViewModel vm = GetReferencedModelViewVM();
            return vm != null && vm.PostScene != null && vm.PostScene.PostProcessObject != null && RennoVex.PostProcess.FEModelIsSet();
        }

        /// <summary>
        /// Disposes each viewport's PreScene post-process object and nulls it, so repeated calls
        /// skip viewports already cleared.
        /// </summary>
        public void DisposeAllPostProcessObjects()
        {
            foreach (var modelViewVM in Anchorables.OfType<ModelViewViewModel>())
            {
                if (modelViewVM.PreScene.PostProcessObject != null)
                {
                    modelViewVM.PreScene.PostProcessObject.Dispose();
                    modelViewVM.PreScene.PostProcessObject = null;
                }
            }
        }

        /// <summary>
        /// Camera undo and redo are kept per viewport; callers are expected to check
        /// CanUndoModelView or CanRedoModelView first, since those return false for an unknown id.
        /// </summary>
        public void UndoModelView(int modelViewId)
        {
            getModelViewVM(modelViewId).PreScene.Camera.Undo();
        }

        public void RedoModelView(int modelViewId)
        {
            getModelViewVM(modelViewId).PreScene.Camera.Redo();
        }

        public bool CanUndoModelView(int modelViewId)
        {
            var vm = getModelViewVM(modelViewId);
            return vm != null && vm.PreScene.Camera.CanUndo();
        }

        public bool CanRedoModelView(int modelViewId)
        {
            var vm = getModelViewVM(modelViewId);
            return vm != null && vm.PreScene.Camera.CanRedo();
        }

        #endregion

        #region Serialization

        /// <summary>
        /// A missing file leaves the current panels untouched. Otherwise closeAll runs only after
        /// the file has been opened, and the serializer fires XmlLayout_LayoutSerializationCallback
        /// for each stored panel.
        /// </summary>
        public void LoadLayout(string path)
        {
            if (File.Exists(path))
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    closeAll();

                    XmlLayoutSerializer serializer = new XmlLayoutSerializer(dockingManager);
                    serializer.LayoutSerializationCallback += XmlLayout_LayoutSerializationCallback;
                    serializer.Deserialize(fs);
                }
            }
        }

        /// <summary>
        /// Reads the shape SaveLayout writes: element must contain a Layout child holding
        /// LayoutRoot. If either element is missing, nothing is closed or loaded.
        /// </summary>
        public void LoadLayout(XElement element)
        {
            XElement layoutElement = element.Element("Layout");
            if (layoutElement != null)
            {
                XElement rootElement = layoutElement.Element("LayoutRoot");
                if (rootElement != null)
                {
                    closeAll();

                    XmlLayoutSerializer serializer = new XmlLayoutSerializer(dockingManager);
                    serializer.LayoutSerializationCallback += XmlLayout_LayoutSerializationCallback;
                    serializer.Deserialize(rootElement.CreateReader());
                }
            }
        }

        /// <summary>
        /// Wraps the serializer's output in a Layout element, which LoadLayout(XElement) looks for
        /// as a child of the element it is given.
        /// </summary>
        public void SaveLayout(XmlWriter writer)
        {
            writer.WriteStartElement("Layout");
            XmlLayoutSerializer serializer = new XmlLayoutSerializer(dockingManager);
            serializer.Serialize(writer);
            writer.WriteEndElement();
        }

        private void XmlLayout_LayoutSerializationCallback(object sender, LayoutSerializationCallbackEventArgs e)
        {
            // Each restored layout entry is rebuilt from its ContentId and appended to
            // Anchorables, so closeAll must empty the list before deserializing or views would be
            // duplicated. An unrecognised ContentId makes createWindow return null, and that null
            // is not added to Anchorables.
            object result = createWindow(e.Model.ContentId);
            // The rebuilt view model becomes the content of the restored layout entry.
            e.Content = result;
            if (result != null)
                Anchorables.Add(result as AnchorableViewModel);
        }

        /// <summary>
        /// Accepts two ContentId forms. A name that parses whole as AnchorableWindows goes through
        /// createAnchorableWindow. A name such as ModelView_2 restores a viewport with id 2, titled
        /// Layout.View plus " 2". Any other two-part form, or a non-numeric suffix, returns null.
        /// </summary>
        private object createWindow(string contentId)
        {
            AnchorableWindows type;
            if (Enum.TryParse(contentId, out type))
            {
                return createAnchorableWindow(type);
            }

            string[] parts = contentId.Split('_');
            if (parts.Length == 2)
            {
                if (Enum.TryParse(parts[0], out type))
                {
                    if (type == AnchorableWindows.ModelView)
                    {
                        int id;
                        if (int.TryParse(parts[1], out id))
                        {
                            // This path takes the id and number from the ContentId itself,
                            // bypassing findFirstAvailableIdInModelViewVMs and adjustTitle, so
                            // restored viewports keep their saved ids.
                            ModelViewViewModel viewVM = new ModelViewViewModel(Layout.View + " " + parts[1], id);
                            if (!initializing)
                            {
                                viewVM.PreScene.LoadPreSceneFromProjectFile(id);
                            }
                            return viewVM;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Writes one Scenes element containing every open viewport's scene, in Anchorables order.
        /// </summary>
        public void SerializeScenes(XmlWriter writer)
        {
            writer.WriteStartElement("Scenes");
            foreach (var viewport in Anchorables.OfType<ModelViewViewModel>())
            {
                viewport.PreScene.Serialize(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads RecentProject elements from the roaming data folder. An entry is kept only if both
        /// attributes are present, the file still exists and analysisType parses as an
        /// AnalysisType. Any exception stops reading silently, keeping the entries already added.
        /// </summary>
        private void LoadRecentProjects()
        {
            string path = AppFoldersHelper.PreprocessorRoamingDataFolder + "\\" + ApplicationSettings.RecentProjectFilesFileName;
            if (!File.Exists(path)) return;

            try
            {
                XDocument doc = XDocument.Load(path);
                var element = doc.Element("RecentProjectsList");
                if (element != null)
                {
                    foreach (var e in element.Elements())
                    {
                        if (e.Name.ToString() == "RecentProject")
                        {
                            var filepathAttribute = e.Attribute("filepath");
                            var analysisTypeAttribute = e.Attribute("analysisType");
                            if (filepathAttribute != null && analysisTypeAttribute != null)
                            {
                                string filepath = filepathAttribute.Value;
                                AnalysisType analysisType;
                                if (File.Exists(filepath) && Enum.TryParse(analysisTypeAttribute.Value, out analysisType))
                                {
                                    DataCenter.Instance.RecentProjects.Add(filepath, analysisType);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Rewrites the whole file from RecentProjects.Reverse with two-space indentation. Write
        /// errors are swallowed, and the menu is told to re-check RecentProjectsEnabled either way.
        /// </summary>
        public void SaveRecentProjects()
        {
            string path = AppFoldersHelper.PreprocessorRoamingDataFolder + "\\" + ApplicationSettings.RecentProjectFilesFileName;
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "  ";
            try
            {
                using (XmlWriter writer = XmlWriter.Create(path, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("RecentProjectsList");
                    foreach (RecentFileRecord item in DataCenter.Instance.RecentProjects.Reverse)
                    {
                        writer.WriteStartElement("RecentProject");
                        writer.WriteAttributeString("filepath", item.FullPath);
                        // Each record is cast to RecentProjectFileRecord, so every entry in
                        // RecentProjects must be of that type.
                        writer.WriteAttributeString("analysisType", (item as RecentProjectFileRecord).AnalysisType.GetDisplayName());
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
            }
            catch (Exception) { }

            if (MainMenuVM != null) MainMenuVM.RaisePropertyChanged(() => MainMenuVM.RecentProjectsEnabled);
        }

        /// <summary>
        /// Mirrors LoadRecentProjects for imports. importType is a free string that is not
        /// validated, so the only filter is that the file still exists.
        /// </summary>
        private void LoadRecentImports()
        {
            string path = AppFoldersHelper.PreprocessorRoamingDataFolder + "\\" + ApplicationSettings.RecentImportFilesFileName;
            if (!File.Exists(path)) return;

            try
            {
                XDocument doc = XDocument.Load(path);
                var element = doc.Element("RecentImportsList");
                if (element != null)
                {
                    foreach (var e in element.Elements())
                    {
                        if (e.Name.ToString() == "RecentImport")
                        {
                            var filepathAttribute = e.Attribute("filepath");
                            var importTypeAttribute = e.Attribute("importType");
                            if (filepathAttribute != null && importTypeAttribute != null)
                            {
                                string filepath = filepathAttribute.Value;
                                string importType = importTypeAttribute.Value;
                                if (File.Exists(filepath))
                                {
                                    DataCenter.Instance.RecentImports.Add(filepath, importType);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Mirrors SaveRecentProjects for imports and then re-evaluates RecentImportsEnabled on the
        /// menu.
        /// </summary>
        public void SaveRecentImports()
        {
            string path = AppFoldersHelper.PreprocessorRoamingDataFolder + "\\" + ApplicationSettings.RecentImportFilesFileName;
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "  ";
            try
            {
                using (XmlWriter writer = XmlWriter.Create(path, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("RecentImportsList");
                    foreach (RecentFileRecord item in DataCenter.Instance.RecentImports.Reverse)
                    {
                        writer.WriteStartElement("RecentImport");
                        writer.WriteAttributeString("filepath", item.FullPath);
                        writer.WriteAttributeString("importType", (item as RecentImportFileRecord).ImportType);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
            }
            catch (Exception) { }

            if (MainMenuVM != null) MainMenuVM.RaisePropertyChanged(() => MainMenuVM.RecentImportsEnabled);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Numbers viewport titles only. It tries the base title with " 1", then " 2" and so on,
        /// until no other viewport has that title. Example: with View 1 and View 2 open, the new
        /// viewport becomes View 3; with View 1 and View 3 open, it becomes View 2.
        /// </summary>
        private void adjustTitle(AnchorableViewModel anchorable, AnchorableWindows type)
        {
            IEnumerable<AnchorableViewModel> allAnchorables = null;
            if (type == AnchorableWindows.ModelView)
            {
                allAnchorables = Anchorables.Where(d => d is ModelViewViewModel);
            }

            if (allAnchorables != null)
            {
                int suffix = 2;
                string title = anchorable.Title + " " + (suffix - 1);
                while (allAnchorables.Where(d => d != anchorable).Any(d => d.Title == title))
                {
                    title = anchorable.Title + " " + (suffix++);
                }
                anchorable.Title = title;
            }
        }

        /// <summary>
        /// A geometry rename is recorded in the script history as a GeometryNameSetCommand script
        /// built from the geometry and its new name.
        /// </summary>
        void GmObject_NameWasChanged(GmObject geometry)
        {
            string script = GeometryNameSetCommand.Instance.ToScript(
                new Tuple<GmObject, string>(geometry, geometry.Name));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }

        /// <summary>
        /// Undo or redo only marks every viewport's rendering properties for update; redrawing is
        /// left to other code.
        /// </summary>
        void UndoableCommand_UndoRedoDone()
        {
            foreach (var modelViewVM in Anchorables.OfType<ModelViewViewModel>())
            {
                modelViewVM.PreScene.Settings.NeedToUpdateRenderingProperties = true;
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Detaches the two named static handlers before the base dispose. The lambda subscriptions
        /// made in the constructor are not removed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            GmObject.NameWasChanged -= GmObject_NameWasChanged;
            UndoableCommand.UndoRedoDone -= UndoableCommand_UndoRedoDone;

            base.Dispose(disposing);
        }
        #endregion
    }
}
