/*
 * Backs the script window: it holds the editor text the user runs, shows the shared script history
 * kept by ScriptManager.Instance.ScriptHistory, and wires the window's buttons to RelayCommands
 * for running, importing, exporting and copying scripts. The history text is cached in _history,
 * refreshed whenever the shared history raises ScriptLinesChanged, and shown through two optional
 * views: a commands-only view and a category filter driven by the _commandsFilter flag mask that
 * the Filter* properties edit. A second path builds a Python script from the current model
 * geometry. collectGeometryToGenerateScript picks entities by the chosen ScriptGeometryFilter, and
 * createScriptFromGeometry renumbers them from 1 while each create command renders its line. The
 * constructor subscribes to the shared history and Dispose unsubscribes.
 */
using AtenaStudio.Localization;
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Enums;
using System.IO;
using System.Text;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Utils;
using System.Linq.Expressions;
using System.Collections.Generic;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.GlobalParameters;
using System.Reflection.Emit;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Threading;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class ScriptWindowViewModel : AnchorableViewModel
    {
        #region Private members
        /// <summary>
        /// Cached copy of the shared history lines joined with Environment.NewLine; the raw input
        /// from which the History getter builds its view, rebuilt on every ScriptLinesChanged.
        /// </summary>
        string _history;

        /// <summary>
        /// Text in the script editor; it is what executeScriptExecute runs, and it is emptied only
        /// after a successful, non-blank run.
        /// </summary>
        string _userScript;
        /// <summary>
        /// Mirror of the shared PythonOutput text shown in the output pane; it stays null if
        /// PythonOutput was null when the window was built.
        /// </summary>
        private string _outputScript;

        private RelayCommand _importScriptCommand;
        private RelayCommand _exportScriptCommand;
        private RelayCommand _executeScriptCommand;
        RelayCommand _moveParametersToStartCommand;
        RelayCommand _copyToClipboardCommand;

        RelayCommand _generateScriptCommand;

        private RelayCommand _clearOutputCommand;

        /// <summary>
        /// Read once, at construction, from application resources: the "PythonScriptIcon" resource
        /// must be an Image control, or the 'as' cast yields null and reading Source throws
        /// NullReferenceException; Application.Current must also exist.
        /// </summary>
        readonly ImageSource iconSource = (System.Windows.Application.Current.Resources["PythonScriptIcon"] as System.Windows.Controls.Image).Source;
        /// <summary>
        /// Read by the predicate in collectGeometryToGenerateScript, so a change only takes effect
        /// on the next script generation.
        /// </summary>
        private ScriptGeometryFilter _selectedGeometryFilter;

        #endregion

        /// <summary>
        /// Passed as the second tuple item to ScriptExecuteCommand together with the script text.
        /// </summary>
        private bool _executeIndependent;
        /// <summary>
        /// These three flags each prepend a generated default-items script ahead of the user's text
        /// in executeScriptExecute.
        /// </summary>
        private bool _addDefaultLoadCases;
        private bool _addDefaultSolutionParameters;
        private bool _addDefaultLayer;

        
        /// <summary>
        /// Sets the editor and option defaults, creates the commands, takes a snapshot of the
        /// shared history and output, and subscribes to history changes last. The subscription
        /// means the singleton holds this instance until Dispose runs.
        /// </summary>
        public ScriptWindowViewModel(string title)
            : base(title, AnchorableWindows.ScriptHistory)
        {
            UserScript = string.Empty;
            ExecuteIndependent = false;
            AddDefaultLayer = false;
            AddDefaultLoadCases = false;
            AddDefaultSolutionParameters = false;

            _executeScriptCommand = new RelayCommand(executeScriptExecute);
            _importScriptCommand = new RelayCommand(importScriptExecute);
            _exportScriptCommand = new RelayCommand(exportScriptExecute);
            _copyToClipboardCommand = new RelayCommand(copyToClipboardExecute);
            _moveParametersToStartCommand = new RelayCommand(moveParametersToStartExecute);
            _generateScriptCommand = new RelayCommand(generateScriptExecute);
            _clearOutputCommand = new RelayCommand(clearOutputExecute);
            this.AddDefaultItemsAtBeginningCommand = new RelayCommand(addDefaultItemsAtBeginningExecute);

            // Every value of the enum is offered for selection; AllExceptFrozen is the starting
            // choice.
            this.AvailableGeometryFilters = HelperFunctions.GetValuesOfEnum<ScriptGeometryFilter>();
            this.SelectedGeometryFilter = ScriptGeometryFilter.AllExceptFrozen;

            _history = string.Join(Environment.NewLine, ScriptManager.Instance.ScriptHistory.History);
            // A null PythonOutput leaves OutputScript null here rather than empty.
            _outputScript = ScriptManager.Instance.ScriptHistory.PythonOutput != null ? ScriptManager.Instance.ScriptHistory.PythonOutput.ToString() : null;

            // Starting with All makes the History getter skip setupFilteredHistory until some
            // category is cleared.
            _commandsFilter = ScriptCommandsFilter.All;
            // These commands only assign true; the FilterAll and FilterNone setters do not read
            // the assigned value anyway.
            FilterAllCommand = new RelayCommand(o => {
                FilterAll = true;
            });
            FilterNoneCommand = new RelayCommand(o => {
                FilterNone = true;
            });


            // Keeps _history and OutputScript in step with the shared history; removed again in
            // Dispose.
            ScriptManager.Instance.ScriptHistory.ScriptLinesChanged += scriptHistory_ScriptLinesChanged;
        }
        /// <summary>
        /// Returns the icon read once at construction.
        /// </summary>
        public ImageSource IconSourface
        {
            get
            {
                return iconSource;
            }
        }
        /// <summary>
        /// Each command getter returns the RelayCommand created in the constructor; none is
        /// replaced afterwards.
        /// </summary>
        public ICommand ImportScriptCommand
        {
            get
            {
                return _importScriptCommand;
            }
        }
        public ICommand ExportScriptCommand
        {
            get
            {
                return _exportScriptCommand;
            }
        }
        public ICommand ExecuteScriptCommand
        {
            get
            {
                return _executeScriptCommand;
            }
        }

        public ICommand CopyToClipboardCommand
        {
            get
            {
                return _copyToClipboardCommand;
            }
        }

        public ICommand MoveParametersToStartCommand
        {
            get
            {
                return _moveParametersToStartCommand;
            }
        }

        public ICommand GenerateScriptCommand
        {
            get
            {
                return _generateScriptCommand;
            }
        }

        public ICommand ClearOutputCommand
        {
            get
            {
                return _clearOutputCommand;
            }
        }

        /// <summary>
        /// The flag lives on the shared ScriptHistory, not on this view model, so every view of
        /// that singleton sees the same value. History is raised too because its getter branches on
        /// this flag.
        /// </summary>
        public bool ShownHistoryOfCommands
        {
            get
            {
                return ScriptManager.Instance.ScriptHistory.ShownOnlyCommandsHistory;
            }
            set
            {
                if (ScriptManager.Instance.ScriptHistory.ShownOnlyCommandsHistory != value)
                {
                    ScriptManager.Instance.ScriptHistory.ShownOnlyCommandsHistory = value;
                    RaisePropertyChanged(() => ShownHistoryOfCommands);
                    RaisePropertyChanged(() => History);
                }
            }
        }

        public RelayCommand AddDefaultItemsAtBeginningCommand { get; private set; }
        /// <summary>
        /// Filled once in the constructor from the ScriptGeometryFilter enum.
        /// </summary>
        public ScriptGeometryFilter[] AvailableGeometryFilters { get; private set; }

        public ScriptGeometryFilter SelectedGeometryFilter
        {
            get
            {
                return _selectedGeometryFilter;
            }
            set
            {
                SetProperty(ref _selectedGeometryFilter, value);
            }
        }

        /// <summary>
        /// Builds the shown text in two stages: first the commands-only view if
        /// ShownHistoryOfCommands is set, then the category filter on that result. Example: with
        /// ShownHistoryOfCommands on and the mask equal to All, only lines that begin with a known
        /// command name come back, unfiltered by category. The setter overwrites the cache without
        /// raising a change notice, and the next ScriptLinesChanged replaces it.
        /// </summary>
        public string History
        {
            get
            {
                string appliedHistory = ShownHistoryOfCommands ? setupCommandsHistory() : _history;

                // The test is exact equality with All, so clearing any single category bit sends
                // the text through setupFilteredHistory.
                if (_commandsFilter != ScriptCommandsFilter.All)
                {
                    return setupFilteredHistory(appliedHistory);
                }

                return appliedHistory;
            }
            set
            {
                _history = value;
            }
        }

        /// <summary>
        /// Checks wherher the text starts with comand with a specified name (commandName) not considering set escape character.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="commandName">Command name (without escape character).</param>
        private bool startsScriptWithCommand(string text, string commandName)
        {
            // CommandMap keys are the command names as they appear in script text; the key found
            // for commandName is then matched as a plain prefix of text, with no trimming of
            // leading spaces.
            CommandMap.TryGetKey(commandName, out string commandNameInScript);
            if (text.StartsWith(commandNameInScript))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Used after FilterAll or FilterNone rewrites the whole mask at once, so every
        /// per-category checkbox rereads its bit.
        /// </summary>
        private void updateAllFilterProperties()
        {
            RaisePropertyChanged(() => FilterTaskRun);
            RaisePropertyChanged(() => FilterLayerVisibilityEdit);
            RaisePropertyChanged(() => FilterGlobalParameters);
            RaisePropertyChanged(() => FilterGeometry);
            RaisePropertyChanged(() => FilterMaterials);
            RaisePropertyChanged(() => FilterElementTypes);
            RaisePropertyChanged(() => FilterFEMeshParams);
            RaisePropertyChanged(() => FilterAnalysis);
            RaisePropertyChanged(() => FilterProjectSettings);
            RaisePropertyChanged(() => FilterFEMeshGenerator);
            RaisePropertyChanged(() => FilterLayers);
            RaisePropertyChanged(() => FilterPlugins);
            RaisePropertyChanged(() => FilterCamera);
        }

        /// <summary>
        /// The getter is true only when every bit of All is present in the mask. The setter does
        /// not read the assigned value: any assignment, false included, ORs All into the mask;
        /// clearing the mask goes through FilterNone.
        /// </summary>
        public bool FilterAll
        {
            get => _commandsFilter.HasFlag(ScriptCommandsFilter.All);
            set
            {
                _commandsFilter |= ScriptCommandsFilter.All;

                updateAllFilterProperties();

                RaisePropertyChanged(() => FilterAll);
                RaisePropertyChanged(() => FilterNone);
                RaisePropertyChanged(() => History);
            }
        }
        /// <summary>
        /// The getter is true only for an empty mask. The setter also ignores the assigned value
        /// and always clears every bit.
        /// </summary>
        public bool FilterNone
        {
            get => _commandsFilter == ScriptCommandsFilter.None;
            set
            {
                _commandsFilter = ScriptCommandsFilter.None;
                updateAllFilterProperties();
                RaisePropertyChanged(() => FilterAll);
                RaisePropertyChanged(() => FilterNone);
                RaisePropertyChanged(() => History);
            }
        }
        /// <summary>
        /// Every per-category property below follows this pattern: set or clear one bit, then raise
        /// itself, FilterAll and FilterNone (both read the same mask) and History. TaskRun has no
        /// command type of its own; setupFilteredHistory checks it by hand against the TaskRun
        /// command's script name.
        /// </summary>
        public bool FilterTaskRun
        {
            get => _commandsFilter.HasFlag(ScriptCommandsFilter.TaskRun);
            set
            {
                if(value)
                    _commandsFilter |= ScriptCommandsFilter.TaskRun;
                else
                    _commandsFilter &= ~ScriptCommandsFilter.TaskRun;
                
                RaisePropertyChanged(() => FilterTaskRun);
                RaisePropertyChanged(() => FilterAll);
                RaisePropertyChanged(() => FilterNone);
                RaisePropertyChanged(() => History);
            }
        }
        /// <summary>
        /// Checked by hand in setupFilteredHistory: when clear, it hides only layer and all-layers
        /// edit lines that contain "IsVisible"; other layer edits stay.
        /// </summary>
        public bool FilterLayerVisibilityEdit
        {
            get => _commandsFilter.HasFlag(ScriptCommandsFilter.LayerVisibilityEdit);
            set
            {
                if (value)
                    _commandsFilter |= ScriptCommandsFilter.LayerVisibilityEdit;
                else
                    _commandsFilter &= ~ScriptCommandsFilter.LayerVisibilityEdit;

                RaisePropertyChanged(() => FilterLayerVisibilityEdit);
                RaisePropertyChanged(() => FilterAll);
                RaisePropertyChanged(() => FilterNone);
                RaisePropertyChanged(() => History);
            }
        }
        /// <summary>
        /// When clear, this hides global-parameter command lines and also strips the
        /// globalParameters argument from delete command lines.
        /// </summary>
        public bool FilterGlobalParameters
        {
            get => _commandsFilter.HasFlag(ScriptCommandsFilter.GlobalParameters);
            set
            {
                if (value)
                    _commandsFilter |= ScriptCommandsFilter.GlobalParameters;
                else
                    _commandsFilter &= ~ScriptCommandsFilter.GlobalParameters;

                RaisePropertyChanged(() => FilterGlobalParameters);
                RaisePropertyChanged(() => FilterAll);
                RaisePropertyChanged(() => FilterNone);
                RaisePropertyChanged(() => History);
            }
        }
        /// <summary>
        /// When clear, the six geometry arguments (points, curves, surfaces, solids, interfaces2d,
        /// interfaces3d) are stripped from delete command lines as well.
        /// </summary>
        public bool FilterGeometry
        {
            get => _commandsFilter.HasFlag(ScriptCommandsFilter.Geometry);
            set
            {
                if (value)
                    _commandsFilter |= ScriptCommandsFilter.Geometry;
                else
                    _commandsFilter &= ~ScriptCommandsFilter.Geometry;

                RaisePropertyChanged(() => FilterGeometry);
                RaisePropertyChanged(() => FilterAll);
                RaisePropertyChanged(() => FilterNone);
                RaisePropertyChanged(() => History);
            }
        }
        /// <summary>
        /// When clear, the materials argument is stripped from delete command lines too.
        /// </summary>
        public bool FilterMaterials
        {
            get => _commandsFilter.HasFlag(ScriptCommandsFilter.Materials);
            set
            {
                if (value)
                    _commandsFilter |= ScriptCommandsFilter.Materials;
                else
                    _commandsFilter &= ~ScriptCommandsFilter.Materials;

                RaisePropertyChanged(() => FilterMaterials);
                RaisePropertyChanged(() => FilterAll);
                RaisePropertyChanged(() => FilterNone);
                RaisePropertyChanged(() => History);
            }
        }
        /// <summary>
        /// When clear, the elementTypes argument is stripped from delete command lines too.
        /// </summary>
        public bool FilterElementTypes
        {
            get => _commandsFilter.HasFlag(ScriptCommandsFilter.ElementTypes);
            set
            {
                if (value)
                    _commandsFilter |= ScriptCommandsFilter.ElementTypes;
                else
                    _commandsFilter &= ~ScriptCommandsFilter.ElementTypes;

                RaisePropertyChanged(() => FilterElementTypes);
                RaisePropertyChanged(() => FilterAll);
                RaisePropertyChanged(() => FilterNone);
                RaisePropertyChanged(() => History);
            }
        }
        /// <summary>
        /// When clear, the four feMesh...Parameters arguments are stripped from delete command
        /// lines too.
        /// </summary>
        public bool FilterFEMeshParams
        {
            get => _commandsFilter.HasFlag(ScriptCommandsFilter.FEMeshParams);
            set
            {
                if (value)
                    _commandsFilter |= ScriptCommandsFilter.FEMeshParams;
                else
                    _commandsFilter &= ~ScriptCommandsFilter.FEMeshParams;

                RaisePropertyChanged(() => FilterFEMeshParams);
                RaisePropertyChanged(() => FilterAll);
                RaisePropertyChanged(() => FilterNone);
                RaisePropertyChanged(() => History);
            }
        }
        /// <summary>
        /// Clearing this bit hides all analysis command types and also the ProjectSettings type, so
        /// project-settings lines are hidden when either this bit or FilterProjectSettings is
        /// clear.
        /// </summary>
        public bool FilterAnalysis
        {
            get => _commandsFilter.HasFlag(ScriptCommandsFilter.Analysis);
            set
            {
                if (value)
                    _commandsFilter |= ScriptCommandsFilter.Analysis;
                else
                    _commandsFilter &= ~ScriptCommandsFilter.Analysis;

                RaisePropertyChanged(() => FilterAnalysis);
                RaisePropertyChanged(() => FilterAll);
                RaisePropertyChanged(() => FilterNone);
                RaisePropertyChanged(() => History);
            }
        }
        /// <summary>
        /// See FilterAnalysis: this bit alone does not keep ProjectSettings lines visible while the
        /// Analysis bit is clear.
        /// </summary>
        public bool FilterProjectSettings
        {
            get => _commandsFilter.HasFlag(ScriptCommandsFilter.ProjectSettings);
            set
            {
                if (value)
                    _commandsFilter |= ScriptCommandsFilter.ProjectSettings;
                else
                    _commandsFilter &= ~ScriptCommandsFilter.ProjectSettings;

                RaisePropertyChanged(() => FilterProjectSettings);
                RaisePropertyChanged(() => FilterAll);
                RaisePropertyChanged(() => FilterNone);
                RaisePropertyChanged(() => History);
            }
        }
        /// <summary>
        /// This category has no matching argument in delete commands, so clearing it only hides
        /// whole lines.
        /// </summary>
        public bool FilterFEMeshGenerator
        {
            get => _commandsFilter.HasFlag(ScriptCommandsFilter.FEMeshGenerator);
            set
            {
                if (value)
                    _commandsFilter |= ScriptCommandsFilter.FEMeshGenerator;
                else
                    _commandsFilter &= ~ScriptCommandsFilter.FEMeshGenerator;

                RaisePropertyChanged(() => FilterFEMeshGenerator);
                RaisePropertyChanged(() => FilterAll);
                RaisePropertyChanged(() => FilterNone);
                RaisePropertyChanged(() => History);
            }
        }
        /// <summary>
        /// Maps to the ScriptCommandsFilter.Layer bit and to the Layer command type.
        /// </summary>
        public bool FilterLayers
        {
            get => _commandsFilter.HasFlag(ScriptCommandsFilter.Layer);
            set
            {
                if (value)
                    _commandsFilter |= ScriptCommandsFilter.Layer;
                else
                    _commandsFilter &= ~ScriptCommandsFilter.Layer;

                RaisePropertyChanged(() => FilterLayers);
                RaisePropertyChanged(() => FilterAll);
                RaisePropertyChanged(() => FilterNone);
                RaisePropertyChanged(() => History);
            }
        }
        /// <summary>
        /// Like FilterCamera below, this hides whole lines only; delete command arguments are not
        /// touched.
        /// </summary>
        public bool FilterPlugins
        {
            get => _commandsFilter.HasFlag(ScriptCommandsFilter.Plugins);
            set
            {
                if (value)
                    _commandsFilter |= ScriptCommandsFilter.Plugins;
                else
                    _commandsFilter &= ~ScriptCommandsFilter.Plugins;

                RaisePropertyChanged(() => FilterPlugins);
                RaisePropertyChanged(() => FilterAll);
                RaisePropertyChanged(() => FilterNone);
                RaisePropertyChanged(() => History);
            }
        }
        public bool FilterCamera
        {
            get => _commandsFilter.HasFlag(ScriptCommandsFilter.Camera);
            set
            {
                if (value)
                    _commandsFilter |= ScriptCommandsFilter.Camera;
                else
                    _commandsFilter &= ~ScriptCommandsFilter.Camera;

                RaisePropertyChanged(() => FilterCamera);
                RaisePropertyChanged(() => FilterAll);
                RaisePropertyChanged(() => FilterNone);
                RaisePropertyChanged(() => History);
            }
        }


        public RelayCommand FilterAllCommand { get; private set; }
        public RelayCommand FilterNoneCommand { get; private set; }

        /// <summary>
        /// Yields the script names (the CommandMap keys) whose first command type is in the set, or
        /// whose second one is when that second type is not default(CommandType). The else-if means
        /// each key is yielded at most once. The iterator is lazy, so it walks CommandMap again on
        /// every enumeration.
        /// </summary>
        private IEnumerable<string> getAllCommandsOfType(HashSet<CommandType> commandTypes)
        {

            foreach (var commandTypeStringPair in CommandMap.Dictionary)
            {
                if (commandTypes.Contains(commandTypeStringPair.Value.FirstCommandType))
                    yield return commandTypeStringPair.Key;
                else if (commandTypeStringPair.Value.SecondCommandType != default(CommandType)
                         && commandTypes.Contains(commandTypeStringPair.Value.SecondCommandType))
                    yield return commandTypeStringPair.Key;
            }
        }

        /// <summary>
        /// Keeps only lines that, after leading spaces are trimmed, begin with the script name of
        /// some command. Passing None sets no bit, so getFilteredScriptMethods returns names from
        /// every category. Example: an indented assignment line such as "  x = 5" is dropped unless
        /// "x = 5" starts with one of those names. Empty lines vanish through RemoveEmptyEntries.
        /// </summary>
        private string setupCommandsHistory()
        {
            // Enumerated once per history line in the loop below, so CommandMap is walked again
            // for each line.
            IEnumerable<string> commandMethods = getFilteredScriptMethods(ScriptCommandsFilter.None);
            string[] historyLines = _history.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            List<string> commandLines = new List<string>();
            foreach (string line in historyLines)
            {
                bool isCommand = false;
                foreach (string commandMethod in commandMethods)
                {
                    if (line.TrimStart(' ').StartsWith(commandMethod))
                    {
                        isCommand = true;
                        break;
                    }
                }

                if (isCommand)
                    commandLines.Add(line);
            }

            return string.Join(Environment.NewLine, commandLines);
        }

        /// <summary>
        /// Collects the command types of every category whose bit is NOT set, i.e. the categories
        /// to hide, and returns their script names; callers treat a match as "filtered out". With
        /// None every category is included. ProjectSettings may be added twice, and the HashSet
        /// keeps one copy. TaskRun and LayerVisibilityEdit have no command type here.
        /// </summary>
        private IEnumerable<string> getFilteredScriptMethods(ScriptCommandsFilter filter)
        {
            HashSet<CommandType> commandTypes = new HashSet<CommandType>();

            if (!filter.HasFlag(ScriptCommandsFilter.GlobalParameters))
                commandTypes.Add(CommandType.GlobalParameter);
            if (!filter.HasFlag(ScriptCommandsFilter.Geometry))
                commandTypes.Add(CommandType.Geometry);
            if (!filter.HasFlag(ScriptCommandsFilter.Materials))
                commandTypes.Add(CommandType.Material);
            if (!filter.HasFlag(ScriptCommandsFilter.ElementTypes))
                commandTypes.Add(CommandType.ElementType);
            if (!filter.HasFlag(ScriptCommandsFilter.FEMeshParams))
                commandTypes.Add(CommandType.FEMeshParams);
            if (!filter.HasFlag(ScriptCommandsFilter.Analysis))
            {
                commandTypes.Add(CommandType.AmFunction);
                commandTypes.Add(CommandType.AmLoadCase);
                commandTypes.Add(CommandType.AmMonitor);
                commandTypes.Add(CommandType.AmCondition);
                commandTypes.Add(CommandType.AmTask);
                commandTypes.Add(CommandType.AmSelection);
                commandTypes.Add(CommandType.AmParameters);
                commandTypes.Add(CommandType.ProjectSettings);
            }
            if (!filter.HasFlag(ScriptCommandsFilter.FEMeshGenerator))
                commandTypes.Add(CommandType.FEMeshGenerator);
            if (!filter.HasFlag(ScriptCommandsFilter.Layer))
                commandTypes.Add(CommandType.Layer);
            if (!filter.HasFlag(ScriptCommandsFilter.ProjectSettings))
                commandTypes.Add(CommandType.ProjectSettings);
            if (!filter.HasFlag(ScriptCommandsFilter.Plugins))
                commandTypes.Add(CommandType.Plugin);
            if (!filter.HasFlag(ScriptCommandsFilter.Camera))
                commandTypes.Add(CommandType.Camera);

            return getAllCommandsOfType(commandTypes);
        }

        /// <summary>
        /// A line is kept only if it passes three gates in order: the TaskRun check, the
        /// layer-visibility check, and a prefix match against the names of hidden categories. A
        /// kept delete command then has the arguments of hidden categories cut out and survives
        /// only if enough arguments remain. The split is on a literal "\r\n", and unlike
        /// setupCommandsHistory the prefix test here does not trim leading spaces, so an indented
        /// line is never caught by it.
        /// </summary>
        private string setupFilteredHistory(string history)
        {
            string[] splitedHistory = history.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            StringBuilder sb = new StringBuilder();
            foreach (string h in splitedHistory)
            {
                bool filteredOut = false;
                // The line passes if TaskRun lines are shown, or if the line does not start with
                // the TaskRun command's script name.
                if (_commandsFilter.HasFlag(ScriptCommandsFilter.TaskRun) || !startsScriptWithCommand(h, "TaskRunCommand"))
                {
                    // The line is dropped only when the bit is clear, the line starts with a layer
                    // or all-layers edit command, and it mentions IsVisible.
                    if (_commandsFilter.HasFlag(ScriptCommandsFilter.LayerVisibilityEdit) || !((startsScriptWithCommand(h, "LayerEditCommand") || startsScriptWithCommand(h, "LayersAllEditCommand")) && h.Contains("IsVisible")))
                    {
                        // The result depends only on _commandsFilter, so it is the same for every
                        // line of this call.
                        var scriptMethods = getFilteredScriptMethods(_commandsFilter);
                        filteredOut = false;
                        foreach (var scriptMethod in scriptMethods)
                        {
                            if (h.StartsWith(scriptMethod))
                            {
                                filteredOut = true;
                                break;
                            }
                        }

                        if (filteredOut == false)
                        {
                            // A delete command can touch several categories in one line, so rather
                            // than dropping it whole, only the arguments that belong to hidden
                            // categories are removed.
                            if (startsScriptWithCommand(h, "EntitiesDeleteCommand"))
                            {
                                string scriptLine = h;

                                if (!_commandsFilter.HasFlag(ScriptCommandsFilter.GlobalParameters))
                                {
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "globalParameters");
                                }
                                if (!_commandsFilter.HasFlag(ScriptCommandsFilter.Geometry))
                                {
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "points");
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "curves");
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "surfaces");
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "solids");
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "interfaces2d");
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "interfaces3d");
                                }
                                if (!_commandsFilter.HasFlag(ScriptCommandsFilter.Materials))
                                {
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "materials");
                                }
                                if (!_commandsFilter.HasFlag(ScriptCommandsFilter.ElementTypes))
                                {
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "elementTypes");
                                }
                                if (!_commandsFilter.HasFlag(ScriptCommandsFilter.FEMeshParams))
                                {
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "feMeshSizeParameters");
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "feMeshTypeParameters");
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "feMeshAdvancedParameters");
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "feMeshExtrusionParameters");
                                }
                                if (!_commandsFilter.HasFlag(ScriptCommandsFilter.Analysis))
                                {
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "functions");
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "loadCases");
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "boundaryConditions");
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "monitors");
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "selections");
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "solutionParameters");
                                    scriptLine = removeParameterFromDeleteScriptMethod(scriptLine, "tasks");
                                }
                                
                                // After stripping, the line is kept only if its remaining keyword
                                // arguments still reach the minimum that isValidDeleteScriptMethod
                                // requires.
                                if (isValidDeleteScriptMethod(scriptLine))
                                {
                                    sb.AppendLine(scriptLine);
                                }
                            }
                            else
                            {
                                sb.AppendLine(h);
                            }
                        }
                    }
                }
            }
            // AppendLine leaves a trailing line break; trimming it makes the result end like the
            // joined unfiltered history.
            return sb.ToString().TrimEnd(new char[] {'\r', '\n'});
        }

        /// <summary>
        /// Counts '=' signs as keyword arguments. The minimum is 1 for the entities argument plus
        /// one for each of deleteLowerEntities and deleteHigherEntities found in the line. Example:
        /// "f(deleteLowerEntities=True)" after its points argument was stripped has a minimum of 2
        /// but only one '=', so the line is dropped. An '=' inside a string value also counts.
        /// </summary>
        private bool isValidDeleteScriptMethod(string scriptMethod)
        {
            bool deleteHigherEntities = scriptMethod.Contains("deleteLowerEntities");
            bool deleteLowerEntities = scriptMethod.Contains("deleteHigherEntities");
            int minimumDeleteMethodParameters = 1; //there is entities param everytime, so there should be atleast one
            if (deleteLowerEntities)
                minimumDeleteMethodParameters++;
            if (deleteHigherEntities)
                minimumDeleteMethodParameters++;

            int scriptMethodParameters = scriptMethod.Count(c => c == '=');

            return minimumDeleteMethodParameters <= scriptMethodParameters;
        }

        /// <summary>
        /// Removes a delete script method parameter with a specified name. It gets rid of all deleting of entities which are not defined in the parameter.
        /// </summary>
        private string removeParameterFromDeleteScriptMethod(string scriptMethod, string parameterName)
        {
            // Takes the first occurrence of parameterName anywhere in the line (plain substring
            // search) and cuts from there, together with a preceding "," or ", ", up to and
            // including the next ']'. Example: "f(entities=[1], points=[2,3],
            // deleteLowerEntities=True)" with "points": the character before is ' ' and the one
            // before that is ',', so the cut starts at that comma and ends after "[2,3]", giving
            // "f(entities=[1], deleteLowerEntities=True)".
            int parIndex = scriptMethod.IndexOf(parameterName);
            if (parIndex < 0)
                return scriptMethod;


            int startIndex = parIndex;
            // At index 0 or 1 there is no room for a two-character separator, so no separator is
            // checked and the cut starts at the name itself.
            if (parIndex > 1)
            {
                if (scriptMethod[parIndex - 1] == ',')
                    startIndex--;
                else if (scriptMethod[parIndex - 2] == ',')
                    startIndex -= 2;
            }

            var potentialStart = scriptMethod.Substring(0, startIndex);

            var potentialEnd = scriptMethod.Substring(startIndex, scriptMethod.Length - startIndex);
            // If no ']' follows, IndexOf returns -1 and realEnd becomes the whole remainder, so
            // the line comes back unchanged.
            int closingBracketIndex = potentialEnd.IndexOf(']');

            var realEnd = potentialEnd.Substring(closingBracketIndex + 1, potentialEnd.Length - closingBracketIndex - 1);

            return potentialStart + realEnd;
        }


        /// <summary>
        /// Bound to the editor; replaced by importScriptExecute and emptied after a successful run.
        /// </summary>
        public string UserScript
        {
            get
            {
                return _userScript;
            }
            set
            {
                SetProperty(ref _userScript, value);
            }
        }

        public bool ExecuteIndependent
        {
            get { return _executeIndependent; }
            set { SetProperty(ref _executeIndependent, value); }
        }

        /// <summary>
        /// Raised through SetProperty so the output pane refreshes after runs, clears and history
        /// changes.
        /// </summary>
        public string OutputScript
        {
            get
            {
                return _outputScript;
            }
            set
            {
                SetProperty(ref _outputScript, value);
            }
        }

        public bool AddDefaultLayer { get => _addDefaultLayer; set => SetProperty(ref _addDefaultLayer, value); }
        public bool AddDefaultLoadCases { get => _addDefaultLoadCases; set => SetProperty(ref _addDefaultLoadCases, value); }
        public bool AddDefaultSolutionParameters { get => _addDefaultSolutionParameters; set => SetProperty(ref _addDefaultSolutionParameters, value); }
        /// <summary>
        /// Bit mask of visible history categories: a set bit means that category is shown.
        /// </summary>
        ScriptCommandsFilter _commandsFilter;

        /// <summary>
        /// Writes the current History view, with any commands-only and category filtering applied,
        /// not the raw cache; an existing file is overwritten.
        /// </summary>
        public void SaveHistory(string filePath)
        {
            File.WriteAllText(filePath, History);
        }

        /// <summary>
        /// Builds the run text as the default layer, load case and solution parameter scripts (each
        /// only if its flag is set, in that order) followed by the editor text, plain concatenation
        /// with no separator added. Recording into the shared history is switched off during
        /// Execute and back on after it. ActiveState.ResultOfScriptExecution then decides whether
        /// the run is recorded.
        /// </summary>
        private void executeScriptExecute(object param)
        {
            string scriptToExecute = string.Empty;

            if (AddDefaultLayer)
            {
                scriptToExecute += ProjectHelper.GenerateScriptForDefaultItems(DefaultItemsEnum.Layer);
            }
            if (AddDefaultLoadCases)
            {
                scriptToExecute += ProjectHelper.GenerateScriptForDefaultItems(DefaultItemsEnum.LoadCases);
            }
            if (AddDefaultSolutionParameters)
            {
                scriptToExecute += ProjectHelper.GenerateScriptForDefaultItems(DefaultItemsEnum.SolutionParameters);
            }

            scriptToExecute += this.UserScript;
            ScriptManager.Instance.ScriptHistory.EnabledAddingScript = false;

            // The tuple carries the full text and whether the script runs independently.
            ScriptExecuteCommand.Instance.Execute(new Tuple<string, bool>(scriptToExecute, ExecuteIndependent));

            ScriptManager.Instance.ScriptHistory.EnabledAddingScript = true;

            // Failed executions are not recorded, and the editor text is kept so the user can
            // correct it. A recorded run replaces the run's empty group, so it stays one group; a
            // blank script runs nothing and records nothing.
            if (ActiveState.ResultOfScriptExecution && !string.IsNullOrWhiteSpace(scriptToExecute))
            {
                ScriptManager.Instance.ScriptHistory.RemoveLastScript();
                ScriptManager.Instance.ScriptHistory.AddScript(scriptToExecute, true, false);
                // PythonOutput is read directly here; the history change that AddScript makes can
                // also refresh OutputScript through the ScriptLinesChanged handler.
                OutputScript = ScriptManager.Instance.ScriptHistory.PythonOutput.ToString();

                UserScript = string.Empty;
            }
        }

        /// <summary>
        /// Walks the hierarchy top-down: solids first, then surfaces, curves and points, each level
        /// also taking entities whose immediate parent was accepted one level up, so accepted
        /// geometry brings its lower-level pieces along. Interfaces are filtered on their own and
        /// then pull in the curves or surfaces (with their edges and points) they refer to. The six
        /// lists feed createScriptFromGeometry, whose numbering follows list order.
        /// </summary>
        private void collectGeometryToGenerateScript(
            out List<GmPoint> resultPoints,
            out List<GmCurve> resultCurves,
            out List<GmSurface> resultSurfaces,
            out List<GmSolid> resultSolids,
            out List<GmInterface2d> resultInterfaces2d,
            out List<GmInterface3d> resultInterfaces3d)
        {
            // Receives the entity and the ids of the parents accepted one level up; roots (solids
            // and interfaces) pass null, so for them only the entity's own filter test counts.
            bool geometryFilterPredicate(
                (GmObject geometry, List<int> allParentIds) pair)
            {
                if (_selectedGeometryFilter == ScriptGeometryFilter.All)
                {
                    return true; // no filtering
                }
                else
                {
                    GmObject geometry = pair.geometry;
                    List<int> allParentIds = pair.allParentIds;

                    // Try to get all parent ids
                    Predicate<(GmObject, List<int>)> predicateFromParents = funcPair =>
                    {
                        if (allParentIds == null || allParentIds.Count == 0)
                            return false;

                        IEnumerable<int> previousIds = null;

                        if (geometry is GmSurface)
                            previousIds = ((GmSurface)geometry).ParentSolids.Select(s => s.Id);
                        else if (geometry is GmSimpleCurve)
                            previousIds = ((GmSimpleCurve)geometry).ParentSurfaces.Select(s => s.Id);
                        else if (geometry is GmPoint)
                            previousIds = ((GmPoint)geometry).ParentCurves.Select(c => c.Id);

                        if (previousIds == null || previousIds.Count() == 0)
                            return false;

                        foreach (var prevId in previousIds)
                        {
                            if (allParentIds.Contains(prevId))
                                return true;
                        }

                        return false;
                    };


                    // Needs the entity itself visible and its layer present, visible and not
                    // frozen.
                    if (_selectedGeometryFilter == ScriptGeometryFilter.OnlyVisible)
                    {
                        if (geometry.IsVisible && geometry.Layer != null && geometry.Layer.IsVisible && !geometry.Layer.IsFrozen)
                            return true;
                        else
                            return predicateFromParents.Invoke(pair);
                    }
                    else if (_selectedGeometryFilter == ScriptGeometryFilter.OnlyFrozenVisible)
                    {
                        // The same as OnlyVisible except that the layer must be frozen.
                        if (geometry.IsVisible && geometry.Layer != null && geometry.Layer.IsVisible && geometry.Layer.IsFrozen)
                            return true;
                        else
                            return predicateFromParents.Invoke(pair);
                    }
                    else if (_selectedGeometryFilter == ScriptGeometryFilter.OnlySelectedVisible)
                    {
                        // Needs the entity visible and selected on a visible layer; the frozen
                        // state is not checked.
                        if (geometry.IsVisible && geometry.IsSelected && geometry.Layer != null && geometry.Layer.IsVisible)
                            return true;
                        else
                            return predicateFromParents.Invoke(pair);
                    }
                    else if (_selectedGeometryFilter == ScriptGeometryFilter.AllExceptFrozen)
                    {
                        // Only the layer matters: entity and layer visibility are not checked, and
                        // an entity with no layer can enter only through its parents.
                        if (geometry.Layer != null && !geometry.Layer.IsFrozen)
                            return true;
                        else
                            return predicateFromParents.Invoke(pair);
                    }
                    else
                    {
                        // Any other filter value rejects every entity.
                        return false;
                    }
                }
            }
            // Hole solids and macro-element solids are never taken as roots; hole solids come back
            // only through their accepted parent.
            var solids = DataCenter.Instance.GmSolids.Where(
                s => geometryFilterPredicate((s, null)) && !s.IsHoleSolid && !(s is GmMacroElementSolid));

            resultSolids = new List<GmSolid>();

            foreach (var s in solids)
            {
                // Each hole solid is listed just before its parent, so it gets a lower script
                // number than the parent.
                if (s.HasHoleSolids)
                {
                    foreach (var hs in s.HoleSolids)
                        resultSolids.Add(hs);
                }
                resultSolids.Add(s);
            }


            // The projection is lazy; ToList in the predicate builds a fresh id list for each
            // candidate surface.
            var solidIds = resultSolids.Select(s => s.Id);
            // Hole surfaces are excluded as candidates and are added only after their accepted
            // parent surface.
            var surfaces = DataCenter.Instance.GmSurfaces.Where(
                s => geometryFilterPredicate((s, solidIds.ToList())) && !s.IsHoleSurface);

            resultSurfaces = new List<GmSurface>();

            foreach (var s in surfaces)
            {
                resultSurfaces.Add(s);

                if (s is GmTrimSurface)
                {
                    // A trim surface's background surface is listed right after it, whether or not
                    // the background passed the filter itself.
                    resultSurfaces.Add((s as GmTrimSurface).BackgroundSurface);
                }

                if (s.HasHoleSurfaces)
                {
                    foreach (var hs in s.HoleSurfaces)
                        resultSurfaces.Add(hs);
                }
            }

            var surfaceIds = resultSurfaces.Select(s => s.Id);
            // A curve is taken if it passes the filter or if one of its parent surfaces was
            // accepted.
            var curves = DataCenter.Instance.GmCurves.Where(
                c => geometryFilterPredicate((c, surfaceIds.ToList())));

            resultCurves = new List<GmCurve>();

            foreach (var c in curves)
            {
                resultCurves.Add(c);
            }
            var curveIds = resultCurves.Select(c => c.Id);
            // A point is taken if it passes the filter or lies on an accepted curve.
            var points = DataCenter.Instance.GmPoints.Where(
                p => geometryFilterPredicate((p, curveIds.ToList()))
            );
            resultPoints = new List<GmPoint>();

            foreach (var p in points)
                resultPoints.Add(p);

            // Interfaces have no parent list, so only their own filter result counts.
            var interfaces2d = DataCenter.Instance.GmInterfaces2d.Where(
                i => geometryFilterPredicate((i, null))
            );
            resultInterfaces2d = new List<GmInterface2d>();

            foreach (var i in interfaces2d)
            {
                resultInterfaces2d.Add(i);
                // The curves of an accepted interface are kept too, so the interface command can
                // reference them.
                addCurveWithPoints(i.FirstCurve, resultCurves, resultPoints);
                addCurveWithPoints(i.SecondCurve, resultCurves, resultPoints);
            }

            var interfaces3d = DataCenter.Instance.GmInterfaces3d.Where(
                i => geometryFilterPredicate((i, null))
            );
            resultInterfaces3d = new List<GmInterface3d>();

            foreach (var i in interfaces3d)
            {
                resultInterfaces3d.Add(i);
                // The surfaces of an accepted interface are kept too, as for 2D interfaces.
                addSurfaceWithEdges(i.FirstSurface, resultSurfaces, resultCurves, resultPoints);
                addSurfaceWithEdges(i.SecondSurface, resultSurfaces, resultCurves, resultPoints);
            }
        }
        /// <summary>
        /// Adds the surface, the surfaces its script needs and its edges when it is not yet listed.
        /// </summary>
        private static void addSurfaceWithEdges(GmSurface surface, List<GmSurface> surfaces, List<GmCurve> curves, List<GmPoint> points)
        {
            // The Contains check stops both duplicates and endless recursion. A trim surface also
            // pulls in its background surface, and a hole surface pulls in its parent. Only the
            // outer boundary edges are added, each with its end points. Contains is a linear
            // search of the list.
            if (surfaces.Contains(surface))
                return;
            surfaces.Add(surface);

            if (surface is GmTrimSurface)
                addSurfaceWithEdges((surface as GmTrimSurface).BackgroundSurface, surfaces, curves, points);
            if (surface.IsHoleSurface)
                addSurfaceWithEdges(surface.ParentHoleSurface, surfaces, curves, points);

            foreach (var e in surface.OuterBoundary.Edges)
                addCurveWithPoints(e, curves, points);
        }
        /// <summary>
        /// Adds the curve and the end points of its simple curves when the curve is not yet listed.
        /// </summary>
        private static void addCurveWithPoints(GmCurve curve, List<GmCurve> curves, List<GmPoint> points)
        {
            // Curves must be simple or compound: any curve that is not a GmSimpleCurve is cast to
            // GmCompoundCurve, which throws InvalidCastException for another type. A compound
            // curve is listed, but its segments are not listed separately; only their end points
            // are added, each once.
            if (curves.Contains(curve))
                return;
            curves.Add(curve);

            List<GmSimpleCurve> segments = new List<GmSimpleCurve>();
            if (curve is GmSimpleCurve)
                segments.Add((GmSimpleCurve)curve);
            else
                segments.AddRange(((GmCompoundCurve)curve).SegmentCurves);

            foreach (var seg in segments)
            {
                if (!points.Contains(seg.StartPoint))
                    points.Add(seg.StartPoint);
                if (!points.Contains(seg.EndPoint))
                    points.Add(seg.EndPoint);
            }
        }
        /// <summary>
        /// Temporarily gives the curve's end points the script numbers from the map, locks their
        /// ids, renders the create command, then restores the real ids and unlocks. Both end points
        /// must already be in the map, which is why points are numbered before curves.
        /// </summary>
        private string generateScriptFromSimpleCurve(GmSimpleCurve curve, Dictionary<GmObject, int> points, int newId)
        {
            int oldStartId = curve.StartPoint.Id;
            int oldEndId = curve.EndPoint.Id;
            curve.StartPoint.IdLock = AccessLocks.EntityIdLock;
            curve.EndPoint.IdLock = AccessLocks.EntityIdLock;
            curve.StartPoint.SetId(points[curve.StartPoint]);
            curve.EndPoint.SetId(points[curve.EndPoint]);

            string curveInScript;
            if (curve is GmLineCurve)
            {
                curveInScript = LinesCreateCommand.Instance.ToScript(new Tuple<LinesCreateMethods, GmPoint, GmPoint, string>(LinesCreateMethods.StartAndEndPoint, curve.StartPoint, curve.EndPoint, curve.Name));
            }
            else if (curve is GmCircularArcCurve)
            {
                GmCircularArcCurve c = curve as GmCircularArcCurve;
                // The arc is written as start, interior and end point, using a new GmPoint built
                // at the arc's midpoint as the interior point.
                curveInScript = CircularArcsCreateCommand.Instance.ToScript(new Tuple<CircularArcsCreateMethods, GmPoint, GmPoint, ValueOrExpression, GmPoint, bool, Tuple<bool, bool, string>>(CircularArcsCreateMethods.StartInteriorEnd, c.StartPoint, new GmPoint(c.MidPoint), null, c.EndPoint, true, new Tuple<bool, bool, string>(false, false, c.Name)));
            }
            else if (curve is GmNurbsCurve)
            {
                GmNurbsCurve c = curve as GmNurbsCurve;
                // With sample points, the curve is written as passing through start point, samples
                // and end point with the curve's degree; without them, it is written from its
                // control points.
                if (c.CcNurbsCurve.SamplePoints != null && c.CcNurbsCurve.SamplePoints.Count > 0)
                {
                    var pointsForScript = new List<PointExpressionsCmdData>();

                    pointsForScript.Add(new PointExpressionsCmdData(c.StartPoint));

                    pointsForScript.AddRange(c.CcNurbsCurve.SamplePoints.Select(s => new PointExpressionsCmdData(new GmPoint(s.X, s.Y, s.Z))));
                    pointsForScript.Add(new PointExpressionsCmdData(c.EndPoint));
                    var nurbsCommandData = new Tuple<int, List<PointExpressionsCmdData>, string, int>(c.CcNurbsCurve.Degree, pointsForScript, c.Name, c.Id);
                    curveInScript = NurbsCurvesThroughSPsCreateCommand.Instance.ToScript(nurbsCommandData);
                }
                else
                {
                    curveInScript = NurbsCurvesUsingCPsCreateCommand.Instance.ToScript(c);
                }
            }
            else
                curveInScript = null;

            // The ids are restored before the exception below, so a curve type with no branch
            // still leaves the model's ids as they were.
            curve.StartPoint.SetId(oldStartId);
            curve.EndPoint.SetId(oldEndId);
            curve.StartPoint.IdLock = AccessLocks.None;
            curve.EndPoint.IdLock = AccessLocks.None;
            if (curveInScript == null)
                throw new NotImplementedException();

            return curveInScript;
        }
        /// <summary>
        /// Emits lines in this order: points, curves, surfaces, surface holes, solids, 2D
        /// interfaces, 3D interfaces, solid holes, then fixed-geometry commands for points and
        /// curves. Each kind is numbered from 1 in list order, and geometryMap records each
        /// object's script number. Every render swaps real ids for script numbers under
        /// EntityIdLock and restores them after, so the model keeps its ids while the script uses
        /// the compact numbering.
        /// </summary>
        private StringBuilder createScriptFromGeometry(
            List<GmPoint> points,
            List<GmCurve> curves,
            List<GmSurface> surfaces,
            List<GmSolid> solids,
            List<GmInterface2d> interfaces2d,
            List<GmInterface3d> interfaces3d)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<GmObject, int> geometryMap = new Dictionary<GmObject, int>();

            int i = 1;
            foreach (GmPoint p in points)
            {
                geometryMap[p] = i;

                int oldId = p.Id;
                p.IdLock = AccessLocks.EntityIdLock;
                // PointsCreateCommand reads the id while the lock holds the script number; the
                // real id is put back on the next line.
                p.SetId(i); // new id
                sb.AppendLine(PointsCreateCommand.Instance.ToScript(p));
                p.SetId(oldId);
                p.IdLock = AccessLocks.None;
                i++;
            }

            // Curves get their own numbering. A compound curve first gives each segment a number
            // and a line, then takes the next number for the compose line. Example: the list [line
            // L, compound C of segments A and B] gives L=1, A=2, B=3, C=4.
            i = 1; // reset id
            foreach (GmCurve c in curves)
            {
                if (c is GmSimpleCurve)
                {
                    geometryMap[c] = i;
                    sb.AppendLine(generateScriptFromSimpleCurve(c as GmSimpleCurve, geometryMap, i));
                }
                else
                {
                    GmCompoundCurve cc = c as GmCompoundCurve;

                    foreach (var sc in cc.SegmentCurves)
                    {
                        geometryMap[sc] = i;
                        sb.AppendLine(generateScriptFromSimpleCurve(sc, geometryMap, i));
                        i++;
                    }
                    // The compose command reads the segment ids, so the segments carry their
                    // script numbers only for that call and get their saved ids back afterwards.
                    var segmentIds = cc.SegmentCurves.Select(seg => seg.Id).ToArray();
                    foreach (var seg in cc.SegmentCurves)
                    {
                        seg.IdLock = AccessLocks.EntityIdLock;
                        seg.SetId(geometryMap[seg]);
                    }
                    geometryMap[c] = i;
                    sb.AppendLine(CurvesComposeCommand.Instance.ToScript(new Tuple<IEnumerable<GmSimpleCurve>, string>(cc.SegmentCurves, c.Name)));
                    int k = 0;
                    foreach (var seg in cc.SegmentCurves)
                    {
                        seg.SetId(segmentIds[k]);
                        seg.IdLock = AccessLocks.None;
                        k++;
                    }
                }
                i++;
            }

            i = 1; // reset id
            // Every outer boundary edge must already be in geometryMap, or the lookup throws
            // KeyNotFoundException; addSurfaceWithEdges and addCurveWithPoints keep interface
            // geometry in that state. The surface's own number i is passed to the command
            // directly.
            foreach (GmSurface s in surfaces)
            {
                var ids = s.OuterBoundary.Edges.Select(e => e.Id).ToArray();

                foreach (var e in s.OuterBoundary.Edges)
                {
                    e.IdLock = AccessLocks.EntityIdLock;
                    e.SetId(geometryMap[e]);
                }
                geometryMap[s] = i;
                sb.AppendLine(SurfacesByEdgesCreateCommand.Instance.ToScript(new Tuple<IEnumerable<GmCurve>, string, int>(s.OuterBoundary.Edges, s.Name, i)));

                int j = 0;
                foreach (var e in s.OuterBoundary.Edges)
                {
                    e.SetId(ids[j]);
                    e.IdLock = AccessLocks.None;
                    j++;
                }

                i++;
            }

            // Holes are written after all surfaces, so both the parent and the hole already have
            // script numbers.
            foreach (var s in surfaces)
            {
                if (s.IsHoleSurface)
                {
                    var parentSurface = s.ParentHoleSurface;
                    var holeSurface = s;

                    var parentId = parentSurface.Id;
                    var holeId = holeSurface.Id;
                    parentSurface.IdLock = AccessLocks.EntityIdLock;
                    holeSurface.IdLock = AccessLocks.EntityIdLock;
                    parentSurface.SetId(geometryMap[parentSurface]);
                    holeSurface.SetId(geometryMap[holeSurface]);

                    var hole = SurfacesHoleCommand.Instance.ToScript(new Tuple<GmSurface, List<GmSimpleCurve>, List<GmSurface>>(parentSurface, null, new List<GmSurface>() { holeSurface }));
                    sb.AppendLine(hole);

                    parentSurface.SetId(parentId);
                    holeSurface.SetId(holeId);
                    parentSurface.IdLock = AccessLocks.None;
                    holeSurface.IdLock = AccessLocks.None;
                }
            }

            // Each face must be in geometryMap, so every surface of an accepted solid has to be
            // among the collected surfaces.
            i = 1;
            foreach (GmSolid s in solids)
            {
                var ids = s.OuterBoundary.Faces.Select(f => f.Id).ToArray();

                foreach (var f in s.OuterBoundary.Faces)
                {
                    f.IdLock = AccessLocks.EntityIdLock;
                    f.SetId(geometryMap[f]);
                }
                geometryMap[s] = i;
                sb.AppendLine(SolidsBySurfacesCreateCommand.Instance.ToScript(s));

                int j = 0;
                foreach (var f in s.OuterBoundary.Faces)
                {
                    f.SetId(ids[j]);
                    f.IdLock = AccessLocks.None;
                    j++;
                }

                i++;
            }
            i = 1;
            // Distinct gives a single curve when an interface uses the same curve on both sides.
            // Restoring the ids twice on that one object is harmless, because both saved ids are
            // equal.
            foreach (var intf in interfaces2d)
            {
                var firstId = intf.FirstCurve.Id;
                var secondId = intf.SecondCurve.Id;

                intf.FirstCurve.IdLock = AccessLocks.EntityIdLock;
                intf.SecondCurve.IdLock = AccessLocks.EntityIdLock;
                intf.FirstCurve.SetId(geometryMap[intf.FirstCurve]);
                intf.SecondCurve.SetId(geometryMap[intf.SecondCurve]);
                
                geometryMap[intf] = i;

                sb.AppendLine(Interfaces2dCreateCommand.Instance.ToScript(new Tuple<string, GmCurve[]>(intf.Name, new GmCurve[] { intf.FirstCurve, intf.SecondCurve }.Distinct().ToArray())));

                intf.FirstCurve.SetId(firstId);
                intf.SecondCurve.SetId(secondId);
                intf.FirstCurve.IdLock = AccessLocks.None;
                intf.SecondCurve.IdLock = AccessLocks.None;
                i++;
            }


            i = 1;
            // The same steps as the 2D interfaces, applied to surfaces.
            foreach (var intf in interfaces3d)
            {
                var firstId = intf.FirstSurface.Id;
                var secondId = intf.SecondSurface.Id;

                intf.FirstSurface.IdLock = AccessLocks.EntityIdLock;
                intf.SecondSurface.IdLock = AccessLocks.EntityIdLock;
                intf.FirstSurface.SetId(geometryMap[intf.FirstSurface]);
                intf.SecondSurface.SetId(geometryMap[intf.SecondSurface]);
                
                geometryMap[intf] = i;

                sb.AppendLine(Interfaces3dCreateCommand.Instance.ToScript(new Tuple<string, GmSurface[]>(intf.Name, new GmSurface[] { intf.FirstSurface, intf.SecondSurface }.Distinct().ToArray())));

                intf.FirstSurface.SetId(firstId);
                intf.SecondSurface.SetId(secondId);
                intf.FirstSurface.IdLock = AccessLocks.None;
                intf.SecondSurface.IdLock = AccessLocks.None;
                i++;
            }

            // Solid holes come after every other solid line, so the parent and the hole are both
            // numbered.
            foreach (var s in solids)
            {
                if (s.IsHoleSolid)
                {
                    var parentSolid = s.ParentHoleSolid;
                    var holeSolid = s;

                    var parentId = parentSolid.Id;
                    var holeId = holeSolid.Id;
                    parentSolid.IdLock = AccessLocks.EntityIdLock;
                    holeSolid.IdLock = AccessLocks.EntityIdLock;
                    parentSolid.SetId(geometryMap[parentSolid]);
                    holeSolid.SetId(geometryMap[holeSolid]);

                    var hole = HoleInSolidCreateCommand.Instance.ToScript(new Tuple<GmSolid, List<GmSurface>, List<GmSolid>>(parentSolid, null, new List<GmSolid>() { holeSolid }));
                    sb.AppendLine(hole);

                    parentSolid.SetId(parentId);
                    holeSolid.SetId(holeId);
                    parentSolid.IdLock = AccessLocks.None;
                    holeSolid.IdLock = AccessLocks.None;
                }
            }


            // Only points and curves are checked for fixed geometry. Each fixed object must have a
            // script number in geometryMap.
            List<GmObject> allEntities = new List<GmObject>();
            allEntities.AddRange(points);
            allEntities.AddRange(curves);

            foreach (var entity in allEntities)
            {
                // Copied to a list so the same objects, in the same order, are renumbered and then
                // restored by index.
                List<GmObject> fixedGeometry = entity.FixedGmObjects.ToList();
                if (fixedGeometry.Count > 0)
                {
                    int entityId = entity.Id;
                    var fixedIds = fixedGeometry.Select(g => g.Id).ToArray();

                    entity.IdLock = AccessLocks.EntityIdLock;
                    entity.SetId(geometryMap[entity]);

                    foreach (var fg in fixedGeometry)
                    {
                        fg.IdLock = AccessLocks.EntityIdLock;
                        fg.SetId(geometryMap[fg]);
                    }

                    string script;

                    script = EntitiesToMeshForceCommand.Instance.ToScript(new Tuple<GmObject, List<GmObject>>(entity, fixedGeometry));


                    sb.AppendLine(script);

                    entity.SetId(entityId);
                    entity.IdLock = AccessLocks.None;
                    int j = 0;
                    foreach (var fg in fixedGeometry)
                    {
                        fg.SetId(fixedIds[j]);
                        fg.IdLock = AccessLocks.None;
                        j++;
                    }
                }
            }
            return sb;
        }

        /// <summary>
        /// Empties the shared PythonOutput buffer, then the local text shown in the output pane.
        /// </summary>
        private void clearOutputExecute(object param)
        {
            ScriptManager.Instance.ScriptHistory.PythonOutput.Clear();
            OutputScript = string.Empty;
        }
        /// <summary>
        /// After a target file is chosen, collects the geometry, renders the script, writes it
        /// (replacing any existing file) and shows the same text in the debug view. Cancelling the
        /// dialog does nothing.
        /// </summary>
        private void generateScriptExecute(object param)
        {
            SaveFileDialog openFileDialog = new SaveFileDialog();
            openFileDialog.Filter = "Python script files (*.py)|*.py|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 0;

            if (openFileDialog.ShowDialog() == true)
            {
                collectGeometryToGenerateScript(out List<GmPoint> points, out List<GmCurve> curves, out List<GmSurface> surfaces, out List<GmSolid> solids, out List<GmInterface2d> interfaces2d, out List<GmInterface3d> interfaces3d);
                var scriptBuilder = createScriptFromGeometry(points, curves, surfaces, solids, interfaces2d, interfaces3d);

                File.WriteAllText(openFileDialog.FileName, scriptBuilder.ToString());

                PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.DebugView);
                PreWindowManager.Instance.DebugViewerVM.Text = scriptBuilder.ToString();
            }
        }
        // Action when the user wants to copy the script history to the clipboard
        private void copyToClipboardExecute(object param)
        {
            // Copies the History view, so filtering and the commands-only setting apply to what
            // lands on the clipboard.
            System.Windows.Clipboard.SetText(History);

            MessageCenter.Instance.SuccessMessage("Script history was copied to a clipboard.");
        }
        /// <summary>
        /// The file's text replaces the editor content; nothing is run until the execute command.
        /// </summary>
        private void importScriptExecute(object param)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Python script files (*.py)|*.py|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 0;

            if (openFileDialog.ShowDialog() == true)
            {
                UserScript = File.ReadAllText(openFileDialog.FileName);
            }
        }
        /// <summary>
        /// Like SaveHistory, this writes the filtered History view, not the raw cache.
        /// </summary>
        private void exportScriptExecute(object param)
        {
            SaveFileDialog openFileDialog = new SaveFileDialog();
            openFileDialog.Filter = "Python script files (*.py)|*.py|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 0;

            if (openFileDialog.ShowDialog() == true)
            {
                File.WriteAllText(openFileDialog.FileName, History);
            }
        }
        /// <summary>
        /// The cached _history is rebuilt in scriptHistory_ScriptLinesChanged, not here, so the new
        /// order appears once that event fires.
        /// </summary>
        private void moveParametersToStartExecute(object param)
        {
            ScriptManager.Instance.ScriptHistory.MoveGlobalParametersToStart();
            RaisePropertyChanged(() => History);
        }
        void addDefaultItemsAtBeginningExecute(object param)
        {

        }
        /// <summary>
        /// Raised by the shared history; rebuilds the cache from its lines, refreshes the bound
        /// History view and mirrors the current Python output.
        /// </summary>
        private void scriptHistory_ScriptLinesChanged()
        {
            _history = string.Join(Environment.NewLine, ScriptManager.Instance.ScriptHistory.History);
            RaisePropertyChanged(() => History);
            OutputScript = ScriptManager.Instance.ScriptHistory.PythonOutput.ToString();
        }
        /// <summary>
        /// Unsubscribing lets the ScriptHistory singleton drop its reference to this view model.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            ScriptManager.Instance.ScriptHistory.ScriptLinesChanged -= scriptHistory_ScriptLinesChanged;
        }
    }
}
