using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface.Converters;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Utils;
using SharpVectors.Converters;
using SharpVectors.Renderers.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using DataGrid = System.Windows.Controls.DataGrid;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Orientation = System.Windows.Controls.Orientation;
using Path = System.Windows.Shapes.Path;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using Separator = System.Windows.Controls.Separator;
using Style = System.Windows.Style;
using TextBlock = System.Windows.Controls.TextBlock;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// View with controls for template edit (or view) mode
    /// </summary>
    /// <typeparam name="T">IProprojectEntity that is templated with IHasTemplateParameters
    /// or with IHasTemplateGenerators</typeparam>
    public class TemplateDefinitionView<T> : TemplateDefinitionView where T : IProjectEntity, ITemplated<T>
    {
        #region Fileds

        /// <summary>
        /// Decoded bitmap images keyed by file name without folder. The dictionary is created
        /// lazily in the constructor and filled by addParametersToGridAndSetupImages. Because it is
        /// a static field of a generic class, one dictionary exists per closed type T and is shared
        /// by every view of that T, so each file name is decoded at most once per T.
        /// </summary>
        private static Dictionary<string, BitmapImage> bitmapDictionary;
        /// <summary>
        /// SVG drawings cached the same way as bitmapDictionary, keyed by file name without folder;
        /// an entry holds whatever setupSvgImage returned for that file, which can be null when the
        /// reader produced nothing.
        /// </summary>
        private static Dictionary<string, DrawingImage> svgDictionary;
        /// <summary>
        /// Width in device-independent units given to the value text box of real parameters.
        /// </summary>
        private readonly int valueWidth = 100;
        /// <summary>
        /// Upper bound for the height of the inline image button; images smaller than this keep
        /// their own height.
        /// </summary>
        private readonly int imageHeight = 350;
        private readonly Thickness margin = new Thickness(4, 0, 0, 2);
        /// <summary>
        /// Joins the parts of a parameter view's Tag: key or name, tab section and, for grouped
        /// parameters, the group name. Example: parameter E in section Basic inside group Elastic
        /// gives "E;;Basic;;Elastic". addImageToPanel splits on the same string, so the pieces are
        /// recovered only if none of them contains it.
        /// </summary>
        private readonly string tagSeparator = ";;";
        /// <summary>
        /// Characters removed from a tab-section title to form the Name of its image panel.
        /// addParametersToGridAndSetupImages and addImageToPanel apply the same Replace call with
        /// this array, so the panel name written and the name searched for agree.
        /// </summary>
        private readonly char[] nameSeparators =
        { ' ', '-', '<', '>', '[', ']', '(', ')', ';', ',', '.', '\r', '\t', '\n', '1', '2', '3', '4', '5', '6', '7',
            '8', '9', '0'};
        /// <summary>
        /// Factor applied to an image's height for the popup preview, capped at
        /// maxScaleImageHeight: a 100-unit image previews at 500, a 200-unit image at 700 instead
        /// of 1000.
        /// </summary>
        private readonly double scaleImage = 5;
        private readonly int maxScaleImageHeight = 700;
        /// <summary>
        /// Caption measured in Edit stage so the header column is wide enough for it;
        /// addGeneratedAccordingParameter also shows it as the label of the generator row.
        /// </summary>
        private readonly string generatedAccordingTo = "Generated according to";
        /// <summary>
        /// Caption measured in Generator stage to widen the header column.
        /// </summary>
        private readonly string generateAccordingTo = "Generate according to";
        /// <summary>
        /// Formula panels built by GetFormulaControl, keyed by EquationFileName; later clicks on an
        /// equation button move the cached panel into the current popup instead of parsing again.
        /// </summary>
        private readonly Dictionary<string, StackPanel> eqnDict = new Dictionary<string, StackPanel>();
        /// <summary>
        /// Width of the label column shared by all header TextBlocks built next. It is recomputed
        /// per tab section, per single grid and for the generator tab before parameters are added,
        /// and setupParameterViewCommon reads it, so it must be set before rows are built.
        /// </summary>
        private int _headerWidth;
        /// <summary>
        /// Top-level parameters by name, taken from the generator, sub-generator or entity; a group
        /// parameter is one entry here and its members are only reachable through it.
        /// </summary>
        private Dictionary<string, TemplateParameter<T>> parameters;
        /// <summary>
        /// Flat list used for layout: each group parameter replaced in place by its sub-parameters,
        /// all other parameters kept in dictionary order.
        /// </summary>
        private IEnumerable<TemplateParameter<T>> parametersWithSubParameters;
        /// <summary>
        /// Visibility and enablement of each tab section by section name; the constructor
        /// subscribes to their PropertyChanged and Dispose unsubscribes.
        /// </summary>
        private Dictionary<string, RichVisibility> tabSections;
        /// <summary>
        /// Image toggle button and preview popup per parameter name. Enum parameters with images
        /// add one entry per available image under the name plus its index, e.g. Shape0 and Shape1
        /// for a parameter Shape with two images.
        /// </summary>
        private Dictionary<string, Tuple<ToggleButton, Popup>> _imageDictionary;
        /// <summary>
        /// Grids built for GridViewParameter parameters, keyed by parameter name, so cell
        /// parameters that name a grid in GridName can be placed into it.
        /// </summary>
        private Dictionary<string, Grid> _gridsDictionary;
        /// <summary>
        /// Views of parameters flagged IsInsideOfGrid; addParameterToGrid stores them here instead
        /// of adding a row, and addParametersToGrid later places them into their grid cell.
        /// </summary>
        private Dictionary<TemplateParameter<T>, UIElement> _itemsInGridsDictionary;
        private RelayCommand _functionShowCommand;
        private RelayCommand _subGeneratorShowCommand;
        private RelayCommand _applyButtonCommand;
        /// <summary>
        /// Set once the first parameter with an image has filled its image panel during building;
        /// later image parameters wait for a focus event.
        /// </summary>
        private bool _focusedOnParameterWithImage;
        /// <summary>
        /// Edit when the entity itself is shown, Generator or SubGenerator when a generator was
        /// passed in; it chooses the parameter source and parts of the layout.
        /// </summary>
        private TemplateStage _mode;
        private T _parentObject;
        /// <summary>
        /// Generator whose parameters are shown in Generator stage, or in Edit stage the entity's
        /// own generator, used to build the read-only &lt;Generated from&gt; tab.
        /// </summary>
        private TemplateGenerator<T> _parentGenerator;
        private TemplateGenerator<T> _parentSubGenerator;

        #endregion Fileds


        #region Properties

        /// <summary>
        /// Parent object as a class Material or <c>null</c>
        /// </summary>
        public Material ParentMaterial
        {
            // The type test is true when T is Material or a type that Material derives from or
            // implements; the as-cast then yields null unless the runtime object really is a
            // Material. Example: with T = Material the object is returned, with T = Plugin the
            // result is null.
            get { return (typeof(T)).IsAssignableFrom(typeof(Material)) ? _parentObject as Material : null; }
        }

        /// <summary>
        /// Parent object as a class ElementType or <c>null</c>
        /// </summary>
        public ElementType ParentElementType
        {
            // Same two-step test as ParentMaterial, against ElementType.
            get { return (typeof(T)).IsAssignableFrom(typeof(ElementType)) ? _parentObject as ElementType : null; }
        }

        /// <summary>
        /// Parent object as a class Plugin or <c>null</c>
        /// </summary>
        public Plugin ParentPlugin
        {
            // Same two-step test as ParentMaterial, against Plugin.
            get { return (typeof(T)).IsAssignableFrom(typeof(Plugin)) ? _parentObject as Plugin : null; }
        }


        /// <summary>
        /// Parent object as a class Task or <c>null</c>
        /// </summary>
        public AmTask ParentTask
        {
            // Same two-step test as ParentMaterial, against AmTask.
            get { return (typeof(T)).IsAssignableFrom(typeof(AmTask)) ? _parentObject as AmTask : null; }
        }

        /// <summary>
        /// Flag if parent object is Material
        /// </summary>
        public bool IsMaterial => ParentMaterial != null;

        /// <summary>
        /// Flag if parent object is Element type
        /// </summary>
        public bool IsElementType => ParentElementType != null;

        /// <summary>
        /// Flag if parent object is Plugin
        /// </summary>
        public bool IsPlugin => ParentPlugin != null;

        /// <summary>
        /// Flag if parent object is Task
        /// </summary>
        public bool IsAmTask => ParentTask != null;


        #endregion Properties


        #region Constructors

        /// <summary>
        /// Creates template view
        /// </summary>
        /// <param name="parentObject">Object, which has this template ui</param>
        /// <param name="parentGenOrSubGen">Its generator of subgenerator (optional)</param>
        public TemplateDefinitionView(T parentObject, TemplateGenerator<T> parentGenOrSubGen, Window parentWindow)
        {
            // Loads the control's markup before anything here uses root; setupView, called last,
            // replaces root.Content.
            InitializeComponent();

            // Attaches a help topic name to the owning window according to the runtime type of
            // parentObject.
            setHelpProviderName(parentWindow, parentObject);

            _parentObject = parentObject;

            // A passed generator decides the stage by its IsSubGenerator flag and is stored in the
            // matching field; without one the entity itself is edited.
            if (parentGenOrSubGen != null)
            {
                if (parentGenOrSubGen.IsSubGenerator)
                {
                    _parentSubGenerator = parentGenOrSubGen;
                    _mode = TemplateStage.SubGenerator;
                }
                else
                {
                    _parentGenerator = parentGenOrSubGen;
                    _mode = TemplateStage.Generator;
                }

            }
            else
            {
                _mode = TemplateStage.Edit;
                // In Edit stage an entity that owns a generator keeps a reference to it, so
                // setupView can add the read-only <Generated from> tab.
                var parent = _parentObject as IHasTemplateGenerator<T>;
                if (parent != null)
                {
                    _parentGenerator = parent.Generator;
                }
            }
            // Per-view lookups filled while rows are built; they must exist before setupView runs.
            _imageDictionary = new Dictionary<string, Tuple<ToggleButton, Popup>>();
            _gridsDictionary = new Dictionary<string, Grid>();
            _itemsInGridsDictionary = new Dictionary<TemplateParameter<T>, UIElement>();

            // Commands bound to parameter buttons. They receive different command parameters: a
            // FunctionTemplateParameter for the function editor, the parameter name string for the
            // sub-generator dialog, and the ApplyButtonTemplateParameter object for the apply
            // script.
            _functionShowCommand = new RelayCommand(functionShowExecute);
            _subGeneratorShowCommand = new RelayCommand(subGeneratorShowExecute);
            _applyButtonCommand = new RelayCommand(applyButtonExecute);
            _focusedOnParameterWithImage = false;

            // The static caches are created by the first view of this T and reused by every later
            // one.
            if (bitmapDictionary == null)
            {
                bitmapDictionary = new Dictionary<string, BitmapImage>();
            }
            if (svgDictionary == null)
            {
                svgDictionary = new Dictionary<string, DrawingImage>();
            }

            // Chooses where parameters and tab visibilities come from. In Edit stage the entity is
            // read through IHasTemplateParameters<T>. Every branch above assigns one of the three
            // stages handled here.
            switch (_mode)
            {
                case TemplateStage.Generator:
                    parameters = _parentGenerator.Parameters;
                    tabSections = _parentGenerator.TabSections;
                    break;
                case TemplateStage.SubGenerator:
                    parameters = _parentSubGenerator.Parameters;
                    tabSections = _parentSubGenerator.TabSections;
                    break;
                case TemplateStage.Edit:
                    var viewAsParent = _parentObject as IHasTemplateParameters<T>;
                    parameters = viewAsParent.Parameters;
                    tabSections = viewAsParent.TabSections;
                    break;
                default:
                    throw new ArgumentException();
            }

            // Each section's PropertyChanged re-runs setTabSectionVisibility for that section.
            // Dispose removes these handlers; while they are attached the sections hold a
            // reference to this view.
            foreach (var tabSection in tabSections.Values)
            {
                tabSection.PropertyChanged += tabSection_PropertyChanged;
            }

            var parameterList = new List<TemplateParameter<T>>();

            // Flattens one level: a group parameter contributes its own Parameters in their order
            // and is not itself listed. Example: A, Group{B, C}, D gives A, B, C, D.
            foreach (var param in parameters.Values)
            {
                if (param is GroupTemplateParameter<T> paramAsGroupParam)
                {
                    foreach (var subParam in paramAsGroupParam.Parameters.Values)
                    {
                        parameterList.Add(subParam);
                    }
                }
                else
                {
                    parameterList.Add(param);
                }
            }

            parametersWithSubParameters = parameterList;

            // Built last because it reads the parameters, tab sections, stage and dictionaries
            // prepared above.
            setupView();
        }


        #endregion Constructors


        #region Event handlers


        private void functionShowExecute(object param)
        {
            // Called by the Edit.. button of a function parameter with that parameter as
            // CommandParameter; any other argument does nothing.
            var functionParameter = param as FunctionTemplateParameter<T>;
            if (functionParameter != null)
            {
                var functionName = functionParameter.Function.Name;

                // Scans top-level parameters for a real parameter whose RefFunction equals this
                // function's name; a match marks the function as multiplied by that parameter's
                // current value and unit before the editor opens. With several matches the last
                // one in dictionary order wins. Real parameters nested in group parameters are not
                // visited here.
                foreach (var parameter in parameters)
                {
                    if (parameter.Value is RealTemplateParameter<T> realParameter && realParameter.RefFunction == functionName)
                    {
                        functionParameter.Function.IsMultipliedByConstant = true;
                        functionParameter.Function.FunctionConstant = realParameter.Value;
                        functionParameter.Function.FunctionConstantUnit = realParameter.Unit;
                    }
                }

                // Opens the function editor through the shared command instance with the prepared
                // parameter.
                FunctionEditDialogCommand.Instance.Execute(functionParameter);
            }
        }


        private void applyButtonExecute(object param)
        {
            // CommandParameter is the ApplyButtonTemplateParameter itself, as set in
            // setupButtonParameterView.
            var castedParam = param as ApplyButtonTemplateParameter<T>;
            // Validation, when the button requests it, looks only at parameters of the button's
            // own tab section: errors stop the apply, warnings need the user's OK.
            if (castedParam.ValidateTabSection)
            {

                IEnumerable<TemplateParameter<T>> parametersWithError;
                IEnumerable<TemplateParameter<T>> parametersWithWarning;
                // Invalid parameters come from the button's parent object, read as a Plugin or a
                // Material depending on T; any other T throws NotImplementedException when
                // validation is requested.
                if (typeof(T).IsAssignableFrom(typeof(Plugin)))
                {
                    parametersWithError = ((castedParam.ParentObject as Plugin)
                        .GetInvalidParameters(ErrorType.Error)).Where((p) => { return p.TabSection == castedParam.TabSection; }).OfType<TemplateParameter<T>>();
                    parametersWithWarning = ((castedParam.ParentObject as Plugin)
                        .GetInvalidParameters(ErrorType.Warning)).Where((p) => { return p.TabSection == castedParam.TabSection; }).OfType<TemplateParameter<T>>();
                }
                else if (typeof(T).IsAssignableFrom(typeof(Material)))
                {
                    parametersWithError = ((castedParam.ParentObject as Material)
                        .GetInvalidParameters(ErrorType.Error)).Where((p) => { return p.TabSection == castedParam.TabSection; }).OfType<TemplateParameter<T>>();
                    parametersWithWarning = ((castedParam.ParentObject as Material)
                        .GetInvalidParameters(ErrorType.Warning)).Where((p) => { return p.TabSection == castedParam.TabSection; }).OfType<TemplateParameter<T>>();
                }
                else
                {
                    throw new NotImplementedException();
                }
                // Any error builds a list from GetErrorResponse, shows it and returns without
                // running the apply function.
                if (parametersWithError.Count() > 0)
                {
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                    stringBuilder.AppendLine("These parameters have invalid values:");
                    foreach (var err in TemplateParameter<T>.GetErrorResponse(parametersWithError, ErrorType.Error))
                    {
                        stringBuilder.AppendLine(err);
                    }
                    MessageBoxStd.Show(MessageType.Error, "Unacceptable values", stringBuilder.ToString());
                    return;
                }
                // Warnings show the same kind of list and continue only when the user answers OK;
                // Cancel or closing the box returns.
                if (parametersWithWarning.Count() > 0)
                {
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                    stringBuilder.AppendLine("These parameters have non-standard values:");
                    foreach (var err in TemplateParameter<T>.GetErrorResponse(parametersWithWarning, ErrorType.Warning))
                    {
                        stringBuilder.AppendLine(err);
                    }
                    stringBuilder.AppendLine("\nAre you sure that they are correct?");
                    if (MessageBoxStd.Show(MessageType.Warning, "Non-standard values", stringBuilder.ToString(),
                            MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                    {
                        return;
                    }
                }

            }

            try
            {
                // ActiveState.TemplatedObject is saved before the apply function and written back
                // after it returns, so whatever the script puts there does not replace the active
                // object.
                var execObject = ActiveState.TemplatedObject;
                var success = castedParam.ExecuteApplyFunction();
                ActiveState.TemplatedObject = execObject;
                // On success an optional confirmation names the tab section, and JumpToNextSection
                // moves to the next visible, enabled tab. In a single-grid layout root.Content is
                // not a TabControl, the cast yields null and selectNextTabItem returns at once.
                if (success)
                {
                    if (castedParam.ShowMesageBox)
                    {
                        MessageBoxStd.Show(MessageType.Information, "Apply success", string.Format("Tab section \"{0}\" was successfully executed.", castedParam.TabSection));
                    }
                    if (castedParam.JumpToNextSection)
                    {
                        var content = root.Content as TabControl;
                        selectNextTabItem(content);
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception from the apply function is reported with its message instead of
                // leaving the command handler.
                MessageBoxStd.Show(MessageType.Error, "Apply error", string.Format("Problem occured while executing apply function \"{0}\" on apply script.\n See details: {1}", castedParam.ApplyFunction, e.Message));
            }
        }


        private void subGeneratorShowExecute(object param)
        {
            // CommandParameter is the parameter name set in setupGeneratorParameterView, looked up
            // among top-level parameters; the dictionary indexer throws KeyNotFoundException for
            // an unknown name.
            var parameterName = param.ToString();
            var parameter = parameters[parameterName] as GeneratorTemplateParameter<T>;

            if (parameter != null)
            {
                // View model and dialog are created per click, and the window is disposed at the
                // end of the using block on every path.
                var vm = new TemplateSubGenerateViewModel<T>(parameter);

                using (var subWnd = new TemplateSubGenerateWindow<T>(vm))
                {
                    // Snapshots the available sub-generators so a cancel or a failed lookup can
                    // restore them, then runs the on-change functions of the currently selected
                    // sub-generator so its parameters are current before the dialog shows.
                    vm.SaveAvailableSubGenerators();
                    var subKey = TemplatesManager.GetGenOrSubGenKey(vm.Prototype, vm.SelectedSubGenerator);
                    var subGenerator = vm.ParentObjectWithSubGenerators.SubGenerators[subKey];
                    subGenerator.ExecuteOnChangeFunctions();

                    // Used for report generation
                    ScriptManager.Instance.ScriptHistory.BeginInnerBatchScript();


                    // On OK the key is rebuilt from the parent's prototype and the sub-generator
                    // chosen in the dialog; if no sub-generator has that key, the batch is
                    // cancelled and the snapshot restored.
                    if (subWnd.ShowDialog() == true)
                    {
                        subKey = TemplatesManager.GetGenOrSubGenKey(vm.ParentObject.Prototype, vm.SelectedSubGenerator);

                        if (!FindHelper.TryFindEntity(subKey, vm.ParentObjectWithSubGenerators.SubGenerators, out subGenerator))
                        {
                            ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
                            vm.RestoreAvailableSubGenerators();
                            return;
                        }

                        // Setting subGenerator name to parameter
                        parameter.GeneratorName = vm.SelectedSubGenerator;

                        // The run command is chosen by the parent's kind and receives the parent
                        // and the sub-generator as a tuple; element types and other kinds throw
                        // NotImplementedException. After a run the batch script is ended so the
                        // step is recorded.
                        if (IsMaterial)
                        {
                            MaterialSubGeneratorRunCommand.Instance.Execute(new Tuple<T, TemplateGenerator<T>>(vm.ParentObject, subGenerator));
                        }
                        else if (IsPlugin)
                        {
                            PluginSubGeneratorRunCommand.Instance.Execute(new Tuple<T, TemplateGenerator<T>>(vm.ParentObject, subGenerator));
                        }
                        else if (IsAmTask)
                        {
                           TaskSubGeneratorRunCommand.Instance.Execute(new Tuple<T, AtenaStudio.Preprocessor.Data.Templating.TemplateGenerator<T>>(vm.ParentObject, subGenerator));
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }

                        // Used for report generation
                        ScriptManager.Instance.ScriptHistory.EndInnerBatchScript();
                    }
                    else
                    {
                        // Cancel discards the batch opened before the dialog and restores the
                        // snapshot, so choices made in the dialog are not kept.
                        ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
                        vm.RestoreAvailableSubGenerators();
                    }
                }
            }
        }


        /// <summary>
        /// GotFocus bubbles, so focusing any control inside a parameter view raises this on the
        /// view itself, whose Tag carries the lookup data. It is also called directly with null
        /// arguments while building to fill the image panel.
        /// </summary>
        private void parameter_GotFocusChanged(object sender, EventArgs e)
        {
            if (sender is UserControl)
            {
                var tag = (sender as UserControl).Tag;
                addImageToPanel(tag);
            }
        }


        /// <summary>
        /// Updates visibility of the changed tab section
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void tabSection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Called for any property change of a section; the section's whole visibility state is
            // reapplied to its tab.
            var tabSection = sender as RichVisibility;
            if (tabSection != null)
            {
                setTabSectionVisibility(tabSection);
            }
        }

        #endregion Event handlers


        #region Private methods


        /// <summary>
        /// Setup view for parameters
        /// </summary>
        private void setupView()
        {
            // Drops the previous layout so the view is built from scratch.
            root.Content = null;

            // Tabs are used whenever there is more than one section, and always in Edit stage even
            // with a single section; a generator or sub-generator with one section gets one plain
            // grid.
            if (tabSections.Count() > 1 || _mode == TemplateStage.Edit)
            {
                var tabControl = new TabControl();
                tabControl.MinHeight = 120;
                root.Content = tabControl;

                // Groups the flat list by TabSection in order of first appearance, one tab each.
                // tabSections must contain every section name used, because the dictionary indexer
                // throws for a missing key.
                var sections = parametersWithSubParameters.GroupBy(p => p.TabSection);
                foreach (var sectionParametersArray in sections)
                {
                    var tabSection = tabSections[sectionParametersArray.FirstOrDefault().TabSection];
                    setupTabSection(tabControl, sectionParametersArray, tabSection);
                }

                // Only Edit stage for an entity that has a generator adds the read-only tab
                // describing it.
                if (_mode == TemplateStage.Edit && _parentGenerator != null)
                {
                    setupGeneratedFromTabSection(tabControl);
                }

                // Starts on the first visible, enabled tab, since the first tab may be hidden or
                // disabled by its section.
                selectVisibleTabItem(tabControl);
            }
            else
            {
                var grid = new Grid();
                grid.Margin = new Thickness(4);
                root.Content = grid;
                // Header width is fixed before any row is built; in Generator stage it is widened
                // to fit the "Generate according to" caption.
                _headerWidth = getHeaderWidth(parametersWithSubParameters);
                if (_mode == TemplateStage.Generator)
                {
                    includeGenerateHeader();
                }
                addParametersToGrid(grid, parametersWithSubParameters);
            }
        }


        /// <summary>
        /// Setups tab section
        /// </summary>
        /// <param name="tabControl"></param>
        /// <param name="parameterArray"></param>
        /// <param name="tabSectionVisibility"></param>
        private void setupTabSection(TabControl tabControl, IEnumerable<TemplateParameter<T>> parameterArray,
            RichVisibility tabSectionVisibility)
        {
            // Header is a TextBlock holding the section title; setTabSectionVisibility finds this
            // tab by comparing that text with the section's ElementName. Initial visibility and
            // enablement come from the section.
            var tabItem = new TabItem();
            var headerTextBlock = new TextBlock();
            headerTextBlock.Text = parameterArray.FirstOrDefault().TabSection;
            tabItem.Header = headerTextBlock;
            tabItem.Visibility = tabSectionVisibility.Visibility;
            tabItem.IsEnabled = tabSectionVisibility.IsEnabled;
            tabControl.Items.Add(tabItem);

            var sectionGrid = new Grid();
            // Each tab scrolls vertically on its own when its parameters do not fit.
            var scrollingGrid = new ScrollViewer();
            scrollingGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollingGrid.Content = sectionGrid;
            scrollingGrid.Margin = new Thickness(4);
            tabItem.Content = scrollingGrid;

            // Width is measured over this section's parameters only, so the label column can
            // differ between tabs.
            _headerWidth = getHeaderWidth(parameterArray);
            addParametersToGrid(sectionGrid, parameterArray);
        }


        private void includeGenerateHeader()
        {
            // Widens _headerWidth to the measured width of the stage's caption and never narrows
            // it. Sub-generator stage has no caption and leaves the width unchanged.
            int length;
            if (_mode == TemplateStage.Edit)
            {
                length = (int)(WpfHelper.MeasureString(generatedAccordingTo)).Width;
            }
            else if (_mode == TemplateStage.Generator)
            {
                length = (int)(WpfHelper.MeasureString(generateAccordingTo)).Width;
            }
            else
            {
                return;
            }

            if (_headerWidth < length)
            {
                _headerWidth = length;
            }

        }


        /// <summary>
        /// Creates tab section view
        /// </summary>
        /// <param name="tabControl"></param>
        private void setupGeneratedFromTabSection(TabControl tabControl)
        {
            // Header here is a plain string, not a TextBlock, so setTabSectionVisibility never
            // matches this tab.
            var tabItem = new TabItem();
            tabItem.Header = "<Generated from>";

            tabControl.Items.Add(tabItem);

            //Grid
            var mainGrid = new Grid();
            mainGrid.Margin = new Thickness(4);
            // The whole tab is disabled: it shows the generator setup without allowing edits.
            mainGrid.IsEnabled = false;

            tabItem.Content = mainGrid;
            // Three auto rows: generator panel, separator, generator parameters. Each element
            // takes the index of the last row definition present at the moment it is created.
            WpfHelper.AddGridRow(mainGrid, GridUnitType.Auto);

            //Add prototype
            var generatorPanel = new Grid();
            generatorPanel.Margin = margin;
            generatorPanel.SetValue(Grid.RowProperty, mainGrid.RowDefinitions.Count() - 1);
            WpfHelper.AddGridRow(mainGrid, GridUnitType.Auto);

            //Add additional params
            var separator = new Separator();
            separator.Margin = new Thickness(0, 4, 0, 4);
            separator.SetValue(Grid.RowProperty, mainGrid.RowDefinitions.Count() - 1);

            WpfHelper.AddGridRow(mainGrid, GridUnitType.Auto);
            var panel = new Grid();
            panel.SetValue(Grid.RowProperty, mainGrid.RowDefinitions.Count() - 1);

            mainGrid.Children.Add(generatorPanel);
            mainGrid.Children.Add(separator);

            mainGrid.Children.Add(panel);

            var genParameters = _parentGenerator.Parameters.Values;

            // Width covers both the generator's parameters and the caption, and is shared by the
            // two combo rows and the parameter rows below.
            _headerWidth = getHeaderWidth(genParameters);
            includeGenerateHeader();

            // Combo width comes from the longer of prototype and generator name: with lengths 8
            // and 3 and a FontSize of 12, (8 + 5) * 6 = 78.
            var maxWidthOfComboBox = getMaxWidthForComboBox(_parentGenerator.Prototype, _parentGenerator.Name);
            WpfHelper.AddGridColumns(generatorPanel, 2);

            addPrototypeParameter(generatorPanel, _headerWidth, maxWidthOfComboBox);
            addGeneratedAccordingParameter(generatorPanel, _headerWidth, maxWidthOfComboBox);

            // Generator parameters come straight from the dictionary, so group parameters are not
            // flattened in this tab.
            addParametersToGrid(panel, genParameters);
        }


        private void addPrototypeParameter(Grid grid, int headerWidth, int comboBoxWidth)
        {
            // Adds one row with the caption in column 0 and a combo in column 1. Only material
            // parents have a caption; any other parent throws NotImplementedException.
            WpfHelper.AddGridRow(grid, GridUnitType.Auto);
            var prototypeHeader = new TextBlock();
            if (IsMaterial)
            {
                prototypeHeader.Text = "Material prototype";
            }
            else
            {
                throw new NotImplementedException();
            }
            prototypeHeader.Width = headerWidth;
            prototypeHeader.Margin = new Thickness(0, 4, 0, 4);
            var prototypeComboBox = new ComboBox();
            // A one-item source with that item selected makes the combo display the prototype
            // name; inside the disabled tab it cannot be changed.
            prototypeComboBox.ItemsSource = new string[] { _parentGenerator.Prototype };
            prototypeComboBox.SelectedValue = _parentGenerator.Prototype;
            prototypeComboBox.Margin = new Thickness(6, 0, 0, 2);
            prototypeComboBox.Width = comboBoxWidth;


            prototypeHeader.SetValue(Grid.RowProperty, grid.RowDefinitions.Count() - 1);
            prototypeHeader.SetValue(Grid.ColumnProperty, 0);
            prototypeComboBox.SetValue(Grid.RowProperty, grid.RowDefinitions.Count() - 1);
            prototypeComboBox.SetValue(Grid.ColumnProperty, 1);
            grid.Children.Add(prototypeHeader);

            grid.Children.Add(prototypeComboBox);
        }

        private void addGeneratedAccordingParameter(Grid grid, int headerWidth, int comboBoxWidth)
        {
            // Same layout as the prototype row, showing the generator's name under the "Generated
            // according to" caption.
            WpfHelper.AddGridRow(grid, GridUnitType.Auto);
            var accordingHeader = new TextBlock();
            accordingHeader.Text = generatedAccordingTo;
            accordingHeader.Width = headerWidth;
            accordingHeader.Margin = new Thickness(0, 4, 0, 4);
            var accordingComboBox = new ComboBox();
            accordingComboBox.ItemsSource = new string[] { _parentGenerator.Name };
            accordingComboBox.SelectedValue = _parentGenerator.Name;
            accordingComboBox.Margin = new Thickness(6, 0, 0, 2);
            accordingComboBox.Width = comboBoxWidth;


            accordingHeader.SetValue(Grid.RowProperty, grid.RowDefinitions.Count() - 1);
            accordingHeader.SetValue(Grid.ColumnProperty, 0);
            accordingComboBox.SetValue(Grid.RowProperty, grid.RowDefinitions.Count() - 1);
            accordingComboBox.SetValue(Grid.ColumnProperty, 1);
            grid.Children.Add(accordingHeader);

            grid.Children.Add(accordingComboBox);
        }

        /// <summary>
        /// Adds parameters inset of grid
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="parameters"></param>
        private void addParametersToGrid(Grid grid, IEnumerable<TemplateParameter<T>> parameters)
        {
            // True when at least one parameter has an ImageFilePath or is an enum parameter with
            // AvailableImages; only then is a second column with an image panel built.
            bool containsImages = parameters.Any(param => !(param.ImageFilePath == null && (!(param is
                EnumTemplateParameter<T>) || (param as EnumTemplateParameter<T>).AvailableImages == null)));

            if (containsImages)
            {
                addParametersToGridAndSetupImages(grid, parameters);
            }
            else
            {
                foreach (var parameter in parameters)
                {
                    addParameterToGrid(grid, parameter);
                }
            }

            // Second pass: views held back for grid cells are placed now, after every
            // GridViewParameter in this batch has created its Grid.
            foreach (var parameter in parameters.Where(p => p.IsInsideOfGrid))
            {
                if (_gridsDictionary.ContainsKey(parameter.GridName) &&
                    _itemsInGridsDictionary.ContainsKey(parameter))
                {
                    // The owning GridViewParameter is searched in this same batch by name, to read
                    // ShowGridLines.
                    var gridParameter = parameters.FirstOrDefault(p => p.Name == parameter.GridName)
                        as GridViewParameter<T>;

                    var uiElement = _itemsInGridsDictionary[parameter];

                    // Cells default to 4 units of margin on each side and centred placement unless
                    // the parameter gives its own margin or alignment.
                    uiElement.SetValue(FrameworkElement.MarginProperty, parameter.MarginValue ?? new Thickness(4, 4, 4, 4));
                    uiElement.SetValue(FrameworkElement.HorizontalAlignmentProperty, parameter.AlignmentValue ?? HorizontalAlignment.Center);
                    uiElement.SetValue(Control.HorizontalContentAlignmentProperty, parameter.AlignmentValue ?? HorizontalAlignment.Center);
                    uiElement.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
                    uiElement.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);

                    // With grid lines each cell gets only a left and a top border; row headers
                    // draw a top line and column headers a left line, so together they form the
                    // lattice.
                    if (gridParameter.ShowGridLines)
                    {
                        var border = new Border();
                        border.BorderBrush = Brushes.DarkGray;
                        border.BorderThickness = new Thickness(1, 1, 0, 0);
                        border.Child = uiElement;

                        // Offset by one because row 0 and column 0 hold the headers built in
                        // setupGridView: GridRow 0 and GridColumn 2 land in row 1, column 3.
                        border.SetValue(Grid.RowProperty, parameter.GridRow + 1);
                        border.SetValue(Grid.ColumnProperty, parameter.GridColumn + 1);

                        _gridsDictionary[parameter.GridName].Children.Add(border);
                    }
                    else
                    {
                        uiElement.SetValue(Grid.RowProperty, parameter.GridRow + 1);
                        uiElement.SetValue(Grid.ColumnProperty, parameter.GridColumn + 1);

                        _gridsDictionary[parameter.GridName].Children.Add(uiElement);
                    }
                }
            }
        }

        /// <summary>
        /// Adds parameters with images inside a grid with advanced WPF classes
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="parameters"></param>
        private void addParametersToGridAndSetupImages(Grid grid, IEnumerable<TemplateParameter<T>> parameters)
        {

            // The outer grid gets one auto row and two columns: the parameters on the left, the
            // image panel on the right with 20 units of space before it.
            WpfHelper.AddGridRow(grid, GridUnitType.Auto);
            WpfHelper.AddGridColumns(grid, 2);

            var mainGrid = new Grid();
            var imagePanel = new StackPanel();
            // Panel name is the first parameter's tab section with nameSeparators removed;
            // addImageToPanel builds the same name from the Tag and finds the panel with
            // LogicalTreeHelper.
            imagePanel.Name = parameters.First().TabSection.Replace(nameSeparators, "");

            mainGrid.SetValue(Grid.ColumnProperty, 0);
            imagePanel.SetValue(Grid.ColumnProperty, 1);
            imagePanel.Margin = new Thickness(20, 0, 0, 0);

            grid.Children.Add(mainGrid);
            grid.Children.Add(imagePanel);

            // A parameter's images are prepared before its row is added, because
            // addParameterToGrid may call the focus handler at once, and that handler looks the
            // images up in _imageDictionary.
            foreach (var parameter in parameters)
            {
                //Main parameter image
                if (parameter.ImageFilePath != null && !_imageDictionary.ContainsKey(parameter.Name))
                {
                    Popup popup;
                    ToggleButton previewButton;

                    var imageName = System.IO.Path.GetFileName(parameter.ImageFilePath);

                    if (System.IO.Path.GetExtension(parameter.ImageFilePath).ToLower() == ".svg")
                    {

                        // Decoded once per file name and reused by all views of this T.
                        if (!svgDictionary.ContainsKey(imageName))
                        {
                            svgDictionary[imageName] =
                                setupSvgImage(parameter.ImageFilePath);
                        }

                        previewButton = setupImageButton(svgDictionary[imageName], parameter.ImageToolTip, out popup);

                        previewButton.Background = Brushes.White;
                    }
                    else
                    {
                        if (!bitmapDictionary.ContainsKey(imageName))
                        {
                            bitmapDictionary[imageName] =
                                setupBitmapImage(parameter.ImageFilePath);
                        }
                        previewButton = setupImageButton(bitmapDictionary[imageName], parameter.ImageToolTip, out popup);
                    }

                    _imageDictionary[parameter.Name] = new Tuple<ToggleButton, Popup>(previewButton, popup);
                }

                var enumparam = parameter as EnumTemplateParameter<T>;
                // Each available image of an enum gets its own button under Name plus index; the
                // index is the position in AvailableImages, which addImageToPanel recovers from
                // SelectedImage.
                if (enumparam != null && enumparam.AvailableImages != null)
                {
                    int i = 0;
                    foreach (var imageSrc in enumparam.AvailableImages)
                    {
                        Popup popup;
                        ToggleButton previewButton;

                        var imageName = System.IO.Path.GetFileName(imageSrc);

                        if (System.IO.Path.GetExtension(imageSrc).ToLower() == ".svg")
                        {
                            if (!svgDictionary.ContainsKey(imageName))
                            {
                                svgDictionary[imageName] =
                                    setupSvgImage(imageSrc);
                            }
                            previewButton = setupImageButton(svgDictionary[imageName], parameter.ImageToolTip, out popup);

                            previewButton.Background = Brushes.White;
                        }
                        else
                        {
                            if (!bitmapDictionary.ContainsKey(imageName))
                            {
                                bitmapDictionary[imageName] =
                                    setupBitmapImage(imageSrc);
                            }
                            // Bitmap images use the tooltip at the same index in
                            // AvailableImageToolTips when that array is long enough, otherwise the
                            // parameter's ImageToolTip; SVG images use ImageToolTip.
                            var imageToolTip = (enumparam.AvailableImageToolTips != null && enumparam.AvailableImageToolTips.Length > i)
                                ? enumparam.AvailableImageToolTips[i] : enumparam.ImageToolTip;
                            previewButton = setupImageButton(bitmapDictionary[imageName], imageToolTip, out popup);
                        }

                        _imageDictionary[parameter.Name + i] =
                            new Tuple<ToggleButton, Popup>(previewButton, popup);
                        i++;
                    }
                }

                addParameterToGrid(mainGrid, parameter);
            }
        }


        /// <summary>
        /// Adds parameter to container into the grid
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="parameter"></param>
        private void addParameterToGrid(Grid grid, TemplateParameter<T> parameter)
        {
            // A row is added for every parameter, including ones later moved into a grid cell,
            // whose auto row then stays empty.
            WpfHelper.AddGridRow(grid, GridUnitType.Auto);

            UIElement parameterView = null;

            // Dispatch by runtime type; the first matching test wins, so a type that derives from
            // one tested earlier takes the earlier branch.
            if (parameter is GridViewParameter<T>)
            {
                parameterView = setupGridView(parameter as GridViewParameter<T>);
                // Registered by name so cell parameters can be placed into it at the end of
                // addParametersToGrid.
                _gridsDictionary[parameter.Name] = parameterView as Grid;
            }
            else if (parameter is EnumTemplateParameter<T>)
            {
                parameterView = setupEnumParameterView(parameter as EnumTemplateParameter<T>);
            }
            else if (parameter is BoolTemplateParameter<T>)
            {
                parameterView = setupBoolParameterView(parameter as BoolTemplateParameter<T>);
            }
            else if (parameter is RealTemplateParameter<T>)
            {
                parameterView = setupRealParameterView(parameter as RealTemplateParameter<T>);
            }
            else if (parameter is IntegerTemplateParameter<T>)
            {
                parameterView = setupIntegerParameterView(parameter as IntegerTemplateParameter<T>);
            }
            else if (parameter is FunctionTemplateParameter<T>)
            {
                parameterView = setupFunctionParameterView(parameter as FunctionTemplateParameter<T>);
            }
            else if (parameter is GeneratorTemplateParameter<T>)
            {
                parameterView = setupGeneratorParameterView(parameter as GeneratorTemplateParameter<T>);
            }
            else if (parameter is ApplyButtonTemplateParameter<T>)
            {
                parameterView = setupButtonParameterView(parameter as ApplyButtonTemplateParameter<T>);
            }
            else if (parameter is CommentTemplateParameter<T>)
            {
                parameterView = setupCommentParameterView(parameter as CommentTemplateParameter<T>);
            }
            else if (parameter is TextTemplateParameter<T>)
            {
                parameterView = setupTextParameterView(parameter as TextTemplateParameter<T>);
            }
            else if (parameter is LinkTemplateParameter<T>)
            {
                parameterView = setupLinkParameterView(parameter as LinkTemplateParameter<T>);
            }
            else if (parameter is MultiLinkTemplateParameter<T>)
            {
                parameterView = setupMultiLinkParameterView(parameter as MultiLinkTemplateParameter<T>);
            }
            else if (parameter is HyperlinkTemplateParameter<T>)
            {
                parameterView = setupHyperlinkParameterView(parameter as HyperlinkTemplateParameter<T>);
            }
            else if (parameter is FileTemplateParameter<T>)
            {
                parameterView = setupFileParameterView(parameter as FileTemplateParameter<T>);
            }
            else if (parameter is GridTemplateParameter<T>)
            {
                parameterView = setupGridParameterView(parameter as GridTemplateParameter<T>);
            }
            else if (parameter is VectorTemplateParameter<T>)
            {
                parameterView = setupVectorParameterView(parameter as VectorTemplateParameter<T>);
            }
            else if (parameter is SeparatorTemplateParameter<T>)
            {
                parameterView = setupSeparator(parameter as SeparatorTemplateParameter<T>);
            }

            if (parameterView != null)
            {
                // Parameters outside grids go into the last row and show their image when focused;
                // grid-cell views are stored and placed later.
                if (!parameter.IsInsideOfGrid)
                {
                    parameterView.SetValue(Grid.RowProperty, grid.RowDefinitions.Count() - 1);
                    parameterView.GotFocus += parameter_GotFocusChanged;
                    // The first parameter with an image in build order fills its panel
                    // immediately. The flag belongs to the view and is not reset, so panels on
                    // later tabs stay empty until a parameter there gets focus.
                    if (!_focusedOnParameterWithImage)
                    {
                        if (!string.IsNullOrEmpty(parameter.ImageFilePath) ||
                            (parameter is EnumTemplateParameter<T> && (parameter as EnumTemplateParameter<T>).AvailableImages != null))
                        {
                            parameter_GotFocusChanged(parameterView, null);
                            _focusedOnParameterWithImage = true;
                        }
                    }
                    grid.Children.Add(parameterView);
                }
                else
                {
                    _itemsInGridsDictionary[parameter] = parameterView;
                }
            }
            else
            {
                // Unknown parameter types are reported in a message box and add no control to the
                // row.
                MessageBox.Show(string.Format("Not supported parameter: '{0}'", parameter.GetType().Name),
                    "Not supported parameter", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }


        private void addImageToPanel(object tag)
        {
            string paramName;
            string groupParamName;
            // Tag holds key or name, tab section and an optional group name joined by
            // tagSeparator. Example: "E;;Basic;;Elastic" gives the name E, the panel name built
            // from Basic and the group Elastic.
            string[] results = (tag.ToString()).Split(new string[] { tagSeparator }, StringSplitOptions.None);
            paramName = results[0];
            string parameterName = results[1].Replace(nameSeparators, "");
            groupParamName = results.Length == 3 ? results[2] : null;

            // Matches by Name and, when a group name is present, also by the parent group, so
            // equally named parameters in different groups stay apart.
            var parameter = parametersWithSubParameters.FirstOrDefault(p => p.Name == paramName &&
                                                                            (groupParamName == null ||
                                                                             (p.ParentGroupParameter != null &&
                                                                              p.ParentGroupParameter.Name ==
                                                                              groupParamName)));
            if (parameter == null)
            {
                return;
            }

            var enumParameter = parameter as EnumTemplateParameter<T>;
            if (enumParameter != null && enumParameter.AvailableImages != null)
            {
                // Enum parameters with images switch to the key of the currently selected image,
                // Name plus its index.
                paramName = enumParameter.Name + enumParameter.AvailableImages.ToList().IndexOf(enumParameter.SelectedImage);
            }

            // Searches the logical tree below root for the element with the panel name.
            var panel = LogicalTreeHelper.FindLogicalNode(root, parameterName) as StackPanel;


            if (panel != null)
            {
                // When the focused parameter has no image and the panel is still empty, the first
                // parameter of the same tab section that has an image is used instead, so the
                // panel gets a picture.
                if (!_imageDictionary.ContainsKey(paramName) && panel.Children.Count < 1)
                {
                    var key = parameters.Where(param => param.Value.TabSection == parameter.TabSection)
                            .Select(param => param.Value)
                            .FirstOrDefault(param =>
                                !string.IsNullOrEmpty(param.ImageFilePath) ||
                                (param is EnumTemplateParameter<T>
                                  && (param as EnumTemplateParameter<T>).AvailableImages != null));
                    if (key != null)
                    {
                        paramName = key.Name;
                        if (enumParameter != null && enumParameter.AvailableImages != null)
                        {
                            paramName = enumParameter.Name + enumParameter.AvailableImages.ToList().IndexOf(enumParameter.SelectedImage);
                        }
                    }
                }
                // Replaces the panel's content with this key's button and popup; a parameter
                // without an image leaves the current image in place.
                if (_imageDictionary.ContainsKey(paramName))
                {
                    panel.Children.Clear();
                    panel.Children.Add(_imageDictionary[paramName].Item1);
                    panel.Children.Add(_imageDictionary[paramName].Item2);
                }
            }
        }

        private void setupLabelOfParameterView(TextBlock headerName, TemplateParameter<T> parameter)
        {
            // Label falls back to Name. A label containing _ or ^ is split on spaces, and each
            // marked word becomes inline runs: the text before the first marker at normal size,
            // the following pieces at 0.8 of the system message font size, lowered or raised.
            string label = parameter.Label ?? parameter.Name;
            if (System.Text.RegularExpressions.Regex.IsMatch(label, @"[_^]+"))
            {
                headerName.Text = String.Empty;
                double fontSize = SystemFonts.MessageFontSize;
                var splittedLabel = label.Split(' ');
                for (int i = 0; i < splittedLabel.Count(); i++)
                {
                    if (!System.Text.RegularExpressions.Regex.IsMatch(splittedLabel[i], @"[_^]+"))
                    {
                        headerName.Inlines.Add(new Run(splittedLabel[i] + " "));
                        continue;
                    }
                    // Example: "sigma_x^2" splits into sigma, x and 2; the _ comes before the ^,
                    // so x becomes subscript and 2 superscript. "E_c" gives E followed by a
                    // subscript c. Pieces after the third are not shown.
                    var splittedSubstring = splittedLabel[i].Split(new char[] { '_', '^' });

                    headerName.Inlines.Add(new Run(splittedSubstring[0]));

                    if (splittedSubstring.Count() > 2)
                    {
                        int indexBottom = splittedLabel[i].IndexOf('_');
                        int indexTop = splittedLabel[i].IndexOf('^');

                        // Marker order decides which piece is lowered: in "a^2_i" the ^ comes
                        // first, so 2 is raised and i lowered.
                        if (indexBottom < indexTop)
                        {
                            headerName.Inlines.Add(new Run(splittedSubstring[1])
                            {
                                BaselineAlignment = BaselineAlignment.Subscript,
                                FontSize = fontSize * 0.8
                            });

                            headerName.Inlines.Add(new Run(splittedSubstring[2])
                            {
                                BaselineAlignment = BaselineAlignment.Superscript,
                                FontSize = fontSize * 0.8
                            });
                        }
                        else
                        {
                            headerName.Inlines.Add(new Run(splittedSubstring[1])
                            {
                                BaselineAlignment = BaselineAlignment.Superscript,
                                FontSize = fontSize * 0.8
                            });

                            headerName.Inlines.Add(new Run(splittedSubstring[2])
                            {
                                BaselineAlignment = BaselineAlignment.Subscript,
                                FontSize = fontSize * 0.8
                            });
                        }
                    }
                    else if (splittedLabel[i].Contains("_"))
                    {
                        headerName.Inlines.Add(new Run(splittedSubstring[1])
                        {
                            BaselineAlignment = BaselineAlignment.Subscript,
                            FontSize = fontSize * 0.8
                        });
                    }
                    else if (splittedLabel[i].Contains("^"))
                    {
                        headerName.Inlines.Add(new Run(splittedSubstring[1])
                        {
                            BaselineAlignment = BaselineAlignment.Superscript,
                            FontSize = fontSize * 0.8
                        });
                    }

                    // Plain words carry their own trailing space; marked words get a separate
                    // space run unless they are the last word.
                    if (i < splittedLabel.Count() - 1)
                    {
                        headerName.Inlines.Add(new Run(" "));
                    }
                }
            }
            else
            {
                headerName.Text = label;
            }
        }

        /// <summary>
        /// Setups view for real parameter
        /// </summary>
        /// <param name="realParameter"></param>
        /// <returns></returns>
        private RealTemplateParameterView setupRealParameterView(RealTemplateParameter<T> realParameter)
        {
            var realParameterView = new RealTemplateParameterView();
            // Real parameters pass the activation check box. setupParameterViewCommon leaves the
            // view's own IsEnabled alone for reals, so only the value box and header follow
            // IsEnabled below, and the check box and unit combo stay usable.
            setupParameterViewCommon(realParameterView, realParameter, realParameterView.headerName, realParameterView.valueName,
                realParameterView.imageName, realParameterView.eqnName, realParameterView.eqnPopupName, realParameterView.activateName);
            realParameterView.valueName.Text = realParameter.GetValue().ToString();
            realParameterView.valueName.Width = valueWidth;
            realParameterView.valueName.IsEnabled = realParameter.IsEnabled;
            realParameterView.headerName.IsEnabled = realParameter.IsEnabled;

            var enabledBinding = WpfHelper.SetupBinding("IsEnabled", realParameter, UpdateSourceTrigger.PropertyChanged);
            realParameterView.valueName.SetBinding(IsEnabledProperty, enabledBinding);
            realParameterView.headerName.SetBinding(IsEnabledProperty, enabledBinding);


            // With activation in use the unit combo follows the check box and is hidden while it
            // is unchecked; setupParameterViewCommon does the same for the value box.
            if (realParameter.IsActivated != null)
            {
                if (realParameter.IsActivated == false)
                {
                    realParameterView.unitName.Visibility = Visibility.Collapsed;
                }
                realParameterView.activateName.Checked += (s, e) =>
                {
                    realParameterView.unitName.Visibility = Visibility.Visible;
                };
                realParameterView.activateName.Unchecked += (s, e) =>
                {
                    realParameterView.unitName.Visibility = Visibility.Collapsed;
                };
            }

            // Value reaches ConvertedValue only when the box loses focus, with validation from
            // data-error interfaces and exceptions; display uses the project's ViewValuesFormat
            // and DotToDecimalPointConverter.
            var valueBinding = WpfHelper.SetupBinding("ConvertedValue", realParameter, UpdateSourceTrigger.LostFocus);
            valueBinding.ValidatesOnDataErrors = true;
            valueBinding.ValidatesOnExceptions = true;
            valueBinding.ValidatesOnNotifyDataErrors = true;
            valueBinding.StringFormat = ProjectSettings.Instance.ViewValuesFormat;
            valueBinding.Converter = DotToDecimalPointConverter.Instance;
            realParameterView.valueName.SetBinding(TextBox.TextProperty, valueBinding);

            // A blank Unit hides the unit combo; otherwise its items are the value-with-unit
            // entries shown by their Unit, and the selection is bound to SelectedValueWithUnit.
            if (!string.IsNullOrWhiteSpace(realParameter.Unit))
            {
                realParameterView.unitName.ItemsSource = realParameter.ValuesWithUnitCollection;
                realParameterView.unitName.DisplayMemberPath = nameof(Common.ValueWithUnit.Unit);
                realParameterView.unitName.SelectedValue = realParameter.SelectedValueWithUnit;
                realParameterView.unitName.Margin = margin;
                var selectionBinding = new Binding();
                selectionBinding.Source = realParameter;
                selectionBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                selectionBinding.Path = new PropertyPath(nameof(RealTemplateParameter<T>
                    .SelectedValueWithUnit));
                realParameterView.unitName.SetBinding(Selector.SelectedValueProperty, selectionBinding);
            }
            else
            {
                realParameterView.unitName.Visibility = Visibility.Collapsed;
            }

            return realParameterView;
        }

        /// <summary>
        /// Setups view for integer parameter
        /// </summary>
        /// <param name="intParameter"></param>
        /// <returns></returns>
        private IntegerTemplateParameterView setupIntegerParameterView(IntegerTemplateParameter<T> intParameter)
        {
            var intParameterView = new IntegerTemplateParameterView();
            setupParameterViewCommon(intParameterView, intParameter, intParameterView.headerName,
                intParameterView.valueName, intParameterView.imageName, intParameterView.eqnName, intParameterView.eqnPopupName);


            // Bound to Value on lost focus with the same validation flags as reals but no format
            // or converter; the text is seeded from GetValue before the binding is attached.
            var valueBinding = WpfHelper.SetupBinding(nameof(IntegerTemplateParameter<T>.Value), intParameter, UpdateSourceTrigger.LostFocus);
            valueBinding.ValidatesOnDataErrors = true;
            valueBinding.ValidatesOnExceptions = true;
            valueBinding.ValidatesOnNotifyDataErrors = true;

            intParameterView.valueName.Text = intParameter.GetValue().ToString();
            intParameterView.valueName.SetBinding(TextBox.TextProperty, valueBinding);

            return intParameterView;
        }

        /// <summary>
        /// Setups view for bool parameter
        /// </summary>
        /// <param name="boolParameter"></param>
        /// <returns></returns>
        private BoolTemplateParameterView setupBoolParameterView(BoolTemplateParameter<T> boolParameter)
        {

            var boolParameterView = new BoolTemplateParameterView();
            setupParameterViewCommon(boolParameterView, boolParameter, null, boolParameterView.valueName,
                boolParameterView.imageName, boolParameterView.eqnName, boolParameterView.eqnPopupName);

            // No header column: the label is built as inline runs and placed inside the check box,
            // except in grid cells, where the grid supplies headers.
            var headerName = new TextBlock();
            setupLabelOfParameterView(headerName, boolParameter);

            // PropertyChanged trigger writes the value on each click rather than on lost focus.
            var valueBinding = WpfHelper.SetupBinding(nameof(BoolTemplateParameter<T>.Value), boolParameter, UpdateSourceTrigger.PropertyChanged);
            boolParameterView.valueName.IsChecked = (bool)boolParameter.GetValue();
            boolParameterView.valueName.Content = boolParameter.IsInsideOfGrid ? null : headerName;
            boolParameterView.valueName.SetBinding(ToggleButton.IsCheckedProperty, valueBinding);

            return boolParameterView;
        }

        /// <summary>
        /// Setups view for grid parameter
        /// </summary>
        /// <param name="gridParameter"></param>
        /// <returns></returns>
        private GridTemplateParameterView setupGridParameterView(GridTemplateParameter<T> gridParameter)
        {
            var gridParameterView = new GridTemplateParameterView();
            setupParameterViewCommon(gridParameterView, gridParameter, gridParameterView.headerName, gridParameterView.gridName,
                gridParameterView.imageName, gridParameterView.eqnName, gridParameterView.eqnPopupName);

            // One view model drives the DataGrid and its add and remove buttons, so all four share
            // it as DataContext.
            var viewModel = new GridTemplateParameterViewModel<T>(gridParameter, gridParameterView.gridName);

            gridParameterView.gridName.DataContext = viewModel;
            gridParameterView.buttonsName.DataContext = viewModel;
            gridParameterView.addButtonName.DataContext = viewModel;
            gridParameterView.removeButtonName.DataContext = viewModel;

            setupGridColumns(gridParameterView.gridName, gridParameter, viewModel);

            return gridParameterView;
        }

        private Binding setupGridColumnCommon(GridTemplateRow<T> item, Control result,
            UpdateSourceTrigger trigger, int activeColumnIndex)
        {
            // Cell controls bind to the row's Value{index} wrapper: column 2 gives the paths
            // Value2.IsEnabled, Value2.Visibility and, in the returned binding, Value2.Value.
            // Layout and fonts come from the column parameter, with 2 units of padding left and
            // right by default. The caller adds validation, format and converter to the returned
            // binding before attaching it.
            var param = item.Parameters[activeColumnIndex];

            var enabledBinding = WpfHelper.SetupBinding($"Value{activeColumnIndex}.IsEnabled", item, UpdateSourceTrigger.PropertyChanged);
            result.SetBinding(IsEnabledProperty, enabledBinding);

            var visibilityBinding = WpfHelper.SetupBinding($"Value{activeColumnIndex}.Visibility", item, UpdateSourceTrigger.PropertyChanged);
            result.SetBinding(VisibilityProperty, visibilityBinding);

            result.VerticalAlignment = VerticalAlignment.Center;
            result.VerticalContentAlignment = VerticalAlignment.Center;
            result.Padding = param.Padding ?? new Thickness(2, 0, 2, 0);
            result.HorizontalAlignment = param.AlignmentValue ?? HorizontalAlignment.Stretch;
            result.HorizontalContentAlignment = HorizontalAlignment.Center;
            result.IsEnabled = param.IsEnabled;

            // Text boxes are made read-only whenever the control is disabled.
            if (result is TextBox textBox)
            {
                textBox.IsReadOnly = !result.IsEnabled;
            }

            if (param.FontSize != null)
            {
                result.FontSize = param.FontSize.Value;
            }
            if (param.FontStyle != null)
            {
                result.FontStyle = param.FontStyle.Value;
            }
            if (param.FontWeight != null)
            {
                result.FontWeight = param.FontWeight.Value;
            }

            return WpfHelper.SetupBinding($"Value{activeColumnIndex}.Value", item, trigger);
        }

        private void setupGridColumns(DataGrid dataGrid, GridTemplateParameter<T> gridParameter, GridTemplateParameterViewModel<T> viewModel)
        {
            // Rebuilds every column from gridParameter.Columns; column types without a cell
            // template below are not added to the grid.
            dataGrid.Columns.Clear();
            foreach (var column in gridParameter.Columns)
            {
                var result = new DataGridTemplateColumn();

                // Column visibility follows the column parameter's Visibility.
                var columnVisibility = WpfHelper.SetupBinding("Visibility", column, UpdateSourceTrigger.PropertyChanged);
                BindingOperations.SetBinding(result, DataGridColumn.VisibilityProperty, columnVisibility);

                // Real columns with a unit get a header template with the label and a unit combo
                // bound to the column parameter's Unit, so one unit applies to the whole column;
                // other columns get a plain text header. Grid-level font and label alignment
                // settings apply in both cases.
                if (column is RealTemplateParameter<T> realParameter && realParameter.Unit != null)
                {

                    DataTemplate headerTemplate = TemplateGenerator.CreateDataTemplate(() =>
                    {
                        var stackPanel = new StackPanel();
                        stackPanel.Orientation = Orientation.Horizontal;

                        var headerName = new TextBlock();
                        headerName.Text = realParameter.Label ?? realParameter.Name;
                        stackPanel.Children.Add(headerName);


                        if (gridParameter.AlignmentLabel != null)
                        {
                            stackPanel.HorizontalAlignment = gridParameter.AlignmentLabel.Value;
                        }

                        var comboBox = new ComboBox();
                        comboBox.ItemsSource = realParameter.AvailableUnits;
                        comboBox.VerticalContentAlignment = VerticalAlignment.Center;
                        comboBox.Padding = new Thickness(4, 0, 4, 0);


                        comboBox.Height = 18;
                        comboBox.Margin = new Thickness(2, 0, 2, 0);

                        var valueBinding = WpfHelper.SetupBinding("Unit",
                            realParameter, UpdateSourceTrigger.PropertyChanged);
                        comboBox.SetBinding(Selector.SelectedValueProperty, valueBinding);
                        stackPanel.Children.Add(comboBox);

                        if (gridParameter.FontSize != null)
                        {
                            headerName.FontSize = gridParameter.FontSize.Value;
                            comboBox.FontSize = gridParameter.FontSize.Value;
                        }
                        if (gridParameter.FontWeight != null)
                        {
                            headerName.FontWeight = gridParameter.FontWeight.Value;
                            comboBox.FontWeight = gridParameter.FontWeight.Value;
                        }
                        if (gridParameter.FontStyle != null)
                        {
                            headerName.FontStyle = gridParameter.FontStyle.Value;
                            comboBox.FontStyle = gridParameter.FontStyle.Value;
                        }

                        return stackPanel;
                    });

                    result.HeaderTemplate = headerTemplate;
                }
                else
                {
                    TextBlock headerName = new TextBlock();
                    headerName.Text = column.Label ?? column.Name;

                    if (gridParameter.AlignmentLabel != null)
                    {
                        headerName.HorizontalAlignment = gridParameter.AlignmentLabel.Value;
                    }
                    if (gridParameter.FontSize != null)
                    {
                        headerName.FontSize = gridParameter.FontSize.Value;
                    }
                    if (gridParameter.FontWeight != null)
                    {
                        headerName.FontWeight = gridParameter.FontWeight.Value;
                    }
                    if (gridParameter.FontStyle != null)
                    {
                        headerName.FontStyle = gridParameter.FontStyle.Value;
                    }

                    result.Header = headerName;
                }

                DataTemplate dataTemplate = null;

                if (column is RealTemplateParameter<T>)
                {
                    // Each cell template is a factory run per row; the column index is taken from
                    // the column's position in Columns at that time and selects the row's
                    // Value{index} cell. The foreach variable is fresh on each iteration, so each
                    // factory keeps its own column.
                    dataTemplate = TemplateGenerator.CreateGridDataTemplate((t) =>
                    {
                        var gridTemplateRow = t as GridTemplateRow<T>;
                        var activeColumnIndex = gridParameter.Columns.IndexOf(column);
                        var textBox = new TextBox();
                        textBox.BorderThickness = new Thickness(0);
                        textBox.Style = Application.Current.FindResource("ValidationTextBoxStyle") as Style;
                        textBox.IsReadOnly = !column.IsEnabled;
                        textBox.IsEnabled = column.IsEnabled;

                        // Reals commit on lost focus with validation, project format and
                        // decimal-point conversion, as in the standalone real view.
                        var valueBinding = setupGridColumnCommon(gridTemplateRow, textBox,
                            UpdateSourceTrigger.LostFocus, activeColumnIndex);
                        valueBinding.ValidatesOnDataErrors = true;
                        valueBinding.ValidatesOnExceptions = true;
                        valueBinding.ValidatesOnNotifyDataErrors = true;
                        valueBinding.StringFormat = ProjectSettings.Instance.ViewValuesFormat;
                        valueBinding.Converter = DotToDecimalPointConverter.Instance;
                        textBox.SetBinding(TextBox.TextProperty, valueBinding);

                        return textBox;
                    });
                }
                else if (column is IntegerTemplateParameter<T>)
                {
                    dataTemplate = TemplateGenerator.CreateGridDataTemplate((t) =>
                    {
                        var gridTemplateRow = t as GridTemplateRow<T>;
                        var activeColumnIndex = gridParameter.Columns.IndexOf(column);
                        var textBox = new TextBox();

                        textBox.BorderThickness = new Thickness(0);
                        textBox.Style = Application.Current.FindResource("ValidationTextBoxStyle") as Style;
                        textBox.IsReadOnly = !column.IsEnabled;
                        textBox.IsEnabled = column.IsEnabled;

                        var valueBinding = setupGridColumnCommon(gridTemplateRow, textBox,
                            UpdateSourceTrigger.LostFocus, activeColumnIndex);
                        valueBinding.ValidatesOnDataErrors = true;
                        valueBinding.ValidatesOnExceptions = true;
                        valueBinding.ValidatesOnNotifyDataErrors = true;
                        valueBinding.StringFormat = ProjectSettings.Instance.ViewValuesFormat;
                        textBox.SetBinding(TextBox.TextProperty, valueBinding);

                        return textBox;
                    });
                }
                else if (column is BoolTemplateParameter<T>)
                {
                    dataTemplate = TemplateGenerator.CreateGridDataTemplate((t) =>
                    {
                        var gridTemplateRow = t as GridTemplateRow<T>;
                        var activeColumnIndex = gridParameter.Columns.IndexOf(column);
                        // Two-state check boxes commit on each click.
                        var checkBox = new CheckBox();
                        checkBox.IsThreeState = false;

                        var valueBinding = setupGridColumnCommon(gridTemplateRow, checkBox,
                            UpdateSourceTrigger.PropertyChanged, activeColumnIndex);
                        checkBox.SetBinding(ToggleButton.IsCheckedProperty, valueBinding);
                        checkBox.HorizontalAlignment = HorizontalAlignment.Center;

                        return checkBox;
                    });
                }
                else if (column is TextTemplateParameter<T>)
                {
                    dataTemplate = TemplateGenerator.CreateGridDataTemplate((t) =>
                    {
                        var gridTemplateRow = t as GridTemplateRow<T>;
                        var activeColumnIndex = gridParameter.Columns.IndexOf(column);
                        var textBox = new TextBox();

                        var valueBinding = setupGridColumnCommon(gridTemplateRow, textBox,
                            UpdateSourceTrigger.PropertyChanged, activeColumnIndex);
                        textBox.SetBinding(TextBox.TextProperty, valueBinding);

                        textBox.IsReadOnly = !column.IsEnabled;
                        textBox.IsEnabled = column.IsEnabled;

                        return textBox;
                    });
                }
                else if (column is LinkTemplateParameter<T>)
                {
                    dataTemplate = TemplateGenerator.CreateGridDataTemplate((t) =>
                    {
                        var gridTemplateRow = t as GridTemplateRow<T>;
                        var activeColumnIndex = gridParameter.Columns.IndexOf(column);
                        var comboBox = new ComboBox();
                        comboBox.Style = Application.Current.FindResource("ValidationComboBoxStyle") as Style;
                        // Link cells show items by Name and take their choices from the row's
                        // AvailableValues{index} property, with validation on the selected value.
                        comboBox.DisplayMemberPath = nameof(ITemplateCellValue<IProjectEntity>.Name);
                        comboBox.Height = 18;

                        var valueBinding = setupGridColumnCommon(gridTemplateRow, comboBox,
                            UpdateSourceTrigger.PropertyChanged, activeColumnIndex);
                        valueBinding.ValidatesOnDataErrors = true;
                        valueBinding.ValidatesOnExceptions = true;
                        valueBinding.ValidatesOnNotifyDataErrors = true;
                        comboBox.SetBinding(Selector.SelectedValueProperty, valueBinding);

                        var availableValuesBinding = WpfHelper.SetupBinding("AvailableValues" + activeColumnIndex,
                            gridTemplateRow, UpdateSourceTrigger.PropertyChanged);
                        comboBox.SetBinding(ItemsControl.ItemsSourceProperty, availableValuesBinding);

                        return comboBox;
                    });
                }
                else if (column is MultiLinkTemplateParameter<T>)
                {
                    dataTemplate = TemplateGenerator.CreateGridDataTemplate((t) =>
                    {
                        var gridTemplateRow = t as GridTemplateRow<T>;
                        var activeColumnIndex = gridParameter.Columns.IndexOf(column);
                        // Multi-link cells use a CheckComboBox with items shown and matched by
                        // name and a newline delimiter; Tag carries the row and column for the
                        // change handler.
                        var comboBox = new Xceed.Wpf.Toolkit.CheckComboBox();

                        comboBox.DisplayMemberPath = nameof(IProjectEntity.Name);
                        comboBox.ValueMemberPath = nameof(IProjectEntity.Name);
                        comboBox.Delimiter = "\n";
                        comboBox.Tag = new Tuple<GridTemplateRow<T>, int>(gridTemplateRow, activeColumnIndex);
                        comboBox.IsTextSearchEnabled = true;
                        comboBox.BorderThickness = new Thickness(0,0,0,0);

                        var valueBinding = setupGridColumnCommon(gridTemplateRow, comboBox,
                            UpdateSourceTrigger.PropertyChanged, activeColumnIndex);
                        comboBox.SetBinding(Xceed.Wpf.Toolkit.CheckComboBox.SelectedItemsOverrideProperty, valueBinding);


                        var availableValuesBinding = WpfHelper.SetupBinding("AvailableValues" + activeColumnIndex,
                            gridTemplateRow, UpdateSourceTrigger.PropertyChanged);
                        comboBox.SetBinding(ItemsControl.ItemsSourceProperty, availableValuesBinding);

                        // The cell's current value, read as an IProjectEntity array, seeds both
                        // the override property and the checked items; null entries are skipped.
                        comboBox.SelectedItemsOverride =
                            gridTemplateRow.GetCell(activeColumnIndex).Value as IProjectEntity[];
                        if (comboBox.SelectedItemsOverride != null)
                        {
                            foreach (var item in comboBox.SelectedItemsOverride)
                            {
                                if (item != null)
                                {
                                    comboBox.SelectedItems.Add(item);
                                }
                            }
                        }

                        // Each change writes a new array of the checked entities back into the
                        // cell through SetCell.
                        comboBox.ItemSelectionChanged += (s, e) =>
                        {
                            var control = s as Xceed.Wpf.Toolkit.CheckComboBox;
                            var tag = (s as Xceed.Wpf.Toolkit.CheckComboBox).Tag as Tuple<GridTemplateRow<T>, int>;
                            var row = tag.Item1;
                            var activeColumn = tag.Item2;
                            var items = new List<IProjectEntity>(control.SelectedItems.OfType<IProjectEntity>());
                            row.SetCell(activeColumn, items.ToArray());
                        };

                        return comboBox;
                    });
                }
                else if (column is EnumTemplateParameter<T>)
                {
                    dataTemplate = TemplateGenerator.CreateGridDataTemplate((t) =>
                   {
                       var gridTemplateRow = t as GridTemplateRow<T>;
                       var activeColumnIndex = gridParameter.Columns.IndexOf(column);
                       var comboBox = new ComboBox();
                       comboBox.Style = Application.Current.FindResource("ValidationComboBoxStyle") as Style;
                       comboBox.Height = 18;

                       var valueBinding = setupGridColumnCommon(gridTemplateRow, comboBox,
                               UpdateSourceTrigger.PropertyChanged, activeColumnIndex);
                       valueBinding.ValidatesOnDataErrors = true;
                       valueBinding.ValidatesOnExceptions = true;
                       valueBinding.ValidatesOnNotifyDataErrors = true;
                       comboBox.SetBinding(Selector.SelectedValueProperty, valueBinding);

                       var availableValuesBinding = WpfHelper.SetupBinding("AvailableValues" + activeColumnIndex,
                            gridTemplateRow, UpdateSourceTrigger.PropertyChanged);
                       comboBox.SetBinding(ItemsControl.ItemsSourceProperty, availableValuesBinding);

                       return comboBox;
                   });
                }
                else if (column is VectorTemplateParameter<T>)
                {
                    dataTemplate = TemplateGenerator.CreateGridDataTemplate((t) =>
                     {
                         var gridTemplateRow = t as GridTemplateRow<T>;
                         var activeColumnIndex = gridParameter.Columns.IndexOf(column);
                         var textBox = new TextBox();
                         textBox.BorderThickness = new Thickness(0);
                         textBox.Style = Application.Current.FindResource("ValidationTextBoxStyle") as Style;

                         var valueBinding = setupGridColumnCommon(gridTemplateRow, textBox,
                             UpdateSourceTrigger.LostFocus, activeColumnIndex);
                         valueBinding.ValidatesOnDataErrors = true;
                         valueBinding.ValidatesOnExceptions = true;
                         valueBinding.ValidatesOnNotifyDataErrors = true;
                         valueBinding.StringFormat = ProjectSettings.Instance.ViewValuesFormat;
                         // Vector cells convert between the vector value and text with
                         // CcVector3dToStringConverter and commit on lost focus.
                         valueBinding.Converter = CcVector3dToStringConverter.Instance;
                         textBox.SetBinding(TextBox.TextProperty, valueBinding);

                         return textBox;
                     });
                }

                if (dataTemplate != null)
                {
                    result.CellTemplate = dataTemplate;
                    dataGrid.Columns.Add(result);
                }
            }
        }

        /// <summary>
        /// Setups information to be viewed in grid
        /// </summary>
        /// <param name="gridParameter"></param>
        /// <returns></returns>
        private Grid setupGridView(GridViewParameter<T> gridParameter)
        {
            // Margin is the shared field unless MarginValue is given; alignment defaults to Left,
            // the zero value of HorizontalAlignment.
            var mainGrid = new Grid();
            mainGrid.Margin = gridParameter.MarginValue ?? margin;
            mainGrid.HorizontalAlignment = gridParameter.AlignmentValue ?? default(HorizontalAlignment);

            var visibilityBinding = WpfHelper.SetupBinding("Visibility", gridParameter, UpdateSourceTrigger.PropertyChanged);
            mainGrid.SetBinding(VisibilityProperty, visibilityBinding);


            // One extra row and column hold headers: RowsCount 3 and ColumnsCount 2 give a 4 by 3
            // grid with cells in rows 1 to 3 and columns 1 to 2.
            for (int i = 0; i < gridParameter.RowsCount + 1; i++)
            {
                mainGrid.RowDefinitions.Add(new RowDefinition());
            }

            for (int i = 0; i < gridParameter.ColumnsCount + 1; i++)
            {
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            // Row headers go to column 0, rows 1 onward; MarginLabel replaces their default margin
            // of 0, 2, 4, 2.
            if (gridParameter.RowsHeaders != null)
            {
                for (int i = 0; i < gridParameter.RowsHeaders.Length; i++)
                {
                    var rowHeaderTextBlock = new TextBlock();
                    rowHeaderTextBlock.Text = gridParameter.RowsHeaders[i];
                    rowHeaderTextBlock.HorizontalAlignment = gridParameter.AlignmentLabel ?? HorizontalAlignment.Center;
                    rowHeaderTextBlock.VerticalAlignment = VerticalAlignment.Center;
                    rowHeaderTextBlock.Margin = gridParameter.MarginLabel ?? new Thickness(0, 2, 4, 2);

                    var rowHeaderBorder = new Border();
                    rowHeaderBorder.Child = rowHeaderTextBlock;
                    rowHeaderBorder.BorderBrush = Brushes.DarkGray;
                    rowHeaderBorder.BorderThickness = gridParameter.ShowGridLines
                        ? new Thickness(0, 1, 0, 0)
                        : new Thickness(0, 0, 0, 0);

                    rowHeaderBorder.SetValue(Grid.RowProperty, i + 1);
                    rowHeaderBorder.SetValue(Grid.ColumnProperty, 0);

                    if (gridParameter.Padding != null)
                    {
                        rowHeaderBorder.Padding = gridParameter.Padding.Value;
                    }

                    mainGrid.Children.Add(rowHeaderBorder);
                }
            }

            if (gridParameter.ColumnsHeaders != null)
            {
                // With column headers the default grid margin becomes 4, 4, 0, 2.
                mainGrid.Margin = gridParameter.MarginValue ?? new Thickness(4, 4, 0, 2);

                for (int i = 0; i < gridParameter.ColumnsHeaders.Length; i++)
                {
                    var columnHeaderTextBlock = new TextBlock();
                    columnHeaderTextBlock.Text = gridParameter.ColumnsHeaders[i];
                    columnHeaderTextBlock.HorizontalAlignment = gridParameter.AlignmentLabel ?? HorizontalAlignment.Center;
                    columnHeaderTextBlock.VerticalAlignment = VerticalAlignment.Center;
                    columnHeaderTextBlock.Margin = new Thickness(2, 0, 2, 4);
                    // MarginLabel is added to the column header's own margin: 2, 0, 2, 4 plus 1,
                    // 1, 1, 1 gives 3, 1, 3, 5.
                    if (gridParameter.MarginLabel != null)
                    {
                        var size = columnHeaderTextBlock.Margin;
                        var gridSize = gridParameter.MarginLabel.Value;
                        columnHeaderTextBlock.Margin =
                            new Thickness(size.Left + gridSize.Left,
                                size.Top + gridSize.Top,
                                size.Right + gridSize.Right,
                                size.Bottom + gridSize.Bottom);
                    }
                    columnHeaderTextBlock.Padding = new Thickness(2, 0, 2, 0);

                    var columnHeaderBorder = new Border();
                    columnHeaderBorder.BorderBrush = Brushes.DarkGray;
                    columnHeaderBorder.Child = columnHeaderTextBlock;
                    columnHeaderBorder.BorderThickness = gridParameter.ShowGridLines
                        ? new Thickness(1, 0, 0, 0)
                        : new Thickness(0, 0, 0, 0);
                    if (gridParameter.Padding != null)
                    {
                        columnHeaderBorder.Padding = gridParameter.Padding.Value;
                    }

                    columnHeaderBorder.SetValue(Grid.RowProperty, 0);
                    columnHeaderBorder.SetValue(Grid.ColumnProperty, i + 1);
                    mainGrid.Children.Add(columnHeaderBorder);
                }
            }
            return mainGrid;
        }


        private TextAlignment ConvertToTextAlignment(HorizontalAlignment alignment)
        {
            // Stretch maps to Justify; any value not listed falls back to Left.
            switch (alignment)
            {
                case HorizontalAlignment.Left:
                    return TextAlignment.Left;
                case HorizontalAlignment.Center:
                    return TextAlignment.Center;
                case HorizontalAlignment.Right:
                    return TextAlignment.Right;
                case HorizontalAlignment.Stretch:
                    return TextAlignment.Justify;
                default:
                    return TextAlignment.Left;
            }
        }


        private StackPanel GetFormulaControl(TemplateParameter<T> parameter)
        {
            var stack = new StackPanel();
            stack.Orientation = Orientation.Vertical;

            // Equation is split on CRLF only; each line becomes a WrapPanel, and the panels are
            // stacked vertically.
            var lines = parameter.Equation.Split(new[] { "\r\n" }, StringSplitOptions.None);
            var state = 0; // 0: normal, 1: expect "$", 2: expect "$$"
            for (int j = 0; j < lines.Length; j++)
            {
                var wrap = new WrapPanel();

                // Splits on $$ or $ while keeping the delimiters, then drops empty pieces. The
                // state is kept across lines, so a block opened on one line continues on the next.
                // Example: "Stress $\sigma$ here" yields text "Stress ", a formula for \sigma and
                // text " here".
                var tokens = System.Text.RegularExpressions.Regex.Split(lines[j], "(\\$\\$|\\$)").Where(s => !String.IsNullOrEmpty(s)).ToArray();
                for (int i = 0; i < tokens.Length; i++)
                {
                    if (tokens[i] == "$" && state == 1)
                        state = 0;
                    else if (tokens[i] == "$$" && state == 2)
                        state = 0;
                    else if (tokens[i] == "$" && state != 1)
                        state = 1;
                    else if (tokens[i] == "$$" && state != 2)
                        state = 2;
                    else if (state == 1)
                    {
                        // A formula that fails to parse comes back as null and is skipped.
                        var formula = setupFormulaFromSingleDollar(tokens[i]);
                        if (formula != null)
                            wrap.Children.Add(formula);
                    }
                    else if (state == 2)
                    {
                        var formula = setupFormulaFromDoubleDollar(tokens[i]);
                        if (formula != null)
                            wrap.Children.Add(formula);
                    }
                    else
                    {
                        // Plain text is shown at a fixed size of 16.
                        var text = new TextBlock();
                        text.FontSize = 16;
                        text.Text = tokens[i];
                        wrap.Children.Add(text);
                    }
                }

                stack.Children.Add(wrap);
            }

            return stack;
        }

        /// <summary>
        /// Setups common attributes between parameters
        /// </summary>
        /// <param name="parameterView"></param>
        /// <param name="parameter"></param>
        private void setupParameterViewCommon(FrameworkElement parameterView, TemplateParameter<T> parameter, TextBlock header, FrameworkElement valueContent, Button imageName, Button eqnName, Popup eqnPopupName, CheckBox isActivatedContent = null)
        {
            // Initial visibility: a grouped parameter is collapsed when it or its group is
            // collapsed and shown as Visible otherwise; an ungrouped one copies its own value. The
            // bindings further down keep it current afterwards.
            if (parameter.ParentGroupParameter != null)
            {
                if (parameter.Visibility == Visibility.Collapsed || parameter.ParentGroupParameter.Visibility == Visibility.Collapsed)
                {
                    parameterView.Visibility = Visibility.Collapsed;
                }
                else
                {
                    parameterView.Visibility = Visibility.Visible;
                }
            }
            else
            {
                parameterView.Visibility = parameter.Visibility;
            }

            parameterView.ToolTip = parameter.ToolTip;

            // Real and function views tie IsEnabled only to their value and header controls, so
            // the view as a whole is not disabled for them.
            if (!(parameter is RealTemplateParameter<T>) && !(parameter is FunctionTemplateParameter<T>))
            {
                parameterView.IsEnabled = parameter.IsEnabled;
            }

            // Tag is built from Key when present, else Name, then tab section, then the group name
            // if any; addImageToPanel splits it on tagSeparator.
            if (!string.IsNullOrEmpty(parameter.Key))
            {
                parameterView.Tag = parameter.Key + tagSeparator + parameter.TabSection;
            }
            else
            {
                parameterView.Tag = parameter.Name + tagSeparator + parameter.TabSection;
            }

            if (parameter.ParentGroupParameter != null)
            {
                parameterView.Tag += tagSeparator + parameter.ParentGroupParameter.Name;
            }

            // Picture icon is shown only when an image path is set.
            if (imageName != null)
            {
                imageName.Content = TemplateParameterViewHelper.SetupPictureIcon();
                imageName.Visibility = !string.IsNullOrWhiteSpace(parameter.ImageFilePath) ? Visibility.Visible : Visibility.Collapsed;
                RenderOptions.SetBitmapScalingMode(imageName, BitmapScalingMode.HighQuality);
                RenderOptions.SetEdgeMode(imageName, EdgeMode.Unspecified);
            }

            // Equation button and popup are set up only when both are given; function views pass
            // no popup and skip this block.
            if (eqnName != null && eqnPopupName != null)
            {
                eqnName.Content = TemplateParameterViewHelper.SetupEqnIcon();
                eqnName.Visibility = !string.IsNullOrWhiteSpace(parameter.Equation) ? Visibility.Visible : Visibility.Collapsed;
                RenderOptions.SetBitmapScalingMode(eqnName, BitmapScalingMode.HighQuality);
                RenderOptions.SetEdgeMode(eqnName, EdgeMode.Unspecified);

                if (eqnName.Visibility == Visibility.Visible) // Formula is defined
                {
                    eqnPopupName.HorizontalOffset = 10;
                    eqnPopupName.VerticalOffset = 10;
                    eqnPopupName.Placement = PlacementMode.MousePoint;
                    eqnPopupName.StaysOpen = false;
                    eqnPopupName.AllowsTransparency = true;
                    eqnPopupName.PopupAnimation = PopupAnimation.Fade;

                    var border = new Border();
                    border.Background = Brushes.White;
                    border.BorderThickness = new Thickness(1, 1, 1, 1);
                    border.BorderBrush = Brushes.DarkGray;
                    eqnPopupName.Child = border;

                    // Each click toggles the popup and refills its border. Formulas with an
                    // EquationFileName are cached under that name; the cached panel is first
                    // detached from its previous border, because a WPF element can have only one
                    // parent.
                    eqnName.Click += (s, e) =>
                    {
                        eqnPopupName.IsOpen = !eqnPopupName.IsOpen;

                        if (parameter.EquationFileName != null)
                        {
                            // zobrazit vzorecek skrze vlastni parser
                            StackPanel stack;
                            if (eqnDict.ContainsKey(parameter.EquationFileName))
                            {
                                stack = eqnDict[parameter.EquationFileName];
                                (stack.Parent as Border).Child = null;
                                border.Child = stack;
                            }
                            else
                            {
                                stack = GetFormulaControl(parameter);
                                eqnDict[parameter.EquationFileName] = stack;

                                border.Child = stack;
                            }
                        }
                        else
                        {
                            // zobrazit vzorecek jako dolarove znacky
                            border.Child = setupFormulaFromSingleDollar(parameter.Equation);
                        }
                    };
                }
            }

            // Grouped parameters bind visibility to both their own and the group's Visibility
            // through VisibilityANDMultiConverter; others bind their own directly.
            var visibilityBinding = WpfHelper.SetupBinding("Visibility", parameter, UpdateSourceTrigger.PropertyChanged);

            if (parameter.ParentGroupParameter != null)
            {
                var parentVisibilityBinding = WpfHelper.SetupBinding("Visibility", parameter.ParentGroupParameter,
                    UpdateSourceTrigger.PropertyChanged);
                var multiBinding = new MultiBinding();
                multiBinding.Bindings.Add(visibilityBinding);
                multiBinding.Bindings.Add(parentVisibilityBinding);
                multiBinding.Converter = VisibilityANDMultiConverter.Instance;
                parameterView.SetBinding(VisibilityProperty, multiBinding);
            }
            else
            {
                parameterView.SetBinding(VisibilityProperty, visibilityBinding);
            }

            if (!(parameter is RealTemplateParameter<T>) && !(parameter is FunctionTemplateParameter<T>))
            {
                var enabledBinding = WpfHelper.SetupBinding("IsEnabled", parameter, UpdateSourceTrigger.PropertyChanged);
                parameterView.SetBinding(IsEnabledProperty, enabledBinding);
            }

            // Activation check box is bound to IsActivated. Null hides the check box; false hides
            // value, image and equation controls. Checking shows them again, the image and
            // equation buttons only when they have content; unchecking hides them.
            if (isActivatedContent != null)
            {
                var activatedBinding = WpfHelper.SetupBinding("IsActivated", parameter, UpdateSourceTrigger.PropertyChanged);
                isActivatedContent.SetBinding(ToggleButton.IsCheckedProperty, activatedBinding);

                if (parameter.IsActivated == null)
                {
                    isActivatedContent.Visibility = Visibility.Collapsed;
                }
                else if (parameter.IsActivated == false)
                {
                    if (valueContent != null)
                    {
                        valueContent.Visibility = Visibility.Collapsed;
                    }
                    if (imageName != null)
                    {
                        imageName.Visibility = Visibility.Collapsed;
                    }
                    if (eqnName != null)
                    {
                        eqnName.Visibility = Visibility.Collapsed;
                    }
                }

                isActivatedContent.Checked += (s, e) =>
                {
                    if (valueContent != null)
                    {
                        valueContent.Visibility = Visibility.Visible;
                    }
                    if (imageName != null && !string.IsNullOrWhiteSpace(parameter.ImageFilePath))
                    {
                        imageName.Visibility = Visibility.Visible;
                    }
                    if (eqnName != null && !string.IsNullOrWhiteSpace(parameter.Equation))
                    {
                        eqnName.Visibility = Visibility.Visible;
                    }
                };

                isActivatedContent.Unchecked += (s, e) =>
                {
                    if (valueContent != null)
                    {
                        valueContent.Visibility = Visibility.Collapsed;
                    }
                    if (imageName != null)
                    {
                        imageName.Visibility = Visibility.Collapsed;
                    }
                    if (eqnName != null)
                    {
                        eqnName.Visibility = Visibility.Collapsed;
                    }

                };
            }

            // Label text, width from _headerWidth and the shared margin are set only outside
            // grids.
            if (header != null)
            {
                if (!parameter.IsInsideOfGrid)
                {
                    setupLabelOfParameterView(header, parameter);
                    header.Width = _headerWidth;
                    header.Margin = margin;
                }

                // MarginLabel is added to the current margin. Without activation, header 4, 0, 0,
                // 2 plus 2, 1, 3, 4 gives 6, 1, 3, 6. With activation the left part goes to the
                // check box instead and the header keeps its left margin.
                if (parameter.MarginLabel != null)
                {
                    var size = header.Margin;
                    var gridSize = parameter.MarginLabel.Value;

                    if (parameter.IsActivated != null)
                    {
                        var checkBoxSize = isActivatedContent.Margin;
                        isActivatedContent.Margin =
                            new Thickness(checkBoxSize.Left + gridSize.Left,
                                checkBoxSize.Top + gridSize.Top,
                                checkBoxSize.Right,
                                checkBoxSize.Bottom + gridSize.Bottom);

                        header.Margin =
                                        new Thickness(size.Left,
                            size.Top + gridSize.Top,
                            size.Right + gridSize.Right,
                            size.Bottom + gridSize.Bottom);
                    }
                    else
                    {
                        header.Margin =
                                                new Thickness(size.Left + gridSize.Left,
                            size.Top + gridSize.Top,
                            size.Right + gridSize.Right,
                            size.Bottom + gridSize.Bottom);
                    }
                }

                if (parameter.FontStyle != null)
                {
                    header.FontStyle = parameter.FontStyle.Value;
                }
                if (parameter.FontSize != null)
                {
                    header.FontSize = parameter.FontSize.Value;
                }
                if (parameter.FontWeight != null)
                {
                    header.FontWeight = parameter.FontWeight.Value;
                }
                if (parameter.AlignmentLabel != null)
                {
                    header.TextAlignment = ConvertToTextAlignment(parameter.AlignmentLabel.Value);
                }
            }

            // Value control gets the shared margin outside grids, then MarginValue on top; text
            // blocks also take font settings, and AlignmentValue sets alignment and, for text
            // blocks, text alignment.
            if (valueContent != null)
            {
                if (!parameter.IsInsideOfGrid)
                {
                    valueContent.Margin = margin;
                }

                if (parameter.MarginValue != null)
                {
                    var size = valueContent.Margin;
                    var gridSize = parameter.MarginValue.Value;
                    valueContent.Margin = new Thickness(size.Left + gridSize.Left, size.Top + gridSize.Top, size.Right + gridSize.Right, size.Bottom + gridSize.Bottom);
                }

                if (valueContent is TextBlock)
                {
                    var valueContentAsTextBlock = valueContent as TextBlock;
                    if (parameter.FontStyle != null)
                    {
                        valueContentAsTextBlock.FontStyle = parameter.FontStyle.Value;
                    }
                    if (parameter.FontWeight != null)
                    {
                        valueContentAsTextBlock.FontWeight = parameter.FontWeight.Value;
                    }
                    if (parameter.FontSize != null)
                    {
                        valueContentAsTextBlock.FontSize = parameter.FontSize.Value;
                    }
                }

                if (parameter.AlignmentValue != null)
                {
                    valueContent.HorizontalAlignment = parameter.AlignmentValue.Value;
                    if (valueContent is TextBlock)
                    {
                        (valueContent as TextBlock).TextAlignment = ConvertToTextAlignment(parameter.AlignmentValue.Value);
                    }
                }
            }

        }


        /// <summary>
        /// Setups view for enum parameter
        /// </summary>
        /// <param name="enumParameter"></param>
        /// <returns></returns>
        private EnumTemplateParameterView setupEnumParameterView(EnumTemplateParameter<T> enumParameter)
        {
            var enumParameterView = new EnumTemplateParameterView();
            setupParameterViewCommon(enumParameterView, enumParameter, enumParameterView.headerName, enumParameterView.valuesName, enumParameterView.imageName, enumParameterView.eqnName, enumParameterView.eqnPopupName);

            var valueBinding = WpfHelper.SetupBinding("Value", enumParameter, UpdateSourceTrigger.PropertyChanged);
            var availableValueBinding = WpfHelper.SetupBinding("AvailableValues", enumParameter, UpdateSourceTrigger.PropertyChanged);
            availableValueBinding.Mode = BindingMode.TwoWay; //Only that works

            // Selection and items are seeded directly, then bindings attach to follow later
            // changes of Value and AvailableValues.
            enumParameterView.valuesName.SelectedValue = enumParameter.GetValue();
            enumParameterView.valuesName.ItemsSource = enumParameter.AvailableValues;
            enumParameterView.valuesName.SetBinding(Selector.SelectedValueProperty, valueBinding);
            enumParameterView.valuesName.SetBinding(ItemsControl.ItemsSourceProperty, availableValueBinding);

            return enumParameterView;
        }

        /// <summary>
        /// Setups view for vector parameter
        /// </summary>
        /// <param name="vectorParameter"></param>
        /// <returns></returns>
        private VectorTemplateParameterView setupVectorParameterView(VectorTemplateParameter<T> vectorParameter)
        {
            var enumParameterView = new VectorTemplateParameterView();
            setupParameterViewCommon(enumParameterView, vectorParameter, enumParameterView.headerName, enumParameterView.valuesName, enumParameterView.imageName, enumParameterView.eqnName, enumParameterView.eqnPopupName);

            var valueBinding = WpfHelper.SetupBinding(nameof(VectorTemplateParameter<T>.Value), vectorParameter, UpdateSourceTrigger.LostFocus);
            valueBinding.ValidatesOnDataErrors = true;
            valueBinding.ValidatesOnExceptions = true;
            valueBinding.ValidatesOnNotifyDataErrors = true;
            valueBinding.Converter = CcVector3dToStringConverter.Instance;

            // Initial text is produced from the current vector through the converter with the
            // invariant culture; the binding then commits edits on lost focus with validation.
            enumParameterView.valuesName.Text = CcVector3dToStringConverter.Instance.ConvertBack(vectorParameter.Value, vectorParameter.Value.GetType(), null, System.Globalization.CultureInfo.InvariantCulture).ToString();

            enumParameterView.valuesName.SetBinding(TextBox.TextProperty, valueBinding);

            return enumParameterView;
        }

        /// <summary>
        /// Setups view for separator parameter
        /// </summary>
        /// <param name="separatorParameter"></param>
        /// <returns></returns>
        private Separator setupSeparator(SeparatorTemplateParameter<T> separatorParameter)
        {
            var separatorParameterView = new Separator();
            // Only the common setup applies, giving visibility and enablement bindings and a Tag.
            setupParameterViewCommon(separatorParameterView, separatorParameter, null, null, null, null, null);
            return separatorParameterView;
        }

        /// <summary>
        /// Setups view for generator parameter
        /// </summary>
        /// <param name="buttonParameter"></param>
        /// <returns></returns>
        private ButtonTemplateParameterView setupGeneratorParameterView(GeneratorTemplateParameter<T> buttonParameter)
        {
            var generatorParameterView = new ButtonTemplateParameterView();
            // No header column; the button shows the label or name, and its command receives the
            // parameter name for the lookup in subGeneratorShowExecute.
            setupParameterViewCommon(generatorParameterView, buttonParameter, null, generatorParameterView.valuesName, generatorParameterView.imageName, generatorParameterView.eqnName, generatorParameterView.eqnPopupName);

            TextBlock textBlockContent = new TextBlock();
            textBlockContent.Text = buttonParameter.Label ?? buttonParameter.Name;

            generatorParameterView.valuesName.Content = textBlockContent;
            generatorParameterView.valuesName.Padding = new Thickness(8, 1, 8, 1);
            generatorParameterView.valuesName.Command = _subGeneratorShowCommand;
            generatorParameterView.valuesName.CommandParameter = buttonParameter.Name;

            return generatorParameterView;
        }

        /// <summary>
        /// Setups view for apply script run parameter
        /// </summary>
        /// <param name="buttonParameter"></param>
        /// <returns></returns>
        private ButtonTemplateParameterView setupButtonParameterView(ApplyButtonTemplateParameter<T> buttonParameter)
        {
            var buttonParameterView = new ButtonTemplateParameterView();
            // Aligned right unless AlignmentValue is given, for both the view and its button; the
            // command receives the parameter object itself.
            buttonParameterView.HorizontalAlignment = buttonParameter.AlignmentValue ?? HorizontalAlignment.Right;
            setupParameterViewCommon(buttonParameterView, buttonParameter, null, buttonParameterView.valuesName, buttonParameterView.imageName, buttonParameterView.eqnName, buttonParameterView.eqnPopupName);

            TextBlock textBlockContent = new TextBlock();
            textBlockContent.Text = buttonParameter.Label ?? buttonParameter.Name;

            buttonParameterView.valuesName.Content = textBlockContent;
            buttonParameterView.valuesName.Padding = new Thickness(8, 1, 8, 1);
            buttonParameterView.valuesName.Command = _applyButtonCommand;
            buttonParameterView.valuesName.CommandParameter = buttonParameter;

            buttonParameterView.valuesName.HorizontalAlignment = buttonParameter.AlignmentValue ?? HorizontalAlignment.Right;

            return buttonParameterView;
        }

        /// <summary>
        /// Setups view for comment parameter
        /// </summary>
        /// <param name="commentParameter"></param>
        /// <returns></returns>
        private CommentTemplateParameterView setupCommentParameterView(CommentTemplateParameter<T> commentParameter)
        {
            var commentParameterView = new CommentTemplateParameterView();
            setupParameterViewCommon(commentParameterView, commentParameter, null, commentParameterView.valueName, commentParameterView.imageName, commentParameterView.eqnName, commentParameterView.eqnPopupName);

            // Text is seeded and then bound to Comment so later changes appear.
            commentParameterView.valueName.Text = commentParameter.Comment;
            var comentBinding = WpfHelper.SetupBinding("Comment", commentParameter, UpdateSourceTrigger.PropertyChanged);
            commentParameterView.valueName.SetBinding(TextBlock.TextProperty, comentBinding);

            return commentParameterView;
        }

        /// <summary>
        /// Setups view for text parameter
        /// </summary>
        /// <param name="textParameter"></param>
        /// <returns></returns>
        private TextTemplateParameterView setupTextParameterView(TextTemplateParameter<T> textParameter)
        {
            var textParameterView = new TextTemplateParameterView();

            // Read-only state and enablement are set before the common setup, which then binds the
            // whole view's IsEnabled to the parameter; the text commits on lost focus.
            textParameterView.valueName.Text = textParameter.Text;
            var valueBinding = WpfHelper.SetupBinding("Text", textParameter, UpdateSourceTrigger.LostFocus);


            textParameterView.valueName.SetBinding(TextBox.TextProperty, valueBinding);
            textParameterView.valueName.IsReadOnly = !textParameter.IsEnabled;
            textParameterView.valueName.IsEnabled = textParameter.IsEnabled;

            setupParameterViewCommon(textParameterView, textParameter, textParameterView.headerName, textParameterView.valueName, textParameterView.imageName, textParameterView.eqnName, textParameterView.eqnPopupName);

            return textParameterView;
        }


        /// <summary>
        /// Setups view for file parameter
        /// </summary>
        /// <param name="fileParameter"></param>
        /// <returns></returns>
        private FileTemplateParameterView setupFileParameterView(FileTemplateParameter<T> fileParameter)
        {
            var fileParameterView = new FileTemplateParameterView();
            setupParameterViewCommon(fileParameterView, fileParameter, fileParameterView.headerName, fileParameterView.valueName, fileParameterView.imageName, fileParameterView.eqnName, fileParameterView.eqnPopupName);


            // Path text commits on lost focus with validation; the browse and create-default
            // buttons run commands exposed by the parameter.
            var valueBinding = WpfHelper.SetupBinding("Value", fileParameter, UpdateSourceTrigger.LostFocus);
            valueBinding.ValidatesOnDataErrors = true;
            valueBinding.ValidatesOnExceptions = true;
            valueBinding.ValidatesOnNotifyDataErrors = true;
            fileParameterView.valueName.Text = fileParameter.Value;
            fileParameterView.valueName.SetBinding(TextBox.TextProperty, valueBinding);
            var browseBinding = WpfHelper.SetupBinding("BrowseFileCommand", fileParameter, UpdateSourceTrigger.PropertyChanged);
            var createBinding = WpfHelper.SetupBinding("CreateDefaultFileCommand", fileParameter, UpdateSourceTrigger.PropertyChanged);
            fileParameterView.fileBrowseName.SetBinding(Button.CommandProperty, browseBinding);
            fileParameterView.createDefaultName.SetBinding(Button.CommandProperty, createBinding);

            return fileParameterView;
        }

        /// <summary>
        /// Setups view for link parameter
        /// </summary>
        /// <param name="linkParameter"></param>
        /// <returns></returns>
        private LinkTemplateParameterView setupLinkParameterView(LinkTemplateParameter<T> linkParameter)
        {
            var linkParameterView = new LinkTemplateParameterView();
            setupParameterViewCommon(linkParameterView, linkParameter, linkParameterView.headerName, linkParameterView.valuesName, linkParameterView.imageName, linkParameterView.eqnName, linkParameterView.eqnPopupName);

            // Selected item is bound to LinkedItem with validation; choices come from
            // AvailableLinkedItems shown by Name.
            var valueBinding = WpfHelper.SetupBinding("LinkedItem", linkParameter, UpdateSourceTrigger.PropertyChanged);

            valueBinding.ValidatesOnDataErrors = true;
            valueBinding.ValidatesOnExceptions = true;
            valueBinding.ValidatesOnNotifyDataErrors = true;

            linkParameterView.valuesName.SelectedValue = linkParameter.GetValue();
            linkParameterView.valuesName.DisplayMemberPath = nameof(ITemplateCellValue<IProjectEntity>.Name);
            linkParameterView.valuesName.ItemsSource = linkParameter.AvailableLinkedItems;
            linkParameterView.valuesName.SetBinding(Selector.SelectedValueProperty, valueBinding);

            return linkParameterView;
        }

        /// <summary>
        /// Setups view for multiple link parameter
        /// </summary>
        /// <param name="multiLinkParameter"></param>
        /// <returns></returns>
        private MultiLinkTemplateParameterView setupMultiLinkParameterView(MultiLinkTemplateParameter<T> multiLinkParameter)
        {
            var multiLinkTemplateParameterView = new MultiLinkTemplateParameterView();
            setupParameterViewCommon(multiLinkTemplateParameterView, multiLinkParameter, multiLinkTemplateParameterView.headerName, multiLinkTemplateParameterView.valuesName, multiLinkTemplateParameterView.imageName, multiLinkTemplateParameterView.eqnName, multiLinkTemplateParameterView.eqnPopupName);

            multiLinkTemplateParameterView.valuesName.DisplayMemberPath = nameof(IProjectEntity.Name);
            multiLinkTemplateParameterView.valuesName.ValueMemberPath = nameof(IProjectEntity.Name);
            multiLinkTemplateParameterView.valuesName.Delimiter = "\n";
            multiLinkTemplateParameterView.valuesName.Tag = multiLinkParameter;
            multiLinkTemplateParameterView.valuesName.IsTextSearchEnabled = true;


            // Items come one way from AvailableLinkedItems; the override property is bound to
            // LinkedItems and seeded from it, and each listed entry not yet checked is checked.
            var valueBinding = WpfHelper.SetupBinding("AvailableLinkedItems", multiLinkParameter, UpdateSourceTrigger.PropertyChanged);
            valueBinding.Mode = BindingMode.OneWay;
            multiLinkTemplateParameterView.valuesName.SetBinding(ItemsControl.ItemsSourceProperty, valueBinding);

            var valueBinding2 = WpfHelper.SetupBinding("LinkedItems", multiLinkParameter, UpdateSourceTrigger.PropertyChanged);
            multiLinkTemplateParameterView.valuesName.SetBinding(Xceed.Wpf.Toolkit.CheckComboBox.SelectedItemsOverrideProperty, valueBinding2);

            multiLinkTemplateParameterView.valuesName.SelectedItemsOverride = multiLinkParameter.LinkedItems;
            if (multiLinkTemplateParameterView.valuesName.SelectedItemsOverride != null)
            {
                foreach (var item in multiLinkTemplateParameterView.valuesName.SelectedItemsOverride)
                {
                    if (item != null && !multiLinkTemplateParameterView.valuesName.SelectedItems.Contains(item))
                    {
                        multiLinkTemplateParameterView.valuesName.SelectedItems.Add(item);
                    }
                }
            }
            // The parameter travels in Tag, so the handler writes a new array of the checked
            // entities to its LinkedItems on every change.
            multiLinkTemplateParameterView.valuesName.ItemSelectionChanged += (s, e) =>
            {
                var control = s as Xceed.Wpf.Toolkit.CheckComboBox;
                var tag = (s as Xceed.Wpf.Toolkit.CheckComboBox).Tag as MultiLinkTemplateParameter<T>;
                var items = new List<IProjectEntity>(control.SelectedItems.OfType<IProjectEntity>());
                tag.LinkedItems = items.ToArray();
            };

            return multiLinkTemplateParameterView;
        }

        /// <summary>
        /// Setups view for hyperlink parameter
        /// </summary>
        /// <param name="hyperlinkParameter"></param>
        /// <returns></returns>
        private HyperlinkTemplateParameterView setupHyperlinkParameterView(HyperlinkTemplateParameter<T> hyperlinkParameter)
        {
            var hyperlinkParameterView = new HyperlinkTemplateParameterView();
            setupParameterViewCommon(hyperlinkParameterView, hyperlinkParameter, null, hyperlinkParameterView.valueName, hyperlinkParameterView.imageName, hyperlinkParameterView.eqnName, hyperlinkParameterView.eqnPopupName);

            // The markup of valueName must start with a Hyperlink whose first inline is a Run; the
            // explicit casts throw otherwise. The run text follows Comment and the target follows
            // Link.
            Hyperlink contentHyperlink = (Hyperlink)hyperlinkParameterView.valueName.Inlines.FirstInline;
            Run contentTextRun = (Run)contentHyperlink.Inlines.FirstInline;

            var commentBindings = WpfHelper.SetupBinding("Comment", hyperlinkParameter, UpdateSourceTrigger.PropertyChanged);
            contentTextRun.SetBinding(Run.TextProperty, commentBindings);

            var linkBindings = WpfHelper.SetupBinding("Link", hyperlinkParameter, UpdateSourceTrigger.PropertyChanged);
            contentHyperlink.SetBinding(Hyperlink.NavigateUriProperty, linkBindings);


            return hyperlinkParameterView;
        }


        /// <summary>
        /// Setups view for function parameter
        /// </summary>
        /// <param name="functionParameter"></param>
        /// <returns></returns>
        private FunctionTemplateParameterView setupFunctionParameterView(FunctionTemplateParameter<T> functionParameter)
        {
            var functionParameterView = new FunctionTemplateParameterView();
            setupParameterViewCommon(functionParameterView, functionParameter, functionParameterView.headerName, functionParameterView.valuesName, functionParameterView.imageName, functionParameterView.eqnName, null, functionParameterView.activateName);

            // Selected function is bound one way from Function and choices to AvailableFunctions;
            // user changes go through Function_ValuesName_SelectionChanged, which reads the
            // parameter from Tag.
            var functionBinding = WpfHelper.SetupBinding("Function", functionParameter, UpdateSourceTrigger.PropertyChanged);
            functionBinding.Mode = BindingMode.OneWay;
            var availableFunctionBinding = WpfHelper.SetupBinding("AvailableFunctions", functionParameter, UpdateSourceTrigger.PropertyChanged);
            functionParameterView.valuesName.ItemsSource = functionParameter.AvailableFunctions;

            functionParameterView.valuesName.SelectedItem = functionParameter.Function;

            functionParameterView.valuesName.DisplayMemberPath = nameof(AmFunction.Name);
            functionParameterView.valuesName.SelectionChanged += Function_ValuesName_SelectionChanged;

            functionParameterView.valuesName.Tag = functionParameter;
            functionParameterView.valuesName.SetBinding(Selector.SelectedValueProperty, functionBinding);
            functionParameterView.valuesName.SetBinding(ItemsControl.ItemsSourceProperty, availableFunctionBinding);

            var content = new TextBlock();
            content.Text = "Edit..";

            // With activation in use, the Edit.. button follows the check box like the value
            // controls in the common setup.
            if (functionParameter.IsActivated != null)
            {
                if (functionParameter.IsActivated == false)
                {
                    functionParameterView.editName.Visibility = Visibility.Collapsed;
                }
                functionParameterView.activateName.Checked += (s, e) =>
                {
                    functionParameterView.editName.Visibility = Visibility.Visible;
                };
                functionParameterView.activateName.Unchecked += (s, e) =>
                {
                    functionParameterView.editName.Visibility = Visibility.Collapsed;
                };
            }

            functionParameterView.valuesName.IsEnabled = functionParameterView.IsEnabled;
            functionParameterView.headerName.IsEnabled = functionParameterView.IsEnabled;
            var enabledBinding = WpfHelper.SetupBinding("IsEnabled", functionParameter, UpdateSourceTrigger.PropertyChanged);
            functionParameterView.valuesName.SetBinding(IsEnabledProperty, enabledBinding);
            functionParameterView.headerName.SetBinding(IsEnabledProperty, enabledBinding);



            functionParameterView.editName.Content = content;
            functionParameterView.editName.Command = _functionShowCommand;
            functionParameterView.editName.CommandParameter = functionParameter;
            functionParameterView.editName.Margin = margin;
            functionParameterView.editName.Padding = new Thickness(8, 2, 8, 2);
            // The Edit.. button follows IsEnabled unless OnlyEditable is set; then it is bound to
            // OnlyEditable instead and stays usable while the selector is disabled.
            if (!functionParameter.OnlyEditable)
            {
                functionParameterView.editName.SetBinding(IsEnabledProperty, enabledBinding);
            }
            else
            {
                var editableBinding = WpfHelper.SetupBinding("OnlyEditable", functionParameter, UpdateSourceTrigger.PropertyChanged);
                functionParameterView.editName.IsEnabled = true;
                functionParameterView.editName.SetBinding(IsEnabledProperty, editableBinding);
            }

            return functionParameterView;
        }



        private void Function_ValuesName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = (ComboBox)sender;
            AmFunction previousValue = null;
            // A change with no removed item, such as a first selection, is ignored, so only a
            // switch from one function to another issues a command.
            if (e.RemovedItems != null && e.RemovedItems.Count > 0)
            {
                previousValue = e.RemovedItems[0] as AmFunction;
            }

            if (previousValue == null)
            {
                return;
            }

            var parameter = comboBox.Tag as FunctionTemplateParameter<T>;
            var selectedFunction = comboBox.SelectedItem as AmFunction;

            if (selectedFunction == null)
            {
                return;
            }

            // The change command gets the parameter, the old and the new function; only material
            // and plugin parents are handled and other parents throw NotImplementedException.
            if (IsMaterial)
            {
                MaterialFunctionChangeCommand.Instance.Execute(new Tuple<FunctionTemplateParameter<T>, AmFunction, AmFunction>(parameter, previousValue, selectedFunction));
            }
            else if (IsPlugin)
            {
                PluginFunctionChangeCommand.Instance.Execute(new Tuple<FunctionTemplateParameter<T>, AmFunction, AmFunction>(parameter, previousValue, selectedFunction));
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        private BitmapImage setupBitmapImage(string imageSrc)
        {
            // Loaded between BeginInit and EndInit from a Uri built on the path; System.Uri needs
            // an absolute path or URI here and throws UriFormatException for a relative one.
            var result = new BitmapImage();
            result.BeginInit();
            result.UriSource = new Uri(imageSrc);
            result.EndInit();
            return result;
        }

        private DrawingImage setupSvgImage(string imageSrc)
        {
            // SharpVectors reads the file into a drawing that is wrapped as a DrawingImage; a null
            // drawing gives a null result.
            var svgReader = new FileSvgReader(new WpfDrawingSettings());

            var image = svgReader.Read(imageSrc);

            if (image != null)
            {
                return new DrawingImage(image);
            }

            return null;
        }


        /// <summary>
        ///	Setups formula from LaTeX string by single dollar-sign method
        /// </summary>
        /// <param name="text">LaTeX syntax to be parsed</param>
        /// <returns>WPF control with formula</returns>
        private WpfMath.Controls.FormulaControl setupFormulaFromSingleDollar(string text)
        {
            // A parse error raised while setting Formula is shown to the user and turns into a
            // null result, which callers skip.
            try
            {
                var formula = new WpfMath.Controls.FormulaControl
                {
                    Formula = text,
                    Padding = new Thickness(4, 0, 4, 0)
                };
                return formula;
            }
            catch (XamlMath.Exceptions.TexException e)
            {
                MessageBoxStd.Error("Error when parsing formula: " + e.Message);
            }
            return null;
        }

        /// <summary>
        /// Setups formula from LaTeX string by double dollar-sign method
        /// </summary>
        /// <param name="text">LaTeX syntax to be parsed</param>
        /// <returns>WPF control with formula</returns>
        private WpfMath.Controls.FormulaControl setupFormulaFromDoubleDollar(string text)
        {
            // Same as the single-dollar variant but with 8 units of vertical padding around the
            // formula.
            try
            {
                var formula = new WpfMath.Controls.FormulaControl
                {
                    Formula = text,
                    Padding = new Thickness(4, 8, 4, 8),
                };
                return formula;
            }
            catch (XamlMath.Exceptions.TexException e)
            {
                MessageBoxStd.Error("Error when parsing formula: " + e.Message);
            }
            return null;
        }


        /// <summary>
        /// Setups button with image
        /// </summary>
        /// <param name="image"></param>
        /// <param name="imageToolTip"></param>
        /// <param name="popup"></param>
        /// <returns></returns>
        private ToggleButton setupImageButton(ImageSource image, string imageToolTip, out Popup popup)
        {
            // Inline height is the smaller of the image height and 350; the popup preview is the
            // smaller of five times the height and 700. Example: height 80 gives 80 inline and 400
            // in the preview.
            var imageButton = new Image();
            imageButton.Source = image;
            imageButton.Height = image.Height < imageHeight ? image.Height : imageHeight;
            imageButton.ToolTip = imageToolTip;

            // Bitmaps render inline with nearest-neighbour scaling and aliased edges.
            if (image is BitmapImage)
            {
                RenderOptions.SetBitmapScalingMode(imageButton, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(imageButton, EdgeMode.Aliased);
            }

            var previewButton = new ToggleButton();
            previewButton.Content = imageButton;
            previewButton.ClickMode = ClickMode.Press;
            previewButton.BorderThickness = new Thickness(0);

            // The popup's IsOpen follows the toggle's IsChecked one way, and a click on the open
            // popup flips IsChecked, which closes it. ClickMode.Press toggles on mouse down.
            var previewButtonIsCheckedBinding = new Binding();
            previewButtonIsCheckedBinding.Source = previewButton;
            previewButtonIsCheckedBinding.Path = new PropertyPath(ToggleButton.IsCheckedProperty);
            previewButtonIsCheckedBinding.Mode = BindingMode.OneWay;
            previewButtonIsCheckedBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            //Preview
            var preview = new Image();
            preview.Source = image;
            preview.Height = image.Height * scaleImage < maxScaleImageHeight ? image.Height * scaleImage : maxScaleImageHeight;
            RenderOptions.SetBitmapScalingMode(preview, BitmapScalingMode.NearestNeighbor);

            var border = new Border();
            border.Background = Brushes.White;
            border.BorderBrush = Brushes.Black;
            border.BorderThickness = new Thickness(1);
            border.Child = preview;

            popup = new Popup();
            popup.Placement = PlacementMode.Center;
            // StaysOpen keeps the preview up when the user clicks elsewhere; only the toggle or
            // the popup itself closes it.
            popup.StaysOpen = true;
            popup.AllowsTransparency = false;
            popup.PopupAnimation = PopupAnimation.Fade;
            popup.Child = border;
            popup.SetBinding(Popup.IsOpenProperty, previewButtonIsCheckedBinding);

            popup.MouseLeftButtonDown += (s, e) =>
            {
                previewButton.IsChecked = !previewButton.IsChecked;
            };

            return previewButton;
        }

        private void setHelpProviderName(Window parentWindow, T parentObject)
        {
            // Maps the entity's runtime type to a help topic name on the owning window. Tests run
            // in order, so a subclass must be tested before its base; creep, transport and plugin
            // parents, and types not listed, set no topic.
            if (parentObject is ConcreteMaterial)
            {
                HelpProvider.SetName(parentWindow, "idConcrete");
            }
            else if (parentObject is CreepMaterial)
            {
                // No help topic
            }
            else if (parentObject is ElasticMaterial)
            {
                HelpProvider.SetName(parentWindow, "idElastic");
            }
            else if (parentObject is InterfaceMaterial)
            {
                HelpProvider.SetName(parentWindow, "idInterface");
            }
            else if (parentObject is ReinforcementMaterial)
            {
                HelpProvider.SetName(parentWindow, "idReinforcement");
            }
            else if (parentObject is SoilRockMaterial)
            {
                HelpProvider.SetName(parentWindow, "idSoil-Rock");
            }
            else if (parentObject is SpringMaterial)
            {
                HelpProvider.SetName(parentWindow, "idSpring");
            }
            else if (parentObject is SteelMaterial)
            {
                HelpProvider.SetName(parentWindow, "idSteel");
            }
            else if (parentObject is TransportMaterial || parentObject is Plugin)
            {
                // No help topic
            }
            else if (parentObject is REType)
            {
                HelpProvider.SetName(parentWindow, "idREType");
            }
            else if (parentObject is BEType)
            {
                HelpProvider.SetName(parentWindow, "idBEType");
            }
            else if (parentObject is AmCondition)
            {
                HelpProvider.SetName(parentWindow, "idBoundaryConditions");
            }
            else if (parentObject is AmInterval)
            {
                HelpProvider.SetName(parentWindow, "idTasks");
            }

        }

        private int maxLengthOfComboBoxes(IEnumerable<TemplateParameter<T>> parameters)
        {
            // Longest string in AvailableValues over parameters whose type is exactly
            // EnumTemplateParameter<T>; subclasses fail the Equals test. Returns 0 when there are
            // none.
            int maximalLength = 0;
            var comboBoxes = parameters.Where(param => param.GetType().Equals(typeof(EnumTemplateParameter<T>)));
            foreach (var comboBox in comboBoxes)
            {
                foreach (var value in (comboBox as EnumTemplateParameter<T>).AvailableValues)
                {
                    if (maximalLength < value.Length)
                        maximalLength = value.Length;
                }
            }

            return maximalLength;

        }

        private int getComboBoxWidth(IEnumerable<TemplateParameter<T>> parameters)
        {
            // Width is (longest value + 2) times half the control font size truncated to int: 10
            // characters at FontSize 12 give 12 * 6 = 72.
            return ((maxLengthOfComboBoxes(parameters) + 2) * ((int)(this.FontSize / 2)));
        }


        private int getMaxWidthForComboBox(string prototype, string generator)
        {
            // Longer of the two names plus 5, times half the control font size as an int.
            int prototypeLength = prototype.Length;
            int generatorLength = generator.Length;
            return ((prototypeLength > generatorLength ? prototypeLength : generatorLength) + 5) * ((int)(this.FontSize / 2));
        }

        private int maxLengthOfParameterNames(IEnumerable<TemplateParameter<T>> parameters, out double maxFontSize)
        {
            // Counts characters of label or name for value-bearing parameters, and reports through
            // maxFontSize the largest explicit FontSize, using this control's FontSize for
            // parameters without one.
            int maximalLength = 0;
            maxFontSize = 0;
            foreach (var parameter in parameters)
            {
                if (!(parameter is SeparatorTemplateParameter<T>) &&
                    !(parameter is CommentTemplateParameter<T>) &&
                    !(parameter is GeneratorTemplateParameter<T>) &&
                    !(parameter is ApplyButtonTemplateParameter<T>))
                {
                    string labelOrName = parameter.Label ?? parameter.Name;
                    if (maximalLength < labelOrName.Length)
                        maximalLength = labelOrName.Length;

                    if (parameter.FontSize != null)
                    {
                        if (maxFontSize < parameter.FontSize.Value)
                            maxFontSize = parameter.FontSize.Value;
                    }
                    else if (maxFontSize < this.FontSize)
                    {
                        maxFontSize = this.FontSize;
                    }
                }
            }

            return maximalLength;

        }

        private int getHeaderWidth(IEnumerable<TemplateParameter<T>> parameters)
        {
            // Measures each labelled parameter outside grids as its label plus ".." in its own
            // font settings and keeps the widest, truncated to int; 0 when none qualify. Example:
            // widths 96.4 and 112.8 give 112.
            int maximalLength = 0;
            foreach (var parameter in parameters)
            {
                if (!(parameter is SeparatorTemplateParameter<T>) &&
                    !(parameter is CommentTemplateParameter<T>) &&
                    !(parameter is GeneratorTemplateParameter<T>) &&
                    !(parameter is ApplyButtonTemplateParameter<T>) &&
                    !(parameter is GridViewParameter<T>) &&
                    !parameter.IsInsideOfGrid)
                {
                    string labelOrName = (parameter.Label ?? parameter.Name) + "..";
                    Size size = WpfHelper.MeasureString(labelOrName, parameter.FontSize, parameter.FontStyle, parameter.FontWeight);
                    if (maximalLength < size.Width)
                        maximalLength = (int)size.Width;
                }
            }

            return maximalLength;

        }

        private void setTabSectionVisibility(RichVisibility tabSectionVisibility)
        {
            if (root.Content != null)
            {
                // Only tab layouts react; the single-grid layout has nothing to show or hide.
                var tabControl = (root.Content as TabControl);
                if (tabControl != null)
                {
                    bool reselectTabItem = false;
                    foreach (TabItem tabItem in tabControl.Items)
                    {
                        var header = tabItem.Header as TextBlock;
                        // Tab is found by header text equal to ElementName, and visibility and
                        // enablement are copied. Reselection happens only when the changed tab is
                        // the selected one and is now collapsed or disabled.
                        if (tabItem != null && header != null && header.Text.Equals(tabSectionVisibility.ElementName))
                        {
                            tabItem.Visibility = tabSectionVisibility.Visibility;
                            tabItem.IsEnabled = tabSectionVisibility.IsEnabled;

                            if (tabControl.SelectedItem != tabItem ||
                                (tabItem.Visibility != System.Windows.Visibility.Collapsed && tabItem.IsEnabled))
                            {
                                break;
                            }
                            else
                            {
                                reselectTabItem = true;
                                break;

                            }
                        }
                    }

                    if (reselectTabItem)
                    {
                        selectVisibleTabItem(tabControl);
                    }
                }
            }
        }

        private void selectVisibleTabItem(TabControl tabControl)
        {
            // Picks the first tab that is Visible and enabled; with none such the selection is
            // left as it is.
            foreach (TabItem tabItem in tabControl.Items)
            {
                if (tabItem != null && tabItem.Visibility == System.Windows.Visibility.Visible && tabItem.IsEnabled)
                {
                    tabControl.SelectedItem = tabItem;
                    return;
                }
            }
        }

        private void selectNextTabItem(TabControl tabControl)
        {
            // Moves to the first visible, enabled tab after the selected one; from the last such
            // tab, or with one tab or none, nothing changes.
            if (tabControl == null || tabControl.Items.Count <= 1)
            {
                return;
            }

            bool switchTabItem = false;
            foreach (TabItem tabItem in tabControl.Items)
            {
                if (tabItem != null && tabItem.Visibility == System.Windows.Visibility.Visible && tabItem.IsEnabled)
                {
                    if (switchTabItem)
                    {
                        tabControl.SelectedItem = tabItem;
                        return;
                    }
                    else if (tabControl.SelectedItem == tabItem)
                    {
                        switchTabItem = true;
                    }
                }
            }
        }

        /// <summary>
        /// Resets any resources
        /// </summary>
        public void Dispose()
        {
            // Detaches the section handlers added in the constructor; while attached, the sections
            // hold a reference to this view.
            foreach (var tabSection in tabSections.Values)
            {
                tabSection.PropertyChanged -= tabSection_PropertyChanged;
            }
        }



        #endregion Private methods


    }
}
