using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using CALMENO.GeometryLibrary;
using System;
using System.Linq;
using System.Windows.Input;
using System.ComponentModel;
using System.IO;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;



namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// This is a static class containing the current active state of the application.
    /// </summary>
    public static class ActiveState
    {
        /// <summary>
        /// IntervalSteps is used only for generators when selecting count or offset steps
        /// </summary>
       
        public static int IntervalStepId = 0; // default

        /// <summary>
        /// Version data of the pre-processor, written into saved projects as PreVersion.
        /// </summary>
        public static AssemblyInfo AssemblyInfo { get; } = new AssemblyInfo(typeof(ActiveState).Assembly);



        /// <summary>
        /// Null when no interactive command is active or when the active one is not a CADCommand,
        /// because the "as" cast gives null instead of throwing.
        /// </summary>
        public static CADCommand ActiveCADCommand { get { return ActiveInteractiveCommand as CADCommand; } }


        /// <summary>
        /// Raised only when DataCenterLocked actually changes value. Setting the same value again
        /// raises nothing.
        /// </summary>
        public static event Action DataCenterLockedChanged;

        /// <summary>
        /// The result of opening of all three Atena application folders: the ATENA studio root folder,
        /// the ATENA studio roaming folder, and the ATENA studio local folder.
        /// </summary>
        public static ActionResult AppFoldersResult = ActionResult.Unknown;

        /// <summary>
        /// The result of the restoration action for the User Preferences (the UserPrefs.stgs file).
        /// </summary>
        public static ActionResult UserPreferencesResult = ActionResult.Unknown;

        /// <summary>
        /// The result of the restoration action for the Settings (the Settings.stgs file).
        /// </summary>
        public static ActionResult UserSettingsResult = ActionResult.Unknown;

        /// <summary>
        /// Represents the result of saving the recovering file saved by the auto save mechanism.
        /// </summary>
        public static ActionResult AutoSaveRecoverResult = ActionResult.Unknown;

        /// <summary>
        /// Represents the existence of the auto save snapshot file.
        /// </summary>
        public static bool AutoSaveSnapshotExists = false;

        /// <summary>
        /// Represents the path of (imported) file in the import folder while it is being imported.
        /// </summary>
        public static String ImportFilePath = null;

        /// <summary>
        /// Represents the name of (imported) file in the import folder while it is being imported (bare name and extension)
        /// </summary>
        public static String ImportFileName = null;

        /// <summary>
        /// Gets or sets value telling ATENA Studio preprocessor type of imported file (genigs, stpstudy, cae, dxf, comp, atenaD)
        /// </summary>
        public static String ImportFileType = null;

        /// <summary>
        /// Gets or sets value telling ATENA Studio that import is running in SilentMode (without receiving message or parameters)
        /// </summary>
        public static bool ImportSilentMode = false;

        /// <summary>
        /// Gets or sets value telling ATENA Studio that files were import silent and so need to be set to analyze/visualize mode
        /// </summary>
        public static bool ExecuteAfterImport = false;

        /// <summary>
        /// The executing command
        /// </summary>
        public static BaseCommand ExecutingCommand = null;
        /// <summary>
        /// The executing command parameter
        /// </summary>
        public static object ExecutingCommandParameter = null;

        /// <summary>
        /// Running or Deserializing
        /// command break flag
        /// </summary>
        public static bool CommandBreak = false;

        /// <summary>
        /// interactive command
        /// </summary>
        public static InteractiveCommand ActiveInteractiveCommand = null;

        /// <summary>
        /// view command
        /// </summary>
        public static ViewCommand ActiveViewCommand = null;

        /// <summary>
        /// IS DataCenter processing more points/lines for one command?
        /// </summary>
        public static bool DataCenterBatchMode = false;

        /// <summary>
        /// we don't want objects in data center to change
        /// </summary>
        private static bool _dataCenterLocked = false;
        /// <summary>
        /// While true, objects in the data center are meant to stay unchanged. Handlers of
        /// DataCenterLockedChanged run synchronously inside the setter, after the new value is
        /// stored, so they already read the new state.
        /// </summary>
        public static bool DataCenterLocked
        {
            get { return _dataCenterLocked; }
            set
            {
                // Skipping equal assignments keeps subscribers from reacting to repeated lock or
                // unlock calls that change nothing.
                if (_dataCenterLocked != value)
                {
                    _dataCenterLocked = value;
                    // The null check avoids a NullReferenceException when nobody has subscribed.
                    if (DataCenterLockedChanged != null)
                    {
                        DataCenterLockedChanged();
                    }
                }
            }
        }

        // tohle bude pro update listu materilu pri vytvoreni noveho tak aby sly hned vybrat
        /// <summary>
        /// if object w/o layer or material is added to DataCenter, if this flag is true, new item is automatically selected in data center view
        /// </summary>
        public static bool DataCenter_SaveAddedItemsToList = false;
        
        //Busy State fields
        public static event EventHandler<bool> BusyStateChanged;
        /// <summary>
        /// Only StartBusyState and StopBusyState change this flag, so it always matches the last
        /// BusyStateChanged notification.
        /// </summary>
        public static bool IsBusy { get; private set; } = false;
        private static Cursor _lastOverrideCursor = null;

        /// <summary>
        /// Shows the wait cursor for the whole application and tells listeners the busy state
        /// began. Pair it with StopBusyState, which puts back the cursor saved here.
        /// </summary>
        public static void StartBusyState()
        {
            // The cursor has to be saved before it is replaced, so StopBusyState can restore an
            // earlier override, including null, instead of always clearing it.
            _lastOverrideCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            IsBusy = true;
            // Static event, so the sender is null. The bool argument is the new busy state.
            BusyStateChanged?.Invoke(null, IsBusy);            
        }

        /// <summary>
        /// Puts back the override cursor saved by the last StartBusyState and reports that the busy
        /// state ended.
        /// </summary>
        public static void StopBusyState()
        {
            Mouse.OverrideCursor = _lastOverrideCursor;
            IsBusy = false;
            BusyStateChanged?.Invoke(null, IsBusy);            
        }

        //All ActiveState fields should be initialized here
        //Important fields are not initialized here (initialized at class initialization)
        public static void Initialize()
        {
            // Resets only the import file name and path. Every other field keeps its current value
            // across this call.
            ImportFileName = null;
            ImportFilePath = null;
        }


        /// <summary>
        /// Represents the active Idealisation object which is not specific to any Idealisation.
        /// </summary>
        /// <remarks>If the value is null, no Idealisation is active.</remarks>
        public static object Idealisation { get; set; }

        /// <summary>
        /// Represents the Scripting mode. This property represents the simplified version of the ScriptLine flag
        /// (ScriptLine != null => Scription = true). The value is either true or false.
        /// </summary>
        public static bool Scripting
        {
            // Derived from ScriptLineExecutingCommand. True exactly while a script line's command
            // is set, so there is no separate flag to keep in step.
            get
            {
                return ScriptLineExecutingCommand != null;
            }
        }

        /// <summary>
        /// Represents the state when the preprocessor isn't either in scripting, nor in importing mode.
        /// </summary>
        public static bool NotImportingDeserializingScripting
        {
            // True only when none of the three modes is on: scripting, importing or deserializing.
            // Code that should react to direct user input can check this single flag.
            get
            {
                return (!Scripting && !Importing && !Deserializing);
            }
        }

        /// <summary>
        /// Represents the logging mode. The value is either true or false.
        /// </summary>
        public static bool Logging
        {
            get
            {
                // Logging counts as on whenever a Log instance is assigned. Set Log to null to
                // turn it off.
                return Log != null;
            }
        }

        /// <summary>
        /// Specifies the current mode of ATENA studio.
        /// </summary>
        public static AtenaMode AtenaMode
        {
            get
            {
                // Read from HaspHelper on every access and never cached here, so a change there
                // shows up at once.
                return HaspHelper.AtenaMode;
            }
        }

        /// <summary>
        /// Specifies currently available analysis types.
        /// </summary>
        public static AtenaStudio.Common.AnalysisType[] AvailableAnalysisTypes
        {
            get
            {
                // Read from HaspHelper on every access and never cached here.
                return HaspHelper.AvailableAnalysisTypes;
            }
        }

        /// <summary>
        /// Specifies currently available space types.
        /// </summary>
        public static SpaceType[] AvailableSpaceTypes
        {
            get
            {
                // Read from HaspHelper on every access and never cached here.
                return HaspHelper.AvailableSpaceTypes;
            }
        }



        /// <summary>
        /// Tells whether the 3D printing license is available
        /// </summary>
        public static bool IsAvailable3dPrinting
        {
            get
            {
                // Read from HaspHelper on every access and never cached here.
                return HaspHelper.IsAvailable3dPrinting;
            }
        }

        /// <summary>
        /// If during preview vizualization of edge commands calculation is expensive (unless reflected by cursor), there is risk user will click
        /// 2 commands when showing results. This properly must be used in such commands so that commands are not allowed to be executed.
        /// </summary>
        public static bool CalculatingOnATENACloud = false;

        /// <summary>
        /// Flag if lines (and points) are shown in processing (bands parameters are used).
        /// </summary>
        public static bool IsShowAllInProcesss = false;

        /// <summary>
        /// Flag if labels are shown in processing (bands parameters are used).
        /// </summary>
        public static bool IsShowAllLabelsInProcesss = false;

        /// <summary>
        /// Flag if lines (and points) are shown in processing (bands parameters are used).
        /// </summary>
        public static bool IsSwitchSelectAllInProcess = false;

        /// <summary>
        /// Flag if LCSs are shown in processing (bands parameters are used).
        /// </summary>
        public static bool IsShowAllLCSsInProcess = false;


        /// <summary>
        /// Command that becomes not active (finalized) but is showing results only temporarily (we want him to quickly forget everything
        /// after a while... so that e.g. new search in geometry for model trees in materials does not show old data).
        /// The command is remembered in non-static field because it is necessary to periodically refresh screen.
        /// </summary>
        public static InteractiveCommand TempShowCommand = null;

        /// <summary>
        /// When showing/hiding some items all viewports were previously redrawn, because it was some strange issue. It however may
        /// slow down menu. Originally it began happening after a view cube was introduced. It might be bacause of flip_z_vector
        /// matrix, but it is easier to be ok with give some users generating bad picture in 4 viewports that to just disable all
        /// viewport re-generation ;)
        /// It should possibly be revisited in future, but the setting data in DataCenter work fine in all viewports in version 5.2.
        /// </summary>
        public static bool CanRedrawViewports = true;

        /// <summary>
        /// Does currently executed command want to draw point under cursor?
        /// </summary>
        public static bool DrawPointUnderCursor = false;

        /// <summary>
        /// Point under cursor in global CS
        /// </summary>
        public static CcPoint3d PointUnderCursor = (CcPoint3d)OpenTK.Vector3d.Zero;

        /// <summary>
        /// Point under cursor, in working LCS
        /// </summary>
        public static CcPoint3d PointUnderCursorInWorkingPlane = (CcPoint3d)OpenTK.Vector3d.Zero;

        /// <summary>
        /// When user selects point in IdealisatioSettingsTreeView on "Position" item, new point is placed on world space, when user chooses some object in geometry, old point is removed, new selected and then the previous point is placed in this object.
        /// </summary>
        public static bool AutoSwitchBetweenPlaceAndSelectPoint = false;

        /// <summary>
        /// Enter key was clicked whole drawing with CadPointRBO (when "Auto selection center position" was active) and point wasnt able place to grid place
        /// </summary>
        public static bool EnterWasPressed = false;

        /// <summary>
        /// RBO for watching edge under cursor
        /// </summary>
        public static bool DrawHighlightedRBO = false;

        /// <summary>
        /// RBO for watching edge under cursor
        /// </summary>
        public static HighlightedRBO HighlightedRBO = null;

        /// <summary>
        /// Can be used to filter what is currently selected when user opens a selection list (e.g. picking color of object. You must make sure to reset it in command.Finalize()
        /// </summary>
        public static Predicate<IProjectEntity> SelectPredicate = null;

        /// <summary>
        /// if user has selected some object  in Geometry tree view or in some command and geometry tree view not show because they wasn't visible, store an last selected layer entity here
        /// </summary>
        public static Object LastSelectedEntity = null;

        /// <summary>
        /// true, if user does some command by clicking to someone control in Cursor panel
        /// </summary>
        public static bool CursorInteracting = false;

        /// <summary>
        /// if the command from command line was executed
        /// </summary>
        public static bool CommandLineExecuted = false;

        /// <summary>
        /// Value, if user use functions in properties value
        /// </summary>
        public static Double ExpressionResult = -1.23432101234321e+308;

        /// <summary>
        /// Object for which is created for which subgenerator is now use
        /// </summary>
        public static Object TemplatedObject = null;

        /// <summary>
        /// This object contains actually using subgenerator for generated object
        /// </summary>
        public static object TemplatedSubgenerator = null;

        /// <summary>
        /// Object for which is created plugin - custom code in some subgeneratorUse
        /// </summary>
        public static Object PluginObject = null;

        /// <summary>
        /// Path to directory wiht created groups - for exports, imports etc
        /// </summary>
        public static String TemplateDirectoryPath = null;

        /// <summary>
        /// object for saving actually using parameters for group templates import
        /// </summary>
        public static Object GroupTemplateParameter = null;

        /// <summary>
        /// saving group template properties, for group template wich is using for generate templates
        /// </summary>
        public static String LastGenerateFor = null;

        /// <summary>
        /// saving group template properties, for group template wich is using for generate code
        /// </summary>
        public static String LastCode = null;

        /// <summary>
        /// saving actually using parameters for FEMesh generate
        /// </summary>
        public static Object FEMeshParams = null; //ncom.EsaNetCom-FEMesh

        /// <summary>
        /// saving actually using parameters for FEMesh generate
        /// </summary>
        public static Object FEMeshSizeParams = null;

        /// <summary>
        /// saving actually using parameters for FEMesh generate
        /// </summary>
        public static Object FEMeshTypeParams = null;

        /// <summary>
        /// saving actually using parameters for FEMesh generate
        /// </summary>
        public static Object FEMeshAdvancedParams = null;

        /// <summary>
        /// saving actually using parameters for FEMesh generate
        /// </summary>
        public static Object FEMeshExtrusionParams = null; //ncom.EsaNetCom-FEMesh

        /// <summary>
        /// saving actually using parameters for FEMesh generate
        /// </summary>
        public static bool BuildingFEMeshPreview = false; //ncom.EsaNetCom-FEMesh

        /// <summary>
        /// saving actually using parameters for FEMesh generate
        /// </summary>
        public static Func<bool> CancelBuildingFEMeshPreview = null; //ncom.EsaNetCom-FEMesh

        /// <summary>
        /// saving actually using parameters for FEMesh generate
        /// </summary>
        public static bool CancellingBuildFEMeshPreview = false;

        /// <summary>
        /// saving actually using parameters during orthogonal mesh generate
        /// </summary>
        public static Object BoundaryCondition = null;

        /// <summary>
        /// saving actually using parameters during orthogonal mesh generate
        /// </summary>
        public static Object Monitor = null;

        /// <summary>
        /// object contains selected items from geometry tree
        /// </summary>         
        public static Object Selection = null;


        /// <summary>
        /// object contains selected layer/items
        /// </summary>        
        public static Object Layer = null;

        /// <summary>
        /// after change/delete/add some action, geometry tree creates new - this object change actual during creating of geometry tree
        /// </summary>        
        public static bool NeedToUpdateLayersTree = false;

        /// <summary>
        /// The scriptable command executed by the currently running script line (null if no script is running)
        /// </summary>
        public static IScriptable ScriptLineExecutingCommand = null;

        /// <summary>
        /// stamp of the command executed by the script
        /// </summary>
        public static CommandStamp StampOfScriptExecuteCommand = null;

        /// <summary>
        /// result of the script execution
        /// </summary>
        public static bool ResultOfScriptExecution = false;

        /// <summary>
        /// if you change someone in the data model, and you want rescan tree for layers and selection (callCreateLayerTree, but don't create scenegraph in csgeneration, only in tree)
        /// </summary>
        public static bool ExecutingScript = false;

        /// <summary>
        /// Represents the flag that allows posibility to link Holes or TrimSurfaces.
        /// </summary>
        public static bool LinkingHoleOrTrimSurfaces = false;

        /// <summary>
        /// Represents the flag that allows posibility to link Holes or TrimSurfaces.
        /// </summary>
        public static bool LinkingHoleSolids = false;

        /// <summary>
        /// Represents the flag that allows posibility to link Holes or TrimSurfaces.
        /// </summary>
        public static bool LinkingSegmentCurvesVertices = false;

        /// <summary>
        /// Represents the XElement structure which is currently used during deserialization, importing or
        /// scripting operations. If the structure is invalid or incorrect, and error message is stored.
        /// This property is set to null if neither deserialization, import or scripting run currently.
        /// </summary>
        public static System.Xml.Linq.XElement ActiveXElement = null;

        /// <summary>
        /// This flag is set if any deserialization of project file (or auto save file or template file) is in progress.
        /// </summary>
        public static bool Deserializing = false;

        /// <summary>
        /// Worker for a deserialization or import running in the background. It stays null when
        /// none is running.
        /// </summary>
        public static System.ComponentModel.BackgroundWorker DeserializingImportingWorker = null;

        /// <summary>
        /// Checked by the import or deserialization process so it can stop early once cancelling
        /// has been requested.
        /// </summary>
        public static bool CancellingImportDeserialization = false;


        /// <summary>
        /// represent actually serializing or deserializing items for Hole or TrimSurfaces
        /// </summary>
        public static bool SerializingHoleOrTrimSurfaces = false;

        /// <summary>
        /// represent actually serializing or deserializing items for Holes
        /// </summary>
        public static bool SerializingHoleSolids = false;

        /// <summary>
        /// represent actually serializing or deserializing items for SegmentCurves or points
        /// </summary>
        public static bool SerializingSegmentCurvesOrPoints = false;

        /// <summary>
        /// This flag is set if unit tests are running.
        /// </summary>
        public static bool UnitTesting = false;

        /// <summary>
        /// This flag is set if any import of any model (or composite or geniGS file) is in progress.
        /// </summary>
        public static bool Importing = false;

        /// <summary>
        /// Set while several files are imported in one run, as opposed to a single import.
        /// </summary>
        public static bool BatchImporting = false;

        /// <summary>
        /// This flag is set if the validation mode is turned on
        /// </summary>
        public static bool ValidateUniqueNames = true;

        /// <summary>
        /// Set while an undo or redo is being applied, so code can tell those changes apart from
        /// changes made by the user.
        /// </summary>
        public static bool UndoRedoInProcess = false;

        /// <summary>
        /// Marks that an undo is carried out because a command was cancelled.
        /// </summary>
        public static bool UndoAfterCancel = false;


        /// <summary>
        /// A non-null value turns on the Logging property.
        /// </summary>
        public static Log Log = null;

        public static object ValidatedObject = null;

        public static object EditedEntity = null;

        /// <summary>
        /// The message type and text shown in the cursor panel. Null means no message is shown.
        /// </summary>
        public static Tuple<MessageType, string> CursorMessage = null;

        //message for Cursopanel is in multiline so in header text message has to shows/hide some widgets on cursor
        public static bool CursorMessage_FirstLineIsHeader = false;

        // if use select some item in treeview or message trigger for selecting item which return null (for example show by data), it will has no controls...
        public static TreeViewItem LastSelectedTreeViewItem = null;
        // this flag is for default action what to do after select new item in TreeView (we dont want newly force triggers action in EsaItem because this triggering is done by code)
        public static bool ProgramaticallySelectingTreeViewItem = false;

        /// <summary>
        /// Set when the open project is a 3D printing project. Printer3dSettings holds the settings
        /// for such a project.
        /// </summary>
        public static bool IsPrinter3dProject = false;

        public static Printer3dSettings Printer3dSettings = null;
    }
}
