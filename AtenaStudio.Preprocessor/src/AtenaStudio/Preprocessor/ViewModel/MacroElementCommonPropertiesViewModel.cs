/*
 * Exposes one set of macro-element printing settings for data binding, passing each get and set
 * through to a wrapped MacroElementCommonProperties object. Each setter that receives a changed
 * value stores it in the wrapped object, records a script line, and raises change notifications
 * for the property and for any visibility or enablement property derived from it. Script lines go
 * to the parent printer view model when one was given; otherwise they go to the global script
 * history as a construction process edit. Change notifications come back through
 * OnPropertyChanged, which validates the changed property against the rules taken from the wrapped
 * object. The constructor sets rules and labels before calling ValidateAll, so the first
 * validation has both available.
 */
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Binding surface over one MacroElementCommonProperties instance. It holds no copies of the
    /// values: every getter reads the wrapped object, so changes made directly on that object show
    /// here only after a notification is raised.
    /// </summary>
    public sealed class MacroElementCommonPropertiesViewModel : ValidatedObject
    {
        #region Members

        /// <summary>
        /// Optional parent. When it is set, script lines are routed to it, the trajectory
        /// definition becomes read-only, and Validate can exempt the trajectory path when the
        /// parent is in user-preferences mode.
        /// </summary>
        private Printer3dGeneralUSViewModel _parentPrinter3dVM;

        #endregion Members

        #region Properties

        /// <summary>
        /// May be null. It is the target of the scripted edits when no parent printer view model
        /// exists, and it feeds IsEnabledTrajectoryDefinition, CanChangeTrajectoryPath and the path
        /// exemption in Validate.
        /// </summary>
        public AmConstructionProcess ConstructionProcess { get; private set; }
        public MacroElementCommonProperties CommonProperties { get; private set; }
        /// <summary>
        /// Choice lists for the enum-backed selectors, built from each enum type with GetLocalized
        /// when the instance is created.
        /// </summary>
        public IEnumerable<LocalizedEnumItem> AvailableTrajectoryDefinitions { get; private set; } = typeof(TrajectoryDefinition).GetLocalized();
        public IEnumerable<LocalizedEnumItem> AvailableTrajectoryTypes { get; private set; } = typeof(TrajectoryType).GetLocalized();
        public IEnumerable<LocalizedEnumItem> AvailableOptimizeTrackTypes { get; private set; } = typeof(OptimizeTrackType).GetLocalized();
        public IEnumerable<LocalizedEnumItem> AvailablePrintingDirectionTypes { get; private set; } = typeof(Printer3dDirectionType).GetLocalized();

        /// <summary>
        /// Having a parent printer view model always disables the selector. Without one, a null
        /// process enables it, and otherwise AssignableToMacroElement decides. Example: no parent
        /// and a process that is not assignable gives false.
        /// </summary>
        public bool IsEnabledTrajectoryDefinition => _parentPrinter3dVM == null && (ConstructionProcess == null || ConstructionProcess.AssignableToMacroElement);
        /// <summary>
        /// Visible only when the definition is GCode; CSV and every other value collapse these
        /// items.
        /// </summary>
        public Visibility GCodeItemsVisibility { get { if (TrajectoryDefinition != TrajectoryDefinition.GCode) return Visibility.Collapsed; else return Visibility.Visible; } }
        public TrajectoryDefinition TrajectoryDefinition
        {
            get => CommonProperties.TrajectoryDefinition;
            set
            {
                // The equality guard keeps an unchanged value from adding a script line or
                // triggering notifications and validation.
                if (CommonProperties.TrajectoryDefinition != value)
                {
                    CommonProperties.TrajectoryDefinition = value;
                    writeScript("TrajectoryDefinition", value);
                    RaisePropertyChanged(() => TrajectoryDefinition);
                    // Raising TrajectoryPath refreshes the bound path field and, through
                    // OnPropertyChanged, re-validates the path under the new definition.
                    RaisePropertyChanged(() => TrajectoryPath);
                    RaisePropertyChanged(() => GCodeItemsVisibility);
                    // CanChangeTrajectoryPath reads TrajectoryDefinition, so it must be refreshed
                    // along with it.
                    RaisePropertyChanged(() => CanChangeTrajectoryPath);
                }
            }
        }
        public TrajectoryType TrajectoryType
        {
            get => CommonProperties.TrajectoryType;
            set
            {
                if (CommonProperties.TrajectoryType != value)
                {
                    CommonProperties.TrajectoryType = value;
                    writeScript("TrajectoryType", value);
                    RaisePropertyChanged(() => TrajectoryType);
                    // FirstLayerOnlyVisibility is computed from TrajectoryType and is re-read only
                    // when this notification is raised.
                    RaisePropertyChanged(() => FirstLayerOnlyVisibility);
                }
            }
        }
        /// <summary>
        /// Visible only for FirstLayerOnly; every other trajectory type collapses the dependent
        /// items.
        /// </summary>
        public Visibility FirstLayerOnlyVisibility { get { if (TrajectoryType == TrajectoryType.FirstLayerOnly) return Visibility.Visible; else return Visibility.Collapsed; } }
        public bool AllowReversePrinting
        {
            get => CommonProperties.AllowReversePrinting;
            set
            {
                if (CommonProperties.AllowReversePrinting != value)
                {
                    CommonProperties.AllowReversePrinting = value;
                    writeScript("AllowReversePrinting", value);
                    RaisePropertyChanged(() => AllowReversePrinting);
                }
            }
        }
        public bool OptimizeTrack
        {
            get => CommonProperties.OptimizeTrack;
            set
            {
                if (CommonProperties.OptimizeTrack != value)
                {
                    CommonProperties.OptimizeTrack = value;
                    writeScript("OptimizeTrack", value);
                    RaisePropertyChanged(() => OptimizeTrack);
                }
            }
        }
        public OptimizeTrackType OptimizeTrackType
        {
            get => CommonProperties.OptimizeTrackType;
            set
            {
                if (CommonProperties.OptimizeTrackType != value)
                {
                    CommonProperties.OptimizeTrackType = value;
                    writeScript("OptimizeTrackType", value);
                    RaisePropertyChanged(() => OptimizeTrackType);
                }
            }
        }
        /// <summary>
        /// Opens a file picker whose filter depends on the current trajectory definition; see
        /// browseTrajectoryPathExecute.
        /// </summary>
        public RelayCommand BrowseTrajectoryPathCommand { get; private set; }
        public string TrajectoryPath
        {
            get => CommonProperties.TrajectoryPath;
            set
            {
                if (CommonProperties.TrajectoryPath != value)
                {
                    // The value is stored relative to the project directory, so the script line
                    // records the converted path rather than the raw input. The guard above
                    // compares the raw input with the stored relative form.
                    CommonProperties.TrajectoryPath = AppFoldersHelper.GetRelativePath(ProjectSettings.Instance.ProjectDirectoryPath, value);
                    writeScript("TrajectoryPath", CommonProperties.TrajectoryPath);
                    RaisePropertyChanged(() => TrajectoryPath);
                }
            }
        }
        /// <summary>
        /// The path is editable when there is no construction process, or when the definition is
        /// CSV. Example: a process with a GCode definition gives false.
        /// </summary>
        public bool CanChangeTrajectoryPath { get { return ConstructionProcess == null || TrajectoryDefinition == TrajectoryDefinition.CSV; } }

        public double LayerWidth
        {
            get => CommonProperties.LayerWidth;
            set
            {
                if (CommonProperties.LayerWidth != value)
                {
                    CommonProperties.LayerWidth = value;
                    writeScript("LayerWidth", value);
                    RaisePropertyChanged(() => LayerWidth);
                }
            }
        }
        public string LayerWidthUnit
        {
            get => CommonProperties.LayerWidthUnit;
            set
            {
                if (CommonProperties.LayerWidthUnit != value)
                {
                    CommonProperties.LayerWidthUnit = value;
                    writeScript("LayerWidthUnit", value);
                    RaisePropertyChanged(() => LayerWidthUnit);
                }
            }
        }
        public double MinRelativeHeight
        {
            get => CommonProperties.MinRelativeHeight;
            set
            {
                if (CommonProperties.MinRelativeHeight != value)
                {
                    CommonProperties.MinRelativeHeight = value;
                    writeScript("MinRelativeHeight", value);
                    RaisePropertyChanged(() => MinRelativeHeight);
                }
            }
        }
        public string MinRelativeHeightUnit
        {
            get => CommonProperties.MinRelativeHeightUnit;
            set
            {
                if (CommonProperties.MinRelativeHeightUnit != value)
                {
                    CommonProperties.MinRelativeHeightUnit = value;
                    writeScript("MinRelativeHeightUnit", value);
                    RaisePropertyChanged(() => MinRelativeHeightUnit);
                }
            }
        }
        public Printer3dDirectionType PrintingDirectionType
        {
            get => CommonProperties.PrintingDirectionType;
            set
            {
                if (CommonProperties.PrintingDirectionType != value)
                {
                    CommonProperties.PrintingDirectionType = value;
                    writeScript("PrintingDirectionType", value);
                    RaisePropertyChanged(() => PrintingDirectionType);
                    // The vector components are re-raised so that their bound fields refresh and
                    // re-validate through OnPropertyChanged after the direction type changes.
                    RaisePropertyChanged(() => PrintingDirectionX);
                    RaisePropertyChanged(() => PrintingDirectionY);
                    RaisePropertyChanged(() => PrintingDirectionZ);
                    // The vector input row depends on the type, so its visibility is refreshed
                    // here.
                    RaisePropertyChanged(() => PrintingDirectionVectorVisibility);
                }
            }
        }
        /// <summary>
        /// The vector fields show only for the Vector direction type.
        /// </summary>
        public Visibility PrintingDirectionVectorVisibility { get { if (PrintingDirectionType != Printer3dDirectionType.Vector) return Visibility.Collapsed; else return Visibility.Visible; } }
        public double PrintingDirectionX
        {
            get => CommonProperties.PrintingDirection.X;
            set
            {
                if (CommonProperties.PrintingDirection.X != value)
                {
                    // The whole vector is replaced, with only X changed, and scripted as a single
                    // PrintingDirection parameter. Example: (0, 0, 1) with X set to 1 becomes (1,
                    // 0, 1), and that full vector is recorded.
                    CommonProperties.PrintingDirection = new CcVector3d(value, CommonProperties.PrintingDirection.Y, CommonProperties.PrintingDirection.Z);
                    writeScript("PrintingDirection", CommonProperties.PrintingDirection);
                    RaisePropertyChanged(() => PrintingDirectionX);
                }
            }
        }
        public double PrintingDirectionY
        {
            get => CommonProperties.PrintingDirection.Y;
            set
            {
                if (CommonProperties.PrintingDirection.Y != value)
                {
                    // Same scheme as X: rebuild the vector with the new Y, then script the
                    // complete vector.
                    CommonProperties.PrintingDirection = new CcVector3d(CommonProperties.PrintingDirection.X, value, CommonProperties.PrintingDirection.Z);
                    writeScript("PrintingDirection", CommonProperties.PrintingDirection);
                    RaisePropertyChanged(() => PrintingDirectionY);
                }
            }
        }
        public double PrintingDirectionZ
        {
            get => CommonProperties.PrintingDirection.Z;
            set
            {
                if (CommonProperties.PrintingDirection.Z != value)
                {
                    // Same scheme for Z; all three component setters write under the one
                    // PrintingDirection script name.
                    CommonProperties.PrintingDirection = new CcVector3d(CommonProperties.PrintingDirection.X, CommonProperties.PrintingDirection.Y, value);
                    writeScript("PrintingDirection", CommonProperties.PrintingDirection);
                    RaisePropertyChanged(() => PrintingDirectionZ);
                }
            }
        }
        public double MaxRelativeHeight
        {
            get => CommonProperties.MaxRelativeHeight;
            set
            {
                if (CommonProperties.MaxRelativeHeight != value)
                {
                    CommonProperties.MaxRelativeHeight = value;
                    writeScript("MaxRelativeHeight", value);
                    RaisePropertyChanged(() => MaxRelativeHeight);
                }
            }
        }
        public string MaxRelativeHeightUnit
        {
            get => CommonProperties.MaxRelativeHeightUnit;
            set
            {
                if (CommonProperties.MaxRelativeHeightUnit != value)
                {
                    CommonProperties.MaxRelativeHeightUnit = value;
                    writeScript("MaxRelativeHeightUnit", value);
                    RaisePropertyChanged(() => MaxRelativeHeightUnit);
                }
            }
        }
        public bool CanSimplifyHorizontalDirection
        {
            get => CommonProperties.CanSimplifyHorizontalDirection;
            set
            {
                if (CommonProperties.CanSimplifyHorizontalDirection != value)
                {
                    CommonProperties.CanSimplifyHorizontalDirection = value;
                    writeScript("CanSimplifyHorizontalDirection", value);
                    RaisePropertyChanged(() => CanSimplifyHorizontalDirection);
                }
            }
        }
        public double SimplifyHorizontalDirection
        {
            get => CommonProperties.SimplifyHorizontalDirection;
            set
            {
                if (CommonProperties.SimplifyHorizontalDirection != value)
                {
                    CommonProperties.SimplifyHorizontalDirection = value;
                    writeScript("SimplifyHorizontalDirection", value);
                    RaisePropertyChanged(() => SimplifyHorizontalDirection);
                }
            }
        }
        public string SimplifyHorizontalDirectionUnit
        {
            get => CommonProperties.SimplifyHorizontalDirectionUnit;
            set
            {
                if (CommonProperties.SimplifyHorizontalDirectionUnit != value)
                {
                    CommonProperties.SimplifyHorizontalDirectionUnit = value;
                    writeScript("SimplifyHorizontalDirectionUnit", value);
                    RaisePropertyChanged(() => SimplifyHorizontalDirectionUnit);
                }
            }
        }
        public double SimplifyVerticalDirection
        {
            get => CommonProperties.SimplifyVerticalDirection;
            set
            {
                if (CommonProperties.SimplifyVerticalDirection != value)
                {
                    CommonProperties.SimplifyVerticalDirection = value;
                    writeScript("SimplifyVerticalDirection", value);
                    RaisePropertyChanged(() => SimplifyVerticalDirection);
                }
            }
        }
        public string SimplifyVerticalDirectionUnit
        {
            get => CommonProperties.SimplifyVerticalDirectionUnit;
            set
            {
                if (CommonProperties.SimplifyVerticalDirectionUnit != value)
                {
                    CommonProperties.SimplifyVerticalDirectionUnit = value;
                    writeScript("SimplifyVerticalDirectionUnit", value);
                    RaisePropertyChanged(() => SimplifyVerticalDirectionUnit);
                }
            }
        }
        public bool CanSimplifyVerticalDirection
        {
            get => CommonProperties.CanSimplifyVerticalDirection;
            set
            {
                if (CommonProperties.CanSimplifyVerticalDirection != value)
                {
                    CommonProperties.CanSimplifyVerticalDirection = value;
                    writeScript("CanSimplifyVerticalDirection", value);
                    RaisePropertyChanged(() => CanSimplifyVerticalDirection);
                }
            }
        }
        public string LayerThicknessUnit
        {
            get => CommonProperties.LayerThicknessUnit;
            set
            {
                if (CommonProperties.LayerThicknessUnit != value)
                {
                    CommonProperties.LayerThicknessUnit = value;
                    writeScript("LayerThicknessUnit", value);
                    RaisePropertyChanged(() => LayerThicknessUnit);
                }
            }
        }
        public double LayerThickness
        {
            get => CommonProperties.LayerThickness;
            set
            {
                if (CommonProperties.LayerThickness != value)
                {
                    CommonProperties.LayerThickness = value;
                    writeScript("LayerThickness", value);
                    // A thickness change also raises MaxRelativeHeight, which refreshes its field
                    // and makes OnPropertyChanged re-validate it alongside the thickness.
                    RaisePropertyChanged(() => MaxRelativeHeight);
                    RaisePropertyChanged(() => LayerThickness);
                }
            }
        }
        public bool IsVariableThickness
        {
            get => CommonProperties.IsVariableThickness;
            set
            {
                if (CommonProperties.IsVariableThickness != value)
                {
                    CommonProperties.IsVariableThickness = value;
                    writeScript("IsVariableThickness", value);
                    RaisePropertyChanged(() => IsVariableThickness);
                }
            }
        }
        public double VariableThicknessMinAngle
        {
            get => CommonProperties.VariableThicknessMinAngle;
            set
            {
                if (CommonProperties.VariableThicknessMinAngle != value)
                {
                    CommonProperties.VariableThicknessMinAngle = value;
                    writeScript("VariableThicknessMinAngle", value);
                    RaisePropertyChanged(() => VariableThicknessMinAngle);
                }
            }
        }
        public string VariableThicknessMinAngleUnit
        {
            get => CommonProperties.VariableThicknessMinAngleUnit;
            set
            {
                if (CommonProperties.VariableThicknessMinAngleUnit != value)
                {
                    CommonProperties.VariableThicknessMinAngleUnit = value;
                    writeScript("VariableThicknessMinAngleUnit", value);
                    RaisePropertyChanged(() => VariableThicknessMinAngleUnit);
                }
            }
        }
        public bool IsVariableThicknessConstantVolume
        {
            get => CommonProperties.IsVariableThicknessConstantVolume;
            set
            {
                if (CommonProperties.IsVariableThicknessConstantVolume != value)
                {
                    CommonProperties.IsVariableThicknessConstantVolume = value;
                    writeScript("IsVariableThicknessConstantVolume", value);
                    RaisePropertyChanged(() => IsVariableThicknessConstantVolume);
                }
            }
        }
        public double VariableThicknessMinCoefficient
        {
            get => CommonProperties.VariableThicknessMinCoefficient;
            set
            {
                if (CommonProperties.VariableThicknessMinCoefficient != value)
                {
                    CommonProperties.VariableThicknessMinCoefficient = value;
                    writeScript("VariableThicknessMinCoefficient", value);
                    RaisePropertyChanged(() => VariableThicknessMinCoefficient);
                }
            }
        }
        public double VariableThicknessMaxCoefficient
        {
            get => CommonProperties.VariableThicknessMaxCoefficient;
            set
            {
                if (CommonProperties.VariableThicknessMaxCoefficient != value)
                {
                    CommonProperties.VariableThicknessMaxCoefficient = value;
                    writeScript("VariableThicknessMaxCoefficient", value);
                    RaisePropertyChanged(() => VariableThicknessMaxCoefficient);
                }
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// The settings object is required; the two parents are optional, and together they decide
        /// where script lines go and how the path is validated. Both parent fields are assigned
        /// before validation runs because Validate reads them.
        /// </summary>
        public MacroElementCommonPropertiesViewModel(MacroElementCommonProperties commonProperties, AmConstructionProcess parentConstructionProcess = null, Printer3dGeneralUSViewModel parentPrinter3dVM = null)
        {
            _parentPrinter3dVM = parentPrinter3dVM;
            ConstructionProcess = parentConstructionProcess;

            CommonProperties = commonProperties;

            // The command is created once, and its handler reads TrajectoryDefinition each time it
            // runs, so the filter follows the current definition.
            BrowseTrajectoryPathCommand = new RelayCommand(browseTrajectoryPathExecute);

            // From here on, every raised notification leads to validation of the named property;
            // Dispose removes this handler.
            PropertyChanged += OnPropertyChanged;
            // Rules and labels must exist before ValidateAll, which checks every property against
            // them.
            SetRules();
            SetLabels();
            ValidateAll();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Records one parameter change. A parent printer view model takes the line itself and the
        /// method returns early. Otherwise the change is wrapped as a process, parameter and value
        /// tuple, turned into a script line by ConstructionProcessEditCommand, and appended to the
        /// shared script history.
        /// </summary>
        private void writeScript(string parameter, object value)
        {
            if (_parentPrinter3dVM != null)
            {
                _parentPrinter3dVM.WriteScript(parameter, value);
                return;
            }

            // ConstructionProcess can be null at this point when the view model was built without
            // one; the tuple carries it as it is.
            string script = ConstructionProcessEditCommand.Instance.ToScript(new Tuple<AmConstructionProcess, string, object>(ConstructionProcess, parameter, value));
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        /// <summary>
        /// Lets the user pick a single existing trajectory file. The filter is taken from the
        /// current definition, and the picked path is assigned through TrajectoryPath.
        /// </summary>
        private void browseTrajectoryPathExecute(object param)
        {
            var dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.CheckFileExists = true;
            dialog.Title = $"Set trajectory path";
            if (TrajectoryDefinition == TrajectoryDefinition.GCode)
            {
                dialog.Filter = "G-Code files|*.gcode";
            }
            else if (TrajectoryDefinition == TrajectoryDefinition.CSV)
            {
                dialog.Filter = "CSV files|*.csv";
            }
            else
            {
                // Any definition other than GCode or CSV throws before the dialog opens, so
                // invoking the command under such a definition ends in an exception.
                throw new NotImplementedException();
            }
            // Starts the dialog in the last directory recorded in the application settings.
            dialog.InitialDirectory = Properties.Settings.Default.LastTrajectoryDirectory;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Assigning through the property applies the relative-path conversion, records a
                // script line and raises the notification, which in turn triggers validation.
                TrajectoryPath = dialog.FileName;
                // The directory is taken from the stored value, which is the project-relative form
                // produced by the setter.
                Properties.Settings.Default.LastTrajectoryDirectory = System.IO.Path.GetDirectoryName(TrajectoryPath);
            }
        }

        /// <summary>
        /// Builds a new rule collection and appends the wrapped object's rules, so this view model
        /// validates with exactly the rules of its data object.
        /// </summary>
        protected override void SetRules()
        {
            _rules = new RulesCollection();
            _rules.Append(CommonProperties.Rules);
        }

        protected override void SetLabels()
        {
            // The label map is the wrapped object's own map, not a separate one.
            _propertyLabels = CommonProperties.PropertyLabels;
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // HasErrors notifications are skipped, so the error-state change that validation
            // itself raises does not start another validation.
            if (e.PropertyName == nameof(HasErrors))
                return;

            // The wrapped object is set as the active validation target while the changed property
            // is checked, then the target is cleared again.
            ActiveState.ValidatedObject = CommonProperties;
            Validate(e.PropertyName, null);
            ActiveState.ValidatedObject = null;
        }

        /// <summary>
        /// Adds the trajectory-path exemption on top of the base validation, and runs the base
        /// rules with the wrapped object as the active target.
        /// </summary>
        public override bool Validate(string propertyName, object propertyValue = null)
        {
            // A construction process that is assignable to a macro element, does not overwrite its
            // properties and has no macro element yet gets no path error, so the path may stay
            // empty until an element is attached; the preferred printer settings of the user
            // preferences have no trajectory path, and their page offers none.
            if (propertyName == nameof(TrajectoryPath) && (ConstructionProcess is { AssignableToMacroElement: true, OverwriteMacroElementProperties: false, MacroElement: null } || _parentPrinter3dVM is { IsUserPreferences: true }))
            {
                // Clearing errors here also removes any path error left from an earlier check, for
                // example from before the exempting condition held.
                ClearErrors(propertyName);
                return true;
            }

            // The base rules are evaluated while the wrapped object is the active validation
            // target; the target is cleared afterwards, so it is set only while this check runs.
            ActiveState.ValidatedObject = CommonProperties;
            bool result = base.Validate(propertyName, propertyValue);
            ActiveState.ValidatedObject = null;

            return result;
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches the handler that the constructor attached, so notifications no longer
            // trigger validation once disposal has started.
            PropertyChanged -= OnPropertyChanged;

            base.Dispose(disposing);
        }

        #endregion Methods
    }
}
