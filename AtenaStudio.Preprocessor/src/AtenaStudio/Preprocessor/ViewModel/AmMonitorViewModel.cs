/*
 * Provides the dialog view model for creating or editing an analytic-model monitor, wrapping an
 * AmMonitor held in the base Model. Each setter writes to the monitor, records the change as a
 * script entry through MonitorEditCommand and ScriptManager, and raises change notifications. The
 * output-data-type list depends on the monitor subject, the project analysis type and, for points,
 * the nearest-element choice. The component checkboxes' labels, enabled flags and visibility are
 * rebuilt whenever the output type changes. Several setters call other setters or the rebuild
 * methods, so one user change can add more than one script entry.
 */
namespace AtenaStudio.Preprocessor.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using AtenaStudio.Common;
    using AtenaStudio.Localization;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Data.AnalyticModel;
    using AtenaStudio.Preprocessor.Data.Collections;
    using AtenaStudio.Preprocessor.Data.Scripting;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Settings;

    /// <summary>
    /// View model behind the monitor dialog; all state lives on the AmMonitor in Model, except the
    /// Labels collection, the two localized lists and the per-component Enabled and Visibility
    /// flags, which SetComponentLabels and PrepareEnums derive from that state.
    /// </summary>
    public sealed class AmMonitorViewModel : AmViewModel
    {
        /// <summary>
        /// Localized output types offered for the current subject, analysis type and
        /// nearest-element choice; PrepareEnums replaces it, and it is not reassigned when the
        /// analysis type matches none of its cases.
        /// </summary>
        private List<LocalizedEnumItem> _outputDataTypes;
        /// <summary>
        /// Localized math operations; PrepareEnums always builds it from the same common filter.
        /// </summary>
        private List<LocalizedEnumItem> _mathOperations;

        /// <summary>
        /// The shared monitor collection, read from DataCenter when the view model is built.
        /// </summary>
        private readonly AmMonitorsCollection _collection = DataCenter.Instance.AmMonitors;

        /// <summary>
        /// Creates a fresh monitor for the given subject. Model must be set first because every
        /// later step reads it through Monitor. PrepareEnums runs before SetComponentLabels because
        /// it can reset OutputDataType, and the component layout is derived from that value.
        /// </summary>
        public AmMonitorViewModel(MonitorSubject subject) : base(false)
        {
            // The monitor is built from the subject with a null second argument.
            Model = new AmMonitor(subject, null);

            DialogTitle = NewDialogTitle(subject);

            PrepareEnums();
            SetComponentLabels();
            SetLabels();
            SetRules();
        }

        /// <summary>
        /// Wraps an existing monitor for editing. The steps run in the same order as in the other
        /// constructor, and then ValidateAll checks the loaded values; the new-monitor constructor
        /// does not call it.
        /// </summary>
        public AmMonitorViewModel(AmMonitor monitor) : base(true)
        {
            this.Model = monitor;

            // EditDialogTitle reads the subject from the shared collection by this Id, not from
            // Model, so the monitor being edited is expected to be stored there under its Id.
            this.DialogTitle = EditDialogTitle(this.Model.Id);

            PrepareEnums();
            SetComponentLabels();
            SetLabels();
            SetRules();

            ValidateAll();
        }

        /// <summary>
        /// Typed view of Model; returns null if Model is not an AmMonitor, and every other member
        /// here dereferences it.
        /// </summary>
        public AmMonitor Monitor
        {
            get { return Model as AmMonitor; }
        }

        public MonitorSubject SubjectType
        {
            get { return Monitor.SubjectType; }
        }

        /// <summary>
        /// Turning this on replaces the name with the generated one through the Name setter. That
        /// setter validates the name and records its own script entry, so one click can add two
        /// entries to the history.
        /// </summary>
        public bool AutomaticName
        {
            get
            {
                return Monitor.AutomaticName;
            }
            set
            {
                if (Monitor.AutomaticName != value)
                {
                    Monitor.AutomaticName = value;
                    // The tuple holds the monitor, the property name as a string literal and the
                    // new value. The literal has to match the property name, so renaming a
                    // property means updating the string too. Every setter below uses the same
                    // pattern.
                    string content =
                        MonitorEditCommand.Instance.ToScript(new Tuple<AmMonitor, string, object>(Monitor, "AutomaticName", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(content, true, true);

                    if (value)
                    {
                        // If ValidateName rejects the generated name, Name keeps its old value
                        // while AutomaticName stays true.
                        Name = Monitor.GetAutomaticName();
                    }

                    RaisePropertyChanged(() => AutomaticName);
                }
            }
        }

        /// <summary>
        /// Rejected names are dropped without notice: the model is unchanged, nothing is recorded
        /// and no change is raised. Unlike most setters, this one records the script before it
        /// assigns the model.
        /// </summary>
        public string Name
        {
            get
            {
                return Monitor.Name;
            }
            set
            {
                if (Monitor.Name != value)
                {
                    // Uniqueness and format are checked against the whole shared collection of
                    // monitors.
                    if (!ValidateName(value, DataCenter.Instance.AmMonitors))
                    {
                        return;
                    }

                    string content = MonitorEditCommand.Instance.ToScript(new Tuple<AmMonitor, string, object>(
                        Monitor, "Name", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(content, true, true);

                    Monitor.Name = value;
                    this.RaisePropertyChanged(() => Name);
                }
            }
        }

        public string Description
        {
            get
            {
                return Monitor.Description;
            }
            set
            {
                if (Monitor.Description != value)
                {
                    Monitor.Description = value;
                    string content = MonitorEditCommand.Instance.ToScript(new Tuple<AmMonitor, string, object>(Monitor, "Description", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(content, true, true);
                    this.RaisePropertyChanged(() => Description);
                }
            }
        }

        /// <summary>
        /// Records the change only when the value actually differs, like the other setters.
        /// </summary>
        public bool CanAssignOnlyToSelection
        {
            get
            {
                return this.Monitor.CanAssignOnlyToSelection;
            }
            set
            {
                if (this.Monitor.CanAssignOnlyToSelection != value)
                {
                    this.Monitor.CanAssignOnlyToSelection = value;

                    string content =
                        MonitorEditCommand.Instance.ToScript(new Tuple<AmMonitor, string, object>(Monitor, "CanAssignOnlyToSelection", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(content, true, true);
                    this.RaisePropertyChanged(() => CanAssignOnlyToSelection);
                }
            }
        }

        /// <summary>
        /// True only when every assigned geometry has an AmSelection. With no geometry assigned,
        /// All returns true. This class raises no change notification for it.
        /// </summary>
        public bool IsEnabledAssignOnlyToSelection
        {
            get { return this.Monitor.AssignedGeometry.All(g => g.AmSelection != null); }
        }

        public string SaveButtonLabel
        {
            // The edit constructor passes true to the base and the new-monitor constructor passes
            // false; this label depends on EditMode.
            get { return EditMode ? Messages.SaveU : Messages.SaveAndAssignGeometry; }
        }

        public Visibility PointVisibility
        {
            // Point-specific controls are shown only for Point subjects.
            get { return SubjectType != MonitorSubject.Point ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility NearestElementTypeVisibility
        {
            get
            {
                // The element-type selector is shown only when the nearest element is IP.
                return NearestElement != NearestElement.IP ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public List<LocalizedEnumItem> OutputDataTypes
        {
            get { return _outputDataTypes; }
        }

        public List<LocalizedEnumItem> MathOperations
        {
            get { return _mathOperations; }
        }

        /// <summary>
        /// Index 0 is null, so index n holds the caption for ComponentN. SetComponentLabels
        /// replaces the whole collection, and the private setter raises nothing, so callers raise
        /// Labels themselves.
        /// </summary>
        public ObservableCollection<string> Labels
        {
            get;
            private set;
        }

        /// <summary>
        /// Changing this rebuilds the output list. For a Point subject switched to IP, PrepareEnums
        /// can reset OutputDataType to None, and that reset records its own script entry before
        /// this setter's notifications are raised.
        /// </summary>
        public NearestElement NearestElement
        {
            get
            {
                return Monitor.NearestElement;
            }
            set
            {
                if (Monitor.NearestElement != value)
                {
                    Monitor.NearestElement = value;
                    string content = MonitorEditCommand.Instance.ToScript(new Tuple<AmMonitor, string, object>(
                        Monitor, "NearestElement", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(content, true, true);

                    // Raises the dependent properties first and NearestElement itself last, so the
                    // list and the selected type are already refreshed when listeners see the new
                    // value.
                    RaisePropertyChanged(() => NearestElementTypeVisibility);
                    PrepareEnums();
                    RaisePropertyChanged(() => OutputDataTypes);
                    RaisePropertyChanged(() => OutputDataType);
                    RaisePropertyChanged(() => NearestElement);
                }
            }
        }

        public NearestElementType NearestElementType
        {
            get
            {
                return Monitor.NearestElementType;
            }
            set
            {
                if (Monitor.NearestElementType != value)
                {
                    Monitor.NearestElementType = value;
                    string content = MonitorEditCommand.Instance.ToScript(new Tuple<AmMonitor, string, object>(
                        Monitor, "NearestElementType", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(content, true, true);
                    RaisePropertyChanged(() => NearestElementType);
                }
            }
        }

        /// <summary>
        /// Switching the output type changes what the components mean, so labels, enabled flags and
        /// visibility are rebuilt after the model is updated and recorded.
        /// </summary>
        public OutputDataType OutputDataType
        {
            get
            {
                return Monitor.OutputDataType;
            }
            set
            {
                if (Monitor.OutputDataType != value)
                {
                    Monitor.OutputDataType = value;
                    string content = MonitorEditCommand.Instance.ToScript(new Tuple<AmMonitor, string, object>(
                        Monitor, "OutputDataType", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(content, true, true);

                    // Interaction forces Component1 on and Components 2 and 3 off. Each change
                    // goes through its own setter, so each differing value adds a script entry.
                    // Components 4 to 6 keep their values.
                    if (value == OutputDataType.Interaction)
                    {
                        Component1 = true;
                        Component2 = false;
                        Component3 = false;
                    }

                    // SetLabels runs before SetComponentLabels. SetComponentLabels may itself
                    // clear component flags through their setters, which adds more entries.
                    SetLabels();
                    SetComponentLabels();

                    RaisePropertyChanged(() => Labels);
                    RaisePropertyChanged(() => OutputDataType);
                }
            }
        }

        public bool DrawEachIteration
        {
            get
            {
                return Monitor.DrawEachIteration;
            }
            set
            {
                if (Monitor.DrawEachIteration != value)
                {
                    Monitor.DrawEachIteration = value;
                    string content = MonitorEditCommand.Instance.ToScript(new Tuple<AmMonitor, string, object>(
                        Monitor, "DrawEachIteration", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(content, true, true);
                    RaisePropertyChanged(() => DrawEachIteration);
                }
            }
        }

        /// <summary>
        /// Components 1 to 6 are separate flags, one per column of the selected quantity. Each is
        /// recorded and raised like the other properties.
        /// </summary>
        public bool Component1
        {
            get
            {
                return Monitor.Component1;
            }
            set
            {
                if (Monitor.Component1 != value)
                {
                    Monitor.Component1 = value;
                    string content = MonitorEditCommand.Instance.ToScript(new Tuple<AmMonitor, string, object>(
                        Monitor, "Component1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(content, true, true);
                    RaisePropertyChanged(() => Component1);
                }
            }
        }

        /// <summary>
        /// The Enabled and Visibility auto-properties raise nothing when set; SetComponentLabels
        /// raises all of them at its end. Component1 has no Visibility property and stays visible.
        /// </summary>
        public bool Component1Enabled { get; set; }

        public bool Component2
        {
            get
            {
                return Monitor.Component2;
            }
            set
            {
                if (Monitor.Component2 != value)
                {
                    Monitor.Component2 = value;
                    string content = MonitorEditCommand.Instance.ToScript(new Tuple<AmMonitor, string, object>(
                        Monitor, "Component2", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(content, true, true);
                    RaisePropertyChanged(() => Component2);
                }
            }
        }

        public bool Component2Enabled { get; set; }

        public bool Component3
        {
            get
            {
                return Monitor.Component3;
            }
            set
            {
                if (Monitor.Component3 != value)
                {
                    Monitor.Component3 = value;
                    string content = MonitorEditCommand.Instance.ToScript(new Tuple<AmMonitor, string, object>(
                        Monitor, "Component3", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(content, true, true);
                    RaisePropertyChanged(() => Component3);
                }
            }
        }

        public bool Component3Enabled { get; set; }

        public bool Component4
        {
            get
            {
                return Monitor.Component4;
            }
            set
            {
                if (Monitor.Component4 != value)
                {
                    Monitor.Component4 = value;
                    string content = MonitorEditCommand.Instance.ToScript(new Tuple<AmMonitor, string, object>(
                        Monitor, "Component4", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(content, true, true);
                    RaisePropertyChanged(() => Component4);
                }
            }
        }

        public bool Component4Enabled { get; set; }

        public bool Component5
        {
            get
            {
                return Monitor.Component5;
            }
            set
            {
                if (Monitor.Component5 != value)
                {
                    Monitor.Component5 = value;
                    string content = MonitorEditCommand.Instance.ToScript(new Tuple<AmMonitor, string, object>(
                        Monitor, "Component5", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(content, true, true);
                    RaisePropertyChanged(() => Component5);
                }
            }
        }

        public bool Component5Enabled { get; set; }

        public bool Component6
        {
            get
            {
                return Monitor.Component6;
            }
            set
            {
                if (Monitor.Component6 != value)
                {
                    Monitor.Component6 = value;
                    string content = MonitorEditCommand.Instance.ToScript(new Tuple<AmMonitor, string, object>(
                        Monitor, "Component6", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(content, true, true);
                    RaisePropertyChanged(() => Component6);
                }
            }
        }

        public bool Component6Enabled { get; set; }

        public MathOperation MathOperation
        {
            get
            {
                return Monitor.MathOperation;
            }
            set
            {
                if (Monitor.MathOperation != value)
                {
                    Monitor.MathOperation = value;
                    string content = MonitorEditCommand.Instance.ToScript(new Tuple<AmMonitor, string, object>(
                        Monitor, "MathOperation", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(content, true, true);
                    RaisePropertyChanged(() => MathOperation);
                }
            }
        }

        public Visibility Component2Visibility { get; set; }

        public Visibility Component3Visibility { get; set; }

        public Visibility Component4Visibility { get; set; }

        public Visibility Component5Visibility { get; set; }

        public Visibility Component6Visibility { get; set; }

        /// <summary>
        /// Returns the localized header for a new monitor of the given subject, or null for a
        /// subject not listed.
        /// </summary>
        private string NewDialogTitle(MonitorSubject subject)
        {
            switch (subject)
            {
                case MonitorSubject.Point:
                    return Analysis.NewMonitorPointHdr;
                case MonitorSubject.Curve:
                    return Analysis.NewMonitorCurveHdr;
                case MonitorSubject.Surface:
                    return Analysis.NewMonitorSurfaceHdr;
                case MonitorSubject.Solid:
                    return Analysis.NewMonitorSolidHdr;
                case MonitorSubject.Reinforcement:
                    return Analysis.NewMonitorReinforcementHdr;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Formats the localized edit header with the monitor Id, for example Id 7 on a Curve
        /// monitor fills EditMonitorCurveHdrFmt with 7; an unlisted subject gives null.
        /// </summary>
        private string EditDialogTitle(int id)
        {
            switch (DataCenter.Instance.AmMonitors[id].SubjectType)
            {
                case MonitorSubject.Point:
                    return string.Format(Analysis.EditMonitorPointHdrFmt, id);
                case MonitorSubject.Curve:
                    return string.Format(Analysis.EditMonitorCurveHdrFmt, id);
                case MonitorSubject.Surface:
                    return string.Format(Analysis.EditMonitorSurfaceHdrFmt, id);
                case MonitorSubject.Solid:
                    return string.Format(Analysis.EditMonitorSolidHdrFmt, id);
                case MonitorSubject.Reinforcement:
                    return string.Format(Analysis.EditMonitorReinforcementHdrFmt, id);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Picks the filter for the output-type list. Reinforcement subjects use their own filter
        /// whatever the analysis type. Otherwise the analysis type chooses the filter, and Static,
        /// Dynamic and Creep use a narrower filter for a Point subject whose nearest element is IP.
        /// Transport has one filter for all subjects.
        /// </summary>
        private void PrepareEnums()
        {
            if (SubjectType == MonitorSubject.Reinforcement)
            {
                _outputDataTypes =
                    (typeof(OutputDataType).GetLocalized(AmMonitorConstants.OutputDataTypesFilterReinforcement).ToList());
            }
            else
            {
                switch (PreProject.Instance.AnalysisType)
                {
                    case AnalysisType.Static:
                        {
                            // Only this narrower list can lack the current type, so
                            // SetOutputDataType is called in these branches and in no other.
                            if (SubjectType == MonitorSubject.Point && NearestElement == NearestElement.IP)
                            {
                                _outputDataTypes =
                                    (typeof(OutputDataType).GetLocalized(AmMonitorConstants.OutputDataTypesFilterStaticPointNearestIP)
                                        .ToList());
                                // Runs after _outputDataTypes is assigned, because the check
                                // searches the new list.
                                SetOutputDataType();
                            }
                            else
                            {
                                _outputDataTypes =
                                    (typeof(OutputDataType).GetLocalized(AmMonitorConstants.OutputDataTypesFilterStatic).ToList());
                            }

                            break;
                        }
                    case AnalysisType.Dynamic:
                        {
                            if (SubjectType == MonitorSubject.Point && NearestElement == NearestElement.IP)
                            {
                                _outputDataTypes =
                                    (typeof(OutputDataType).GetLocalized(AmMonitorConstants.OutputDataTypesFilterDynamicPointNearestIP)
                                        .ToList());
                                SetOutputDataType();
                            }
                            else
                            {
                                _outputDataTypes =
                                    (typeof(OutputDataType).GetLocalized(AmMonitorConstants.OutputDataTypesFilterDynamic).ToList());
                            }

                            break;
                        }
                    case AnalysisType.Creep:
                        {
                            if (SubjectType == MonitorSubject.Point && NearestElement == NearestElement.IP)
                            {
                                _outputDataTypes =
                                    (typeof(OutputDataType).GetLocalized(AmMonitorConstants.OutputDataTypesFilterCreepPointNearestIP).ToList());
                                SetOutputDataType();
                            }
                            else
                            {
                                _outputDataTypes =
                                    (typeof(OutputDataType).GetLocalized(AmMonitorConstants.OutputDataTypesFilterCreep).ToList());
                            }

                            break;
                        }
                    case AnalysisType.Transport:
                        {
                            _outputDataTypes =
                                (typeof(OutputDataType).GetLocalized(AmMonitorConstants.OutputDataTypesFilterTransport).ToList());
                            break;
                        }
                }
            }

            // GetType on the current value gives the MathOperation enum type, so the list does not
            // depend on the selected operation.
            _mathOperations = MathOperation.GetType().GetLocalized(AmMonitorConstants.MathOperationFilterCommon).ToList();
        }

        /// <summary>
        /// A quantity the nearest-point list does not offer is reset to None; one it offers is
        /// kept. The reset goes through the OutputDataType setter, so it is recorded and the
        /// labels are rebuilt from inside PrepareEnums.
        /// </summary>
        private void SetOutputDataType()
        {
            if (!_outputDataTypes.Any(t => t.EnumItem.Equals(OutputDataType)))
            {
                OutputDataType = OutputDataType.None;
            }
        }

        /// <summary>
        /// Rebuilds the component layout from the analysis type, the output type and the space
        /// type. Each call starts from six generic labels, with all components enabled and visible,
        /// and each case then relabels, disables or hides some of them. Clearing a component goes
        /// through its setter, so every flag that changes is recorded.
        /// </summary>
        private void SetComponentLabels()
        {
            // The leading null keeps indices aligned with component numbers, so Labels[3] is
            // Component3's caption.
            Labels = new ObservableCollection<string>
            {
                null,
                Analysis.Component1Lbl,
                Analysis.Component2Lbl,
                Analysis.Component3Lbl,
                Analysis.Component4Lbl,
                Analysis.Component5Lbl,
                Analysis.Component6Lbl
            };

            var spaceType = PreProject.Instance.SpaceType;

            Component1Enabled = Component2Enabled = Component3Enabled = Component4Enabled =
                Component5Enabled = Component6Enabled = true;

            Component2Visibility = Component3Visibility = Component4Visibility =
                Component5Visibility = Component6Visibility = Visibility.Visible;

            // Transport analyses have their own quantities. Any output type not matched in either
            // switch keeps all six generic, enabled and visible components.
            if (PreProject.Instance.AnalysisType == AnalysisType.Transport)
            {
                switch (OutputDataType)
                {
                    // Three scalar fields, so only Components 1 to 3 remain.
                    case OutputDataType.ElemTotalTemperature:
                        Labels[1] = Analysis.Humidity;
                        Labels[2] = Analysis.Temperature;
                        Labels[3] = Analysis.WaterContent;

                        Component4 = Component5 = Component6 = false;

                        Component4Visibility = Component5Visibility = Component6Visibility = Visibility.Collapsed;
                        break;

                    case OutputDataType.HeatFlux:
                    case OutputDataType.WaterFlux:
                        Labels[1] = Analysis.DirectionX;
                        Labels[2] = Analysis.DirectionY;
                        Labels[3] = Analysis.DirectionZ;

                        // Outside Atena3D there is no Z direction, so Component3 is both cleared
                        // and disabled but stays visible.
                        if (spaceType != SpaceType.Atena3D)
                        {
                            Component3Enabled = Component3 = false;
                        }

                        Component4 = Component5 = Component6 = false;

                        Component4Visibility = Component5Visibility = Component6Visibility = Visibility.Collapsed;
                        break;

                    // Two quantities: Component3 to Component6 are cleared and hidden.
                    case OutputDataType.DoH:
                        Labels[1] = Analysis.MaterialAge;
                        Labels[2] = Analysis.DegreeOfHydrationE;

                        Component3 = Component4 = Component5 = Component6 = false;

                        Component3Visibility =
                            Component4Visibility = Component5Visibility = Component6Visibility = Visibility.Collapsed;
                        break;
                }
            }
            else
            {
                switch (OutputDataType)
                {
                    // In 3D all six appear. In any other space type only X and Y stay; for
                    // example, a 2D displacement monitor shows DirectionX and DirectionY and
                    // clears Components 3 to 6.
                    case OutputDataType.Displacements:
                        Labels[1] = Analysis.DirectionX;
                        Labels[2] = Analysis.DirectionY;
                        Labels[3] = Analysis.DirectionZ;
                        Labels[4] = Analysis.RotationXLbl;
                        Labels[5] = Analysis.RotationYLbl;
                        Labels[6] = Analysis.RotationZLbl;

                        if (spaceType != SpaceType.Atena3D)
                        {
                            Component3 = Component4 = Component5 = Component6 = false;

                            Component3Visibility =
                                Component4Visibility = Component5Visibility = Component6Visibility = Visibility.Collapsed;
                        }
                        break;

                    case OutputDataType.InternalForces:
                    case OutputDataType.ForceAndMomentTendon:
                    case OutputDataType.Reactions:
                        Labels[1] = Analysis.ForceX;
                        Labels[2] = Analysis.ForceY;
                        Labels[3] = Analysis.ForceZ;
                        Labels[4] = Analysis.MomentX;
                        Labels[5] = Analysis.MomentY;
                        Labels[6] = Analysis.MomentZ;

                        if (spaceType != SpaceType.Atena3D)
                        {
                            Component3 = Component4 = Component5 = Component6 = false;

                            Component3Visibility =
                                Component4Visibility = Component5Visibility = Component6Visibility = Visibility.Collapsed;
                        }
                        break;

                    // Labels stay generic here, and Components 4 to 6 are cleared and hidden.
                    case OutputDataType.Stress:
                    case OutputDataType.StressElastic:
                    case OutputDataType.StressPlastic:
                    case OutputDataType.Strain:
                        Component4 = Component5 = Component6 = false;

                        Component4Visibility =
                            Component5Visibility = Component6Visibility = Visibility.Collapsed;
                        break;

                    case OutputDataType.StressTotalOctahedralAndPrincipal:
                    case OutputDataType.PrincipalStress:
                    case OutputDataType.StressTotalVonMises:
                    case OutputDataType.StressElasticOctahedralAndPrincipal:
                    case OutputDataType.StressElasticPrincipal:
                    case OutputDataType.StressElasticVonMises:
                    case OutputDataType.StressPlasticOctahedralAndPrincipal:
                    case OutputDataType.StressPlasticPrincipal:
                    case OutputDataType.StressPlasticVonMises:
                    case OutputDataType.StrainOctahedralAndPrincipal:
                    case OutputDataType.PrincipalStrain:
                    case OutputDataType.StrainVonMises:
                    case OutputDataType.PlasticStrainOctahedralAndPrincipal:
                    case OutputDataType.PrincipalPlasticStrain:
                    case OutputDataType.PlasticStrainVonMises:
                    case OutputDataType.Damage:
                    case OutputDataType.ThermalAbsorption:
                    case OutputDataType.EnergyDissipation:
                    // These quantities use a single column: Component1 is forced on, every
                    // checkbox is disabled and Components 2 to 6 are hidden. Components 2 to 6
                    // keep whatever values they had.
                    case OutputDataType.Interaction:
                        {
                            Labels[1] = Analysis.Component1Lbl;

                            Component1 = true;

                            Component1Enabled = Component2Enabled =
                                Component3Enabled = Component4Enabled = Component5Enabled = Component6Enabled = false;

                            Component2Visibility =
                                Component3Visibility =
                                    Component4Visibility = Component5Visibility = Component6Visibility = Visibility.Collapsed;
                            break;
                        }

                    // Labels stay generic. Outside Atena3D, Component3 is cleared and disabled.
                    // Components 4 to 6 are disabled and hidden, but their values are not changed.
                    case OutputDataType.NonprestressingAndPrestressingSteelStress:
                    case OutputDataType.ForceSharpAndTopAndSideAndBottom:
                        if (spaceType != SpaceType.Atena3D)
                        {
                            Component3Enabled = Component3 = false;
                        }

                        Component4Enabled = Component5Enabled = Component6Enabled = false;

                        Component4Visibility =
                            Component5Visibility = Component6Visibility = Visibility.Collapsed;
                        break;

                    // Relabels the first five components. Component6 keeps its generic label and
                    // stays visible and enabled.
                    case OutputDataType.Reinforcement:
                        Labels[1] = Analysis.StressLbl;
                        Labels[2] = Analysis.StrainLbl;
                        Labels[3] = Analysis.PlasticStrainLbl;
                        Labels[4] = Analysis.BondSlipLbl;
                        Labels[5] = Analysis.BondStressLbl;
                        break;
                }
            }

            // The Enabled and Visibility auto-properties raise nothing when set, so all of them
            // are raised here once, after the switch has settled their values.
            RaisePropertyChanged(() => Component1Enabled);
            RaisePropertyChanged(() => Component2Enabled);
            RaisePropertyChanged(() => Component3Enabled);
            RaisePropertyChanged(() => Component4Enabled);
            RaisePropertyChanged(() => Component5Enabled);
            RaisePropertyChanged(() => Component6Enabled);

            RaisePropertyChanged(() => Component2Visibility);
            RaisePropertyChanged(() => Component3Visibility);
            RaisePropertyChanged(() => Component4Visibility);
            RaisePropertyChanged(() => Component5Visibility);
            RaisePropertyChanged(() => Component6Visibility);
        }

        /// <summary>
        /// Takes the validation rules from AmMonitorConstants.Rules, so every monitor dialog uses
        /// the same rule set.
        /// </summary>
        protected override void SetRules()
        {
            this._rules = AmMonitorConstants.Rules;
        }

        /// <summary>
        /// Reads the property labels from the current monitor. OutputDataType calls this again when
        /// the type changes.
        /// </summary>
        protected override void SetLabels()
        {
            _propertyLabels = Monitor.PropertyLabels;
        }
    }
}
